using System.Windows;
using System.Windows.Controls;
using ACME.UIBase;

namespace ACME
{
    /// <summary>
    /// SuperBaseSetView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class SuperBaseSetView : SuperBaseSetViewBase
    {
        public SuperBaseSetView()
        {
            InitializeComponent();
            // Runs after InitializeComponent because the named controls must exist before events
            // are wired to them.
            InitEvent();
        }
    }
}
