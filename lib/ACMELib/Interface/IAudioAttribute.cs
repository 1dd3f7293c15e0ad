/*
 * Describes what a device reports about itself. Identity and version fields are read-only, and the
 * factory fields are writable so DeviceController can update them after a manufacturer write.
 * SupportResult wraps the yes or no answer to a feature query.
 */
using System;
using ACME.Base;

namespace ACME.Interface
{
    /// <summary>
    /// What a device says of itself: model, counts, versions and its factory settings.
    /// </summary>
    public interface IAudioAttribute
    {
        Type DevClass { get; }

        string MajorModelString { get; }

        string MCUVersion { get; }

        string Protocol { get; }

        string BTVersion { get; }

        string SerialNo { get; }

        bool DataEnable { get; }

        /// <summary>
        /// DeviceData.CreateDefault builds one output channel per GainOutCount.
        /// </summary>
        int GainOutCount { get; set; }

        int GainInCount { get; }

        /// <summary>
        /// DeviceData.CreateDefault builds one input source per entry, in this order.
        /// </summary>
        InputType[] InputTypes { get; }

        int CustomerId { get; }

        byte CustomerIdHigh { get; set; }

        byte CustomerIdLow { get; set; }

        string CustomerPrefix { get; set; }

        string CustomerModel { get; set; }

        string HardwareModel { get; set; }

        bool EnableShowLessEQ { get; set; }

        byte EnableConfigInputTypeByUser { get; set; }

        int RawNoiseLevel { get; set; }

        bool OTGSupportCharge { get; set; }

        bool VoltageSensor { get; set; }

        bool TemperatureSensor { get; set; }

        ushort TemperatureLimit { get; set; }

        bool Out78 { get; set; }

        /// <summary>
        /// Answers whether the device lists the named feature, with the answer in Support.
        /// </summary>
        SupportResult IfSupport(string feature);
    }

    public class SupportResult
    {
        public SupportResult(bool support)
        {
            Support = support;
        }

        public bool Support { get; private set; }
    }
}
