// Stands in for the DSP SDK: answers every device call from the simulated device's memory.
using System;
using System.Linq;
using ACME.Base;
using ACME.Data;
using ACME.Interface;
using ACME.Rex;

namespace ACME.Device
{
    public abstract class SimulatedSDK : IDeviceSDK
    {
        protected abstract int ProductId { get; }

        protected abstract int ManufacturerSize { get; }

        protected abstract InputType[] Inputs { get; }

        public abstract string[] Models { get; }

        public IAudioDevice[] FindDevices()
        {
            if (!SimulatedDevices.Attached || !Models.Contains(SimulatedDevices.AttachedModel))
            {
                return new IAudioDevice[0];
            }
            var device = SimulatedDevices.Get(SimulatedDevices.AttachedModel, ProductId, ManufacturerSize);
            device.ActualConnected = true;
            return new IAudioDevice[] { device };
        }

        public IAudioAttribute ModelDescription(string model)
        {
            int outputs = int.Parse(model.Substring(model.LastIndexOf('-') + 1));
            return new AudioAttribute
            {
                DevClass = GetType(),
                MajorModelString = model,
                MCUVersion = "1.20.3",
                Protocol = "6.6",
                BTVersion = "5.0",
                SerialNo = model + "-0001",
                DataEnable = true,
                GainOutCount = outputs,
                GainInCount = Inputs.Length,
                InputTypes = Inputs,
                Features = new[] { "Check_SupportV15" },
                CustomerModel = model,
                RawNoiseLevel = -91,
            };
        }

        /// <summary>
        /// The model's description with the customer, hardware, show-less-EQ, input-config and sensor fields of the
        /// manufacturer block, read at the offsets of its records; a field never written keeps the model's default.
        /// </summary>
        public IAudioAttribute ReadDescription(IAudioDevice device)
        {
            var description = ModelDescription(device.Model);
            var block = ((SimulatedDevice)device).Manufacturer;
            int noise = 2 * DeviceController.RecordSize + 4, sensors = 3 * DeviceController.RecordSize + 4;
            description.CustomerPrefix = ByteArrayUtil.GetString(block, 4, 8);
            description.CustomerIdLow = block[12];
            description.CustomerIdHigh = block[13];
            if (block[14] != 0)
            {
                description.CustomerModel = ByteArrayUtil.GetString(block, 14, 12);
            }
            description.HardwareModel = ByteArrayUtil.GetString(block, 26, 8);
            description.EnableShowLessEQ = block[58] == 1;
            description.EnableConfigInputTypeByUser = block[59];
            if (block[noise] != 0)
            {
                description.RawNoiseLevel = -block[noise];
            }
            description.TemperatureSensor = block[sensors] == 1;
            description.VoltageSensor = block[sensors + 1] == 1;
            description.TemperatureLimit = ByteArrayUtil.GetUShort(block, sensors + 2, true);
            description.OTGSupportCharge = block[sensors + 4] == 1;
            return description;
        }

        protected static ErrorEventArgs Answer(IAudioDevice device, Func<SimulatedDevice, object> call)
        {
            var simulated = device as SimulatedDevice;
            if (simulated == null || !simulated.ActualConnected)
            {
                return new ErrorEventArgs(FailReason.NotConnected);
            }
            return new ErrorEventArgs(FailReason.Success, call(simulated));
        }

        public ErrorEventArgs ReadSettings(IAudioDevice device)
        {
            return Answer(device, d => d.Settings.ToArray());
        }

        public ErrorEventArgs WriteSettings(IAudioDevice device, byte[] settings)
        {
            return Answer(device, d => d.Settings = settings.ToArray());
        }

        public ErrorEventArgs ReadScene(IAudioDevice device, uint no)
        {
            return Answer(device, d => d.Scenes.TryGetValue(no, out var scene) ? scene.ToArray() : new byte[0]);
        }

        public ErrorEventArgs WriteScene(IAudioDevice device, uint no, byte[] settings)
        {
            return Answer(device, d => d.Scenes[no] = settings.ToArray());
        }

        public ErrorEventArgs ReadManufacturer(IAudioDevice device)
        {
            return Answer(device, d => d.Manufacturer.ToArray());
        }

        public ErrorEventArgs WriteManufacturer(IAudioDevice device, byte[] block)
        {
            var simulated = device as SimulatedDevice;
            if (simulated != null && block.Length != simulated.Manufacturer.Length)
            {
                return new ErrorEventArgs(FailReason.InvalidData);
            }
            return Answer(device, d => d.Manufacturer = block.ToArray());
        }

        public ErrorEventArgs ResetFactory(IAudioDevice device)
        {
            return Answer(device, d =>
            {
                d.Settings = new byte[0];
                d.Scenes.Clear();
                return null;
            });
        }

        public ErrorEventArgs SetRawNoiseLevel(IAudioDevice device, int level)
        {
            return Answer(device, d => d.Manufacturer[2 * DeviceController.RecordSize + 4] = (byte)-level);
        }

        public ErrorEventArgs UpgradeWrite(IAudioDevice device, int address, byte[] data)
        {
            if (address < 0 || address + data.Length > SimulatedDevice.FlashSize)
            {
                return new ErrorEventArgs(FailReason.InvalidData);
            }
            return Answer(device, d =>
            {
                data.CopyTo(d.Flash, address);
                return null;
            });
        }

        public ErrorEventArgs UpgradeRead(IAudioDevice device, int address, int length)
        {
            if (address < 0 || length < 0 || address + length > SimulatedDevice.FlashSize)
            {
                return new ErrorEventArgs(FailReason.InvalidData);
            }
            return Answer(device, d => d.Flash.Skip(address).Take(length).ToArray());
        }

        /// <summary>
        /// A rebooting unit drops off the bus until it is found again.
        /// </summary>
        public ErrorEventArgs UpgradeReboot(IAudioDevice device)
        {
            return Answer(device, d =>
            {
                d.Close();
                return null;
            });
        }
    }

    /// <summary>
    /// The 12-channel family: an 8 KiB manufacturer block and a sub-MCU.
    /// </summary>
    public class M1212SDK : SimulatedSDK
    {
        public const string SubMCUVersion = "1.20";

        protected override int ProductId
        {
            get { return 0x5750; }
        }

        protected override int ManufacturerSize
        {
            get { return 0x2000; }
        }

        protected override InputType[] Inputs
        {
            get { return new[] { InputType.HIGH, InputType.AUX, InputType.USB, InputType.SPDIF, InputType.BT }; }
        }

        public override string[] Models
        {
            get { return new[] { "M1212-6", "M1212-8", "M1212-10", "M1212-12" }; }
        }

        /// <summary>
        /// Value: the sub-MCU's version text.
        /// </summary>
        public ErrorEventArgs ReqSubMCUVersion(IAudioDevice device, bool wait)
        {
            return Answer(device, d => SubMCUVersion);
        }
    }

    /// <summary>
    /// The 16-channel family (680): a 4 KiB manufacturer block and card-reader and external inputs.
    /// </summary>
    public class CH16SDK : SimulatedSDK
    {
        protected override int ProductId
        {
            get { return 0x5751; }
        }

        protected override int ManufacturerSize
        {
            get { return 0x1000; }
        }

        protected override InputType[] Inputs
        {
            get
            {
                return new[]
                {
                    InputType.HIGH, InputType.AUX, InputType.USB, InputType.SPDIF, InputType.DR_CARD_READER,
                    InputType.EXT_INPUT_BEGIN, InputType.EXT_INPUT_END, InputType.BT, InputType.BT_AAC,
                };
            }
        }

        public override string[] Models
        {
            get { return new[] { "CH16-16" }; }
        }
    }
}
