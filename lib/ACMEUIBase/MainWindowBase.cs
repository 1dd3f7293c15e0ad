/*
 * Gives the main windows their shared base. The constructor registers the four scene commands,
 * loads the markup, binds the controls and wires their events. ReConstructBinding rebinds every
 * control a derived window supplies to the controller's device data, and it runs again after each
 * connect. Device operations go through Run, which shows the waiting view, runs the call on a
 * worker thread, then reports failure and refreshes the menus, the lock, the curve and the mix
 * view. Dialog views share one container and the shownView field: showing a view first closes the
 * current one, and closing unhooks the view, clears its context and redraws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using ACME.Base;
using ACME.Data;
using ACME.Interface;
using ACME.ViewModel;
using Microsoft.Win32;
using ErrorEventArgs = ACME.Base.ErrorEventArgs;

namespace ACME.UIBase
{
    /// <summary>
    /// The base of every main window. A window hands over the controls of its layout through the properties
    /// below (null where it has none); the base binds them to the device data and handles their events.
    /// </summary>
    public abstract partial class MainWindowBase : Window
    {
        #region Commands
        /// <summary>
        /// Parameter: the scene No (uint); null for all scenes (import, export). LoadCommand also takes a page
        /// holding a "sceneList", which it fills with the scenes.
        /// </summary>
        public static readonly RoutedUICommand LoadCommand = new RoutedUICommand("Load", "LoadCommand", typeof(MainWindowBase));
        /// <summary>
        /// The parameter is the scene number as a uint. PutExecuted opens the save-scene view for
        /// it.
        /// </summary>
        public static readonly RoutedUICommand PutCommand = new RoutedUICommand("Put", "PutCommand", typeof(MainWindowBase));
        public static readonly RoutedUICommand ImportCommand = new RoutedUICommand("Import", "ImportCommand", typeof(MainWindowBase));
        public static readonly RoutedUICommand ExportCommand = new RoutedUICommand("Export", "ExportCommand", typeof(MainWindowBase));
        #endregion

        /// <summary>
        /// Filter for the import and export file dialogs: a single entry for .json files.
        /// </summary>
        private const string SceneFileFilter = "JSON|*.json";

        /// <summary>
        /// The dialog view shown now, or null when there is none. The Escape handler and
        /// LangChanged read it, and CloseDialogView clears it.
        /// </summary>
        private DialogViewBase shownView;

        /// <summary>
        /// CollectionViewSources of the mix list, found as resources by ReConstructBinding. They
        /// are refreshed when the current channel changes so their filter runs again.
        /// </summary>
        private List<CollectionViewSource> mixCells;

        protected MainWindowBase(IContext context)
        {
            this.context = context;
            Vm = (MainViewModel)context.TopViewModel;
            // The scene menu items set CommandTarget to this window, so their commands are
            // executed by these bindings.
            CommandBindings.Add(new CommandBinding(LoadCommand, LoadExecuted));
            CommandBindings.Add(new CommandBinding(PutCommand, PutExecuted));
            CommandBindings.Add(new CommandBinding(ImportCommand, ImportExecuted));
            CommandBindings.Add(new CommandBinding(ExportCommand, ExportExecuted));
            ((IComponentConnector)this).InitializeComponent();
            // Binding comes before OnInitComponentFinished, so mixCells is set before the
            // CurrentChannel handler that uses it is registered.
            ReConstructBinding();
            OnInitComponentFinished();
            // Each connect rebinds, so the controls follow the data the controller holds after
            // connecting.
            context.Connected += (s, e) => ReConstructBinding();
        }

        protected IContext context { get; }

        protected MainViewModel Vm { get; }

        protected IController Controller
        {
            // Read through the context on each access rather than kept in a field.
            get { return context.Controller; }
        }

        /// <summary>
        /// Set to fit the rows of the channel list to its widest row on the next layout.
        /// </summary>
        protected bool NeedAjustOutChannelWidth { get; set; }

        #region Controls of the window
        /// <summary>
        /// Each of these returns null here. A derived window overrides the ones its layout has, and
        /// null means the window has no such control.
        /// </summary>
        protected virtual Viewbox OuterViewbox { get { return null; } }
        protected virtual Canvas CurveCanvas { get { return null; } }
        protected virtual ListBox ChannelList { get { return null; } }
        protected virtual ListBox EQList { get { return null; } }
        protected virtual MixGainViewBase viewMixInoutGain { get { return null; } }
        protected virtual ListBox InSourceLabelList { get { return null; } }
        protected virtual ListBox InOutGainList { get { return null; } }
        protected virtual ComboBox HpfFilterCombo { get { return null; } }
        protected virtual ComboBox HpfSloperCombo { get { return null; } }
        protected virtual ComboBox LpfFilterCombo { get { return null; } }
        protected virtual ComboBox LpfSloperCombo { get { return null; } }
        protected virtual ComboBox DefaultLineInCombo { get { return null; } }
        protected virtual ComboBox CurrentLineInCombo { get { return null; } }
        protected virtual ComboBox CurrentAuxLineInCombo { get { return null; } }
        protected virtual ComboBox CultureCombo { get { return null; } }
        protected virtual ComboBox NoiseLevelCombo { get { return null; } }
        protected virtual NoiseLevelUpDown NoiseLevelUpDownControl { get { return null; } }
        protected virtual Grid DialogViewContainer { get { return null; } }
        protected virtual AboutViewBase AboutViewControl { get { return null; } }
        protected virtual UpdateViewBase UpdateViewControl { get { return null; } }
        protected virtual DialogViewBase ManufactureViewControl { get { return null; } }
        protected virtual InputFactorsViewBase InputFactorsViewControl { get { return null; } }
        protected virtual DelayCalc DelayCalcControl { get { return null; } }
        protected virtual DelaySync DelaySyncControl { get { return null; } }
        protected virtual SuperBaseSetViewBase BaseIncView { get { return null; } }
        protected virtual SyncGroupViewBase SyncGruopViewControl { get { return null; } }
        protected virtual SaveSceneView SaveSceneViewControl { get { return null; } }
        protected virtual SourcePairSceneView viewSourcePairToScene { get { return null; } }
        protected virtual LockSceneView LockSceneViewControl { get { return null; } }
        protected virtual StackPanel LockSceneOtherOpControl { get { return null; } }
        protected virtual Grid UnlockMaskGrid { get { return null; } }
        protected virtual ContextMenu FileMenu { get { return null; } }
        protected virtual ContextMenu LoadFromMenu { get { return null; } }
        protected virtual ContextMenu LoadFromMenu2 { get { return null; } }
        protected virtual ContextMenu PutToMenu { get { return null; } }
        protected virtual ContextMenu SelectGroupMenu { get { return null; } }
        protected virtual CurveSelector CurveSelectorControl { get { return null; } }
        protected virtual MenuItem ImportFileMenu { get { return null; } }
        protected virtual MenuItem ExportFileMenu { get { return null; } }
        protected virtual DialogViewBase WaitingDialogView { get { return null; } }
        protected virtual UIElement DialogTitleBar { get { return null; } }
        protected virtual Button ButtonCloseDialog { get { return null; } }
        protected virtual TextBlock DialogTitleTextBlock { get { return null; } }
        /// <summary>
        /// Radius in pixels of the band dots on the curve. A click counts as a hit within twice
        /// this distance.
        /// </summary>
        protected virtual double PointRadiu { get { return 4; } }
        #endregion

        #region Binding
        /// <summary>
        /// Wires the events of the window's controls once, after the first binding.
        /// </summary>
        protected virtual void OnInitComponentFinished()
        {
            ((INotifyPropertyChanged)Vm).PropertyChanged += (s, e) =>
            {
                // When the current channel changes, no band stays selected, the mix views are
                // filtered again for the new channel, and the curve is redrawn.
                if (e.PropertyName == "CurrentChannel")
                {
                    selectedBand = -1;
                    mixCells.ForEach(c => c.View?.Refresh());
                    ReInitCurveCanvas();
                }
            };
            foreach (var combo in new[] { HpfFilterCombo, HpfSloperCombo, LpfFilterCombo, LpfSloperCombo }.Where(c => c != null))
            {
                // The filter combos bind into CurrentChannel.Hpf and Lpf, so a change writes the
                // whole current channel.
                combo.SourceUpdated += (s, e) => CommitCurrentChannel();
            }
            foreach (var combo in new[] { DefaultLineInCombo, CurrentAuxLineInCombo }.Where(c => c != null))
            {
                // The line-in combos bind to device-wide data, so a change writes the settings
                // rather than a channel.
                combo.SourceUpdated += (s, e) => Controller.WriteSettings();
            }
            // Handling SourceUpdated on the list catches it as it bubbles up from the bound
            // controls of any row, so one handler covers every band.
            EQList?.AddHandler(Binding.SourceUpdatedEvent, new EventHandler<DataTransferEventArgs>((s, e) => CommitCurrentChannel()));
            InOutGainList?.AddHandler(Binding.SourceUpdatedEvent, new EventHandler<DataTransferEventArgs>((s, e) => Controller.WriteSettings()));
            if (NoiseLevelUpDownControl != null)
            {
                // The noise level goes straight through the SDK, using the value in
                // DataDescription that the binding has just updated.
                NoiseLevelUpDownControl.SourceUpdated += (s, e) => Controller.SDK.SetRawNoiseLevel(Controller.Device, Controller.DeviceData.DataDescription.RawNoiseLevel);
            }
            if (CurveSelectorControl != null)
            {
                CurveSelectorControl.SelectionChanged += (s, e) => ReInitCurveCanvas();
            }
            if (LockSceneViewControl != null)
            {
                LockSceneViewControl.CloseRequested += (s, e) => CheckLock();
            }
            if (CurveCanvas != null)
            {
                // Clipping keeps lines and dots that fall outside the canvas, such as a band
                // dragged past the edge, from being drawn over neighboring controls.
                CurveCanvas.ClipToBounds = true;
            }
            // Runs after every layout pass. AdjustOutChannelWidth returns at once unless
            // NeedAjustOutChannelWidth is set.
            LayoutUpdated += (s, e) => AdjustOutChannelWidth();
            // Starts with the container collapsed and no view shown.
            CloseDialogView();
        }

        /// <summary>
        /// Binds the window's controls to the device data the controller holds now; runs again after every connect.
        /// </summary>
        public virtual void ReConstructBinding()
        {
            var data = (DeviceData)Controller.DeviceData;
            Vm.ResetCurrentChannel();
            if (ChannelList != null)
            {
                ChannelList.ItemsSource = data.OutputChannelDatas;
            }
            // TwoWay: selecting a row sets Vm.CurrentChannel, and setting CurrentChannel in code,
            // as btnSyncGroup_Click does, selects its row.
            ChannelList?.SetBinding(Selector.SelectedItemProperty, new Binding("CurrentChannel") { Source = Vm, Mode = BindingMode.TwoWay });
            // The path goes through Vm, so the EQ list switches to the new channel's bands
            // whenever CurrentChannel changes.
            EQList?.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("CurrentChannel.EQs") { Source = Vm });
            BindCombo(HpfFilterCombo, FilterSetting.Frequencies, Vm, "CurrentChannel.Hpf.Freq");
            BindCombo(HpfSloperCombo, FilterSetting.Slopes, Vm, "CurrentChannel.Hpf.Slope");
            BindCombo(LpfFilterCombo, FilterSetting.Frequencies, Vm, "CurrentChannel.Lpf.Freq");
            BindCombo(LpfSloperCombo, FilterSetting.Slopes, Vm, "CurrentChannel.Lpf.Slope");
            // With SelectedValuePath "SrcType", the combo matches and writes the source's SrcType
            // rather than the source item itself.
            BindCombo(DefaultLineInCombo, data.AllowLineInSources, data, "DefaultLineIn", "SrcType", "SrcType");
            BindCombo(CurrentAuxLineInCombo, data.AllowLineInSources, data, "CurrentAuxLineIn", "SrcType", "SrcType");
            BindCombo(CultureCombo, Vm.SupportLang, Vm, "CultureKey", "Key", "DisplayText");
            // NotifyOnSourceUpdated raises the SourceUpdated event that OnInitComponentFinished
            // uses to send the noise level to the device.
            NoiseLevelUpDownControl?.SetBinding(FloatUpDown.ValueProperty, new Binding("RawNoiseLevel") { Source = data.DataDescription, NotifyOnSourceUpdated = true });
            if (viewMixInoutGain != null)
            {
                viewMixInoutGain.context = context;
                viewMixInoutGain.FillHeader();
            }
            else if (InSourceLabelList != null)
            {
                InSourceLabelList.ItemsSource = data.InputSources;
            }
            // The keys are looked up from InSourceLabelList. TryFindResource gives null for a
            // missing key and OfType drops it, so without the list mixCells is empty.
            mixCells = new[] { "InoutListViewSource", "InoutListViewSource2" }
                .Select(key => InSourceLabelList?.TryFindResource(key)).OfType<CollectionViewSource>().ToList();
            mixCells.ForEach(c => c.Source = data.MixGains);
            CurveSelectorControl?.SetChannels(data.Outputs);
            FillMenus();
            ReInitCurveCanvas();
            // The lock is checked last, against the scene state of the newly bound data.
            CheckLock();
        }

        private static void BindCombo(ComboBox combo, IEnumerable items, object source, string path, string valuePath = "", string displayPath = "")
        {
            if (combo == null)
            {
                return;
            }
            combo.ItemsSource = items;
            // An empty valuePath makes SelectedValue the item itself, as with the FilterSetting
            // lists.
            combo.SelectedValuePath = valuePath;
            combo.DisplayMemberPath = displayPath;
            // TwoWay with NotifyOnSourceUpdated: a selection writes the path on the source and
            // raises the SourceUpdated event the handlers in OnInitComponentFinished listen for.
            combo.SetBinding(Selector.SelectedValueProperty, new Binding(path) { Source = source, Mode = BindingMode.TwoWay, NotifyOnSourceUpdated = true });
        }

        /// <summary>
        /// Scene menus get one item per scene (file menus one more for all scenes); the group menu its four choices.
        /// </summary>
        private void FillMenus()
        {
            FillSceneMenu(LoadFromMenu, LoadCommand, false);
            FillSceneMenu(LoadFromMenu2, LoadCommand, false);
            FillSceneMenu(PutToMenu, PutCommand, false);
            FillSceneMenu(ImportFileMenu, ImportCommand, true);
            FillSceneMenu(ExportFileMenu, ExportCommand, true);
            if (SelectGroupMenu != null)
            {
                // Rebuilt with four items. Both pair items are disabled while DisablePairSyncGroup
                // is set.
                SelectGroupMenu.Items.Clear();
                AddMenuItem(SelectGroupMenu, "Menu_ChannelGroups", true, () => ShowSyncGroups(Vm.SyncGroupVM));
                AddMenuItem(SelectGroupMenu, "Menu_PairGroups", !Vm.DisablePairSyncGroup, () => ShowSyncGroups(Vm.SyncPairGroupVM));
                AddMenuItem(SelectGroupMenu, "Menu_AllSyncSetting", true, () => ShowSyncSetting(context.AllSyncSettingFromType));
                AddMenuItem(SelectGroupMenu, "Menu_PairSyncSetting", !Vm.DisablePairSyncGroup, () => ShowSyncSetting(context.PairSyncSettingFromType));
            }
            // Without a current scene, 0 is passed, which checks no item unless some scene has
            // number 0.
            RefreshMenusHighLight(Vm.CurrentScene?.No ?? 0);
        }

        private void FillSceneMenu(ItemsControl menu, RoutedUICommand command, bool withAll)
        {
            if (menu == null)
            {
                return;
            }
            menu.Items.Clear();
            foreach (var scene in Controller.DeviceData.Auth)
            {
                // The scene number becomes the CommandParameter that LoadExecuted, PutExecuted and
                // RefreshMenusHighLight read.
                menu.Items.Add(new MenuItem { Header = ResourceText("Menu_Scene") + " " + scene.No + " " + scene.Name, Command = command, CommandParameter = scene.No, CommandTarget = this });
            }
            if (withAll)
            {
                // The all-scenes item has no CommandParameter. ImportExecuted and ExportExecuted
                // turn that null into a null uint?, which they pass on for all scenes.
                menu.Items.Add(new MenuItem { Header = ResourceText("Menu_AllScenes"), Command = command, CommandTarget = this });
            }
        }

        private void AddMenuItem(ContextMenu menu, string key, bool enabled, Action action)
        {
            var item = new MenuItem { Header = ResourceText(key), IsEnabled = enabled };
            item.Click += (s, e) => action();
            menu.Items.Add(item);
        }

        private string ResourceText(string key)
        {
            return ControlUtil.FindText(this, key);
        }

        /// <summary>
        /// Refreshes the menu and dialog title texts after a language change, and redraws.
        /// </summary>
        public void LangChanged()
        {
            FillMenus();
            if (DialogTitleTextBlock != null)
            {
                // Empty while no view is shown.
                DialogTitleTextBlock.Text = shownView == null ? "" : ResourceText(shownView.TitleKey);
            }
            ReInitCurveCanvas();
        }
        #endregion

        #region Scenes
        /// <summary>
        /// Checks the items of scene idx in the scene menus.
        /// </summary>
        protected virtual void RefreshMenusHighLight(uint idx)
        {
            foreach (var menu in new[] { LoadFromMenu, LoadFromMenu2, PutToMenu }.Where(m => m != null))
            {
                foreach (var item in menu.Items.OfType<MenuItem>())
                {
                    // The pattern needs a boxed uint, so the all-scenes items, whose parameter is
                    // null, are never checked.
                    item.IsChecked = item.CommandParameter is uint no && no == idx;
                }
            }
        }

        /// <summary>
        /// Covers the window with the unlock view while the current scene is locked.
        /// </summary>
        protected void CheckLock()
        {
            if (UnlockMaskGrid == null)
            {
                return;
            }
            var scene = Vm.LockedScene;
            // MustShowUnlockNow lets a derived window hold back the mask. The base version always
            // allows it.
            bool show = scene != null && MustShowUnlockNow();
            UnlockMaskGrid.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            if (show && LockSceneViewControl != null)
            {
                LockSceneViewControl.Scene = scene;
                LockSceneViewControl.InitShow(context);
            }
        }

        protected virtual bool MustShowUnlockNow()
        {
            return true;
        }

        private void LoadExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // A page parameter only fills the page's sceneList with the scenes. A uint parameter
            // loads that scene, and anything else does nothing.
            if (e.Parameter is FrameworkElement page)
            {
                if (page.FindName("sceneList") is ItemsControl sceneList)
                {
                    sceneList.ItemsSource = Controller.DeviceData.Auth;
                }
            }
            else if (e.Parameter is uint no)
            {
                // The load runs on a worker thread through Run.
                Run(() => Controller.LoadScene(no));
            }
        }

        private void PutExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is uint no)
            {
                if (SaveSceneViewControl != null)
                {
                    // The scene number is handed to the save view before it shows. ShowDialogView
                    // ignores a null view.
                    SaveSceneViewControl.SceneNo = no;
                }
                ShowDialogView(SaveSceneViewControl);
            }
        }

        private void ImportExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The result is null when the parameter is missing or not a uint, and that null is
            // passed on for all scenes.
            var no = e.Parameter as uint?;
            var dialog = new OpenFileDialog { Filter = SceneFileFilter };
            if (dialog.ShowDialog(this) == true)
            {
                string path = dialog.FileName;
                // The path is copied to a local before the lambda, which runs on a worker thread.
                Run(() => Controller.ImportScenes(path, no));
            }
        }

        private void ExportExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var no = e.Parameter as uint?;
            var dialog = new SaveFileDialog { Filter = SceneFileFilter };
            if (dialog.ShowDialog(this) == true)
            {
                string path = dialog.FileName;
                Run(() => Controller.ExportScenes(path, no));
            }
        }

        /// <summary>
        /// Runs a device operation off the window's thread behind the waiting view, then shows a failure
        /// and brings the menus, the lock, the curve and the mix view up to date.
        /// </summary>
        private async void Run(Func<ErrorEventArgs> operation)
        {
            // The waiting view has no close button and ignores Escape, so it stays up until the
            // operation returns.
            ShowDialogView(WaitingDialogView);
            ErrorEventArgs result;
            try
            {
                // Task.Run moves the operation to the thread pool. The await resumes on the
                // window's thread, so the steps after it can touch the controls.
                result = await Task.Run(operation);
            }
            finally
            {
                // The finally closes the waiting view even when the operation throws.
                CloseDialogView();
            }
            if (result.Reason != FailReason.Success)
            {
                // The toast shows the name of the FailReason value.
                context.ShowToast(result.Reason.ToString(), MessageBoxType.Error);
            }
            // The menus, lock, curve and mix view are refreshed after every operation, whether it
            // succeeded or failed.
            RefreshMenusHighLight(Vm.CurrentScene?.No ?? 0);
            CheckLock();
            ReInitCurveCanvas();
            viewMixInoutGain?.FillHeader();
        }
        #endregion

        #region Dialog views
        /// <summary>
        /// Shows one dialog view in DialogViewContainer, every other one there collapsed, with its title.
        /// </summary>
        private void ShowDialogView(DialogViewBase view)
        {
            if (view == null || DialogViewContainer == null)
            {
                return;
            }
            // The previous view is closed first, which unhooks its CloseRequested and clears its
            // context, so only one view is subscribed at a time.
            CloseDialogView();
            // Every view in the container's logical tree except the chosen one is collapsed.
            foreach (var other in DialogViews(DialogViewContainer))
            {
                other.Visibility = other == view ? Visibility.Visible : Visibility.Collapsed;
            }
            shownView = view;
            // Lets the view close itself. CloseDialogView removes this handler again, so handlers
            // do not pile up across shows.
            view.CloseRequested += DialogView_CloseRequested;
            view.InitShow(context);
            if (DialogTitleTextBlock != null)
            {
                DialogTitleTextBlock.Text = ResourceText(view.TitleKey);
            }
            if (ButtonCloseDialog != null)
            {
                // The waiting view gets no close button.
                ButtonCloseDialog.Visibility = view == WaitingDialogView ? Visibility.Collapsed : Visibility.Visible;
            }
            DialogViewContainer.Visibility = Visibility.Visible;
        }

        private void CloseDialogView()
        {
            if (DialogViewContainer != null)
            {
                // Collapsing the container is harmless when no view is shown, so the constructor
                // path can call this safely at startup.
                DialogViewContainer.Visibility = Visibility.Collapsed;
            }
            if (shownView != null)
            {
                shownView.CloseRequested -= DialogView_CloseRequested;
                shownView.ClearContext();
                shownView = null;
                // A view may have changed the channels and mix in place, as the factory view's reset does.
                ReInitCurveCanvas();
                viewMixInoutGain?.FillHeader();
            }
        }

        private void DialogView_CloseRequested(object sender, EventArgs e)
        {
            CloseDialogView();
        }

        private static IEnumerable<DialogViewBase> DialogViews(DependencyObject parent)
        {
            // The search stops at each view it finds, so views nested inside another view are not
            // returned.
            foreach (var child in LogicalTreeHelper.GetChildren(parent).OfType<DependencyObject>())
            {
                if (child is DialogViewBase view)
                {
                    yield return view;
                }
                else
                {
                    foreach (var inner in DialogViews(child))
                    {
                        yield return inner;
                    }
                }
            }
        }

        private void ShowSyncGroups(SyncGroupViewModel<uint> define)
        {
            if (SyncGruopViewControl != null)
            {
                // The group definition is set before showing, so the view's InitShow sees which
                // groups to edit.
                SyncGruopViewControl.VmLocal = define;
            }
            ShowDialogView(SyncGruopViewControl);
        }

        private void ShowSyncSetting(Type type)
        {
            // The type needs a constructor that takes the controller. ShowDialog blocks until the
            // window closes, and the curve is redrawn afterwards.
            var window = (Window)Activator.CreateInstance(type, Controller);
            window.Owner = this;
            window.ShowDialog();
            ReInitCurveCanvas();
        }
        #endregion
    }
}
