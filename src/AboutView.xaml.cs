/*
 * Code-behind for the About screen. Click counters reveal hidden items, and a second click on the
 * device version asks the controller's SDK for a sub-MCU version, but only when that SDK is an
 * M1212SDK. Advanced options can be shown or hidden, and the raw noise level can be saved to the
 * device. Neither counter is ever reset, so once a threshold is reached every later click triggers
 * the action again.
 */
using System;
using System.Windows;
using System.Windows.Input;
using ACME.Interface;
using ACME.Base;
using ACME.UIBase;
using ACME.Device;

namespace ACME
{
    public partial class AboutView : AboutViewBase
    {
        IApp app;
        int mainGridClickCount = 0;
        int versionClickCount = 0;
        public AboutView()
        {
            app = Application.Current as IApp;
            InitializeComponent();
        }
        private void MainGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            mainGridClickCount++;
            // The third click on the grid and every click after it make txtCust visible.
            if (mainGridClickCount >= 3)
            {
                txtCust.Visibility = System.Windows.Visibility.Visible;
            }
        }
        private void ShowLog_Click(object sender, RoutedEventArgs e)
        {
            ElriFen.App LogApp;
            // The cast gives null when the running application is not ElriFen.App, so the log
            // opens only in that application.
            LogApp = Application.Current as ElriFen.App;
            if (LogApp != null)
                LogApp.ShowLog();
        }
        private void DeviceVersion_MouseDown(object sender, MouseButtonEventArgs e)
        {
            versionClickCount++;
            if (versionClickCount >= 2)
            {
                M1212SDK m1212 = this.controller.SDK as M1212SDK;
                if (m1212 != null)
                {
                    // The sub-version row is hidden before the request and shown again only if a
                    // result comes back, so a null result leaves it hidden.
                    Vm.ShowSubMCUVersion = false;
                    ErrorEventArgs reason = m1212.ReqSubMCUVersion(this.controller.Device, false);
                    if (reason != null)
                    {
                        Vm.ShowSubMCUVersion = true;
                        if (reason.Reason == FailReason.None)
                        {
                            string subVersion = reason.Value as string;
                            Vm.SubDeviceVersion = subVersion;
                            // This is a substring test: a DeviceVersion of "2.0/1.4" with a
                            // sub-version of "1.4" counts as a match.
                            Vm.SubDeviceMatch = Vm.DeviceVersion.Contains(subVersion);
                        }
                        else
                        {
                            Vm.SubDeviceVersion = "Error";
                            Vm.SubDeviceMatch = false;
                        }
                    }
                }
            }
        }
        private void AdvOption_Click(object sender, RoutedEventArgs e)
        {
            Vm.ShowAdvOptions = !Vm.ShowAdvOptions;
        }
        private void SaveAdvOptions_Click(object sender, RoutedEventArgs e)
        {
            // The cached RawNoiseLevel is updated only after the device reports FailReason.None,
            // which keeps it in step with the device.
            if (controller.SDK.SetRawNoiseLevel(controller.Device, Vm.RawNoiseLevel).Reason == FailReason.None)
            {
                controller.DeviceData.DataDescription.RawNoiseLevel = Vm.RawNoiseLevel;
                new MessageBox(string.Format(MY.ErrorMessage, app.FindResource(MY.Apply) ?? "", app.FindResource("CheckImagePath") ?? MY.CONFIRM),
                               MY.Error,
                               MessageBoxImage.Asterisk,
                               MessageBoxButton.OK, null).ShowDialog();
            }
            else
                new MessageBox(string.Format(MY.ErrorMessage, app.FindResource(MY.Apply) ?? "", app.FindResource(MY.ErrorImagePath) ?? MY.Err),
                                MY.Error,
                                MessageBoxImage.Hand,
                                MessageBoxButton.OK, null).ShowDialog();
        }
    }
}
