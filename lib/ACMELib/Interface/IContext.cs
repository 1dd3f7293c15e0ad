using System;
using ACME.Base;
using ACME.Rex;

namespace ACME.Interface
{
    /// <summary>
    /// The connection the program works on: the device, its data, its controller and the top view model.
    /// </summary>
    public interface IContext
    {
        ContextSetting Setting { get; }

        object TopViewModel { get; set; }

        IAudioDevice ActiveDevice { get; }

        IDeviceData ActiveDeviceData { get; }

        IController Controller { get; }

        Type MainFormType { get; set; }

        Type PairSyncSettingFromType { get; set; }

        Type AllSyncSettingFromType { get; set; }

        void InitContext(bool reset);

        ConnectDeviceResult ConstructContext(bool connect, string modelName);

        /// <summary>
        /// Raised after every connect, once the controller and the device data are the new ones.
        /// </summary>
        event EventHandler Connected;

        void ShowToast(string message, MessageBoxType type);
    }
}
