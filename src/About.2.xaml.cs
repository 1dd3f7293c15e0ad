using ACME.UIBase;
using NLog;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;

namespace ACME
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : AboutBase
    {
        /// <summary>
        /// These overrides hand the base class the controls from About.xaml; the log, scrolling and
        /// progress bar are driven through them.
        /// </summary>
        protected override System.Windows.Controls.TextBlock UpdateLogText
        {
            get { return UpdateLog; }
        }
        protected override ScrollViewer ScrollLog
        {
            get { return ScrollUpdateLog; }
        }
        protected override System.Windows.Controls.ProgressBar UpdateProgressBar
        {
            get { return UpdateProg; }
        }
    }
}
