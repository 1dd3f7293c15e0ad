/*
 * Runs the firmware upgrade from a window by making the window itself the IUpgradeView of a
 * FirmwareUpgrade it creates. Subclasses supply the log text, log scroller and progress bar, and
 * the upgrade object writes into them. The controller is not stored but read from the
 * application's context on each access. Every button handler forwards to the upgrade object or to
 * that controller.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using ACME.Interface;

namespace ACME.UIBase
{
    /// <summary>
    /// The about window with the firmware upgrade; it works on the application's controller.
    /// </summary>
    public abstract class AboutBase : Window, IUpgradeView
    {
        private readonly FirmwareUpgrade upgrade;

        protected AboutBase()
        {
            // FirmwareUpgrade's constructor only stores the view, so creating it before
            // InitializeComponent reads none of the abstract controls yet.
            upgrade = new FirmwareUpgrade(this);
            (this as IComponentConnector)?.InitializeComponent();
        }

        protected abstract TextBlock UpdateLogText { get; }

        protected abstract ScrollViewer ScrollLog { get; }

        protected abstract ProgressBar UpdateProgressBar { get; }

        IController IUpgradeView.Controller
        {
            // Looked up on every access, so it follows whichever controller the context holds now;
            // it is null when the application is not an IApp or its context is null.
            get { return (Application.Current as IApp)?.context?.Controller; }
        }

        TextBlock IUpgradeView.LogText
        {
            get { return UpdateLogText; }
        }

        ScrollViewer IUpgradeView.LogScroll
        {
            get { return ScrollLog; }
        }

        ProgressBar IUpgradeView.Progress
        {
            get { return UpdateProgressBar; }
        }

        /// <summary>
        /// Picks a .bin and writes it.
        /// </summary>
        protected void UpdateDevice(object sender, RoutedEventArgs e)
        {
            // SelectBin returns null when the dialog is cancelled, so a cancel writes nothing, not
            // even a previously loaded image.
            if (upgrade.SelectBin() != null)
            {
                upgrade.Write();
            }
        }

        protected void ResetFactorySetting(object sender, RoutedEventArgs e)
        {
            // The log line is the "Upgrade_Reset" resource text (or that key when no resource has
            // it), a space, then the Reason of the reset result.
            upgrade.ShowLog(upgrade.Text("Upgrade_Reset") + " " + ((IUpgradeView)this).Controller.EnterResetFactoryMode().Reason);
        }

        protected void CloseMe(object sender, RoutedEventArgs e)
        {
            Close();
        }

        protected void OnSelectBinFileClick(object sender, RoutedEventArgs e)
        {
            // Only loads and logs the file; nothing reaches the device until BeginUpdateDevice.
            upgrade.SelectBin();
        }

        protected void BeginUpdateDevice(object sender, RoutedEventArgs e)
        {
            upgrade.Write();
        }

        protected void BeginVerify(object sender, RoutedEventArgs e)
        {
            upgrade.Verify();
        }

        protected void ReScan(object sender, RoutedEventArgs e)
        {
            upgrade.ReScan();
        }
    }
}
