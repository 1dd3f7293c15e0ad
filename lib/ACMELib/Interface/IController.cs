/*
 * Lists every device operation the views use. Each one reports its outcome as an ErrorEventArgs,
 * whose Value carries any data that was read. The implementation here, DeviceController, keeps a
 * DeviceData model in step with what it reads and writes, and ReScan rebuilds the connection
 * through the context.
 */
using System;
using ACME.Base;
using ACME.Rex;
using ACME.UIBase.Setting;

namespace ACME.Interface
{
    /// <summary>
    /// Every device operation of the program; each goes through the device SDK.
    /// </summary>
    public interface IController
    {
        IContext Context { get; }

        IDeviceSDK SDK { get; }

        IAudioDevice Device { get; }

        IDeviceData DeviceData { get; }

        ErrorEventArgs ReadAllData();

        ErrorEventArgs WriteChannel(IOutputChannelData channel);

        ErrorEventArgs WriteSettings();

        ErrorEventArgs ReadDelays();

        ErrorEventArgs LoadScene(uint no);

        ErrorEventArgs SaveScene(uint no, string name);

        ErrorEventArgs SaveToDefaultScenario(int no);

        ErrorEventArgs SetSceneSource(uint no, LineInSourceType source);

        ErrorEventArgs ResetChannel(uint channelNo);

        ErrorEventArgs ResetAllChannels();

        ErrorEventArgs ExportScenes(string path, uint? no);

        ErrorEventArgs ImportScenes(string path, uint? no);

        ErrorEventArgs WriteManufactorSetting(ManufactureSetting setting);

        ErrorEventArgs ExportManufactor(ManufactureSetting setting);

        ErrorEventArgs DownloadManufactor(byte[] block);

        ErrorEventArgs EnterResetFactoryMode();

        /// <summary>
        /// progress receives the percentage written after each block.
        /// </summary>
        ErrorEventArgs WriteFirmware(byte[] image, int address, Action<int> progress);

        ErrorEventArgs VerifyFirmware(byte[] image, int address);

        ConnectDeviceResult ReScan();
    }
}
