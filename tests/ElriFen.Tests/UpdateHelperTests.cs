using System;
using System.ComponentModel;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using ACME.Web;
using UpdateServer;
using Xunit;

namespace ElriFen.Tests
{
    public class UpdateHelperTests : IDisposable
    {
        private readonly string folder = Directory.CreateTempSubdirectory().FullName;

        private readonly Server server;

        private readonly SoftwareInfo info = UpdateHelper.GetSoftwareInfo();

        public UpdateHelperTests()
        {
            server = new Server(folder);
            // Address is set on the type itself, so it points every UpdateHelper call at this
            // test's server.
            UpdateHelper.Address = server.Address;
            // Downloads land in ExePath under TempExeName, here inside the served folder.
            info.ExePath = folder;
            File.WriteAllBytes(Path.Combine(folder, info.TagString + "-2.0.0.0.exe"), RandomNumberGenerator.GetBytes(300000));
        }

        public void Dispose()
        {
            server.Stop();
            Directory.Delete(folder, true);
        }

        [Fact]
        public void UpdateIsReportedForAnOlderVersion()
        {
            info.Version = new Version(1, 9);
            var older = UpdateHelper.GetUpdateInfo(info);

            Assert.Equal(CheckUpdateValue.Known_BookUpdateReturnByte, older.Result);
            Assert.True(older.HasUpdate);
            Assert.Equal("2.0.0.0", older.Version);
        }

        [Fact]
        public void FirmwareNewerThanTheDevicesIsAnUpdate()
        {
            var description = Connection.Connect("M1212-12").ActiveDeviceData.DataDescription;
            // Firmware files are named model-version.bin; 1.30.0 must count as newer than the
            // device's MCUVersion, and FileSize is the 64 bytes written.
            File.WriteAllBytes(Path.Combine(folder, description.MajorModelString + "-1.30.0.bin"), new byte[64]);

            var result = UpdateHelper.GetUpdateInfo(new HardwareInfo { DeviceModel = description.MajorModelString, MCUVersion = description.MCUVersion });

            Assert.True(result.HasUpdate);
            Assert.Equal("1.30.0", result.Version);
            Assert.Equal(64, result.FileSize);
        }

        [Fact]
        public async Task DownloadedFileMatchesServerSizeAndSha1()
        {
            info.Version = new Version(1, 0);
            var result = UpdateHelper.GetUpdateInfo(info);
            var done = new TaskCompletionSource<AsyncCompletedEventArgs>();
            // DownloadNewer returns at once and the completion handler fills the task source; the
            // wait is capped at 10 seconds.
            var helper = new UpdateHelper { DownloadCompleted = done.SetResult };

            Assert.Equal(CheckUpdateValue.Newer, helper.DownloadNewer(info, result));
            Assert.Null((await done.Task.WaitAsync(TimeSpan.FromSeconds(10))).Error);
            byte[] file = File.ReadAllBytes(Path.Combine(info.ExePath, info.TempExeName));
            Assert.Equal(result.FileSize, file.Length);
            // The downloaded file's size and hex SHA1 must match what GetUpdateInfo reported,
            // ignoring case.
            Assert.Equal(result.SHA1, Convert.ToHexString(SHA1.HashData(file)), ignoreCase: true);
        }

        [Fact]
        public void BootLogUploadArrives()
        {
            string log = "2024-01-01 Info start\n2024-01-01 Error no device";

            // UploadBootLog returns the stored file's name in the served folder, and its text must
            // match exactly.
            string name = UpdateHelper.UploadBootLog(log);

            Assert.Equal(log, File.ReadAllText(Path.Combine(folder, name)));
        }
    }
}
