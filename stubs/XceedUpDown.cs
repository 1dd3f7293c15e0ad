// Stands in for Xceed.Wpf.Toolkit's ByteUpDown and UShortUpDown (package Extended.Wpf.Toolkit, not served here):
// a text box with up and down buttons and a bindable Value.
using System.Numerics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public abstract class CommonNumericUpDown<T> : DockPanel where T : struct, INumber<T>, IMinMaxValue<T>
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(T?), typeof(CommonNumericUpDown<T>),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public T? Value
        {
            get { return (T?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        protected CommonNumericUpDown()
        {
            var buttons = new UniformGrid { Columns = 1 };
            buttons.Children.Add(StepButton("▲", true));
            buttons.Children.Add(StepButton("▼", false));
            SetDock(buttons, Dock.Right);
            Children.Add(buttons);

            var text = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };
            text.SetBinding(TextBox.TextProperty, new Binding("Value") { Source = this });
            Children.Add(text);
        }

        private RepeatButton StepButton(string arrow, bool up)
        {
            var button = new RepeatButton { Content = arrow, FontSize = 7, Padding = new Thickness(3, 0, 3, 0) };
            // Each click steps by exactly one and stops only at the type's own limits, because
            // this stub has none of the Minimum, Maximum and Increment properties that the Xceed
            // controls have.
            button.Click += (s, e) =>
            {
                T value = Value ?? T.Zero;
                if (up && value < T.MaxValue)
                {
                    Value = value + T.One;
                }
                else if (!up && value > T.MinValue)
                {
                    Value = value - T.One;
                }
            };
            return button;
        }
    }

    public class ByteUpDown : CommonNumericUpDown<byte>
    {
    }

    public class UShortUpDown : CommonNumericUpDown<ushort>
    {
    }
}
