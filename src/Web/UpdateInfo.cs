using System;

namespace ACME.Web
{
    public enum SoftwareType
    {
        MUSE,
    }

    public enum CheckUpdateValue
    {
        /// <summary>No answer from the update server, or nothing to download.</summary>
        None,
        /// <summary>The update server answered.</summary>
        Known_BookUpdateReturnByte,
        /// <summary>The download of a newer version has started.</summary>
        Newer,
    }

    /// <summary>
    /// The running program as the update server is asked about it.
    /// </summary>
    public class SoftwareInfo
    {
        public string TagString { get; set; }

        public Version Version { get; set; }

        public byte OEMHigh { get; set; }

        public byte[] OEMLow { get; set; }

        public string FullPath { get; set; }

        public string ExePath { get; set; }

        public string TempExeName { get; set; }

        public string RenameExeName { get; set; }
    }

    /// <summary>
    /// The connected device as the update server is asked about it.
    /// </summary>
    public class HardwareInfo
    {
        public int VID { get; set; }

        public int PID { get; set; }

        public SoftwareType Type { get; set; }

        public byte OEMHigh { get; set; }

        public byte OEMLow { get; set; }

        public string DeviceModel { get; set; }

        public string MCUVersion { get; set; }

        public string ProtocalVersion { get; set; }

        public string BTVersion { get; set; }

        public string SerialNo { get; set; }
    }

    /// <summary>
    /// The update server's answer: whether a newer version exists and the file that holds it.
    /// </summary>
    public class CheckUpdateResult
    {
        public CheckUpdateValue Result { get; set; }

        public bool HasUpdate { get; set; }

        public bool MustForceUpdate { get; set; }

        public string Version { get; set; }

        public string FileName { get; set; }

        public long FileSize { get; set; }

        public string SHA1 { get; set; }

        public string MD5 { get; set; }

        public override string ToString()
        {
            return string.Format("{0} HasUpdate={1} MustForceUpdate={2} Version={3} File={4} Size={5} SHA1={6}",
                Result, HasUpdate, MustForceUpdate, Version, FileName, FileSize, SHA1);
        }
    }
}
