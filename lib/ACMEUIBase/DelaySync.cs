using ACME.Interface;
using ACME.ViewModel;

namespace ACME.UIBase
{
    /// <summary>
    /// The delay views: they show the device's channels and put them into delay groups of Vm.
    /// </summary>
    public class DelaySync : DialogViewBase
    {
        public MainViewModel Vm { get; set; }

        public IController Controller { get; set; }
    }
}
