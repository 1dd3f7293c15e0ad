/*
 * Exercises the device controller end to end. Each test connects to a model by name through
 * Connection.Connect, edits the output channel data that the connection exposes, then calls a
 * controller operation. It checks the returned FailReason and, often, what a second Connect reads
 * back. Reconnecting separates what the device kept from what only changed in memory. Scenes are
 * looked up in Auth by their No. The manufacturer export is checked byte by byte at fixed offsets
 * after the parameter block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ACME.Base;
using ACME.Data;
using ACME.UIBase.Setting;
using Xunit;

namespace ElriFen.Tests
{
    public class ControllerTests
    {
        [Fact]
        public void SavedSceneLoadsItsSettingsBack()
        {
            var context = Connection.Connect("M1212-8");
            var controller = context.Controller;
            var channel = (OutputChannelData)context.ActiveDeviceData.OutputChannelDatas[0];
            channel.Gain = -6;
            channel.EQs[3].Gain = 4.5;
            channel.Hpf.Freq = 80;
            // SaveScene captures channel 0 as it is now, with -6, 4.5 and 80, into slot 2 named
            // Road.
            Assert.Equal(FailReason.Success, controller.SaveScene(2, "Road").Reason);

            // The values are overwritten and written to the device, so only a working LoadScene
            // can bring -6, 4.5 and 80 back.
            channel.Gain = 0;
            channel.EQs[3].Gain = 0;
            channel.Hpf.Freq = 20;
            controller.WriteSettings();
            Assert.Equal(FailReason.Success, controller.LoadScene(2).Reason);

            // A separate connection reads the device afresh, so these asserts see what LoadScene
            // wrote, not the objects edited above.
            var loaded = (OutputChannelData)Connection.Connect("M1212-8").ActiveDeviceData.OutputChannelDatas[0];
            Assert.Equal(-6, loaded.Gain);
            Assert.Equal(4.5, loaded.EQs[3].Gain);
            Assert.Equal(80, loaded.Hpf.Freq);
            var scene = controller.DeviceData.Auth.Single(s => s.No == 2);
            Assert.Equal("Road", scene.Name);
            // Loading slot 2 must also mark it as the current scene.
            Assert.True(scene.IsCurrent);
        }

        [Fact]
        public void FineTuneSurvivesAReconnect()
        {
            var context = Connection.Connect("M1212-8");
            ((OutputChannelData)context.ActiveDeviceData.OutputChannelDatas[3]).FineTune.SlitC = 12.5;
            // WriteSettings is what persists the fine tune; the second Connect reads 12.5 back on
            // a new context.
            Assert.Equal(FailReason.Success, context.Controller.WriteSettings().Reason);

            var again = Connection.Connect("M1212-8");
            Assert.Equal(12.5, ((OutputChannelData)again.ActiveDeviceData.OutputChannelDatas[3]).FineTune.SlitC);
        }

        [Fact]
        public void SceneNeverSavedNeitherLoadsNorTakesASource()
        {
            var context = Connection.Connect("M1212-10");
            // Starting from factory mode means slots 5 and 6 hold no saved scene in this test.
            context.Controller.EnterResetFactoryMode();
            var channel = (OutputChannelData)context.ActiveDeviceData.OutputChannelDatas[1];
            channel.Gain = -3;

            // Loading an empty slot fails with InvalidData and must not touch the channel, so the
            // unsaved -3 stays.
            Assert.Equal(FailReason.InvalidData, context.Controller.LoadScene(5).Reason);
            Assert.Equal(-3, channel.Gain);
            // Pairing a source to an unsaved slot is refused the same way, and slot 6 keeps
            // LineInput1.
            Assert.Equal(FailReason.InvalidData, context.Controller.SetSceneSource(6, LineInSourceType.USB).Reason);
            Assert.Equal(LineInSourceType.LineInput1, context.ActiveDeviceData.Auth.Single(s => s.No == 6).Source);
        }

        [Fact]
        public void ResetChannelRestoresThatChannelAndResetAllEvery()
        {
            var context = Connection.Connect("M1212-8");
            var channels = context.ActiveDeviceData.OutputChannelDatas.Cast<OutputChannelData>().ToList();
            channels[2].EQs[1].Gain = 5;
            channels[3].EQs[1].Gain = 5;

            // Resetting channel 2 must leave channel 3's edit of 5 in place; ResetAllChannels then
            // clears channel 3 too.
            Assert.Equal(FailReason.Success, context.Controller.ResetChannel(2).Reason);
            Assert.Equal(0, channels[2].EQs[1].Gain);
            Assert.Equal(5, channels[3].EQs[1].Gain);

            Assert.Equal(FailReason.Success, context.Controller.ResetAllChannels().Reason);
            Assert.Equal(0, channels[3].EQs[1].Gain);
        }

        [Fact]
        public void ReadDelaysTakesTheDevicesDelays()
        {
            var context = Connection.Connect("M1212-8");
            var channel = (OutputChannelData)context.ActiveDeviceData.OutputChannelDatas[5];
            channel.Delay = 2.5;
            context.Controller.WriteSettings();
            // Zeroing after the write means ReadDelays has to fetch 2.5 from the device for the
            // assert to pass.
            channel.Delay = 0;

            Assert.Equal(FailReason.Success, context.Controller.ReadDelays().Reason);
            Assert.Equal(2.5, channel.Delay);
        }

        [Fact]
        public void SceneFileFromNewerVersionIsRefused()
        {
            var context = Connection.Connect("M1212-8");
            // The cast to the concrete controller gives access to AppVersion, ExportScenes and
            // ImportScenes.
            var controller = (ACME.Rex.DeviceController)context.Controller;
            ((DeviceData)context.ActiveDeviceData).DefaultLineIn = LineInSourceType.SPDIF;
            // SaveScene records the SPDIF DefaultLineIn set just above as scene 1's source, which
            // the import must carry into slot 3.
            controller.SaveScene(1, "City");
            var path = Path.GetTempFileName();
            // The exported file is stamped with the AppVersion set at export time, here 9.0.
            controller.AppVersion = new Version(9, 0);
            controller.ExportScenes(path, 1);

            // An app at 2.0 must refuse the 9.0 file and report the file's version in the
            // exception; at 9.1 the same file is accepted.
            controller.AppVersion = new Version(2, 0);
            var refused = Assert.Throws<FileVersionTooHighException>(() => controller.ImportScenes(path, 3));
            Assert.Equal(new Version(9, 0), refused.FileVersion);

            controller.AppVersion = new Version(9, 1);
            // ImportScenes puts scene 1 from the file into slot 3, with both its name and its
            // source.
            Assert.Equal(FailReason.Success, controller.ImportScenes(path, 3).Reason);
            Assert.Equal("City", controller.DeviceData.Auth.Single(s => s.No == 3).Name);
            Assert.Equal(LineInSourceType.SPDIF, controller.DeviceData.Auth.Single(s => s.No == 3).Source);
            File.Delete(path);
        }

        [Fact]
        public void SceneStartsWithTheSourcePairedToIt()
        {
            var context = Connection.Connect("M1212-8");
            var controller = context.Controller;
            // The slot is saved first, because an unsaved slot refuses SetSceneSource, as tested
            // above.
            controller.SaveScene(4, "Night");

            Assert.Equal(FailReason.Success, controller.SetSceneSource(4, LineInSourceType.BT).Reason);
            Assert.Equal(LineInSourceType.BT, controller.DeviceData.Auth.Single(s => s.No == 4).Source);

            // The pairing must survive a reconnect, and loading scene 4 makes its source the
            // device's DefaultLineIn.
            var again = Connection.Connect("M1212-8");
            Assert.Equal(LineInSourceType.BT, again.ActiveDeviceData.Auth.Single(s => s.No == 4).Source);
            again.Controller.LoadScene(4);
            Assert.Equal(LineInSourceType.BT, ((DeviceData)again.ActiveDeviceData).DefaultLineIn);
        }
        /// <summary>
        /// The manufacturer records are expected right after a parameter block of the given size,
        /// 8192 bytes for M1212-12.
        /// </summary>
        [Theory]
        [InlineData("M1212-12", 8192)]
        public void ManufacturerExportHoldsBlockAndRecordsWhereTheViewReadsThem(string model, int blockSize)
        {
            var context = Connection.Connect(model);
            var setting = new ManufactureSetting(context.ActiveDeviceData.DataDescription)
            {
                CustomerCode = "AB12",
                CustomerIdLow = 0x34,
                CustomerIdHigh = 0x12,
                CustomerModel = "CarDSP-X",
                HardwareModel = "HW7",
                OutputCount = 12,
                BTDefaultVol = 20,
                EnableShowLessEQ = true,
                EnableConfigInputTypeByUser = 1,
                RawNoiseLevel = -85,
                TemperatureSensor = true,
                TemperatureLimit = 0x0155,
                OTGSupportCharge = true,
            };
            // In the second record these settings show up as one byte per input type from +4: 0,
            // then 0xFF for the unused type 1, then 5 for type 2.
            setting.inputTypeSettings[1].Used = false;
            setting.inputTypeSettings[2].Position = 5;

            // The export returns its blocks as a List of byte arrays in Value. Joined together,
            // they must be the parameter block plus 0x100 bytes, here 8192 + 256 = 8448, and the
            // offsets below read four records of 0x40 bytes.
            var export = context.Controller.ExportManufactor(setting);
            Assert.Equal(FailReason.Success, export.Reason);
            var buffer = ((List<byte[]>)export.Value).SelectMany(b => b).ToArray();
            Assert.Equal(blockSize + 0x100, buffer.Length);

            // First record: code in 8 bytes at +4, id low and high at +12 and +13, customer model
            // in 12 bytes at +14, hardware model in 8 bytes at +26, then output count, BT volume
            // and the two flags at +56.
            int offset = blockSize;
            Assert.Equal("AB12", ByteArrayUtil.GetString(buffer, offset + 4, 8));
            Assert.Equal(0x34, buffer[offset + 12]);
            Assert.Equal(0x12, buffer[offset + 13]);
            Assert.Equal("CarDSP-X", ByteArrayUtil.GetString(buffer, offset + 14, 12));
            Assert.Equal("HW7", ByteArrayUtil.GetString(buffer, offset + 26, 8));
            Assert.Equal(new byte[] { 12, 20, 1, 1 }, buffer.Skip(offset + 56).Take(4));
            offset += 0x40;
            Assert.Equal(new byte[] { 0, 0xFF, 5 }, buffer.Skip(offset + 4).Take(3));
            offset += 0x40;
            // The third record stores the noise level as a positive byte, so -85 is read back as
            // 85 and negated.
            Assert.Equal(-85, -buffer[offset + 4]);
            offset += 0x40;
            // The fourth record holds the sensor flag at +4, a zero at +5, the limit as a ushort
            // at +6 and the charge flag at +8.
            Assert.Equal(1, buffer[offset + 4]);
            Assert.Equal(0, buffer[offset + 5]);
            Assert.Equal(0x0155, ByteArrayUtil.GetUShort(buffer, offset + 6, true));
            Assert.Equal(1, buffer[offset + 8]);
        }

        [Fact]
        public void WrittenManufacturerSettingIsExportedAndDescribesTheDeviceAfterAReconnect()
        {
            var context = Connection.Connect("CH16-16");
            var setting = new ManufactureSetting(context.ActiveDeviceData.DataDescription)
            {
                CustomerCode = "ZZ9",
                CustomerIdLow = 7,
                CustomerModel = "Road-4",
                RawNoiseLevel = -80,
                OTGSupportCharge = true,
                BTDefaultVol = 20,
                EnableShowLessEQ = true,
                EnableConfigInputTypeByUser = 1,
            };
            // WriteManufactorSetting writes to the device, while ExportManufactor only builds
            // bytes, whose first block is checked for the code at byte 4.
            Assert.Equal(FailReason.Success, context.Controller.WriteManufactorSetting(setting).Reason);

            var block = ((List<byte[]>)context.Controller.ExportManufactor(setting).Value)[0];
            Assert.Equal("ZZ9", ByteArrayUtil.GetString(block, 4, 8));
            // A new connection rebuilds DataDescription from the device, so the written setting
            // must come back as how the device describes itself: the code as CustomerPrefix and
            // the id low byte as CustomerId.
            var data = Connection.Connect("CH16-16").ActiveDeviceData;
            var description = data.DataDescription;
            Assert.Equal(("ZZ9", 7, "Road-4", -80, true),
                (description.CustomerPrefix, description.CustomerId, description.CustomerModel, description.RawNoiseLevel, description.OTGSupportCharge));
            Assert.Equal((20, true, 1), (data.BTDefaultVol, description.EnableShowLessEQ, description.EnableConfigInputTypeByUser));
        }

        [Fact]
        public void FirmwareVerifiesByReadingBack()
        {
            var context = Connection.Connect("M1212-12");
            // The fixed seed makes the image repeatable. The expected progress 40, 80, 100 fits
            // writes of 4096-byte steps over 0x2800 = 10240 bytes: 4096, 8192, then 10240.
            var image = new byte[0x2800];
            new Random(7).NextBytes(image);
            var progress = new List<int>();

            Assert.Equal(FailReason.Success, context.Controller.WriteFirmware(image, 0x10000, progress.Add).Reason);
            Assert.Equal(new[] { 40, 80, 100 }, progress);
            Assert.Equal(FailReason.Success, context.Controller.VerifyFirmware(image, 0x10000).Reason);

            // Flipping one byte of the image must make the read-back compare fail with
            // VerifyFailed.
            image[0x1801] ^= 0xFF;
            Assert.Equal(FailReason.VerifyFailed, context.Controller.VerifyFirmware(image, 0x10000).Reason);
        }

        [Fact]
        public void DisconnectedDeviceIsNotWritten()
        {
            var context = Connection.Connect("M1212-12");
            // After the device is closed, writes return NotConnected instead of throwing, even
            // with a null progress callback.
            context.ActiveDevice.Close();

            Assert.Equal(FailReason.NotConnected, context.Controller.WriteFirmware(new byte[16], 0, null).Reason);
            Assert.Equal(FailReason.NotConnected, context.Controller.SaveScene(1, "x").Reason);
        }
    }
}
