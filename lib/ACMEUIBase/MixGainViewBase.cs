using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ACME.Data;
using ACME.Interface;
using PropertyChanged;

namespace ACME.UIBase
{
    /// <summary>
    /// The mix matrix: one gain cell per input and output, with input labels down the side and output labels
    /// across the top.
    /// </summary>
    public abstract class MixGainViewBase : UserControl
    {
        protected MixGainViewBase()
        {
            AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((s, e) =>
            {
                if (e.OriginalSource == InputSettingButton)
                {
                    (Window.GetWindow(this) as MainWindowBase)?.SetInputFactors_Click(e.OriginalSource, e);
                }
            }));
        }

        public abstract ListBox ChannelNoList { get; }

        public abstract ListBox ChannelLabelList { get; }

        public abstract ListBox ChannelGainList { get; }

        public abstract Button InputSettingButton { get; }

        public IContext context { get; set; }

        public ObservableCollection<MixGainViewModel> InoutGainsCollection { get; } = new ObservableCollection<MixGainViewModel>();

        public ObservableCollection<MixGainViewModel> InputLabelCollection { get; } = new ObservableCollection<MixGainViewModel>();

        public ObservableCollection<MixGainViewModel> OutputLabelCollection { get; } = new ObservableCollection<MixGainViewModel>();

        /// <summary>
        /// Fills the cells and labels from the active device.
        /// </summary>
        public void FillHeader()
        {
            var data = (DeviceData)context.ActiveDeviceData;
            InoutGainsCollection.Clear();
            InputLabelCollection.Clear();
            OutputLabelCollection.Clear();
            foreach (var source in data.InputSources)
            {
                InputLabelCollection.Add(new MixGainViewModel(source.InputChannelNo, 0, source.Name));
            }
            foreach (var channel in data.Outputs)
            {
                OutputLabelCollection.Add(new MixGainViewModel(0, channel.OutputChannelNo, channel.Name));
            }
            foreach (var gain in data.MixGains)
            {
                InoutGainsCollection.Add(new MixGainViewModel(gain, context.Controller));
            }
            ChannelLabelList.DisplayMemberPath = "Label";
            ChannelLabelList.ItemsSource = InputLabelCollection;
            ChannelNoList.DisplayMemberPath = "Label";
            ChannelNoList.ItemsSource = OutputLabelCollection;
            ChannelGainList.ItemsSource = InoutGainsCollection;
        }
    }

    /// <summary>
    /// A label of the mix matrix, or a cell over one MixGain whose changes are written to the device.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class MixGainViewModel
    {
        private readonly MixGain cell;
        private readonly IController controller;

        public MixGainViewModel(uint inputChannelNo, uint outputChannelNo, string label)
        {
            InputChannelNo = inputChannelNo;
            OutputChannelNo = outputChannelNo;
            Label = label;
        }

        public MixGainViewModel(MixGain cell, IController controller)
            : this(cell.InputChannelNo, cell.OutputChannelNo, null)
        {
            this.cell = cell;
            this.controller = controller;
        }

        public uint InputChannelNo { get; set; }

        public uint OutputChannelNo { get; set; }

        public bool HighLight { get; set; }

        public string Label { get; set; }

        public int Gain
        {
            get { return cell.Gain; }
            set
            {
                cell.Gain = value;
                controller.WriteSettings();
            }
        }
    }
}
