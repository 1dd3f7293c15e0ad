/*
 * Provides the base window with this layout's XAML controls by overriding accessor properties, so
 * the base class gets this window's canvas, lists, combo boxes, dialog views and menus. After
 * initialization it wires a few controls to close the functions popup and hides sync buttons
 * depending on which sync view model is auto-active. Switching between EQ and mix views selects
 * the matching tab before deferring to the base. A per-channel button either resets the channel's
 * gain and delay group in both sync view models or falls back to the sync-group click handler.
 */
using PropertyChanged;
using System.Windows;
using System.Windows.Controls;
using ACME.ExtControl;
using ACME.UIBase;
using ACME.Data;
using ACME.ViewModel;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace ACME
{
    [AddINotifyPropertyChangedInterface]
    public partial class OEMMainWindow_O3_2 : MainWindowBase
    {
        public OEMMainWindow_O3_2(Interface.IContext context) : base(context) { }

        protected override Canvas CurveCanvas { get { return curvePanel; } }
        protected override ListBox ChannelList { get { return channelList; } }
        protected override ListBox EQList { get { return eqList; } }
        protected override MixGainViewBase viewMixInoutGain { get { return mixGainView; } }
        protected override ListBox InSourceLabelList { get { return mixGainView.InputLabelList; } }
        protected override ListBox InOutGainList { get { return mixGainView.GainInOutSetting; } }
        protected override ComboBox HpfFilterCombo { get { return HpfCombo; } }
        protected override ComboBox HpfSloperCombo { get { return HpfSloper; } }
        protected override ComboBox LpfFilterCombo { get { return LpfCombo; } }
        protected override ComboBox LpfSloperCombo { get { return LpfSloper; } }
        protected override ComboBox DefaultLineInCombo { get { return DefaultLineInSourceCombo; } }
        /// <summary>
        /// This layout has no current line-in combo, so the accessor returns null.
        /// </summary>
        protected override ComboBox CurrentLineInCombo { get { return null; } }
        protected override ComboBox CurrentAuxLineInCombo { get { return CurrentAuxLineInSource; } }
        protected override ComboBox CultureCombo { get { return CurrentCulture; } }
        /// <summary>
        /// No noise-level combo exists here; noise level is exposed through the up/down control
        /// returned below instead.
        /// </summary>
        protected override ComboBox NoiseLevelCombo { get { return null; } }
        protected override NoiseLevelUpDown NoiseLevelUpDownControl { get { return numNoiseLevel; } }
        protected override Grid DialogViewContainer { get { return DialogMask; } }
        protected override AboutViewBase AboutViewControl { get { return aboutView; } }
        protected override UpdateViewBase UpdateViewControl { get { return updateView; } }
        protected override InputFactorsViewBase InputFactorsViewControl { get { return inputFactorsView; } }
        protected override SyncGroupViewBase SyncGruopViewControl { get { return syncGroupView; } }
        protected override SaveSceneView SaveSceneViewControl { get { return saveSceneView; } }
        protected override SourcePairSceneView viewSourcePairToScene { get { return vwSourcePairToScene; } }
        protected override LockSceneView LockSceneViewControl { get { return lockSceneView; } }
        protected override StackPanel LockSceneOtherOpControl { get { return lockOtherOp; } }
        protected override Grid UnlockMaskGrid { get { return lockMask; } }
        protected override DelaySync DelaySyncControl { get { return DelaySyncView; } }
        protected override ContextMenu SelectGroupMenu { get { return grpmnu; } }
        protected override ContextMenu LoadFromMenu { get { return loadFrom; } }
        protected override ContextMenu LoadFromMenu2 { get { return loadFrom2; } }
        protected override ContextMenu PutToMenu { get { return putTo; } }
        protected override MenuItem ImportFileMenu { get { return mnuImport; } }
        protected override MenuItem ExportFileMenu { get { return mnuExport; } }
        protected override CurveSelector CurveSelectorControl { get { return curveSelector; } }
        protected override DialogViewBase WaitingDialogView { get { return waitingView; } }
        protected override UIElement DialogTitleBar { get { return DialogTitle; } }
        protected override Button ButtonCloseDialog { get { return btnCloseDialog; } }
        protected override TextBlock DialogTitleTextBlock { get { return DialogTitleTb; } }
        /// <summary>
        /// This layout uses a fixed value of 4 for the curve point radius.
        /// </summary>
        protected override double PointRadiu { get { return 4; } }
        protected override void OnInitComponentFinished()
        {
            // Base initialization runs first, so the handlers and visibility changes below apply
            // on top of whatever the base sets up.
            base.OnInitComponentFinished();

            // Choosing any of these options closes the functions popup, so it does not stay open
            // over the view the option leads to.
            BtnSourcePairScene.Click += (e, o) => popFunctions.IsOpen = false;
            AboutButton.Click += (e, o) => popFunctions.IsOpen = false;
            this.CurrentCulture.SelectionChanged += (e, o) => popFunctions.IsOpen = false;
            // The gain-group check wins: the plain sync group is only looked at when gain-group
            // auto mode is off.
            if (Vm.SyncGainGroupVM.AutoActive)
            {
                // When the gain group already includes delay, the separate delay-sync button is
                // hidden.
                if (Vm.SyncGainGroupVM.IncludeDelay)
                    BtnDelaySync.Visibility = System.Windows.Visibility.Collapsed;
            }
            else if (Vm.SyncGroupVM.AutoActive)
            {
                ToggleSyncPair.Visibility = System.Windows.Visibility.Collapsed;
                // A dynamic resource reference is used rather than a fixed string, so the button
                // text follows later resource dictionary changes such as a culture switch.
                ToggleSyncAll.SetResourceReference(Button.ContentProperty, "$BotHa");
            }
        }

        private void btnPopupOption_Click(object sender, RoutedEventArgs e)
        {
            // The same button both opens and closes the popup.
            popFunctions.IsOpen = !popFunctions.IsOpen;
        }

        protected override void SwitchToMixView(bool on_off)
        {
            if (on_off)
            {
                ClientArea.SelectedIndex = 1; // Goto mix ctrl
            }
            else
            {
                ClientArea.SelectedIndex = 0; // Goto EQ
            }
            // The tab is switched before the base runs its own handling of the view change.
            base.SwitchToMixView(on_off);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var ctrl = sender as System.Windows.Controls.Button;
            ACME.Data.OutputChannelData channelData = null;
            // Exits quietly when the click did not come from a Button.
            if (ctrl == null) return;
            if (Vm.SyncGainGroupVM.AutoActive)
            {
                channelData = ctrl.DataContext as ACME.Data.OutputChannelData;
                // The button's DataContext must be an output channel; any other context ends the
                // handler without changes.
                if (channelData == null) return;
                // Both link states lead to the same calls: the channel is given an empty group
                // name.
                if (channelData.GainLinkStatus.Linking)
                {
                    // The gain and delay sync view models are updated together, so the channel's
                    // two group assignments stay in step.
                    Vm.SyncGainGroupVM.SetChToGroup(channelData.OutputChannelNo, "");
                    Vm.SyncDelayGroupVM.SetChToGroup(channelData.OutputChannelNo, "");
                }
                else
                {
                    Vm.SyncGainGroupVM.SetChToGroup(channelData.OutputChannelNo, "");
                    Vm.SyncDelayGroupVM.SetChToGroup(channelData.OutputChannelNo, "");
                }
            }
            else
            {
                // Outside gain-group auto mode, the click is passed on unchanged, with the same
                // sender and args, to the sync-group handler.
                btnSyncGroup_Click(sender, e);
            }
        }
    }
}
