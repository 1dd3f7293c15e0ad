/*
 * Holds the factory settings as plain properties that the PropertyChanged weaver makes observable.
 * The constructor builds one input-type setting for each input type the audio attribute lists, and
 * they start in use and in the attribute's order.
 */
using System.Collections.Generic;
using System.Linq;
using ACME.Base;
using ACME.Interface;
using PropertyChanged;

namespace ACME.UIBase.Setting
{
    /// <summary>
    /// The factory settings edited in the manufacturer view.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class ManufactureSetting
    {
        public ManufactureSetting(IAudioAttribute attribute)
        {
            // Each type's Position is its index in attribute.InputTypes, so the third listed type
            // gets Position 2, and every entry starts with Used set to true.
            inputTypeSettings = attribute.InputTypes
                .Select((t, i) => (IInputTypeSetting)new InputTypeSetting { InputType = t, Used = true, Position = (sbyte)i })
                .ToList();
        }

        /// <summary>
        /// Only the constructor assigns the list, so callers change its items rather than replacing
        /// the list.
        /// </summary>
        public List<IInputTypeSetting> inputTypeSettings { get; private set; }

        public bool Is680 { get; set; }

        public bool Full { get; set; }

        public bool OnlySetId { get; set; }

        public string CustomerCode { get; set; }

        public byte CustomerIdHigh { get; set; }

        public byte CustomerIdLow { get; set; }

        public string CustomerModel { get; set; }

        public string HardwareModel { get; set; }

        public string Remark { get; set; }

        public byte OutputCount { get; set; }

        public int InputCount { get; set; }

        public byte BTDefaultVol { get; set; }

        public bool EnableShowLessEQ { get; set; }

        public byte EnableConfigInputTypeByUser { get; set; }

        public int RawNoiseLevel { get; set; }

        public bool SupportV15 { get; set; }

        public bool OTGSupportCharge { get; set; }

        public bool VoltageSensor { get; set; }

        public bool TemperatureSensor { get; set; }

        public ushort TemperatureLimit { get; set; }

        public bool Out78 { get; set; }
    }

    [AddINotifyPropertyChangedInterface]
    public class InputTypeSetting : IInputTypeSetting
    {
        public InputType InputType { get; set; }

        public bool Used { get; set; }

        public sbyte Position { get; set; }
    }
}
