using ACME.UIBase;

namespace ACME
{
    /// <summary>
    /// The input sources, with a level factor for each.
    /// </summary>
    public partial class InputFactorsView : InputFactorsViewBase
    {
        public InputFactorsView()
        {
            InitializeComponent();
        }
    }
}
