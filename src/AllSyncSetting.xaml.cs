/*
 * Builds a dialog that lists the channels of each output sync group, with each group's current
 * main channel preselected, and writes the chosen main channels and sync flags back to the live
 * group held by the main view model. The constructor reads mainVM.SyncGroupVM, creates a separate
 * AllSyncGroupDefine marked AllOutput and UI-use to serve as the DataContext, and fills one
 * KeyNamePair list per group. The third list and its panel are used only when GroupCount exceeds
 * 2. The confirm handler reads the flags from the DataContext and the selected items from the
 * lists, then updates the MainChNo of each group.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ACME.Interface;
using ACME.UIBase;
using ACME.ViewModel;

namespace ACME
{
    /// <summary>
    /// AllSyncSetting.xaml の相互作用ロジック
    /// </summary>
    public partial class AllSyncSetting : AllSyncSettingBase
    {
        #region --- Fields ---

        private IController _controller;
        /// <summary>
        /// There is one list per sync group, and each KeyNamePair is keyed by its channel number as
        /// a string; the confirm handler parses these keys back into MainChNo.
        /// </summary>
        private List<KeyNamePair> _lstChannel1;
        private List<KeyNamePair> _lstChannel2;
        private List<KeyNamePair> _lstChannel3;

        #endregion

        #region --- Properties ---

        /// <summary>
        /// コントローラー
        /// </summary>
        public IController Controller
        {
            get { return _controller; }
            set { _controller = value; }
        }

        #endregion

        #region --- Constructor ---

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="controller">コントローラー</param>
        public AllSyncSetting(IController controller)
        {
            Controller = controller;
            _lstChannel1 = new List<KeyNamePair>();
            _lstChannel2 = new List<KeyNamePair>();
            _lstChannel3 = new List<KeyNamePair>();

            // 出力チャンネルを列挙し、左側リストを生成する
            MainViewModel mainVM = (MainViewModel)Controller.Context.TopViewModel;
            // This is the live definition; Defines[0] and Defines[1] are read unconditionally
            // below, so it must hold at least two groups.
            AllSyncGroupDefine mainDef = mainVM.SyncGroupVM;
            AllSyncGroupDefine outputAllDef = new AllSyncGroupDefine()
            {
                Type = GroupType.AllOutput,
                IsUIUse = true,
            };
            // outputAllDef, not mainDef, becomes the DataContext, so the flags edited in the
            // dialog reach the live group only when the confirm handler copies them.
            mainDef.CloneTo(outputAllDef);

            // 出力チャネルを列挙し、処理する
            OutputChannelSyncGroup define1 = mainDef.Defines[0];
            OutputChannelSyncGroup define2 = mainDef.Defines[1];
            foreach (var item in define1.Items)
            {
                // An item is preselected when its channel number matches MainChNo as text; with
                // MainChNo 5, only the item with ChNo 5 is selected, and a null MainChNo selects
                // none.
                _lstChannel1.Add(new KeyNamePair
                (
                    key: item.ChNo.ToString()
                    , name: "Output Ch" + item.ChNo.ToString()
                    , displayText: item.Name
                    , isSelected: define1.MainChNo != null && define1.MainChNo.ToString() == item.ChNo.ToString()
                ));
            }
            foreach (var item in define2.Items)
            {
                _lstChannel2.Add(new KeyNamePair
                (
                    key: item.ChNo.ToString()
                    , name: "Output Ch" + item.ChNo.ToString()
                    , displayText: item.Name
                    , isSelected: define2.MainChNo != null && define2.MainChNo.ToString() == item.ChNo.ToString()
                ));
            }

            // 四系統用 （ver6.3より）
            if (mainDef.GroupCount > 2)
            {
                var define3 = mainDef.Defines[2];

                _lstChannel3 = new List<KeyNamePair>();
                foreach (var item in define3.Items)
                {
                    _lstChannel3.Add(new KeyNamePair
                    (
                        key: item.ChNo.ToString()
                        , name: "Output Ch" + item.ChNo.ToString()
                        , displayText: item.Name
                        , isSelected: define3.MainChNo != null && define3.MainChNo.ToString() == item.ChNo.ToString()
                    ));
                }
            }

            // Controls declared in XAML, such as group1 and channelGroup3, are usable only after
            // this call, and the scaling below multiplies whatever Width and Height hold after it,
            // e.g. a width of 400 with ScaleX 1.5 becomes 600.
            InitializeComponent();

            if(mainVM.ShowWindowMax)
            {
                Width *= mainVM.ScaleX;
                Height *= mainVM.ScaleY;
            }

            group1.ItemsSource = _lstChannel1;
            group2.ItemsSource = _lstChannel2;

            // 四系統用
            if (mainVM.SyncGroupVM.GroupCount > 2)
            {
                group3.ItemsSource = _lstChannel3;
            }
            else
            {
                // 使わない項目は隠す
                channelGroup3.Visibility = Visibility.Collapsed;
            }

            DataContext = outputAllDef;
        }

        #endregion

        #region --- Methods ---

        /// <summary>
        /// No code in this class writes to the live group on this path.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Cancel();
        }


        private void btnBaseFromLeft_Click(object sender, RoutedEventArgs e)
        {
            MainViewModel mainVM = (MainViewModel)Controller.Context.TopViewModel;
            AllSyncGroupDefine syncGroup = mainVM.SyncGroupVM;
            var define = (AllSyncGroupDefine)DataContext;

            // 同期のonoff同期チェック
            syncGroup.RelatePolicy = define.RelatePolicy;
            syncGroup.IncludeGain = define.IncludeGain;
            syncGroup.IncludeEQ = define.IncludeEQ;
            syncGroup.IncludeFilter = define.IncludeFilter;

            // The flags above are written before any check, so they stay on the live group even
            // when the selection check below returns early; with RelatePolicy on, the channel
            // selections are not read at all.
            if (define.RelatePolicy)
            {
                OK();
                return;
            }

            var ch1 = _lstChannel1.FirstOrDefault(x => x.IsSelected);
            var ch2 = _lstChannel2.FirstOrDefault(x => x.IsSelected);

            KeyNamePair ch3 = null;
            if (define.GroupCount > 2 && _lstChannel3 != null)
            {
                ch3 = _lstChannel3.FirstOrDefault(x => x.IsSelected);
            }

            // Group 3 is required only when GroupCount exceeds 2; a missing selection in any
            // required group shows a message and leaves every MainChNo unchanged.
            if (ch1 == null || ch2 == null || (define.GroupCount > 2 && ch3 == null))
            {
                new MessageBox("ch1とch2のチャンネルが選ばれていません", "", MessageBoxImage.Information, MessageBoxButton.OK, null).ShowDialog();
                return;
            }

            // Keys were built from ChNo, so int.Parse recovers the channel number, which is then
            // stored as uint; e.g. key "3" sets Defines[0].MainChNo to 3.
            BaseFromChn1 = int.Parse(ch1.Key);
            syncGroup.Defines[0].MainChNo = (uint)BaseFromChn1;

            BaseFromChn2 = int.Parse(ch2.Key);
            syncGroup.Defines[1].MainChNo = (uint)BaseFromChn2;

            // With two groups, Defines[2] is never touched.
            if (define.GroupCount <= 2)
            {
                OK();
                return;
            }

            syncGroup.Defines[2].MainChNo = (uint)int.Parse(ch3.Key);

            OK();
        }

        #endregion
    }
}
