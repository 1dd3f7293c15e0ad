/*
 * Fills a change-notifying view model when the dialog is shown, then binds the view to it. The
 * program version comes from the entry assembly. The device model, versions, protocol, serial
 * number and noise level come from the device description.
 */
using System.Reflection;
using ACME.Interface;
using PropertyChanged;

namespace ACME.UIBase
{
    /// <summary>
    /// The about dialog: versions of the program and of the device, and the device's noise level.
    /// </summary>
    public class AboutViewBase : DialogViewBase
    {
        public AboutViewModel Vm { get; } = new AboutViewModel();

        public override void InitShow(IContext ctx)
        {
            // Must run first: it sets controller, which the next line reads.
            base.InitShow(ctx);
            var description = controller.DeviceData.DataDescription;
            // GetEntryAssembly can return null, and the null-conditionals then leave
            // ProgramVersion null instead of throwing.
            Vm.ProgramVersion = Assembly.GetEntryAssembly()?.GetName().Version?.ToString();
            Vm.DeviceModel = description.MajorModelString;
            Vm.CustomerModel = description.CustomerModel;
            Vm.DeviceVersion = description.MCUVersion;
            Vm.BTVersion = description.BTVersion;
            Vm.Protocol = description.Protocol;
            Vm.SerialNo = description.SerialNo;
            Vm.RawNoiseLevel = description.RawNoiseLevel;
            // Vm is the same instance on every show, so a later InitShow updates the bound view
            // through property notifications.
            DataContext = Vm;
        }
    }

    /// <summary>
    /// The PropertyChanged library weaves change notification into these auto-properties, so plain
    /// setters update bindings.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class AboutViewModel
    {
        public string ProgramVersion { get; set; }

        public string DeviceModel { get; set; }

        public string CustomerModel { get; set; }

        public string DeviceVersion { get; set; }

        public string BTVersion { get; set; }

        public string Protocol { get; set; }

        public string SerialNo { get; set; }

        public int RawNoiseLevel { get; set; }

        /// <summary>
        /// InitShow leaves this and the three properties below at their defaults (false, false,
        /// null, false).
        /// </summary>
        public bool ShowAdvOptions { get; set; }

        public bool ShowSubMCUVersion { get; set; }

        public string SubDeviceVersion { get; set; }

        public bool SubDeviceMatch { get; set; }
    }
}
