/*
 * Code-behind for an about view: clicking the version label reveals two hidden text elements, one
 * button toggles an advanced-options flag, and another sends a raw noise level to the device.
 */
namespace ACME
{
    using ACME.Interface;
    using ACME.Base;
    using ACME.UIBase;
    using ACME.ViewModel;
    using System.Windows;
    using System.Windows.Input;


    public partial class AboutViewSimple : AboutViewBase
    {
        IApp m_oApp = Application.Current as IApp;
        /// <summary>
        /// Counts version-label clicks for the life of the view and is never reset.
        /// </summary>
        int m_clickCount;

        public AboutViewSimple()
        {
            this.InitializeComponent();
        }

        void ProgramVersionLabel_Click(object sender, MouseButtonEventArgs e)
        {
            // Pre-increment makes the third click the first to reveal, and later clicks just set
            // Visible again.
            if (++m_clickCount >= 3)
            {
                this.txtCust.Visibility = Visibility.Visible;
                this.txtProtocol.Visibility = Visibility.Visible;
            }
        }

        void btnAdvOption_Click(object sender, RoutedEventArgs e)
        {
            Vm.ShowAdvOptions = !Vm.ShowAdvOptions;
        }

        void btnReset_Click(object sender, RoutedEventArgs e)
        {
            // Any reason other than NoError returns before device data is updated.
            if (controller.SDK.SetRawNoiseLevel(controller.Device, Vm.RawNoiseLevel).Reason != FailReason.NoError)
            {
                new MessageBox(string.Format("{0}. {1}", m_oApp.FindResource("Caption_Error_FailedNotification") ?? "", m_oApp.FindResource("Error_Unexpected") ?? ""), "Error", MessageBoxImage.Error).ShowDialog();
                return;
            }
            
            controller.DeviceData.DataDescription.RawNoiseLevel = Vm.RawNoiseLevel;
            new MessageBox(string.Format("{0}. {1}", m_oApp.FindResource("Caption_Error_FailedNotification") ?? "", m_oApp.FindResource("MsgBox_Message_NoiseLevelRestored") ?? ""), "Error", MessageBoxImage.Asterisk).ShowDialog();
        }
    }
}
