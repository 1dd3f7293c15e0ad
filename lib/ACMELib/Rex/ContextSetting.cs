namespace ACME.Rex
{
    /// <summary>
    /// Build settings the context connects with.
    /// </summary>
    public class ContextSetting
    {
        public string OEMCompanyName { get; set; }

        /// <summary>Only models whose name starts with this are offered; empty offers every model.</summary>
        public string SupportModelPrefix { get; set; }

        public int DefaultEQCount { get; set; } = 31;

        public int DefaultGainInCount { get; set; } = 10;

        public string FixDemoModel { get; set; }

        public byte OEMHigh { get; set; }

        public byte[] OEMLow { get; set; } = new byte[0];
    }

    public enum ConnectDeviceResult
    {
        Unknown,
        Success,
        NotFound,
    }
}
