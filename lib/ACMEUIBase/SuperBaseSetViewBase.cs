using System.Windows;
using System.Windows.Controls;
using ACME.Data;
using ACME.Interface;

namespace ACME.UIBase
{
    /// <summary>
    /// The bass boost dialog: chkBassEnable, sldBassFreq and sldBassGain of the view edit the device's SuperBass.
    /// </summary>
    public class SuperBaseSetViewBase : DialogViewBase
    {
        private CheckBox enable;
        private Slider freq;
        private Slider gain;
        private bool filling;

        /// <summary>
        /// Finds the named controls; call after InitializeComponent.
        /// </summary>
        protected void InitEvent()
        {
            enable = (CheckBox)FindName("chkBassEnable");
            freq = (Slider)FindName("sldBassFreq");
            gain = (Slider)FindName("sldBassGain");
            enable.Click += (s, e) => Write();
            freq.ValueChanged += (s, e) => Write();
            gain.ValueChanged += (s, e) => Write();
        }

        public override void InitShow(IContext ctx)
        {
            base.InitShow(ctx);
            var bass = ((DeviceData)ctx.ActiveDeviceData).SuperBass;
            filling = true;
            enable.IsChecked = bass.Enable;
            freq.Value = bass.Freq;
            gain.Value = bass.Gain;
            filling = false;
        }

        private void Write()
        {
            if (filling || controller == null)
            {
                return;
            }
            var bass = ((DeviceData)controller.DeviceData).SuperBass;
            bass.Enable = enable.IsChecked == true;
            bass.Freq = freq.Value;
            bass.Gain = gain.Value;
            controller.WriteSettings();
        }
    }
}
