/*
 * Describes each output type by its side, frequency band and position in the car, and sorts a
 * device's output channels into lists by that description. OutputTypePopupViewVM builds a fixed
 * table from output type to description in its constructor. CarChannelViewModel is given that
 * table, and on each Refresh it clears its eight lists and files every channel by looking up the
 * channel's output type. A channel whose description fits no list, such as OutputType.None, is
 * left out.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ACME.Base;
using ACME.Interface;

namespace ACME.ViewModel
{
    /// <summary>
    /// Only Subwoofer changes where a channel is filed, sending it to BASE whatever its position;
    /// the other bands are not read when filing.
    /// </summary>
    public enum FrequencyBand
    {
        Full,
        Tweeter,
        Mid,
        Woofer,
        Subwoofer,
    }

    /// <summary>
    /// None puts a channel in no list unless its band is Subwoofer.
    /// </summary>
    public enum SpeakerPosition
    {
        None,
        Front,
        Rear,
        Back,
        Center,
    }

    /// <summary>
    /// Where an output type sits: side, frequency band and position in the car.
    /// </summary>
    public class OutputTypeSelectVM
    {
        public OutputType Type { get; set; }

        public Side Side { get; set; }

        public FrequencyBand Freq { get; set; }

        public SpeakerPosition Pos { get; set; }
    }

    /// <summary>
    /// The output types a channel can be set to.
    /// </summary>
    public class OutputTypePopupViewVM
    {
        public OutputTypePopupViewVM()
        {
            // None and Subwoofer both get Side.Both and no position, so only the band tells them
            // apart when channels are filed.
            Add(OutputType.None, Side.Both, FrequencyBand.Full, SpeakerPosition.None);
            Add(OutputType.FL_Tweeter, Side.Left, FrequencyBand.Tweeter, SpeakerPosition.Front);
            Add(OutputType.FL_Mid, Side.Left, FrequencyBand.Mid, SpeakerPosition.Front);
            Add(OutputType.FL_Woofer, Side.Left, FrequencyBand.Woofer, SpeakerPosition.Front);
            Add(OutputType.FL_Full, Side.Left, FrequencyBand.Full, SpeakerPosition.Front);
            Add(OutputType.FR_Tweeter, Side.Right, FrequencyBand.Tweeter, SpeakerPosition.Front);
            Add(OutputType.FR_Mid, Side.Right, FrequencyBand.Mid, SpeakerPosition.Front);
            Add(OutputType.FR_Woofer, Side.Right, FrequencyBand.Woofer, SpeakerPosition.Front);
            Add(OutputType.FR_Full, Side.Right, FrequencyBand.Full, SpeakerPosition.Front);
            Add(OutputType.RL_Full, Side.Left, FrequencyBand.Full, SpeakerPosition.Rear);
            Add(OutputType.RR_Full, Side.Right, FrequencyBand.Full, SpeakerPosition.Rear);
            Add(OutputType.BL_Full, Side.Left, FrequencyBand.Full, SpeakerPosition.Back);
            Add(OutputType.BR_Full, Side.Right, FrequencyBand.Full, SpeakerPosition.Back);
            Add(OutputType.Center, Side.Both, FrequencyBand.Full, SpeakerPosition.Center);
            Add(OutputType.Subwoofer, Side.Both, FrequencyBand.Subwoofer, SpeakerPosition.None);
        }

        public Dictionary<OutputType, OutputTypeSelectVM> outputTypeDefines { get; } = new Dictionary<OutputType, OutputTypeSelectVM>();

        private void Add(OutputType type, Side side, FrequencyBand freq, SpeakerPosition pos)
        {
            // Indexer assignment means a type added twice keeps its last description instead of
            // throwing, as Dictionary.Add would.
            outputTypeDefines[type] = new OutputTypeSelectVM { Type = type, Side = side, Freq = freq, Pos = pos };
        }
    }

    /// <summary>
    /// The output channels by where their output type sits in the car.
    /// </summary>
    public class CarChannelViewModel
    {
        private readonly OutputTypePopupViewVM types;

        public CarChannelViewModel(OutputTypePopupViewVM types)
        {
            this.types = types;
        }

        public ObservableCollection<IOutputChannelData> FL { get; } = new ObservableCollection<IOutputChannelData>();

        public ObservableCollection<IOutputChannelData> FR { get; } = new ObservableCollection<IOutputChannelData>();

        public ObservableCollection<IOutputChannelData> RL { get; } = new ObservableCollection<IOutputChannelData>();

        public ObservableCollection<IOutputChannelData> RR { get; } = new ObservableCollection<IOutputChannelData>();

        public ObservableCollection<IOutputChannelData> BL { get; } = new ObservableCollection<IOutputChannelData>();

        public ObservableCollection<IOutputChannelData> BR { get; } = new ObservableCollection<IOutputChannelData>();

        public ObservableCollection<IOutputChannelData> BASE { get; } = new ObservableCollection<IOutputChannelData>();

        public ObservableCollection<IOutputChannelData> MID { get; } = new ObservableCollection<IOutputChannelData>();

        public void Refresh(IDeviceData data)
        {
            // Clearing first keeps a channel from appearing in two lists when Refresh runs again
            // after its type changed.
            foreach (var list in new[] { FL, FR, RL, RR, BL, BR, BASE, MID })
            {
                list.Clear();
            }
            foreach (var channel in data.OutputChannelDatas)
            {
                // The indexer throws KeyNotFoundException for an output type that is not in the
                // table, which ends the refresh part way through.
                var place = types.outputTypeDefines[channel.OutputType];
                ListOf(place)?.Add(channel);
            }
        }

        private ObservableCollection<IOutputChannelData> ListOf(OutputTypeSelectVM place)
        {
            // Band is checked before position, so a subwoofer goes to BASE even if its position
            // were Front.
            if (place.Freq == FrequencyBand.Subwoofer)
            {
                return BASE;
            }
            switch (place.Pos)
            {
                case SpeakerPosition.Front:
                    // Only Left is tested, so Side.Both with a front, rear or back position falls
                    // into the right-hand list.
                    return place.Side == Side.Left ? FL : FR;
                case SpeakerPosition.Rear:
                    return place.Side == Side.Left ? RL : RR;
                case SpeakerPosition.Back:
                    return place.Side == Side.Left ? BL : BR;
                case SpeakerPosition.Center:
                    return MID;
                default:
                    // A non-subwoofer type with no position, such as OutputType.None, returns
                    // null, and Refresh's ?. skips the channel.
                    return null;
            }
        }
    }
}
