namespace ACME.Resources.Strings
{
    /// <summary>
    /// Display names of the languages the program offers.
    /// </summary>
    public static class CommonStrings
    {
        public const string Sp_2 = "简体中文";
        public const string Tr_1 = "繁體中文";
        public const string Pu_2 = "English";
    }
}
