using ACME.Device;
using ACME.Rex;
using ACME.ViewModel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ElriFen.Tests
{
    /// <summary>
    /// Connects the program's context to the device stand-in, as the program does at start.
    /// </summary>
    internal static class Connection
    {
        public static ACMESimpleContext680 Connect(string model, ISyncConfig config = null)
        {
            SimulatedDevices.Attached = true;
            SimulatedDevices.AttachedModel = model;
            var vm = new MainViewModel { SyncLogicConfig = config };
            var context = new ACMESimpleContext680(new ContextSetting()) { TopViewModel = vm };
            vm.Context = context;
            config?.SetConfig(vm);
            context.InitContext(false);
            Assert.Equal(ConnectDeviceResult.Success, context.ConstructContext(true, null));
            return context;
        }

        /// <summary>
        /// Connects after putting the device back to its factory settings, for checks that start from the defaults.
        /// </summary>
        public static MainViewModel ConnectAtFactorySettings(string model = "M1212-8")
        {
            var vm = (MainViewModel)Connect(model).TopViewModel;
            vm.Context.Controller.EnterResetFactoryMode();
            vm.ResetCurrentChannel();
            return vm;
        }
    }
}
