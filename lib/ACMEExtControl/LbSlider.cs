/*
 * A DockPanel that puts a Slider beside a Label docked on the right and exposes Value, Minimum and
 * Maximum as its own dependency properties. The constructor binds all three slider properties to
 * this panel, with Value bound two-way, so dragging the slider updates the panel's Value and any
 * binding on it. The label reads the slider's Value rather than the panel's and shows it as a
 * whole number.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace ACME.ExtControl
{
    /// <summary>
    /// A slider with a label beside it showing its value.
    /// </summary>
    public class LbSlider : DockPanel
    {
        /// <summary>
        /// Two-way by default, so an outside binding on Value gets the slider's changes back
        /// without naming a mode.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = RangeBase.ValueProperty.AddOwner(typeof(LbSlider),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty MinimumProperty = RangeBase.MinimumProperty.AddOwner(typeof(LbSlider));

        /// <summary>
        /// Maximum starts at 10 here, while Minimum keeps RangeBase's default.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty = RangeBase.MaximumProperty.AddOwner(typeof(LbSlider),
            new FrameworkPropertyMetadata(10.0));

        public LbSlider()
        {
            var slider = new Slider { VerticalAlignment = VerticalAlignment.Center };
            slider.SetBinding(RangeBase.MinimumProperty, new Binding("Minimum") { Source = this });
            slider.SetBinding(RangeBase.MaximumProperty, new Binding("Maximum") { Source = this });
            slider.SetBinding(RangeBase.ValueProperty, new Binding("Value") { Source = this, Mode = BindingMode.TwoWay });
            // The "0" format rounds the shown value, so 3.6 shows as 4. MinWidth keeps the label's
            // width steady as the number of digits changes.
            var label = new Label { MinWidth = 36, ContentStringFormat = "0" };
            label.SetBinding(ContentControl.ContentProperty, new Binding("Value") { Source = slider });
            // The label is docked and added before the slider because a DockPanel's last child
            // fills the remaining space by default, so the slider takes whatever the label leaves.
            SetDock(label, Dock.Right);
            Children.Add(label);
            Children.Add(slider);
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }
    }
}
