using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ACME.ExtControl
{
    /// <summary>
    /// A slider with a label beside it showing its value.
    /// </summary>
    public class LbSlider : DockPanel
    {
        public LbSlider()
        {
            var slider = new Slider { VerticalAlignment = VerticalAlignment.Center };
            var label = new Label { MinWidth = 36, ContentStringFormat = "0" };
            label.SetBinding(ContentControl.ContentProperty, new Binding("Value") { Source = slider });
            SetDock(label, Dock.Right);
            Children.Add(label);
            Children.Add(slider);
        }
    }
}
