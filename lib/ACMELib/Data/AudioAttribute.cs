/*
 * A property store that implements IAudioAttribute, where the PropertyChanged weaver attribute
 * raises change notifications for its properties. The arrays start empty rather than null, so
 * Features and InputTypes can be enumerated before anything fills them.
 */
using System;
using System.Linq;
using ACME.Base;
using ACME.Interface;
using PropertyChanged;

namespace ACME.Data
{
    [AddINotifyPropertyChangedInterface]
    public class AudioAttribute : IAudioAttribute
    {
        public Type DevClass { get; set; }

        public string MajorModelString { get; set; }

        public string MCUVersion { get; set; }

        public string Protocol { get; set; }

        public string BTVersion { get; set; }

        public string SerialNo { get; set; }

        public bool DataEnable { get; set; }

        public int GainOutCount { get; set; }

        public int GainInCount { get; set; }

        public InputType[] InputTypes { get; set; } = new InputType[0];

        public string[] Features { get; set; } = new string[0];

        /// <summary>
        /// Joins the two id bytes with the high byte on top, so high 0x12 and low 0x34 give 0x1234
        /// = 4660.
        /// </summary>
        public int CustomerId
        {
            get { return CustomerIdHigh << 8 | CustomerIdLow; }
        }

        public byte CustomerIdHigh { get; set; }

        public byte CustomerIdLow { get; set; }

        public string CustomerPrefix { get; set; }

        public string CustomerModel { get; set; }

        public string HardwareModel { get; set; }

        public bool EnableShowLessEQ { get; set; }

        public byte EnableConfigInputTypeByUser { get; set; }

        public int RawNoiseLevel { get; set; }

        public bool OTGSupportCharge { get; set; }

        public bool VoltageSensor { get; set; }

        public bool TemperatureSensor { get; set; }

        public ushort TemperatureLimit { get; set; }

        public bool Out78 { get; set; }

        /// <summary>
        /// The feature lookup is an exact, case-sensitive string match against Features, so an
        /// empty list supports nothing.
        /// </summary>
        public SupportResult IfSupport(string feature)
        {
            return new SupportResult(Features.Contains(feature));
        }
    }
}
