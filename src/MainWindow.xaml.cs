/*
 * The window hands its named XAML controls to a shared base class through overridden properties,
 * so the base can drive curves, channel lists, filter combos, dialogs and menus without knowing
 * this layout. The handlers here adjust the noise-level step, toggle a popup of extra functions,
 * run a translate mode and switch the mix view. Translate mode starts when a double-click opens a
 * Translate window and sets Vm.InTranslateMode. After that, each left mouse press in the window is
 * previewed, and the text under the pointer is passed to that window's FindAKeyword.
 */
#region ;
using ACME.ExtControl;
using ACME.UIBase;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Forms = System.Windows.Forms;



using System.Windows.Controls.Primitives;
using Point = System.Windows.Point;
using System.Reflection;

using DoubleCombinations = System.Collections.Generic.IEnumerator<System.Tuple<double, double>>;
using ACME.ViewModel;

#endregion

namespace ACME
{
    public partial class MainWindow : MainWindowBase
    {
        /// <summary>
        /// The context goes straight to the base constructor; nothing else is set up here.
        /// </summary>
        public MainWindow(Interface.IContext context) : base(context) { }

        #region CurveViewBase
        protected override Viewbox OuterViewbox { get { return WrapViewBox; } }
        protected override Canvas CurveCanvas { get { return curvePanel; } }
        protected override ListBox ChannelList { get { return channelList; } }
        protected override ListBox EQList { get { return eqList; } }
        protected override ListBox InSourceLabelList { get { return InputLabelList; } }
        protected override ListBox InOutGainList { get { return GainInOutSetting; } }
        protected override ComboBox HpfFilterCombo { get { return HpfCombo; } }
        protected override ComboBox HpfSloperCombo { get { return HpfSloper; } }
        protected override ComboBox LpfFilterCombo { get { return LpfCombo; } }
        protected override ComboBox LpfSloperCombo { get { return LpfSloper; } }
        protected override ComboBox DefaultLineInCombo { get { return DefaultLineInSourceCombo; } }
        /// <summary>
        /// This layout has no current line-in combo, so the base receives null for this slot.
        /// </summary>
        protected override ComboBox CurrentLineInCombo { get { return null; } }
        protected override ComboBox CurrentAuxLineInCombo { get { return CurrentAuxLineInSource; } }
        protected override ComboBox CultureCombo { get { return CurrentCulture; } }
        /// <summary>
        /// No plain combo exists for noise level; NoiseLevelUpDownControl below returns the up-down
        /// control numNoiseLevel instead.
        /// </summary>
        protected override ComboBox NoiseLevelCombo { get { return null; } }
        protected override NoiseLevelUpDown NoiseLevelUpDownControl { get { return numNoiseLevel; } }
        #endregion
        protected override Grid DialogViewContainer { get { return DialogMask; } }
        protected override AboutViewBase AboutViewControl { get { return aboutView; } }
        protected override UpdateViewBase UpdateViewControl { get { return updateView; } }
        protected override DialogViewBase ManufactureViewControl { get { return mfcView; } }
        protected override InputFactorsViewBase InputFactorsViewControl { get { return inputFactorsView; } }
        protected override DelayCalc DelayCalcControl { get { return DelayCalcView; } }
        protected override DelaySync DelaySyncControl { get { return DelaySyncView; } }
        protected override SuperBaseSetViewBase BaseIncView { get { return BaseIncSetView; } }
        protected override ACME.UIBase.SyncGroupViewBase SyncGruopViewControl { get { return syncGroupView; } }
        protected override ACME.UIBase.SaveSceneView SaveSceneViewControl { get { return saveSceneView; } }
        protected override LockSceneView LockSceneViewControl { get { return lockSceneView; } }
        protected override StackPanel LockSceneOtherOpControl { get { return lockOtherOp; } }
        protected override Grid UnlockMaskGrid { get { return lockMask; } }
        protected override ContextMenu FileMenu { get { return mnuFile; } }
        protected override ContextMenu LoadFromMenu { get { return loadFrom; } }
        protected override ContextMenu LoadFromMenu2 { get { return loadFrom2; } }
        protected override ContextMenu PutToMenu { get { return putTo; } }
        protected override ContextMenu SelectGroupMenu { get { return grpmnu; } }
        protected override ACME.UIBase.CurveSelector CurveSelectorControl { get { return curveSelector; } }
        protected override MenuItem ImportFileMenu { get { return mnuImport; } }
        protected override MenuItem ExportFileMenu { get { return mnuExport; } }
        protected override DialogViewBase WaitingDialogView { get { return waitingView; } }
        protected override UIElement DialogTitleBar { get { return DialogTitle; } }
        protected override Button ButtonCloseDialog { get { return btnCloseDialog; } }
        protected override TextBlock DialogTitleTextBlock { get { return DialogTitleTb; } }
        protected override double PointRadiu { get { return 4; } }

        #region ClickEvent

        void numNoiseLevelValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Senders that are not a FloatUpDown are ignored.
            FloatUpDown s = sender as FloatUpDown;
            if (s != null)
            {
                // Below -30 the step becomes 0.2; at or above -30 the increment is left as it is.
                if (s.Value < -30)
                    s.Increment = 0.2;
            }
        }

        #region Show MoreFunction
        private void MoreFunction_Click(object sender, RoutedEventArgs e)
        {
            // Each click flips the popup, so one button both opens and closes it.
            popFunctions.IsOpen = !popFunctions.IsOpen;

        }
        #endregion

        #region Translate
        private void Window_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Outside translate mode the handler returns at once, so normal clicks pass through to
            // the controls untouched. Because this is a preview event, it runs before the clicked
            // control handles the press.
            if (!Vm.InTranslateMode)
                return;
            Console.WriteLine(e.OriginalSource);
            TextBlock t = e.OriginalSource as TextBlock;
            FrameworkElement cell = e.OriginalSource as FrameworkElement;
            if (e.OriginalSource is TextBlock)
                t = e.OriginalSource as TextBlock;
            else if (cell != null)
            {
                // When the clicked element is not a TextBlock itself, a TextBlock inside it is
                // searched for, so clicks on cells or borders still yield text.
                t = ACME.UIBase.ControlUtil.FindChild<TextBlock>(cell);
            }
            if (t != null)
            {
                // The raw local value is read instead of the displayed Text so a property-grid
                // item stored there can be recognized. If its runtime type is named PropertyItem,
                // its public Content property is fetched by reflection and used as the keyword.
                // Otherwise the TextBlock's Text is used.
                object o = t.ReadLocalValue(TextBlock.TextProperty);
                var type = o.GetType();
                if (type.Name == "PropertyItem")   //For PropertyGrid
                {
                    object content = type.InvokeMember("Content", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.GetProperty,
                                     null, o, null);
                    Console.WriteLine(content);

                    // Keywords are only sent while a Translate window exists; otherwise the click
                    // is inspected and dropped.
                    if (tForm != null)
                        tForm.FindAKeyword(content.ToString());
                }
                else
                    if (tForm != null)
                        tForm.FindAKeyword(t.Text);

            }
        }

        /// <summary>
        /// Holds the single Translate window so later double-clicks reuse it instead of opening
        /// another.
        /// </summary>
        Translate tForm;
        private void Translate_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A new window is created if translate mode is off or no window exists. Example: the
            // first double-click creates and shows the window and turns the mode on; a second
            // double-click skips this branch and only activates that window.
            if (!Vm.InTranslateMode || tForm == null)
            {
                tForm = new Translate(Application.Current as ElriFen.App, this); //生成新窗口
                tForm.Show();
                Vm.InTranslateMode = true;
                return;
            }

            tForm.Activate();
        }

        protected override void SwitchToMixView(bool on_off)
        {
            // Tab index 1 is the mix view and index 0 the normal view. The tab is selected before
            // the base call so the base sees the matching page.
            if (on_off)
            {
                this.ClientArea.SelectedIndex = 1;
            }
            else
            {
                this.ClientArea.SelectedIndex = 0;
            }
            base.SwitchToMixView(on_off);
        }

        #endregion

        #endregion
    }
}
