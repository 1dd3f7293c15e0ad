/*
 * Handles the events of the window's controls. Menu buttons rebuild the menus and open the
 * button's own context menu below it. Device operations such as resets and loads go through Run,
 * and dialog buttons choose which view ShowDialogView shows. The reset menu gets its click
 * handlers at open time, and the output-type combo binds itself the first time it opens. The rows
 * of the channel list are widened to a common width after layout whenever NeedAjustOutChannelWidth
 * is set.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using ACME.Data;
using ACME.Interface;

namespace ACME.UIBase
{
    /// <summary>
    /// The handlers the windows' XAML wires to the base.
    /// </summary>
    public abstract partial class MainWindowBase
    {
        #region Menus
        private ContextMenu OpenMenu(ContextMenu menu, object target)
        {
            // The menus are rebuilt on every open, so the scene names, texts and checked scene
            // match the current device data. The menu, or null, is returned so callers can change
            // its items after opening.
            FillMenus();
            if (menu != null)
            {
                // Placed just below the button that was clicked.
                menu.PlacementTarget = (UIElement)target;
                menu.Placement = PlacementMode.Bottom;
                menu.IsOpen = true;
            }
            return menu;
        }

        protected void ButtonLoadFrom_Click(object sender, RoutedEventArgs e)
        {
            OpenMenu(((FrameworkElement)sender).ContextMenu, sender);
        }

        protected void ButtonSaveTo_Click(object sender, RoutedEventArgs e)
        {
            OpenMenu(((FrameworkElement)sender).ContextMenu, sender);
        }

        protected void ButtonFile_Click(object sender, RoutedEventArgs e)
        {
            OpenMenu(((FrameworkElement)sender).ContextMenu, sender);
        }

        protected void ExportAll_Click(object sender, RoutedEventArgs e)
        {
            ExportCommand.Execute(null, this);
        }

        protected void ImportAll_Click(object sender, RoutedEventArgs e)
        {
            ImportCommand.Execute(null, this);
        }

        /// <summary>
        /// The button's own menu: its first item resets the current channel, its second every channel.
        /// </summary>
        protected void ButtonReset_Click(object sender, RoutedEventArgs e)
        {
            // The items are changed after the menu opens. If there is no menu or it has fewer than
            // two items, nothing happens.
            var items = OpenMenu(((FrameworkElement)sender).ContextMenu, sender)?.Items.OfType<MenuItem>().ToArray();
            if (items == null || items.Length < 2)
            {
                return;
            }
            items[0].Header = ResourceText("Menu_ResetChannel");
            items[1].Header = ResourceText("Menu_ResetAllChannels");
            // Removing each handler before adding it keeps exactly one handler per item, however
            // often the menu is opened. Without this, each open would add another handler and one
            // click would reset several times.
            items[0].Click -= ResetChannel_Click;
            items[0].Click += ResetChannel_Click;
            items[1].Click -= ResetAllChannels_Click;
            items[1].Click += ResetAllChannels_Click;
        }

        private void ResetChannel_Click(object sender, RoutedEventArgs e)
        {
            if (Vm.CurrentChannel != null)
            {
                // The channel number is read here on the window's thread, because the lambda runs
                // later on a worker thread inside Run, when CurrentChannel may already point
                // elsewhere.
                uint no = Vm.CurrentChannel.OutputChannelNo;
                Run(() => Controller.ResetChannel(no));
            }
        }

        private void ResetAllChannels_Click(object sender, RoutedEventArgs e)
        {
            Run(Controller.ResetAllChannels);
        }

        /// <summary>
        /// Resets the device to its factory settings once the user confirms.
        /// </summary>
        protected void ResetClick(object sender, RoutedEventArgs e)
        {
            // ShowDialog returns bool?, and only an explicit true leads to the factory reset.
            // False or null does nothing.
            if (new ACME.MessageBox("PROMPT_RESET_FACTORY", "PROMPT_TITLE", MessageBoxImage.Question, MessageBoxButton.YesNo, this).ShowDialog() == true)
            {
                Run(Controller.EnterResetFactoryMode);
            }
        }

        /// <summary>
        /// Opens the group menu for the channel of the row the button sits in.
        /// </summary>
        protected void btnSyncGroup_Click(object sender, RoutedEventArgs e)
        {
            // The row's channel becomes the current one, so the group menu acts on that row. If
            // the DataContext is not an OutputChannelData, the current channel stays as it was.
            Vm.CurrentChannel = ((FrameworkElement)sender).DataContext as OutputChannelData ?? Vm.CurrentChannel;
            OpenMenu(SelectGroupMenu, sender);
        }

        /// <summary>
        /// Fills the row's combo with the output types when it loads (or first opens) and binds it to the row's channel.
        /// </summary>
        protected void OutputType_DropDownOpened(object sender, EventArgs e)
        {
            var combo = (ComboBox)sender;
            // A set ItemsSource means the combo is already wired. Returning here keeps the binding
            // and the SourceUpdated handler from being added again on every open, which would
            // write the channel once per extra handler.
            if (combo.ItemsSource != null)
            {
                return;
            }
            combo.ItemsSource = Vm.CurrentOVM.outputTypeDefines.Keys;
            // The binding is TwoWay with NotifyOnSourceUpdated, so picking a type writes
            // OutputType on the row's channel and raises SourceUpdated.
            combo.SetBinding(Selector.SelectedItemProperty, new Binding("OutputType") { Mode = BindingMode.TwoWay, NotifyOnSourceUpdated = true });
            // The handler reads combo.DataContext when the event fires, so it writes whichever
            // channel the row shows at that time.
            combo.SourceUpdated += (s, a) => Controller.WriteChannel((IOutputChannelData)combo.DataContext);
        }
        #endregion

        #region Dialog views
        protected void EnterManufactMode_Click(object sender, RoutedEventArgs e)
        {
            ShowDialogView(ManufactureViewControl);
        }

        public void SetInputFactors_Click(object sender, RoutedEventArgs e)
        {
            ShowDialogView(InputFactorsViewControl);
        }

        protected void DelayCalc_Click(object sender, RoutedEventArgs e)
        {
            ShowDialogView(DelayCalcControl);
        }

        protected void DelaySync_Click(object sender, RoutedEventArgs e)
        {
            // The delay sync is started before the view is shown, so that state is in place when
            // the view's InitShow runs.
            Vm.StartDelaySync();
            ShowDialogView(DelaySyncControl);
        }

        protected void BtnBaseIncEQ_Click(object sender, RoutedEventArgs e)
        {
            ShowDialogView(BaseIncView);
        }

        public void BtnSourcePairScene_Click(object sender, RoutedEventArgs e)
        {
            ShowDialogView(viewSourcePairToScene);
        }

        /// <summary>
        /// The About view; with Ctrl held, the firmware update view.
        /// </summary>
        protected void LeftTopBorder_MouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            // The modifiers must be exactly Control, so Ctrl+Shift still opens the About view.
            ShowDialogView(Keyboard.Modifiers == ModifierKeys.Control ? UpdateViewControl : AboutViewControl);
        }

        protected void CloseDialog_Click(object sender, RoutedEventArgs e)
        {
            CloseDialogView();
        }

        protected void MainWindowBase_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes any shown view except the waiting view, which Run closes when its
            // operation ends. The key is marked handled so it goes no further.
            if (e.Key == Key.Escape && shownView != null && shownView != WaitingDialogView)
            {
                CloseDialogView();
                e.Handled = true;
            }
        }
        #endregion

        #region Window
        protected void MinButton_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        protected void MaxButton_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
        }

        protected void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Drags the window while the left button is down, unless a control holds the mouse.
        /// </summary>
        protected void Window_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove may only be called with the left button down. Mouse.Captured is set while
            // the curve drag holds capture, so dragging a band does not move the window.
            if (e.LeftButton == MouseButtonState.Pressed && Mouse.Captured == null)
            {
                DragMove();
            }
        }

        protected void MainWindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            // AdjustOutChannelWidth picks up this flag on the next LayoutUpdated.
            NeedAjustOutChannelWidth = true;
            ReInitCurveCanvas();
        }

        private void AdjustOutChannelWidth()
        {
            if (!NeedAjustOutChannelWidth || ChannelList == null)
            {
                return;
            }
            // The flag is cleared first so that the layout pass caused by the MinWidth changes
            // below does not run the adjustment again.
            NeedAjustOutChannelWidth = false;
            // Only rows with generated containers take part. ContainerFromItem gives null for the
            // others, and OfType drops those nulls.
            var rows = ChannelList.Items.Cast<object>().Select(ChannelList.ItemContainerGenerator.ContainerFromItem).OfType<FrameworkElement>().ToList();
            foreach (var row in rows)
            {
                // MinWidth is reset before measuring with unbounded space, so each row reports its
                // natural width rather than the previous minimum.
                row.MinWidth = 0;
                row.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            }
            // DefaultIfEmpty gives 0 for an empty list, so Max does not throw. For row widths 120,
            // 150 and 90, every row gets MinWidth 150.
            double width = rows.Select(r => r.DesiredSize.Width).DefaultIfEmpty().Max();
            rows.ForEach(r => r.MinWidth = width);
        }
        #endregion

        #region Filter and mix views
        /// <summary>
        /// Keeps the arrow keys from changing a closed filter combo.
        /// </summary>
        protected void ComboBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // On a closed combo the arrow keys would change the selection directly, and each
            // change would write the channel through the combo's SourceUpdated handler.
            if (!((ComboBox)sender).IsDropDownOpen && (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Left || e.Key == Key.Right))
            {
                e.Handled = true;
            }
        }

        protected void InoutListViewSource_Filter(object sender, FilterEventArgs e)
        {
            // Keeps only mix cells that the view model counts as belonging to the current output.
            // The CurrentChannel handler refreshes the views so this filter runs again.
            e.Accepted = e.Item is MixGain cell && Vm.IsCurrentOutput(cell);
        }

        protected virtual void SwitchToMixView(bool on_off)
        {
            // Only switching the mix view on refills its header. Switching it off does nothing
            // here.
            if (on_off)
            {
                viewMixInoutGain?.FillHeader();
            }
        }
        #endregion
    }
}
