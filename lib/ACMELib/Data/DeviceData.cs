/*
 * Holds the device state the screens bind to and converts it to and from the JSON the device
 * stores. CreateDefault builds a factory state from a description. Settings and SaveSettings take
 * a DeviceSettings snapshot of that state and turn it into bytes. ReadSettings parses those bytes,
 * and LoadSettings copies values into the existing channel, input and mix objects, so bindings on
 * those objects keep their targets.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json;
using ACME.Base;
using ACME.Interface;
using PropertyChanged;

namespace ACME.Data
{
    /// <summary>
    /// Everything the program shows of a device: its description, channels, inputs, mix and scenes.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class DeviceData : IDeviceData
    {
        /// <summary>
        /// The number of scenes. CreateDefault numbers them 1 to 8, which leaves 0 to mean no
        /// scene.
        /// </summary>
        public const int SceneCount = 8;

        public IAudioAttribute DataDescription { get; set; }

        public IOutputChannelData[] OutputChannelDatas { get; set; } = new IOutputChannelData[0];

        public uint OutCount
        {
            get { return (uint)OutputChannelDatas.Length; }
        }

        /// <summary>
        /// Casts each channel to the concrete type, so enumerating this throws InvalidCastException
        /// if any entry is another IOutputChannelData implementation.
        /// </summary>
        public IEnumerable<OutputChannelData> Outputs
        {
            get { return OutputChannelDatas.Cast<OutputChannelData>(); }
        }

        public byte BTDefaultVol { get; set; }

        public AuthSetting[] Auth { get; set; } = new AuthSetting[0];

        /// <summary>The scene last loaded, 0 for none.</summary>
        public uint CurrentScene { get; set; }

        public IList<ILineInSource> AllowLineInSources { get; set; } = new ObservableCollection<ILineInSource>();

        public LineInSourceType DefaultLineIn { get; set; }

        public LineInSourceType CurrentAuxLineIn { get; set; }

        public List<InputSource> InputSources { get; set; } = new List<InputSource>();

        public List<MixGain> MixGains { get; set; } = new List<MixGain>();

        public BassSetting SuperBass { get; set; } = new BassSetting();

        /// <summary>
        /// The factory settings of a device with this description.
        /// </summary>
        public static DeviceData CreateDefault(IAudioAttribute attribute, int eqCount)
        {
            var data = new DeviceData { DataDescription = attribute };
            // Builds one channel per GainOutCount. Channels are numbered from 0 but named from 1,
            // so channel 0 is "CH1".
            var outputs = new IOutputChannelData[attribute.GainOutCount];
            for (uint i = 0; i < outputs.Length; i++)
            {
                // The high-pass starts at the lowest offered frequency (20) and the low-pass at
                // the highest (20000), the two ends of the range.
                outputs[i] = new OutputChannelData
                {
                    OutputChannelNo = i,
                    Name = "CH" + (i + 1),
                    Hpf = new FilterSetting { Freq = FilterSetting.Frequencies.First() },
                    Lpf = new FilterSetting { Freq = FilterSetting.Frequencies.Last() },
                    EQs = EQBand.BandFrequencies(eqCount).Select(f => new EQBand { Freq = f }).ToList(),
                };
            }
            data.OutputChannelDatas = outputs;
            // Builds one input per reported input type, numbered by its position in the list,
            // named after the enum member, and starting at factor 1.
            data.InputSources = attribute.InputTypes
                .Select((t, i) => new InputSource { InputChannelNo = (uint)i, InputType = t, Name = t.ToString(), Factor = 1 })
                .ToList();
            // Builds a matrix of GainInCount by output-count cells, set to 100 only where the
            // input and output numbers match. For example, 10 inputs and 8 outputs give 80 cells,
            // and inputs 8 and 9 start at 0 everywhere.
            for (uint i = 0; i < attribute.GainInCount; i++)
            {
                for (uint o = 0; o < outputs.Length; o++)
                {
                    data.MixGains.Add(new MixGain { InputChannelNo = i, OutputChannelNo = o, Gain = i == o ? 100 : 0 });
                }
            }
            foreach (LineInSourceType type in System.Enum.GetValues(typeof(LineInSourceType)))
            {
                data.AllowLineInSources.Add(new LineInSource { SrcType = type });
            }
            // Creates scenes 1 to SceneCount with empty names and no password.
            data.Auth = Enumerable.Range(1, SceneCount).Select(n => new AuthSetting { No = (uint)n, Name = "" }).ToArray();
            return data;
        }

        /// <summary>
        /// The settings as the device stores them, as current settings or as a scene.
        /// </summary>
        public byte[] SaveSettings(string name, string password)
        {
            // The result is the UTF-8 JSON of a DeviceSettings, which is the same shape
            // ReadSettings parses.
            return JsonSerializer.SerializeToUtf8Bytes(Settings(name, password));
        }

        public DeviceSettings Settings(string name, string password)
        {
            // Outputs is a new list that holds the same channel objects. InputSources, MixGains
            // and SuperBass are the live objects themselves, so changes made before serializing
            // show up in the snapshot.
            return new DeviceSettings
            {
                Name = name,
                Password = password,
                Outputs = Outputs.ToList(),
                InputSources = InputSources,
                MixGains = MixGains,
                DefaultLineIn = DefaultLineIn,
                CurrentAuxLineIn = CurrentAuxLineIn,
                SuperBass = SuperBass,
                CurrentScene = CurrentScene,
            };
        }

        /// <summary>
        /// Null when nothing was stored.
        /// </summary>
        public static DeviceSettings ReadSettings(byte[] stored)
        {
            // Malformed JSON throws JsonException, and the JSON literal null also gives null.
            return stored == null || stored.Length == 0 ? null : JsonSerializer.Deserialize<DeviceSettings>(stored);
        }

        /// <summary>
        /// Takes stored settings into the objects the screens are bound to.
        /// </summary>
        public void LoadSettings(DeviceSettings settings)
        {
            // Channels are matched by number. Stored channels with no live match are skipped, and
            // live channels missing from the store keep their values.
            foreach (var output in settings.Outputs)
            {
                var channel = Outputs.FirstOrDefault(c => c.OutputChannelNo == output.OutputChannelNo);
                if (channel != null)
                {
                    channel.Assign(output);
                }
            }
            // Inputs are matched by position rather than by number, and only Factor is taken. The
            // shorter of the two lists limits the copy.
            for (int i = 0; i < settings.InputSources.Count && i < InputSources.Count; i++)
            {
                InputSources[i].Factor = settings.InputSources[i].Factor;
            }
            foreach (var gain in settings.MixGains)
            {
                // Each stored cell is found by its input and output pair. Cells missing from
                // either side are left as they are.
                var cell = MixGains.FirstOrDefault(g => g.InputChannelNo == gain.InputChannelNo && g.OutputChannelNo == gain.OutputChannelNo);
                if (cell != null)
                {
                    cell.Gain = gain.Gain;
                }
            }
            DefaultLineIn = settings.DefaultLineIn;
            CurrentAuxLineIn = settings.CurrentAuxLineIn;
            // SuperBass is reassigned rather than copied into, so views have to follow the new
            // object through DeviceData.SuperBass.
            SuperBass = settings.SuperBass;
            CurrentScene = settings.CurrentScene;
        }
    }

    /// <summary>
    /// The serialized form of both the current settings and a scene. DeviceController writes Name
    /// and Password as null for the current settings.
    /// </summary>
    public class DeviceSettings
    {
        public string Name { get; set; }

        public string Password { get; set; }

        public List<OutputChannelData> Outputs { get; set; } = new List<OutputChannelData>();

        public List<InputSource> InputSources { get; set; } = new List<InputSource>();

        public List<MixGain> MixGains { get; set; } = new List<MixGain>();

        public LineInSourceType DefaultLineIn { get; set; }

        public LineInSourceType CurrentAuxLineIn { get; set; }

        public BassSetting SuperBass { get; set; } = new BassSetting();

        public uint CurrentScene { get; set; }
    }

    [AddINotifyPropertyChangedInterface]
    public class InputSource
    {
        public uint InputChannelNo { get; set; }

        public InputType InputType { get; set; }

        public string Name { get; set; }

        /// <summary>Level factor applied to this input, 0 to 2.</summary>
        public double Factor { get; set; }
    }

    [AddINotifyPropertyChangedInterface]
    public class LineInSource : ILineInSource
    {
        public LineInSourceType SrcType { get; set; }
    }

    [AddINotifyPropertyChangedInterface]
    public class MixGain
    {
        public uint InputChannelNo { get; set; }

        public uint OutputChannelNo { get; set; }

        /// <summary>Share of the input in the output, in percent.</summary>
        public int Gain { get; set; }
    }

    [AddINotifyPropertyChangedInterface]
    public class BassSetting
    {
        public bool Enable { get; set; }

        /// <summary>
        /// Also stays 60 when deserialized JSON has no Freq, because System.Text.Json only sets the
        /// fields that are present.
        /// </summary>
        public double Freq { get; set; } = 60;

        public double Gain { get; set; }
    }
}
