using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using ACME.Base;
using ACME.Interface;
using PropertyChanged;

namespace ACME.Data
{
    /// <summary>
    /// One output channel: level, delay, filters and EQ bands, with its link state in each kind of sync group.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class OutputChannelData : IOutputChannelData
    {
        public uint OutputChannelNo { get; set; }

        public OutputType OutputType { get; set; }

        public string Name { get; set; }

        public double Gain { get; set; }

        public double Delay { get; set; }

        public bool Mute { get; set; }

        public bool Phase { get; set; }

        public FilterSetting Hpf { get; set; } = new FilterSetting();

        public FilterSetting Lpf { get; set; } = new FilterSetting();

        public List<EQBand> EQs { get; set; } = new List<EQBand>();

        public DelayFineTune FineTune { get; set; } = new DelayFineTune();

        [JsonIgnore]
        public LinkStatus SyncLinkStatus { get; } = new LinkStatus();

        [JsonIgnore]
        public LinkStatus GainLinkStatus { get; } = new LinkStatus();

        [JsonIgnore]
        public LinkStatus DelayLinkStatus { get; } = new LinkStatus();

        /// <summary>
        /// Copies the parts that a sync group includes from another channel.
        /// </summary>
        public void CopyFrom(OutputChannelData source, bool eq, bool filter, bool gain, bool delay)
        {
            if (eq)
            {
                EQs = source.EQs.Select(b => new EQBand { Freq = b.Freq, Gain = b.Gain, Q = b.Q }).ToList();
            }
            if (filter)
            {
                Hpf = new FilterSetting { Freq = source.Hpf.Freq, Slope = source.Hpf.Slope };
                Lpf = new FilterSetting { Freq = source.Lpf.Freq, Slope = source.Lpf.Slope };
            }
            if (gain)
            {
                Gain = source.Gain;
            }
            if (delay)
            {
                Delay = source.Delay;
            }
        }

        /// <summary>
        /// Takes every stored setting of another channel, as a scene load does.
        /// </summary>
        public void Assign(OutputChannelData source)
        {
            CopyFrom(source, true, true, true, true);
            Name = source.Name;
            OutputType = source.OutputType;
            Mute = source.Mute;
            Phase = source.Phase;
            FineTune = source.FineTune;
        }
    }

    [AddINotifyPropertyChangedInterface]
    public class LinkStatus
    {
        public bool Active { get; set; }

        public bool Affected { get; set; }

        public bool Linking { get; set; }

        public string LinkingGroup { get; set; } = "";

        public void Assign(LinkStatus source)
        {
            Active = source.Active;
            Affected = source.Affected;
            Linking = source.Linking;
            LinkingGroup = source.LinkingGroup;
        }
    }

    [AddINotifyPropertyChangedInterface]
    public class FilterSetting
    {
        /// <summary>Crossover frequencies offered for the high- and low-pass filters, in Hz.</summary>
        public static readonly double[] Frequencies = EQBand.BandFrequencies(31);

        /// <summary>Filter slopes offered, in dB per octave.</summary>
        public static readonly int[] Slopes = { 6, 12, 18, 24, 30, 36, 42, 48 };

        public double Freq { get; set; }

        public int Slope { get; set; } = 12;
    }

    [AddINotifyPropertyChangedInterface]
    public class EQBand
    {
        public double Freq { get; set; }

        public double Gain { get; set; }

        public double Q { get; set; } = 4.32;

        /// <summary>
        /// Band centres spread evenly on a log scale from 20 Hz to 20 kHz.
        /// </summary>
        public static double[] BandFrequencies(int count)
        {
            return Enumerable.Range(0, count)
                .Select(i => System.Math.Round(20 * System.Math.Pow(1000, count > 1 ? (double)i / (count - 1) : 0)))
                .ToArray();
        }
    }

    /// <summary>
    /// The values the delay calculator keeps for a channel.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class DelayFineTune
    {
        public double SlitDend { get; set; }

        public double SlitC { get; set; }

        public double SlitR { get; set; }

        public double SlitI { get; set; }

        public double SlitL { get; set; }

        public double SpeedCorrect { get; set; }

        public double SideLength { get; set; }
    }
}
