using System;
using System.Linq;
using System.Windows;
using ACME.Base;
using ACME.Device;
using ACME.Interface;
using ACME.ViewModel;

namespace ACME.Rex
{
    /// <summary>
    /// The context of the program: connects the first device the SDKs find, or builds a named model's offline data,
    /// and hands the device's output count to the sync configuration after every connect.
    /// </summary>
    public class ACMESimpleContext680 : IContext
    {
        private static readonly IDeviceSDK[] sdks = { new M1212SDK(), new CH16SDK() };

        public ACMESimpleContext680(ContextSetting setting)
        {
            Setting = setting;
        }

        public ContextSetting Setting { get; private set; }

        public object TopViewModel { get; set; }

        public IAudioDevice ActiveDevice { get; private set; }

        public IDeviceData ActiveDeviceData { get; private set; }

        public IController Controller { get; private set; }

        public Type MainFormType { get; set; }

        public Type PairSyncSettingFromType { get; set; }

        public Type AllSyncSettingFromType { get; set; }

        public event EventHandler Connected;

        /// <summary>
        /// The models this build offers: those starting with the setting's model prefix, or all.
        /// </summary>
        public string[] SupportedModels
        {
            get { return sdks.SelectMany(s => s.Models).Where(Supported).ToArray(); }
        }

        private bool Supported(string model)
        {
            return StringUtil.IsNullOrEmpty(Setting.SupportModelPrefix) || model.StartsWith(Setting.SupportModelPrefix);
        }

        /// <summary>
        /// Closes the device in use; keepData keeps its data on the screens until the next connect.
        /// </summary>
        public void InitContext(bool keepData)
        {
            ActiveDevice?.Close();
            ActiveDevice = null;
            if (!keepData)
            {
                Controller = null;
                ActiveDeviceData = null;
            }
        }

        public ConnectDeviceResult ConstructContext(bool connect, string modelName)
        {
            if (connect)
            {
                foreach (var sdk in sdks)
                {
                    var device = sdk.FindDevices().FirstOrDefault(d => Supported(d.Model));
                    if (device != null)
                    {
                        var controller = new DeviceController(this, sdk, device, sdk.ReadDescription(device), Setting.DefaultEQCount);
                        if (controller.ReadAllData().Reason == FailReason.Success)
                        {
                            Activate(controller, device);
                            return ConnectDeviceResult.Success;
                        }
                    }
                }
            }
            if (!StringUtil.IsNullOrEmpty(modelName))
            {
                var model = SupportedModels.Contains(modelName) ? modelName : SupportedModels.First();
                var sdk = sdks.First(s => s.Models.Contains(model));
                Activate(new DeviceController(this, sdk, null, sdk.ModelDescription(model), Setting.DefaultEQCount), null);
            }
            return ConnectDeviceResult.NotFound;
        }

        private void Activate(IController controller, IAudioDevice device)
        {
            var before = ActiveDeviceData;
            Controller = controller;
            ActiveDevice = device;
            ActiveDeviceData = controller.DeviceData;
            var vm = TopViewModel as MainViewModel;
            vm?.SyncLogicConfig?.SetConfigDefault(vm, ActiveDeviceData.OutCount);
            if (vm != null && before != null)
            {
                vm.SyncGroupVM.KeepLinkStates(before);
                vm.SyncGainGroupVM.KeepLinkStates(before);
                vm.SyncDelayGroupVM.KeepLinkStates(before);
            }
            Connected?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Shows a message; a message that names a resource shows that resource's text.
        /// </summary>
        public void ShowToast(string message, MessageBoxType type)
        {
            var image = type == MessageBoxType.Error ? MessageBoxImage.Error : MessageBoxImage.Information;
            new MessageBox(message, "", image, MessageBoxButton.OK, Application.Current?.MainWindow).ShowDialog();
        }
    }
}
