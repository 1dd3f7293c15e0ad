/*
 * Supplies the base view with this window's XAML-named controls through property overrides, so the
 * base class can run its logic against this layout. Two of these properties return null because
 * this layout has no such combo box. The event handlers toggle the functions popup, change a gain
 * spinner's step size, and keep the ClientArea tab selection in step with the mix view. They also
 * run a translate mode: IniLangaugeForm opens the Translate window and sets Vm.InTranslateMode,
 * and TestTranslateForm then sends each clicked TextBlock's binding path or text to that window.
 */
using ACME.UIBase;
using ElriFen;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using PropertyChanged;
using ACME.ExtControl;

namespace ACME
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView
    {
        /// <summary>
        /// Hands the context straight to the base constructor and adds no setup of its own.
        /// </summary>
        public MainView(Interface.IContext context) : base(context) { }

        /// <summary>
        /// The Translate window. It stays null until IniLangaugeForm first creates it, is reused
        /// while translate mode is on, and TestTranslateForm sends keywords to it.
        /// </summary>
        protected Translate tForm;

        #region Overrides to base members

        /// <summary>
        /// Each override returns an element named in MainView.xaml, so the base class works with
        /// these controls only through these accessors.
        /// </summary>
        protected override Viewbox OuterViewbox
        {
            get
            {
                return WrapViewBox;
            }
        }

        protected override Canvas CurveCanvas
        {
            get
            {
                return curvePanel;
            }
        }

        protected override ListBox ChannelList
        {
            get
            {
                return channelList;
            }
        }

        protected override ListBox EQList
        {
            get
            {
                return eqList;
            }
        }

        protected override MixGainViewBase viewMixInoutGain
        {
            get
            {
                return mixGainView;
            }
        }

        /// <summary>
        /// This list and InOutGainList are read from inside mixGainView rather than from this
        /// window's own elements, so they depend on that control exposing them.
        /// </summary>
        protected override ListBox InSourceLabelList
        {
            get
            {
                return this.mixGainView.InputLabelList;
            }
        }

        protected override ListBox InOutGainList
        {
            get
            {
                return this.mixGainView.GainInOutSetting;
            }
        }

        protected override ComboBox HpfFilterCombo
        {
            get
            {
                return HpfCombo;
            }
        }

        protected override ComboBox HpfSloperCombo
        {
            get
            {
                return HpfSloper;
            }
        }

        protected override ComboBox LpfFilterCombo
        {
            get
            {
                return LpfCombo;
            }
        }

        protected override ComboBox LpfSloperCombo
        {
            get
            {
                return LpfSloper;
            }
        }

        protected override ComboBox DefaultLineInCombo
        {
            get
            {
                return DefaultLineInSourceCombo;
            }
        }

        /// <summary>
        /// This layout has no current line-in combo, so the base class receives null here.
        /// </summary>
        protected override ComboBox CurrentLineInCombo
        {
            get
            {
                return null;
            }
        }

        protected override ComboBox CurrentAuxLineInCombo
        {
            get
            {
                return CurrentAuxLineInSource;
            }
        }

        protected override ComboBox CultureCombo
        {
            get
            {
                return CurrentCulture;
            }
        }

        /// <summary>
        /// This layout has no noise level combo; NoiseLevelUpDownControl supplies the numNoiseLevel
        /// spinner instead.
        /// </summary>
        protected override ComboBox NoiseLevelCombo
        {
            get
            {
                return null;
            }
        }

        protected override NoiseLevelUpDown NoiseLevelUpDownControl
        {
            get
            {
                return numNoiseLevel;
            }
        }

        protected override Grid DialogViewContainer
        {
            get
            {
                return DialogMask;
            }
        }

        protected override AboutViewBase AboutViewControl
        {
            get
            {
                return aboutView;
            }
        }

        protected override UpdateViewBase UpdateViewControl
        {
            get
            {
                return updateView;
            }
        }

        protected override DialogViewBase ManufactureViewControl
        {
            get
            {
                return mfcView;
            }
        }

        protected override InputFactorsViewBase InputFactorsViewControl
        {
            get
            {
                return inputFactorsView;
            }
        }

        protected override DelayCalc DelayCalcControl
        {
            get
            {
                return DelayCalcView;
            }
        }

        protected override DelaySync DelaySyncControl
        {
            get
            {
                return this.DelaySyncView;
            }
        }

        protected override SuperBaseSetViewBase BaseIncView
        {
            get
            {
                return BaseIncSetView;
            }
        }

        protected override SyncGroupViewBase SyncGruopViewControl
        {
            get
            {
                return syncGroupView;
            }
        }

        protected override SaveSceneView SaveSceneViewControl
        {
            get
            {
                return saveSceneView;
            }
        }

        protected override SourcePairSceneView viewSourcePairToScene
        {
            get
            {
                return vwSourcePairToScene;
            }
        }

        protected override LockSceneView LockSceneViewControl
        {
            get
            {
                return lockSceneView;
            }
        }

        protected override StackPanel LockSceneOtherOpControl
        {
            get
            {
                return lockOtherOp;
            }
        }

        protected override Grid UnlockMaskGrid
        {
            get
            {
                return lockMask;
            }
        }

        protected override ContextMenu FileMenu
        {
            get
            {
                return mnuFile;
            }
        }

        protected override ContextMenu LoadFromMenu
        {
            get
            {
                return loadFrom;
            }
        }

        protected override ContextMenu LoadFromMenu2
        {
            get
            {
                return loadFrom2;
            }
        }

        protected override ContextMenu PutToMenu
        {
            get
            {
                return putTo;
            }
        }

        protected override ContextMenu SelectGroupMenu
        {
            get
            {
                return grpmnu;
            }
        }

        protected override CurveSelector CurveSelectorControl
        {
            get
            {
                return curveSelector;
            }
        }

        protected override MenuItem ImportFileMenu
        {
            get
            {
                return mnuImport;
            }
        }

        protected override MenuItem ExportFileMenu
        {
            get
            {
                return mnuExport;
            }
        }

        protected override DialogViewBase WaitingDialogView
        {
            get
            {
                return waitingView;
            }
        }

        protected override UIElement DialogTitleBar
        {
            get
            {
                return DialogTitle;
            }
        }

        protected override Button ButtonCloseDialog
        {
            get
            {
                return btnCloseDialog;
            }
        }

        protected override TextBlock DialogTitleTextBlock
        {
            get
            {
                return DialogTitleTb;
            }
        }

        /// <summary>
        /// Fixed radius of 4 for this view.
        /// </summary>
        protected override double PointRadiu
        {
            get
            {
                return 4;
            }
        }

        #endregion Overrides to base members

        #region Eevents handlers

        /// <summary>
        /// Once a gain spinner's value goes below -30, its step becomes 0.2. For example, a value
        /// of -31 sets Increment to 0.2. This handler does not restore the step if the value later
        /// rises above -30.
        /// </summary>
        void GainUD_ValueChanged_One(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            FloatUpDown item = sender as FloatUpDown;
            if (item != null)
            {
                if (item.Value < -30)
                {
                    item.Increment = 0.2;
                }
            }
        }

        /// <summary>
        /// Each click flips the popup, so one button both opens and closes it.
        /// </summary>
        void ShowFuncWindow(object sender, RoutedEventArgs e)
        {
            popFunctions.IsOpen = !popFunctions.IsOpen;
        }

        /// <summary>
        /// Mouse handler that does nothing unless translate mode is on. It finds a TextBlock at the
        /// click and sends tForm either its binding path or its text, to be looked up as a keyword.
        /// </summary>
        private void TestTranslateForm(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (!Vm.InTranslateMode)
            {
                return;
            }

            Console.WriteLine(e.OriginalSource);

            TextBlock tbSelected = null;

            //检查当前控件是否文本
            if (e.OriginalSource is TextBlock)
            {
                tbSelected = (TextBlock)e.OriginalSource;
            }
            else
            {
                // If the click did not land directly on a TextBlock, clicks whose sender is a Grid
                // or a Window are ignored.
                if (sender is Grid)
                {
                    return;
                }

                if (sender is Window)
                {
                    return;
                }

                FrameworkElement parent = e.OriginalSource as FrameworkElement;

                //递归查找当前窗体任意位置是否有文本
                if (parent != null)
                {
                    // Searches below the clicked element for a TextBlock to use in place of the
                    // clicked element.
                    tbSelected = ControlUtil.FindChild<TextBlock>(parent, null);
                }
            }

            if (tbSelected == null)
            {
                return;
            }

            // ReadLocalValue returns the binding expression when Text is data-bound, or the local
            // value otherwise, so its type shows which of the two cases applies.
            object objInfo = tbSelected.ReadLocalValue(TextBlock.TextProperty);
            Type type = objInfo.GetType();
            // Only a local value whose type is named BindingExpression has its binding read by
            // reflection; anything else falls through to the plain Text lookup.
            if (type.Name == "BindingExpression")
            {
                // The ParentBinding property is read by reflection and cast to Binding. Its path
                // becomes the keyword, and the displayed text is used when the path is null. For
                // example, Text bound with Path=Title sends "Title".
                object objBinding = type.InvokeMember("ParentBinding", BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty, null, objInfo, null);
                Console.WriteLine(objBinding);

                if (this.tForm != null)
                {
                    this.tForm.FindAKeyword(((System.Windows.Data.Binding)objBinding).Path?.Path ?? tbSelected.Text);
                }
                // Returns here so the plain text is not sent as a second keyword.
                return;
            }

            // try to get the text value
            if (this.tForm != null)
            {
                this.tForm.FindAKeyword(tbSelected.Text);
            }
        }

        /// <summary>
        /// If translate mode is already on and the window exists, it is brought forward instead of
        /// opened again. Otherwise a new Translate window is created and shown, and translate mode
        /// is turned on. This includes the case where the mode is on but tForm is null.
        /// </summary>
        private void IniLangaugeForm(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (Vm.InTranslateMode)
            {
                if (tForm != null)
                {
                    tForm.Activate();
                    return;
                }
            }

            // The current application is passed as App (null if it is some other type), together
            // with this view as the window whose texts are translated.
            tForm = new Translate(Application.Current as App, this);
            tForm.Show();
            Vm.InTranslateMode = true;
        }

        /// <summary>
        /// Notify Mix view status changed
        /// </summary>
        /// <param name="on_off"></param>
        protected override void SwitchToMixView(bool on_off)
        {
            // Tab index 1 is the mix page and index 0 the other page; the selection is set before
            // the base class is notified.
            if (on_off)
            {
                ClientArea.SelectedIndex = 1;
            }
            else
            {
                ClientArea.SelectedIndex = 0;
            }

            base.SwitchToMixView(on_off);
        }

        /// <summary>
        /// Keeps the base view's mix state in step when the user changes tabs.
        /// </summary>
        private void ClientArea_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from list boxes and combo boxes inside the tabs, so only
            // events raised by ClientArea itself are handled here.
            if (e.OriginalSource != this.ClientArea)
            {
                return;
            }

            // The lock check runs only when a lock scene view is supplied.
            if (LockSceneViewControl != null)
            {
                CheckLock();
            }

            // Calls the base method directly rather than the override above, so SelectedIndex is
            // not set again from inside its own change handler. Selecting tab 0 does not call the
            // base with false.
            if (ClientArea.SelectedIndex == 1)
            {
                //show mix view
                base.SwitchToMixView(true);
            }
        }

        #endregion Events Handlers
    }
}
