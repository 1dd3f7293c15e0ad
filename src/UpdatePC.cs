/*
 * A window that offers a pending update, downloads the new executable through UpdateHelper, checks
 * the file's size and hash, and swaps it in place of the running program. Setup must run before
 * the update button is pressed, because every step reads _info and _updateResult. The first press
 * starts the download and wires progress and completion callbacks. The completion callback renames
 * the current executable to RenameExeName, copies the download to FullPath and sets _success. The
 * next press uses _success to relaunch the program with "/update" and exit.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ACME.Base;
using ACME.Web;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Net;

namespace ACME
{
    public partial class UpdatePC : Window
    {
        SoftwareInfo _info;
        CheckUpdateResult _updateResult;
        /// <summary>
        /// Becomes true only when the completion callback gets past its error, cancel, size and
        /// hash returns, including when no downloaded file exists. It turns the next update click
        /// into a restart.
        /// </summary>
        bool _success;

        // 初始化
        public UpdatePC()
        {
            this.InitializeComponent();
        }

        // UpdatePC 的初始化
        public void Setup(SoftwareInfo info, CheckUpdateResult updateResult)
        {
            _info = info;
            _updateResult = updateResult;
            // Bindings in the window's markup read their values from the update result.
            DataContext = _updateResult;

            txtCurrVer.Text = info.Version.ToString();

            // When the update is forced, the user cannot close the window through Cancel.
            btnCancel.IsEnabled = !updateResult.MustForceUpdate;

        }

        // 下载文件
        private void OnUpdate(object sender, RoutedEventArgs e)
        {
            // Second click, after a finished update: start the replaced executable and end this
            // process.
            if (_success)
            {
                System.Diagnostics.Process process = new System.Diagnostics.Process
                {
                    StartInfo = new System.Diagnostics.ProcessStartInfo
                    (
                        _info.FullPath ?? "",
                        "/update"
                    )
                };
                process.StartInfo.UseShellExecute = true;
                process.Start();

                // Exit ends this process at once, so only the newly started copy keeps running.
                Environment.Exit(0);
                return;
            }

            UpdateHelper updateHelper = new UpdateHelper();

            // Any result other than Newer returns here and leaves the progress bar and buttons
            // untouched.
            if (updateHelper.DownloadNewer(_info, _updateResult) != CheckUpdateValue.Newer)
            {
                return;
            }
            this.progress.Value = 0;
            this.progress.Maximum = 100;

            // Both buttons stay disabled until the finally block of the completion callback
            // re-enables them.
            this.btnCancel.IsEnabled = this.btnUpdate.IsEnabled = false;

            updateHelper.DownloadPercent = new Action<DownloadProgressChangedEventArgs>(x =>
            {
                // The percentage runs from 0 to 100, matching the Maximum set above.
                progress.Value = x.ProgressPercentage;
            });

            updateHelper.DownloadCompleted = new Action<AsyncCompletedEventArgs>(x =>
            {
                try
                {
                    if (x.Error != null)
                    {
                        // 弹出下载失败消息
                        message.Text = x.Error.Message;
                        return;
                    }

                    if (x.Cancelled)
                    {
                        // 弹出取消消息
                        message.Text = this.TryFindResource("strUpdateCanceled").ToString();
                        return;
                    }

                    string downloadedFullPath = _info.ExePath + "/" + _info.TempExeName;
                    if (File.Exists(downloadedFullPath))
                    {
                        bool hashIsValid;  // 是否md5/sha1检查通过
                        using (MD5 md5 = MD5.Create())
                        using (SHA1 sha1 = SHA1.Create())
                        using (var fs = File.OpenRead(downloadedFullPath))
                        {
                            // A size mismatch returns before any hash is computed. The finally
                            // block still re-enables the buttons.
                            if (_updateResult.FileSize != fs.Length)
                            {
                                message.Text = this.TryFindResource("strDownloadError").ToString();
                                return;
                            }

                            // 检查SHA1
                            if (!StringUtil.IsNullOrEmpty(_updateResult.SHA1))
                            {
                                // SHA1 takes priority over MD5. BitConverter produces text such as
                                // "AB-CD". With the dashes removed and both sides lowercased,
                                // "abcd" matches a server value of "ABCD".
                                byte[] hash = sha1.ComputeHash(fs);
                                hashIsValid = _updateResult.SHA1.ToLower() == BitConverter.ToString(hash).Replace("-", "").ToLower();
                            }
                            else if (StringUtil.IsNullOrEmpty(_updateResult.MD5) || _updateResult.MD5.Equals("none", StringComparison.OrdinalIgnoreCase))
                            {
                                // With no SHA1, an empty MD5 or the value "none" skips hash
                                // checking entirely.
                                hashIsValid = true;  // 服务器端没有提供MD5
                            }
                            else
                            {
                                byte[] hash = md5.ComputeHash(fs);
                                hashIsValid = _updateResult.MD5.ToLower() == BitConverter.ToString(hash).Replace("-", "").ToLower();
                            }

                            if (!hashIsValid)
                            {
                                message.Text = this.TryFindResource("strDownloadError").ToString();
                                this.btnCancel.IsEnabled = !_updateResult.MustForceUpdate;
                                return;
                            }

                            message.Text = this.TryFindResource("strDownloadSuccess").ToString();
                        }

                        string destFullPath = _info.ExePath + "/" + _info.RenameExeName; // 要重命名的文件名，老的ACME.exe→ACME.old.exe
                        // A backup left from an earlier update is removed first, because File.Move
                        // throws if the destination already exists.
                        if (File.Exists(destFullPath))
                        {
                            File.Delete(destFullPath);
                        }

                        // 重命名存在的文件为ACME.old.exe
                        try
                        {
                            // If this move fails, the method returns before anything is copied, so
                            // FullPath is not overwritten.
                            File.Move(_info.FullPath, destFullPath);
                        }
                        catch (Exception ex)
                        {
                            message.Text = ex.Message;
                            return;
                        }

                        // 将下载的文件复制为ACME.exe
                        File.Copy(downloadedFullPath, _info.FullPath ?? "");
                    }

                    // 下载完成
                    _success = true;
                    // The button now reads as finish, and the next click takes the restart path
                    // above.
                    btnUpdate.Content = this.TryFindResource("strFinish").ToString();
                }
                catch (Exception ex)
                {
                    message.Text = ex.Message;
                }
                finally
                {
                    // The finally block runs after every return inside the try. Update is
                    // therefore always re-enabled, while Cancel stays disabled for forced updates.
                    btnUpdate.IsEnabled = true;
                    btnCancel.IsEnabled = !_updateResult.MustForceUpdate;
                }
            });
        }
    }
}
