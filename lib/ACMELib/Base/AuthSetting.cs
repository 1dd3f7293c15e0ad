using PropertyChanged;

namespace ACME.Base
{
    /// <summary>
    /// One scene of the device: its number, name and lock.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class AuthSetting
    {
        public uint No { get; set; }

        public string Name { get; set; }

        public bool IsCurrent { get; set; }

        public bool IsUnLock { get; set; }

        public string Password { get; set; }

        /// <summary>The input the scene starts with.</summary>
        public LineInSourceType Source { get; set; }

        public bool IsLocked
        {
            get { return !StringUtil.IsNullOrEmpty(Password) && !IsUnLock; }
        }
    }
}
