namespace ACME.Rex
{
    /// <summary>
    /// Settings of this build of the program; an empty value keeps the program's own default.
    /// </summary>
    public static class BuildProperties
    {
        public static string OEMCompanyName = "";

        public static string OEMModelPrefix = "";

        public static string FixDemoModel = "";

        public static byte OEMCustomIdHigh = 0;

        public static byte[] OEMCustomIdLow = { 0 };

        public static string OEMThemeName = "";

        public static string OEMSyncLogic = "";

        public static string OEMMainWindowClass = "";

        public static bool ShowLog = true;

        public static string FixLanguage = "";

        public static string InitLanguage = "";

        public static string StartLanguage = "";
    }
}
