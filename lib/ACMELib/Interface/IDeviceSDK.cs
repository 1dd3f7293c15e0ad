using ACME.Base;

namespace ACME.Interface
{
    /// <summary>
    /// The device protocol: what the program reads from and writes to a DSP.
    /// </summary>
    public interface IDeviceSDK
    {
        string[] Models { get; }

        IAudioDevice[] FindDevices();

        IAudioAttribute ReadDescription(IAudioDevice device);

        IAudioAttribute ModelDescription(string model);

        /// <summary>Value: the current settings, empty while the device holds its factory defaults.</summary>
        ErrorEventArgs ReadSettings(IAudioDevice device);

        ErrorEventArgs WriteSettings(IAudioDevice device, byte[] settings);

        /// <summary>Value: the settings stored in scene no, empty when the scene was never saved.</summary>
        ErrorEventArgs ReadScene(IAudioDevice device, uint no);

        ErrorEventArgs WriteScene(IAudioDevice device, uint no, byte[] settings);

        /// <summary>Value: the manufacturer block.</summary>
        ErrorEventArgs ReadManufacturer(IAudioDevice device);

        ErrorEventArgs WriteManufacturer(IAudioDevice device, byte[] block);

        ErrorEventArgs ResetFactory(IAudioDevice device);

        ErrorEventArgs SetRawNoiseLevel(IAudioDevice device, int level);

        ErrorEventArgs UpgradeWrite(IAudioDevice device, int address, byte[] data);

        /// <summary>Value: the bytes read from flash.</summary>
        ErrorEventArgs UpgradeRead(IAudioDevice device, int address, int length);

        ErrorEventArgs UpgradeReboot(IAudioDevice device);
    }
}
