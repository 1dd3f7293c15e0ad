/*
 * Code-behind for a home screen that forwards button clicks to static routed commands on
 * MainWindowBase. Per-entry buttons pass the No of the AuthSetting in their DataContext, while the
 * import and export "all" buttons pass null. Unlocking writes a flag directly into the active
 * device data.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Win32;
using ACME.Base;
using ACME.Interface;
using ACME.UIBase;
using ACME.ExtControl;


namespace ACME
{
	/// <summary>
	/// HomePage_LS.xaml 的交互逻辑
	/// </summary>
	public partial class HomePage_LS : UserControl
	{
		public HomePage_LS()
		{
			this.InitializeComponent();

			// Unlike the click handlers, this passes the control itself as the parameter, targeted
			// at the main window.
			ACME.UIBase.MainWindowBase.LoadCommand.Execute(this, Application.Current.MainWindow);
		}

		private void btnCon_Click(object sender, RoutedEventArgs e)
		{
			// A DataContext that is not an AuthSetting leaves scene null, and the next line then
			// throws.
			var scene = (sender as FrameworkElement).DataContext as AuthSetting;
			ACME.UIBase.MainWindowBase.LoadCommand.Execute(scene.No, sender as IInputElement);
		}

		protected void BtnSourcePairScene_Click(object sender, RoutedEventArgs e)
		{
			var mainWindowBase = Application.Current.MainWindow as ACME.UIBase.MainWindowBase;
			mainWindowBase.BtnSourcePairScene_Click(sender, e);
		}

		private void btnSyn_Click(object sender, RoutedEventArgs e)
		{
			var scene = (sender as FrameworkElement).DataContext as AuthSetting;
			ACME.UIBase.MainWindowBase.PutCommand.Execute(scene.No, sender as IInputElement);
		}

		private void btnImportAllScenario_Click(object sender, RoutedEventArgs e)
		{
			// The global button and the per-entry buttons share this handler, and only the global
			// one sends null.
			if(sender == btnImportAllScenario)
			{
				ACME.UIBase.MainWindowBase.ImportCommand.Execute(null, sender as IInputElement);
			}
			else
			{
				var scene = (sender as FrameworkElement).DataContext as AuthSetting;
				ACME.UIBase.MainWindowBase.ImportCommand.Execute(scene.No, sender as IInputElement);
			}
		}

		private void btnExportAllScenario_Click(object sender, RoutedEventArgs e)
		{
			if(sender == btnExportAllScenario)
			{
				ACME.UIBase.MainWindowBase.ExportCommand.Execute(null, sender as IInputElement);
			}
			else
			{
				AuthSetting scene = (sender as FrameworkElement).DataContext as AuthSetting;
				ACME.UIBase.MainWindowBase.ExportCommand.Execute(scene.No, sender as IInputElement);
			}
		}

		/// <summary>
		/// Always sets index 0, whichever entry the clicked button belongs to.
		/// </summary>
		private void btnUnlock_Click(object sender, RoutedEventArgs e)
		{
			(Application.Current as IApp).context.ActiveDeviceData.Auth[0].IsUnLock = true;
		}
	}
}
