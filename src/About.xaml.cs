/*
 * Exposes this class's XAML-declared log text block, scroll viewer and progress bar to AboutBase
 * through the control properties it overrides.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ACME.UIBase;

namespace ACME
{
    public partial class About : AboutBase
    {
		protected override TextBlock UpdateLogText { get { return UpdateLog; } }
        protected override ScrollViewer ScrollLog { get { return ScrollUpdateLog; } }
        protected override ProgressBar UpdateProgressBar { get { return UpdateProg; } }
    }
}
