using System.Windows;

namespace ACME.UIBase
{
    /// <summary>
    /// The channel-group settings window; BaseFromChn1/2 are the channels the first two groups copy from.
    /// </summary>
    public class AllSyncSettingBase : Window
    {
        public int BaseFromChn1 { get; set; }

        public int BaseFromChn2 { get; set; }

        public void OK()
        {
            DialogResult = true;
        }

        public void Cancel()
        {
            DialogResult = false;
        }
    }

    /// <summary>
    /// The pair-group settings window.
    /// </summary>
    public class PairSyncSettingBase : Window
    {
        public void OK()
        {
            DialogResult = true;
        }

        public void Cancel()
        {
            DialogResult = false;
        }
    }
}
