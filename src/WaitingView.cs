using System.Windows;
using System.Windows.Controls;
using ACME.UIBase;

namespace ACME
{
    /// <summary>
    /// Shown while a long device operation runs.
    /// </summary>
    public class WaitingView : DialogViewBase
    {
        public WaitingView()
        {
            var text = new TextBlock { Margin = new Thickness(20) };
            text.SetResourceReference(TextBlock.TextProperty, "Waiting_Text");
            Content = text;
        }
    }
}
