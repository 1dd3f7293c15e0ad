/*
 * Implements IController over an IDeviceSDK and keeps a single DeviceData that the views bind to.
 * Reads parse the device's JSON settings and scene blocks into that model through
 * DeviceData.LoadSettings. Writes serialize the whole model, so writing one channel resends all
 * the settings. Scene files, the 0x40-byte manufacturer records and firmware flashing go through
 * the same SDK. Most operations return NotConnected without touching the device, but the reset
 * operations change the model before WriteSettings runs that check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using ACME.Base;
using ACME.Data;
using ACME.Interface;
using ACME.UIBase.Setting;
using ErrorEventArgs = ACME.Base.ErrorEventArgs;

namespace ACME.Rex
{
    /// <summary>
    /// The controller of one device, or of a model's offline data when no device is connected.
    /// The device keeps its settings whole, so every write sends all of them.
    /// </summary>
    public class DeviceController : IController
    {
        /// <summary>
        /// Firmware is written to flash 4096 bytes per UpgradeWrite call.
        /// </summary>
        public const int FirmwareBlockSize = 0x1000;

        /// <summary>
        /// Four 64-byte records fill the first 256 bytes of the manufacturer block.
        /// </summary>
        public const int RecordSize = 0x40;

        /// <summary>
        /// Later calls change this model's contents in place rather than replacing it, so views can
        /// keep holding DeviceData.
        /// </summary>
        private readonly DeviceData data;

        /// <summary>
        /// Kept so the resets can rebuild factory channels with the same number of bands.
        /// </summary>
        private readonly int eqCount;

        public DeviceController(IContext context, IDeviceSDK sdk, IAudioDevice device, IAudioAttribute description, int eqCount)
        {
            Context = context;
            SDK = sdk;
            Device = device;
            this.eqCount = eqCount;
            // The model holds factory values until ReadAllData loads the device's own settings.
            data = Data.DeviceData.CreateDefault(description, eqCount);
            // Falls back to 1.0 when there is no entry assembly or it has no version.
            AppVersion = Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(1, 0);
        }

        public IContext Context { get; private set; }

        public IDeviceSDK SDK { get; private set; }

        public IAudioDevice Device { get; private set; }

        public IDeviceData DeviceData
        {
            get { return data; }
        }

        /// <summary>The version written into scene files; a file from a newer version is refused.</summary>
        public Version AppVersion { get; set; }

        private bool Connected
        {
            // Needs both a device object and a live link, so a controller built without a device
            // is never connected.
            get { return Device != null && Device.ActualConnected; }
        }

        private static ErrorEventArgs Success(object value = null)
        {
            return new ErrorEventArgs(FailReason.Success, value);
        }

        #region Settings and scenes

        public ErrorEventArgs ReadAllData()
        {
            if (!Connected)
            {
                return new ErrorEventArgs(FailReason.NotConnected);
            }
            var read = SDK.ReadSettings(Device);
            if (read.Reason != FailReason.Success)
            {
                return read;
            }
            // An empty store means the device still holds its factory settings, so the model keeps
            // its defaults.
            var stored = Data.DeviceData.ReadSettings((byte[])read.Value);
            if (stored != null)
            {
                data.LoadSettings(stored);
            }
            // The BT default volume is a factory field: byte 57 of the manufacturer block's first record.
            var manufacturer = SDK.ReadManufacturer(Device);
            // A failed manufacturer read does not fail ReadAllData, and the volume keeps its
            // previous value.
            if (manufacturer.Reason == FailReason.Success)
            {
                data.BTDefaultVol = ((byte[])manufacturer.Value)[57];
            }
            // Reads each scene with its own SDK call. An unsaved scene gets an empty name, no
            // password and LineInput1. Every scene is locked again, and only the scene matching
            // the just-loaded CurrentScene is marked current, so CurrentScene 3 marks scene 3
            // alone.
            foreach (var scene in data.Auth)
            {
                var sceneSettings = StoredScene(scene.No);
                scene.Name = sceneSettings?.Name ?? "";
                scene.Password = sceneSettings?.Password;
                scene.Source = sceneSettings?.DefaultLineIn ?? LineInSourceType.LineInput1;
                scene.IsUnLock = false;
                scene.IsCurrent = scene.No == data.CurrentScene;
            }
            // Value is the model itself.
            return Success(data);
        }

        /// <summary>
        /// The settings saved in scene no, null when it was never saved or cannot be read.
        /// </summary>
        private DeviceSettings StoredScene(uint no)
        {
            var read = SDK.ReadScene(Device, no);
            // A read failure and an empty scene both come back as null, so callers cannot tell
            // them apart.
            return read.Reason == FailReason.Success ? Data.DeviceData.ReadSettings((byte[])read.Value) : null;
        }

        public ErrorEventArgs WriteSettings()
        {
            if (!Connected)
            {
                return new ErrorEventArgs(FailReason.NotConnected);
            }
            // The current settings are sent with no name and no password.
            return SDK.WriteSettings(Device, data.SaveSettings(null, null));
        }

        public ErrorEventArgs WriteChannel(IOutputChannelData channel)
        {
            // Sends the full settings, which include this channel's values.
            return WriteSettings();
        }

        public ErrorEventArgs ReadDelays()
        {
            if (!Connected)
            {
                return new ErrorEventArgs(FailReason.NotConnected);
            }
            // Takes only the Delay of each matching channel and ignores every other stored value.
            var read = SDK.ReadSettings(Device);
            var stored = read.Reason == FailReason.Success ? Data.DeviceData.ReadSettings((byte[])read.Value) : null;
            if (stored != null)
            {
                foreach (var output in stored.Outputs)
                {
                    var channel = data.Outputs.FirstOrDefault(c => c.OutputChannelNo == output.OutputChannelNo);
                    if (channel != null)
                    {
                        channel.Delay = output.Delay;
                    }
                }
            }
            // Returns the SDK's read result, so success does not mean any delay changed.
            return read;
        }

        public ErrorEventArgs LoadScene(uint no)
        {
            if (!Connected)
            {
                return new ErrorEventArgs(FailReason.NotConnected);
            }
            // A scene that was never saved gives InvalidData and leaves the model and the current
            // scene as they were.
            var stored = StoredScene(no);
            if (stored == null)
            {
                return new ErrorEventArgs(FailReason.InvalidData);
            }
            // The scene is copied into the model and then written as the current settings. The
            // model and the IsCurrent flags have already changed if that write then fails.
            data.LoadSettings(stored);
            // Set after LoadSettings, which copies the scene's own stored CurrentScene and would
            // otherwise leave that value.
            data.CurrentScene = no;
            foreach (var scene in data.Auth)
            {
                scene.IsCurrent = scene.No == no;
            }
            return WriteSettings();
        }

        public ErrorEventArgs SaveScene(uint no, string name)
        {
            if (!Connected)
            {
                return new ErrorEventArgs(FailReason.NotConnected);
            }
            // First throws InvalidOperationException for a number outside the scene list.
            var scene = data.Auth.First(s => s.No == no);
            // The whole current model is stored under the new name, and the scene keeps its
            // existing password.
            var result = SDK.WriteScene(Device, no, data.SaveSettings(name, scene.Password));
            if (result.Reason == FailReason.Success)
            {
                scene.Name = name;
                // A saved scene starts with the model's DefaultLineIn.
                scene.Source = data.DefaultLineIn;
            }
            return result;
        }

        public ErrorEventArgs SaveToDefaultScenario(int no)
        {
            // Saves the current model over scene no again under its existing name, and a number
            // with no matching scene throws.
            return SaveScene((uint)no, data.Auth.First(s => s.No == no).Name);
        }

        /// <summary>
        /// Sets the input a saved scene starts with.
        /// </summary>
        public ErrorEventArgs SetSceneSource(uint no, LineInSourceType source)
        {
            if (!Connected)
            {
                return new ErrorEventArgs(FailReason.NotConnected);
            }
            // Only the scene's DefaultLineIn changes, and the rest of its stored settings are
            // written back as they were read.
            var stored = StoredScene(no);
            if (stored == null)
            {
                return new ErrorEventArgs(FailReason.InvalidData);
            }
            stored.DefaultLineIn = source;
            var result = SDK.WriteScene(Device, no, JsonSerializer.SerializeToUtf8Bytes(stored));
            if (result.Reason == FailReason.Success)
            {
                data.Auth.First(s => s.No == no).Source = source;
            }
            return result;
        }

        public ErrorEventArgs ResetChannel(uint channelNo)
        {
            // Builds a full factory model just to take one channel's defaults. Assign also
            // restores the name, type, mute, phase and fine-tune, so channel 2 goes back to "CH3".
            var factory = Data.DeviceData.CreateDefault(data.DataDescription, eqCount);
            data.Outputs.First(c => c.OutputChannelNo == channelNo).Assign(factory.Outputs.First(c => c.OutputChannelNo == channelNo));
            // The reset stays in the model while offline, and WriteSettings then reports
            // NotConnected.
            return WriteSettings();
        }

        public ErrorEventArgs ResetAllChannels()
        {
            var factory = Data.DeviceData.CreateDefault(data.DataDescription, eqCount);
            foreach (var channel in data.Outputs)
            {
                channel.Assign(factory.Outputs.First(c => c.OutputChannelNo == channel.OutputChannelNo));
            }
            return WriteSettings();
        }

        /// <summary>
        /// Writes scene no, or every saved scene for null, to a scene file.
        /// </summary>
        public ErrorEventArgs ExportScenes(string path, uint? no)
        {
            if (!Connected)
            {
                return new ErrorEventArgs(FailReason.NotConnected);
            }
            // The file records the program version so that ImportScenes can refuse files written
            // by newer versions.
            var file = new SceneFile { Version = AppVersion.ToString() };
            // null takes every scene, and a number takes only that scene. Unsaved scenes are
            // skipped, so Value can be smaller than the count asked for, such as 0 for a scene
            // that was never saved.
            foreach (var scene in data.Auth.Where(s => no == null || s.No == no))
            {
                var stored = StoredScene(scene.No);
                if (stored != null)
                {
                    file.Scenes.Add(new SceneEntry { No = scene.No, Settings = stored });
                }
            }
            // File errors surface as exceptions rather than as a FailReason.
            File.WriteAllBytes(path, JsonSerializer.SerializeToUtf8Bytes(file));
            return Success(file.Scenes.Count);
        }

        /// <summary>
        /// Reads a scene file into the device: every scene to its own number for null, else the file's scene
        /// of that number (or its first) into scene no.
        /// </summary>
        public ErrorEventArgs ImportScenes(string path, uint? no)
        {
            // The version check comes before the connection check, so a newer file throws even
            // offline. Read errors, bad JSON and a malformed version string also throw.
            var file = JsonSerializer.Deserialize<SceneFile>(File.ReadAllBytes(path));
            var fileVersion = Version.Parse(file.Version);
            if (fileVersion > AppVersion)
            {
                throw new FileVersionTooHighException(fileVersion, AppVersion);
            }
            if (!Connected)
            {
                return new ErrorEventArgs(FailReason.NotConnected);
            }
            // With a number, the file's scene of that number is preferred, otherwise its first
            // scene. For example, a file holding scenes 2 and 5 puts its scene 2 into scene 3 when
            // imported into 3, and its scene 5 into scene 5 when imported into 5. An empty file
            // gives no entries.
            var entries = no == null
                ? file.Scenes
                : file.Scenes.Where(s => s.No == no).Concat(file.Scenes).Take(1).Select(s => new SceneEntry { No = no.Value, Settings = s.Settings }).ToList();
            foreach (var entry in entries)
            {
                // Entries numbered outside the device's scenes are skipped without an error.
                var scene = data.Auth.FirstOrDefault(s => s.No == entry.No);
                if (scene == null)
                {
                    continue;
                }
                var result = SDK.WriteScene(Device, entry.No, JsonSerializer.SerializeToUtf8Bytes(entry.Settings));
                // The first failed write stops the import, and the scenes written before it stay
                // written.
                if (result.Reason != FailReason.Success)
                {
                    return result;
                }
                scene.Name = entry.Settings.Name ?? "";
                scene.Password = entry.Settings.Password;
                scene.Source = entry.Settings.DefaultLineIn;
            }
            // Value counts every entry considered, including the skipped ones.
            return Success(entries.Count);
        }

        #endregion

        #region Manufacturer settings

        /// <summary>
        /// The four 0x40-byte records of the factory settings, in the layout the manufacturer view reads back.
        /// </summary>
        public static byte[][] ManufacturerRecords(ManufactureSetting setting)
        {
            var records = new byte[4][];
            for (int i = 0; i < records.Length; i++)
            {
                records[i] = new byte[RecordSize];
            }
            var ids = records[0];
            // Record 0 puts the customer code at byte 4 (8 bytes) and the id's low and high bytes
            // at 12 and 13. The customer model is at byte 14 (12 bytes), the hardware model at
            // byte 26 (8 bytes), and single-byte flags follow at 56 to 59. Bytes 0 to 3 of every
            // record stay zero.
            ByteArrayUtil.SetString(ids, 4, 8, setting.CustomerCode);
            ids[12] = setting.CustomerIdLow;
            ids[13] = setting.CustomerIdHigh;
            ByteArrayUtil.SetString(ids, 14, 12, setting.CustomerModel);
            ByteArrayUtil.SetString(ids, 26, 8, setting.HardwareModel);
            ids[56] = setting.OutputCount;
            // This is the byte ReadAllData reads the BT default volume from.
            ids[57] = setting.BTDefaultVol;
            ids[58] = (byte)(setting.EnableShowLessEQ ? 1 : 0);
            ids[59] = setting.EnableConfigInputTypeByUser;
            // Record 1 holds one byte per input from byte 4 onward, so up to 60 inputs fit in
            // bytes 4 to 63.
            for (int i = 0; i < setting.inputTypeSettings.Count; i++)
            {
                var input = setting.inputTypeSettings[i];
                // A Position of -1 casts to 0xFF, the same byte as an unused input.
                records[1][4 + i] = input.Used ? (byte)input.Position : (byte)0xFF;
            }
            // The noise level is stored negated in one byte, so -70 is written as 70, while a
            // positive level wraps, so 5 gives 0xFB.
            records[2][4] = (byte)-setting.RawNoiseLevel;
            var sensors = records[3];
            sensors[4] = (byte)(setting.TemperatureSensor ? 1 : 0);
            sensors[5] = (byte)(setting.VoltageSensor ? 1 : 0);
            // The limit is stored big-endian in bytes 6 and 7, so 85 gives 0x00, 0x55.
            ByteArrayUtil.SetUShort(sensors, 6, setting.TemperatureLimit, true);
            sensors[8] = (byte)(setting.OTGSupportCharge ? 1 : 0);
            return records;
        }

        /// <summary>
        /// Writes the records at the head of the device's manufacturer block and takes them into the description.
        /// </summary>
        public ErrorEventArgs WriteManufactorSetting(ManufactureSetting setting)
        {
            // The block is read first so everything past the first 256 bytes is written back
            // unchanged. A block shorter than 256 bytes makes CopyTo throw.
            var read = Connected ? SDK.ReadManufacturer(Device) : new ErrorEventArgs(FailReason.NotConnected);
            if (read.Reason != FailReason.Success)
            {
                return read;
            }
            var block = (byte[])read.Value;
            var offset = 0;
            foreach (var record in ManufacturerRecords(setting))
            {
                record.CopyTo(block, offset);
                offset += record.Length;
            }
            var result = SDK.WriteManufacturer(Device, block);
            if (result.Reason == FailReason.Success)
            {
                // The description is updated only after the device accepts the block. Out78 is
                // taken into the description, although the records have no byte for it.
                var description = data.DataDescription;
                description.CustomerPrefix = setting.CustomerCode;
                description.CustomerIdHigh = setting.CustomerIdHigh;
                description.CustomerIdLow = setting.CustomerIdLow;
                description.CustomerModel = setting.CustomerModel;
                description.HardwareModel = setting.HardwareModel;
                description.EnableShowLessEQ = setting.EnableShowLessEQ;
                description.EnableConfigInputTypeByUser = setting.EnableConfigInputTypeByUser;
                description.RawNoiseLevel = setting.RawNoiseLevel;
                description.TemperatureSensor = setting.TemperatureSensor;
                description.VoltageSensor = setting.VoltageSensor;
                description.TemperatureLimit = setting.TemperatureLimit;
                description.OTGSupportCharge = setting.OTGSupportCharge;
                description.Out78 = setting.Out78;
                data.BTDefaultVol = setting.BTDefaultVol;
            }
            return result;
        }

        /// <summary>
        /// Value: the device's manufacturer block followed by the four records of the setting.
        /// </summary>
        public ErrorEventArgs ExportManufactor(ManufactureSetting setting)
        {
            var read = Connected ? SDK.ReadManufacturer(Device) : new ErrorEventArgs(FailReason.NotConnected);
            if (read.Reason != FailReason.Success)
            {
                return read;
            }
            // Value is a List<byte[]> of five arrays: the device's current block, then the four
            // records built from the setting, which are not written.
            var blocks = new List<byte[]> { (byte[])read.Value };
            blocks.AddRange(ManufacturerRecords(setting));
            return Success(blocks);
        }

        public ErrorEventArgs DownloadManufactor(byte[] block)
        {
            // The caller's block replaces the device's manufacturer block as it was given.
            return Connected ? SDK.WriteManufacturer(Device, block) : new ErrorEventArgs(FailReason.NotConnected);
        }

        public ErrorEventArgs EnterResetFactoryMode()
        {
            var result = Connected ? SDK.ResetFactory(Device) : new ErrorEventArgs(FailReason.NotConnected);
            if (result.Reason != FailReason.Success)
            {
                return result;
            }
            // The model goes back to factory values before the read-back, so any settings the
            // reset leaves empty read back as defaults rather than as old values. CurrentScene
            // also becomes 0.
            data.LoadSettings(Data.DeviceData.CreateDefault(data.DataDescription, eqCount).Settings(null, null));
            return ReadAllData();
        }

        #endregion

        #region Firmware

        /// <summary>
        /// Writes an image to flash in blocks, reporting the percentage written after each.
        /// </summary>
        public ErrorEventArgs WriteFirmware(byte[] image, int address, Action<int> progress)
        {
            if (!Connected)
            {
                return new ErrorEventArgs(FailReason.NotConnected);
            }
            // Each block goes to address plus offset, and the last block may be shorter. A
            // 10000-byte image writes 4096, 4096 and 1808 bytes and reports 40, 81 and 100. An
            // empty image writes nothing and succeeds.
            for (int offset = 0; offset < image.Length; offset += FirmwareBlockSize)
            {
                var block = image.Skip(offset).Take(FirmwareBlockSize).ToArray();
                var result = SDK.UpgradeWrite(Device, address + offset, block);
                if (result.Reason != FailReason.Success)
                {
                    // A failed block stops the write, and the blocks written before it stay in
                    // flash.
                    return result;
                }
                progress?.Invoke((offset + block.Length) * 100 / image.Length);
            }
            return Success();
        }

        /// <summary>
        /// Reads the flash back and compares it with the image.
        /// </summary>
        public ErrorEventArgs VerifyFirmware(byte[] image, int address)
        {
            // Reads back the whole image length in one call from the same address.
            var read = Connected ? SDK.UpgradeRead(Device, address, image.Length) : new ErrorEventArgs(FailReason.NotConnected);
            if (read.Reason != FailReason.Success)
            {
                return read;
            }
            // Any difference in length or in a byte gives VerifyFailed.
            return ((byte[])read.Value).SequenceEqual(image) ? Success() : new ErrorEventArgs(FailReason.VerifyFailed);
        }

        public ConnectDeviceResult ReScan()
        {
            // The current device is closed before the context is asked to connect again with no
            // model name.
            Device?.Close();
            return Context.ConstructContext(true, null);
        }

        #endregion

        /// <summary>
        /// The JSON shape of a scene file: the version of the program that wrote it, and its
        /// numbered scenes.
        /// </summary>
        private class SceneFile
        {
            public string Version { get; set; }

            public List<SceneEntry> Scenes { get; set; } = new List<SceneEntry>();
        }

        private class SceneEntry
        {
            public uint No { get; set; }

            public DeviceSettings Settings { get; set; }
        }
    }
}
