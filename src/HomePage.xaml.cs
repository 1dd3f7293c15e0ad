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
	/// HomePage.xaml 的交互逻辑
	/// </summary>
	public partial class HomePage : UserControl
	{
		/// <summary>
		/// Code-behind for the home screen; most actions are forwarded to the static routed commands
		/// on MainWindowBase, passing an entry number or null.
		/// </summary>
		public HomePage()
		{
			this.InitializeComponent();

			// Runs the load command with the page itself as parameter, targeted at the main
			// window, so it must come after InitializeComponent has created the named controls.
			ACME.UIBase.MainWindowBase.LoadCommand.Execute(this, Application.Current.MainWindow);
		}

		private void btnCon_Click(object sender, RoutedEventArgs e)
		{
			// Per-entry buttons rely on their DataContext being an AuthSetting; any other context
			// makes scene null and the next line throws.
			var scene = (sender as FrameworkElement).DataContext as AuthSetting;
			ACME.UIBase.MainWindowBase.LoadCommand.Execute(scene.No, sender as IInputElement);
		}

		protected void BtnSourcePairScene_Click(object sender, RoutedEventArgs e)
		{
			// Assumes the main window derives from MainWindowBase, otherwise this cast yields null
			// and the call throws.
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
			// The same handler serves the page-level button and per-entry buttons; a null
			// parameter means all entries, otherwise only the clicked entry's No.
			if(sender == btnImportAllScenario)
			{
				ACME.UIBase.MainWindowBase.ImportCommand.Execute(null, sender as IInputElement);
			}
			else
			{
				AuthSetting scene = (sender as FrameworkElement).DataContext as AuthSetting;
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

		private void btnUnlock_Click(object sender, RoutedEventArgs e)
		{
			(Application.Current as IApp).context.ActiveDeviceData.Auth[0].IsUnLock = true;
		}
	}
}
