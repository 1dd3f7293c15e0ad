/*
 * Sends details of the running program or an attached device to the update server as JSON, reads
 * back a CheckUpdateResult, downloads the file that result names, and posts boot log text. Every
 * request URL is Address followed directly by a path such as "software", so Address must end with
 * a slash. The static calls block on HttpClient through Result. DownloadNewer returns at once and
 * reports later through DownloadPercent and DownloadCompleted on its instance. The usual order is
 * GetSoftwareInfo, then GetUpdateInfo, then DownloadNewer with both results.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using ACME.Rex;

namespace ACME.Web
{
    /// <summary>
    /// Asks the update server (appSettings "UpdateServer") for newer versions, downloads them and uploads boot logs.
    /// Protocol: POST software / hardware with the info as JSON, answered by a CheckUpdateResult as JSON;
    /// GET file?name= returns the file; POST bootlog with the text returns the name it is stored under.
    /// </summary>
    public class UpdateHelper
    {
        public static string Address { get; set; } = ConfigurationManager.AppSettings["UpdateServer"];

        private static readonly HttpClient http = new HttpClient();

        public Action<DownloadProgressChangedEventArgs> DownloadPercent { get; set; }

        public Action<AsyncCompletedEventArgs> DownloadCompleted { get; set; }

        public static SoftwareInfo GetSoftwareInfo()
        {
            string path = Environment.ProcessPath;
            string name = Path.GetFileNameWithoutExtension(path);
            // TagString is the first non-empty value among the OEM model prefix, the OEM company
            // name and the executable name. With both OEM values empty and a process named
            // Muse.exe, the tag is "Muse" and the temp and rename names are Muse.new.exe and
            // Muse.old.exe.
            return new SoftwareInfo
            {
                TagString = new[] { BuildProperties.OEMModelPrefix, BuildProperties.OEMCompanyName, name }.First(s => !string.IsNullOrEmpty(s)),
                Version = Assembly.GetEntryAssembly().GetName().Version,
                OEMHigh = BuildProperties.OEMCustomIdHigh,
                OEMLow = BuildProperties.OEMCustomIdLow,
                FullPath = path,
                ExePath = Path.GetDirectoryName(path),
                TempExeName = name + ".new.exe",
                RenameExeName = name + ".old.exe"
            };
        }

        public static CheckUpdateResult GetUpdateInfo(SoftwareInfo info)
        {
            return Ask("software", info);
        }

        public static CheckUpdateResult GetUpdateInfo(HardwareInfo info)
        {
            return Ask("hardware", info);
        }

        private static CheckUpdateResult Ask(string query, object info)
        {
            var response = http.PostAsync(Address + query, new StringContent(JsonSerializer.Serialize(info))).Result;
            // A failed status gives a default result with Result None and HasUpdate false, which
            // DownloadNewer turns into None without downloading.
            if (!response.IsSuccessStatusCode)
            {
                return new CheckUpdateResult();
            }
            var result = JsonSerializer.Deserialize<CheckUpdateResult>(response.Content.ReadAsStringAsync().Result);
            // Any parsed answer is marked as answered, overwriting whatever Result the server
            // sent, so callers can tell it from the failure case above.
            result.Result = CheckUpdateValue.Known_BookUpdateReturnByte;
            return result;
        }

        public static string UploadBootLog(string log)
        {
            return http.PostAsync(Address + "bootlog", new StringContent(log)).Result.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// Starts downloading the newer version to ExePath/TempExeName; DownloadPercent and DownloadCompleted are read when the download reports.
        /// </summary>
        public CheckUpdateValue DownloadNewer(SoftwareInfo info, CheckUpdateResult result)
        {
            if (!result.HasUpdate)
            {
                return CheckUpdateValue.None;
            }
#pragma warning disable SYSLIB0014
            var client = new WebClient();
#pragma warning restore SYSLIB0014
            client.DownloadProgressChanged += (s, e) => DownloadPercent?.Invoke(e);
            // The client is disposed only when the download ends, whether it finished, failed or
            // was cancelled, because it has to live until then.
            client.DownloadFileCompleted += (s, e) =>
            {
                client.Dispose();
                DownloadCompleted?.Invoke(e);
            };
            client.DownloadFileAsync(new Uri(Address + "file?name=" + Uri.EscapeDataString(result.FileName)), Path.Combine(info.ExePath, info.TempExeName));
            // Newer means only that the download has started; success or failure arrives later
            // through DownloadCompleted.
            return CheckUpdateValue.Newer;
        }
    }
}
