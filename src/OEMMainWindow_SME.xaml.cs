/*
 * A WPF main window layout that plugs its XAML-named controls into MainWindowBase by overriding
 * the base's control-accessor properties, so the shared base logic drives this layout's widgets.
 * Tab changes first run the scene-lock check, then prepare either the delay page or the mix
 * header. Resizing rebuilds the curve canvas. Rebuilding bindings drops a LineInput2 source from
 * the allowed sources and rebinds the scene list to the Auth table, and a menu highlight change
 * marks the matching Auth entry as current before rebinding that list again.
 */
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ACME.ViewModel;
using ACME.UIBase;
using ACME.Base;
using NLog;
using System.Windows.Threading;
using ACME.Interface;
using ACME.ExtControl;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Markup;

namespace ACME
{
    /// <summary>
    /// OEMMainWindow_SME.xaml 的交互逻辑
    /// </summary>
    public partial class OEMMainWindow_SME : MainWindowBase
    {
        public OEMMainWindow_SME(Interface.IContext context) : base(context) { }

        #region Custom UI component (objects) define, override these when create ACME controller
        /// <summary>
        /// Each accessor hands the base class a control from this window's XAML, or from nested
        /// views such as home and MixView.
        /// </summary>
        protected override System.Windows.Controls.ComboBox CultureCombo { get { return home.CurrentCulture; } }
        protected override System.Windows.Controls.Canvas CurveCanvas { get { return curvePanel; } }
        protected override CurveSelector CurveSelectorControl { get { return curveSelector; } }
        protected override System.Windows.Controls.ListBox ChannelList { get { return channelList; } }
        protected override System.Windows.Controls.ListBox EQList { get { return eqList; } }
        protected override MixGainViewBase viewMixInoutGain { get { return MixView; } }
        protected override System.Windows.Controls.ListBox InSourceLabelList { get { return MixView.InputLabelList; } }
        protected override System.Windows.Controls.ListBox InOutGainList { get { return MixView.GainInOutSetting; } }
        protected override System.Windows.Controls.ComboBox HpfFilterCombo { get { return HpfCombo; } }
        protected override System.Windows.Controls.ComboBox HpfSloperCombo { get { return HpfSloper; } }
        protected override System.Windows.Controls.ComboBox LpfFilterCombo { get { return LpfCombo; } }
        protected override System.Windows.Controls.ComboBox LpfSloperCombo { get { return LpfSloper; } }
        protected override System.Windows.UIElement DialogTitleBar { get { return DialogTitle; } }
        protected override System.Windows.Controls.TextBlock DialogTitleTextBlock { get { return DialogTitleTb; } }
        protected override System.Windows.Controls.Button ButtonCloseDialog { get { return btnCloseDialog; } }
        protected override System.Windows.Controls.Grid DialogViewContainer { get { return DialogMask; } }
        protected override DialogViewBase WaitingDialogView { get { return waitingView; } }
        protected override AboutViewBase AboutViewControl { get { return aboutView; } }
        protected override UpdateViewBase UpdateViewControl { get { return updateView; } }
        protected override InputFactorsViewBase InputFactorsViewControl { get { return inputFactorsView; } }
        protected override SyncGroupViewBase SyncGruopViewControl { get { return syncGroupView; } }
        protected override SaveSceneView SaveSceneViewControl { get { return saveSceneView; } }
        protected override SourcePairSceneView viewSourcePairToScene { get { return vwSourcePairToScene; } }
        protected override LockSceneView LockSceneViewControl { get { return lockSceneView; } }
        protected override StackPanel LockSceneOtherOpControl { get { return lockOtherOp; } }
        protected override System.Windows.Controls.Grid UnlockMaskGrid { get { return lockMask; } }
        protected override ContextMenu LoadFromMenu2 { get { return loadFrom2; } }
        protected override ContextMenu SelectGroupMenu { get { return grpmnu; } }
        #endregion
        #region XAML event
        #region TabSelectionChanged
        private void ClientArea_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from nested selectors such as the combos and list boxes
            // inside the tabs, so events not raised by ClientArea itself are ignored rather than
            // treated as tab switches.
            if (e.OriginalSource != ClientArea)
                return;
            // The lock check runs before any page-specific setup and only when a lock-scene view
            // is supplied.
            if (LockSceneViewControl != null)   //need check unlock
                CheckLock();
            switch (ClientArea.SelectedIndex)
            {
                // For the delay tab, delay sync is started on the view model before the page is
                // initialized with the context.
                case 2:
                    Vm.StartDelaySync();
                    delayPage.InitShow(context);
                    break;
                // This is the same tab SwitchToMixView selects, and the header is refilled every
                // time it becomes selected.
                case 3:  //mix view 
                    MixView.FillHeader();
                    break;
            }
        }

        #endregion
        #region OnMixViewShow,Hide
        protected override void SwitchToMixView(bool on_off)
        {
            base.SwitchToMixView(on_off);
            // Only switching on changes the tab. Setting index 3 raises
            // ClientArea_SelectionChanged, which fills the mix header.
            if (on_off)
            {
                ClientArea.SelectedIndex = 3;
            }
        }

        #endregion
        #region SizeChanged
        private void MainArea_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The flag defers the output channel width adjustment to later code instead of doing
            // it here.
            ReInitCurveCanvas();
            NeedAjustOutChannelWidth = true;
        }

        #endregion
        #endregion

        #region Can be override methods
        public override void ReConstructBinding()
        {
            base.ReConstructBinding();

            IDeviceData deviceData = Controller.DeviceData;
            // FirstOrDefault finds only the first LineInput2 entry, so a second one would stay.
            // With none, the list is left unchanged.
            ILineInSource remote = deviceData.AllowLineInSources.FirstOrDefault(a => a.SrcType == LineInSourceType.LineInput2);
            if (remote != null)
                deviceData.AllowLineInSources.Remove(remote);

            // Clearing ItemsSource first makes the ListBox regenerate its items even though the
            // same Auth array is assigned again, which would otherwise not count as a change.
            home.sceneList.ItemsSource=null;
           
            home.sceneList.ItemsSource=Controller.DeviceData.Auth;
        }
        protected override void RefreshMenusHighLight(uint idx)
        {
            base.RefreshMenusHighLight(idx);
            // When data is not enabled, the current marks and the list are left untouched.
            if (!Controller.DeviceData.DataDescription.DataEnable)
                return;

            AuthSetting[] authTbl = Controller.DeviceData.Auth;

            // For example, idx 2 sets IsCurrent on the entry with No 2 and clears it on all
            // others; if no entry matches, every mark is cleared.
            foreach(AuthSetting ast in authTbl)
            {
                if(ast.No==idx)
                    ast.IsCurrent = true;  //let Mark be display.
                else
                    ast.IsCurrent = false; //cancel mark.
            }

            // The same null-then-reassign reset as in ReConstructBinding, so the changed IsCurrent
            // marks are shown.
            home.sceneList.ItemsSource = null;
            home.sceneList.ItemsSource = base.Controller.DeviceData.Auth;
        }

        protected override bool MustShowUnlockNow()
        {
            // An unlock prompt is required on every tab except the first.
            return ClientArea.SelectedIndex != 0;
        }
        #endregion


        /// <summary>
        /// Mouse movement over the window triggers no action.
        /// </summary>
        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
        }
    }
}
