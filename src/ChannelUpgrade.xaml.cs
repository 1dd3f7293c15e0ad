/*
 * Provides a WPF firmware-upgrade view that hands its base class the log, scroll, progress and
 * file-selection controls, and adds handlers to verify, save flash contents and reboot the device.
 * Both save handlers follow the same steps. They need the channel mode of the last bin file, ask
 * for a .pnv2 target path, read a flash region through the controller's SDK, and write the raw
 * bytes only when the read succeeds. Between log messages they pump the dispatcher so the log can
 * repaint before the blocking read. Exceptions from reading or writing are caught inside each save
 * handler and shown in the log.
 */
using ACME.Base;
using ACME.Interface;
using ACME.UIBase;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ACME
{
    public partial class UpdateView : UpdateViewBase
    {
        #region Declarations
        protected string FlashFileName = "";
        /// <summary>
        /// Each override returns one named control from this view's XAML, so code in UpdateViewBase
        /// can reach the log, scroll area, progress bar, file label and select button without
        /// knowing this layout.
        /// </summary>
        public override TextBlock UpdateLogText
        {
            get{ return UpdateLog; }
        }
        protected override ScrollViewer ScrollLog
        {
            get { return ScrollUpdateLog; }
        }
        protected override ProgressBar UpdateProgressBar
        {
            get { return UpdateProg; }
        }
        protected override TextBlock BinFileNameLabel
        {
            get { return txtBinFileName; }
        }
        protected override Button SelectFileButton
        {
            get { return btnSelectFile; }
        }
       #endregion

        #region Button Command handlers
        
        /// <summary>
        /// Reads one 0x1000-byte block at 0x72000 whatever the channel mode, unlike the save
        /// handlers.
        /// </summary>
        private void btnVerify_Click(object sender, RoutedEventArgs e)
        {
            IDeviceSDK sdk = this.controller.SDK;
            IAudioDevice dev = this.controller.Device;
            sdk.UpgradeRead(dev, 0x72000, 0x1000);
        }
        /// <summary>
        /// Saves the full flash image for the current channel mode. It is virtual so a derived view
        /// can replace it; with no known channel mode, it only logs a message and never opens a
        /// dialog.
        /// </summary>
        protected virtual void ButtonSave_Click(object sender, RoutedEventArgs e )
        {
            if(this.LastBinMoreChannel.HasValue)
            {
                IDeviceSDK sdk = this.controller.SDK;
                IAudioDevice dev = this.controller.Device;
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.DefaultExt = "*.pnv2";
                saveFileDialog.CheckPathExists = true;
                saveFileDialog.Filter = "pnv2-files (*.pnv2)|*.pnv2";
                // ShowDialog returns a nullable bool, so a cancelled dialog (false) and a dialog
                // with no result (null) both skip the save.
                if(saveFileDialog.ShowDialog().GetValueOrDefault())
                {
                    try
                    {
                        this.ShowLog("Begin to save flash image");

                        // Invoking an empty delegate at Background priority returns only after
                        // higher-priority work, including rendering, has run. This lets the log
                        // line appear before the synchronous read holds the UI thread.
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate { }));
                        // Reads 11 blocks from one of two flash layouts picked by the last bin
                        // file's channel mode: more channels gives 0x2000 * 11 = 0x16000 bytes
                        // from 0x62000, otherwise 0x1000 * 11 = 0xB000 bytes from 0x6C000. The
                        // first region ends at 0x78000, the second at 0x77000.
                        var data = this.LastBinMoreChannel.Value ? sdk.UpgradeRead(dev, 0x62000, 0x2000 * 11) : sdk.UpgradeRead(dev, 0x6C000, 0x1000 * 11);
                        this.ShowLog("Save complete, begin to save to file");
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate { }));
                                           
                        // On a null result or any reason other than Success, no file is created or
                        // overwritten, and the failed read is logged.
                        if(data != null && data.Reason == FailReason.Success)
                        {
                            // FileMode.Create truncates an existing file, and FileShare.None keeps
                            // other handles out while writing.
                            using (Stream filestream = new FileStream(saveFileDialog.FileName, FileMode.Create, FileAccess.Write, FileShare.None))
                            {
                                using (BinaryWriter w = new BinaryWriter(filestream))
                                {
                                    try
                                    {
                                        // If Value is not a byte array, the cast throws, and the
                                        // handler below turns that into an IOException that
                                        // reaches the outer catch and the log.
                                        w.Write((Byte[])data.Value);
                                        string Msg = this.FindResource("SaveBinFileComplete").ToString() + saveFileDialog.FileName;
                                        this.ShowLog(Msg);
                                    }
                                    catch (Exception err)
                                    {
                                        // Only the message text survives; the outer catch logs
                                        // err.Message, so the original exception type and stack
                                        // are not shown.
                                        throw new System.IO.IOException("Save file failed, detail error message:" + err.Message);
                                    }
                                }
                            }
                        }
                        else
                        {
                            this.ShowLog("Read flash image failed" + (data != null ? ": " + data.Reason : ""));
                        }
                    }
                    catch (Exception err)
                    {
                        // This catches failures from UpgradeRead, the file stream, the cast and
                        // FindResource alike, so the handler never lets an exception escape to the
                        // dispatcher.
                        this.ShowLog(err.Message);
                    }
                }
            }
            else
            {
                this.ShowLog("Channel mode of the last bin file is unknown");
            }
        }
        /// <summary>
        /// Saves a single block instead of the whole image. The offsets sit at block index two of
        /// each layout: 0x62000 + 2 * 0x2000 = 0x66000 with more channels, and 0x6C000 + 2 * 0x1000
        /// = 0x6E000 otherwise. The block size matches the layout's block size.
        /// </summary>
        protected virtual void ButtonSaveEQ8_Click(object sender, RoutedEventArgs e)
        {
            if (this.LastBinMoreChannel.HasValue)
            {
                IDeviceSDK sdk = this.controller.SDK;
                IAudioDevice dev = this.controller.Device;
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.DefaultExt = "*.pnv2";
                saveFileDialog.CheckPathExists = true;
                saveFileDialog.Filter = "pnv2-files (*.pnv2)|*.pnv2";
                if (saveFileDialog.ShowDialog().GetValueOrDefault())
                {
                    try
                    { 
                        this.ShowLog("Begin to save flash image");
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate { }));
                        // Same layout choice as the full save, but only one block is read, so the
                        // output file is 0x2000 or 0x1000 bytes long.
                        var data = this.LastBinMoreChannel.Value ? sdk.UpgradeRead(dev, 0x66000, 0x2000) : sdk.UpgradeRead(dev, 0x6E000, 0x1000);
                         
                        this.ShowLog("Save complete, begin to save to file");
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate { }));

                        if (data != null && data.Reason == FailReason.Success)
                        {
                            using (Stream filestream = new FileStream(saveFileDialog.FileName, FileMode.Create, FileAccess.Write, FileShare.None))
                            {
                                using (BinaryWriter w = new BinaryWriter(filestream))
                                {
                                    try
                                    {
                                        w.Write((Byte[])data.Value);
                                        // FindResource throws when the key is missing. By then the
                                        // bytes are already written, yet the error still ends up
                                        // in the log as a save failure.
                                        string Msg = this.FindResource("SaveBinFileComplete").ToString() + saveFileDialog.FileName;
                                        this.ShowLog(Msg);
                                    }
                                    catch (Exception err)
                                    {
                                        throw new System.IO.IOException("Save file failed, detail error message:" + err.Message);
                                    }
                                }
                            }
                        }
                        else
                        {
                            this.ShowLog("Read flash image failed" + (data != null ? ": " + data.Reason : ""));
                        }
                    }
                    catch (Exception err)
                    {
                        this.ShowLog(err.Message);
                    }
                }
            }
            else
            {
                this.ShowLog("Channel mode of the last bin file is unknown");
            }
        }
        /// <summary>
        /// Sends the reboot request and then closes the view at once. It does not check the channel
        /// mode, and it does not wait for or examine the reboot result.
        /// </summary>
        private void btnReboot_Click(object sender, RoutedEventArgs e)
        {
            IDeviceSDK sdk = this.controller.SDK;
            IAudioDevice dev = base.controller.Device;
            sdk.UpgradeReboot(dev);
            this.CloseMe();
        }
        #endregion
    }
}
