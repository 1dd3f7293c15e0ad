/*
 * Shows a dialog for choosing how paired output channel groups are synchronized, and writes the
 * choice back to the main view model's shared pair-sync settings. The constructor fills a UI-only
 * PairSyncGroupDefine from the live settings, binds the dialog to it, and lists the multi-item
 * channel groups in pairDesc. The copy-left, copy-right and default handlers set RelatePolicy and
 * CopyFrom on that copy, call SaveConfig, then close through base OK. Cancel closes without
 * calling SaveConfig.
 */
using System.Text;
using System.Windows;
using System.Linq;
using ACME.Interface;
using ACME.ViewModel;
using ACME.Base;
using ACME.Data;
using ACME.UIBase;

namespace ACME
{
    /// <summary>
    /// 输出通道设置对话框控件类
    /// </summary>
    public partial class PairSyncSetting : ACME.UIBase.PairSyncSettingBase
    {
        #region Field and Property

        private IController _controller;
        /// <summary>
        /// Working copy that the dialog binds to; it is marked IsUIUse and typed OutputSACD before
        /// being filled.
        /// </summary>
        private PairSyncGroupDefine _ui;

        /// <summary>
        /// Controller
        /// </summary>
        public IController Controller
        {
            get { return _controller; }
            set { _controller = value; }
        }

        public PairSyncGroupDefine ui
        {
            get { return _ui; }
            set { _ui = value; }
        }

        #endregion

        #region Constructor

        public PairSyncSetting(IController controller)
        {
            this.Controller = controller;

            MainViewModel mainVM = Controller.Context.TopViewModel as MainViewModel;

            PairSyncGroupDefine pairGroupVM = mainVM.SyncPairGroupVM;

            _ui = new PairSyncGroupDefine();
            _ui.Type = GroupType.OutputSACD;
            _ui.IsUIUse = true;

            // Fills the working copy from the live settings, so dialog edits go to _ui until
            // SaveConfig writes selected fields back.
            pairGroupVM.CloneTo(_ui);

            StringBuilder sb = new StringBuilder();
            foreach (OutputChannelSyncGroup group in pairGroupVM.Defines)
            {
                //声道组只有一个子项，则不用显示
                if (group.Items.Count <= 1)
                {
                    continue;
                }

                // Joins each group's item names with one separator and appends a second string
                // after the group, so groups A,B and C,D,E give two joined segments.
                string str = string.Join(wwycopm88pZQOpZQvP.HATvAinK0qiHRVvEg0.ALtx5dPCMI(5900), group.Items.Select(item => item.Name).ToList());

                sb.Append(str).Append(wwycopm88pZQOpZQvP.HATvAinK0qiHRVvEg0.ALtx5dPCMI(1760));
            }

            // When the main window is maximized, the window size is scaled after
            // InitializeComponent.
            InitializeComponent();

            if (mainVM.ShowWindowMax)
            {
                // The size is multiplied by the main window's scale, so a ScaleX of 1.5 turns a
                // width of 400 into 600.
                this.Width = this.Width * mainVM.ScaleX;
                this.Height = this.Height * mainVM.ScaleY;
            }

            this.DataContext = _ui;

            pairDesc.Text = sb.ToString();
        }

        #endregion

        #region Event Handler

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            base.Cancel();
        }

        private void OnCopyFromLeft(object sender, RoutedEventArgs e)
        {
            // Copying from one side turns RelatePolicy off, while OnDefault turns it on.
            _ui.RelatePolicy = false;

            _ui.CopyFrom = Side.Left;

            SaveConfig();

            base.OK();
        }

        private void OnCopyFromRight(object sender, RoutedEventArgs e)
        {
            _ui.RelatePolicy = false;

            _ui.CopyFrom = Side.Right;

            SaveConfig();

            base.OK();
        }

        private void OnDefault(object sender, RoutedEventArgs e)
        {
            _ui.RelatePolicy = true;

            _ui.CopyFrom = Side.Default;

            SaveConfig();

            base.OK();
        }

        #endregion

        #region Methods

        /// <summary>
        /// 保存设置
        /// </summary>
        private void SaveConfig()
        {
            // SaveConfig writes back only RelatePolicy, IncludeGain, IncludeEQ, IncludeFilter and
            // CopyFrom; other fields of _ui are not written back.
            MainViewModel mainVM = (MainViewModel)Controller.Context.TopViewModel;

            PairSyncGroupDefine setting = mainVM.SyncPairGroupVM;

            setting.RelatePolicy = _ui.RelatePolicy;

            setting.IncludeGain = _ui.IncludeGain;
            setting.IncludeEQ = _ui.IncludeEQ;

            setting.IncludeFilter = _ui.IncludeFilter;

            setting.CopyFrom = _ui.CopyFrom;
        }

        #endregion
    }
}
