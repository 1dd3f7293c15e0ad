namespace ACME.Base
{
    /// <summary>
    /// Texts and resource keys of the about view's messages.
    /// </summary>
    public static class MY
    {
        public const string ErrorMessage = "{0} {1}";
        public const string Apply = "Apply";
        public const string CONFIRM = "OK";
        public const string Error = "Error";
        public const string ErrorImagePath = "ErrorImagePath";
        public const string Err = "Failed";
    }
}
