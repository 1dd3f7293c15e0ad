/*
 * WPF code-behind for a control derived from DelayCalc; it adds no logic beyond loading its
 * markup.
 */
using System.Windows.Controls;
using ACME.UIBase;

namespace ACME
{
    /// <summary>
    /// DelayCalcHelper.xaml 的交互逻辑
    /// </summary>
    public partial class DelayCalcHelper : DelayCalc
    {
        public DelayCalcHelper()
        {
            // Builds the elements declared in the XAML, so named elements exist only after this
            // call.
            InitializeComponent();
        }
    }
}
