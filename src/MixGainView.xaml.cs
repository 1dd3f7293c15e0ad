using ACME.UIBase;
using System.Windows;
using System.Windows.Controls;

namespace ACME
{
    /// <summary>
    /// MixGainView.xaml 的交互逻辑
    /// </summary>
    public partial class MixGainView : MixGainViewBase
    {
        public override ListBox ChannelNoList => chNoList;

        public override ListBox ChannelLabelList => InputLabelList;

        public override ListBox ChannelGainList => GainInOutSetting;

        public override Button InputSettingButton => SetInputFactors;

        public MixGainView()
        {
            InitializeComponent();
            // Takes the application's shared context only when none is set; this assumes
            // Application.Current is an ElriFen.App, otherwise app is null here.
            if (context == null)
            {
                ElriFen.App app = System.Windows.Application.Current as ElriFen.App;
                context = app.context;
            }
        }
    }
}
