/*
 * Connects the controls declared in this window's XAML to the abstract control slots of
 * MainWindowBase, so the base class's shared logic runs against this window's layout. The
 * constructor passes the context straight to the base constructor. Apart from that mapping, the
 * window toggles a popup of functions and, when the mix view is switched on or off, selects the
 * matching tab of ClientArea before calling the base implementation.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using ACME.UIBase;
using System.Windows.Controls.Primitives;
namespace ACME
{
    /// <summary>
    /// OEMMainWindow_PHOENIX.xaml 的交互逻辑
    /// </summary>
    public partial class OEMMainWindow_PHOENIX : MainWindowBase
    {
        public OEMMainWindow_PHOENIX(Interface.IContext context) : base(context) { }

        #region Properties
        /// <summary>
        /// Each override below returns an element named in the XAML, so renaming an element there
        /// means changing its getter here. A few slots map to nested parts: InSourceLabelList
        /// returns mixView's InputLabelList, not a control of its own.
        /// </summary>
        protected override Canvas CurveCanvas { get { return curvePanel; } }
        protected override ListBox ChannelList { get { return channelList; } }
        protected override ListBox EQList { get { return eqList; } }
        protected override ListBox InSourceLabelList { get { return mixView.InputLabelList; } }
        protected override MixGainViewBase viewMixInoutGain { get { return mixView; } }
        protected override ComboBox HpfFilterCombo { get { return HpfCombo; } }
        protected override ComboBox HpfSloperCombo { get { return HpfSloper; } }
        protected override ComboBox LpfFilterCombo { get { return LpfCombo; } }
        protected override ComboBox LpfSloperCombo { get { return LpfSloper; } }
        protected override ComboBox DefaultLineInCombo { get { return DefaultLineInSourceCombo; } }
        /// <summary>
        /// This window returns null for this slot. NoiseLevelCombo below also returns null.
        /// </summary>
        protected override ComboBox CurrentLineInCombo { get { return null; } }
        protected override ComboBox CurrentAuxLineInCombo { get { return CurrentAuxLineInSource; } }
        protected override ComboBox CultureCombo { get { return CurrentCulture; } }
        protected override ComboBox NoiseLevelCombo { get { return null; } }
        protected override Grid DialogViewContainer { get { return DialogMask; } }
        protected override AboutViewBase AboutViewControl { get { return aboutView; } }
        protected override UpdateViewBase UpdateViewControl { get { return updateView; } }
        protected override DialogViewBase ManufactureViewControl { get { return mfcView; } }
        protected override InputFactorsViewBase InputFactorsViewControl { get { return inputFactorsView; } }
        protected override DelayCalc DelayCalcControl { get { return DelayCalcView; } }
        protected override DelaySync DelaySyncControl { get { return DelaySyncView; } }
        protected override SyncGroupViewBase SyncGruopViewControl { get { return syncGroupView; } }
        protected override SaveSceneView SaveSceneViewControl { get { return saveSceneView; } }
        protected override LockSceneView LockSceneViewControl { get { return lockSceneView; } }
        protected override StackPanel LockSceneOtherOpControl { get { return lockOtherOp; } }
        protected override Grid UnlockMaskGrid { get { return lockMask; } }
        protected override ContextMenu LoadFromMenu { get { return loadFrom; } }
        protected override ContextMenu LoadFromMenu2 { get { return loadFrom2; } }
        protected override ContextMenu PutToMenu { get { return putTo; } }
        protected override ContextMenu SelectGroupMenu { get { return grpmnu; } }
        protected override MenuItem ImportFileMenu { get { return mnuImport; } }
        protected override MenuItem ExportFileMenu { get { return mnuExport; } }
        protected override CurveSelector CurveSelectorControl { get { return curveSelector; } }
        protected override DialogViewBase WaitingDialogView { get { return waitingView; } }
        protected override UIElement DialogTitleBar { get { return DialogTitle; } }
        protected override Button ButtonCloseDialog { get { return btnCloseDialog; } }
        protected override TextBlock DialogTitleTextBlock { get { return DialogTitleTb; } }
        /// <summary>
        /// This is a fixed value of 4, returned the same way on every read.
        /// </summary>
        protected override double PointRadiu { get { return 4; } }
        #endregion

        #region Event
        /// <summary>
        /// Each click flips popFunctions between open and closed. A second click closes a popup
        /// that the first click opened.
        /// </summary>
        private void btnPopup_Click(object sender, RoutedEventArgs e)
        {
            popFunctions.IsOpen = !popFunctions.IsOpen;
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void Window_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
        #endregion

        #region override
        /// <summary>
        /// ClientArea's tabs are fixed by index here: index 1 is used when on_off is true and index
        /// 0 when it is false. Adding, removing or reordering the tabs in the XAML changes which
        /// view these indexes select.
        /// </summary>
        protected override void SwitchToMixView(bool on_off)
        {
            if (on_off) this.ClientArea.SelectedIndex = 1;
            else this.ClientArea.SelectedIndex = 0;

            // The base logic runs only after the tab has been switched, so it runs with the new
            // tab already selected.
            base.SwitchToMixView(on_off);
        }
        #endregion
    }
}
