using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using ACME.Interface;

namespace ACME.UIBase
{
    /// <summary>
    /// The firmware upgrade dialog; the view hands over its log, progress bar and file controls.
    /// </summary>
    public abstract class UpdateViewBase : DialogViewBase, IUpgradeView
    {
        private readonly FirmwareUpgrade upgrade;

        protected UpdateViewBase()
        {
            upgrade = new FirmwareUpgrade(this);
            (this as IComponentConnector)?.InitializeComponent();
        }

        public abstract TextBlock UpdateLogText { get; }

        protected abstract ScrollViewer ScrollLog { get; }

        protected abstract ProgressBar UpdateProgressBar { get; }

        protected abstract TextBlock BinFileNameLabel { get; }

        protected abstract Button SelectFileButton { get; }

        protected bool? LastBinMoreChannel
        {
            get { return upgrade.LastBinMoreChannel; }
        }

        IController IUpgradeView.Controller
        {
            get { return controller; }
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

        protected void ShowLog(string text)
        {
            upgrade.ShowLog(text);
        }

        protected void OnSelectBinFileClick(object sender, RoutedEventArgs e)
        {
            BinFileNameLabel.Text = upgrade.SelectBin() ?? BinFileNameLabel.Text;
        }

        protected void BeginUpdateDevice(object sender, RoutedEventArgs e)
        {
            SelectFileButton.IsEnabled = false;
            upgrade.Write();
            SelectFileButton.IsEnabled = true;
        }

        protected void BeginVerify(object sender, RoutedEventArgs e)
        {
            upgrade.Verify();
        }

        protected void ReScan(object sender, RoutedEventArgs e)
        {
            upgrade.ReScan();
            InitShow(Context);
        }

        protected void ButtonWrite_Click(object sender, RoutedEventArgs e)
        {
            upgrade.WriteSaved();
        }
    }
}
