using System.Globalization;
using System.Numerics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace ACME.UIBase
{
    /// <summary>
    /// A number box with up and down buttons; the typed value is taken on Enter or when the box loses focus.
    /// Value is kept from Minimum to Maximum.
    /// </summary>
    public abstract class UpDownBase<T> : UserControl where T : struct, INumber<T>, IMinMaxValue<T>
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(T), typeof(UpDownBase<T>),
            new FrameworkPropertyMetadata(T.Zero, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<object>), typeof(UpDownBase<T>));

        private readonly TextBox text = new TextBox { MinWidth = 40, VerticalContentAlignment = VerticalAlignment.Center };

        protected UpDownBase()
        {
            var up = new RepeatButton { Content = "▲", FontSize = 7 };
            var down = new RepeatButton { Content = "▼", FontSize = 7 };
            up.Click += (s, e) => Take(Value + Increment);
            down.Click += (s, e) => Take(Value - Increment);
            text.LostFocus += (s, e) => TakeText();
            text.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Enter)
                {
                    TakeText();
                }
            };
            // A value that stays at the default raises no change, so the box shows it from the start.
            text.Text = Show(Value);
            var buttons = new UniformGrid { Columns = 1, Children = { up, down } };
            DockPanel.SetDock(buttons, Dock.Right);
            Content = new DockPanel { Children = { buttons, text } };
        }

        public T Value
        {
            get { return (T)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public T Increment { get; set; } = T.One;

        public T Minimum { get; set; } = T.MinValue;

        public T Maximum { get; set; } = T.MaxValue;

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        private void Take(T value)
        {
            Value = T.Clamp(value, Minimum, Maximum);
        }

        private void TakeText()
        {
            T value;
            if (T.TryParse(text.Text, CultureInfo.CurrentCulture, out value))
            {
                Take(value);
            }
            text.Text = Show(Value);
        }

        private static string Show(object value)
        {
            return string.Format(CultureInfo.CurrentCulture, "{0:G10}", value);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (UpDownBase<T>)d;
            box.text.Text = Show(e.NewValue);
            box.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, ValueChangedEvent));
        }
    }

    public class IntUpDown : UpDownBase<int>
    {
    }

    public class FloatUpDown : UpDownBase<double>
    {
    }

    /// <summary>
    /// A noise level in dB, from -120 to 0.
    /// </summary>
    public class NoiseLevelUpDown : FloatUpDown
    {
        public NoiseLevelUpDown()
        {
            Minimum = -120;
            Maximum = 0;
        }
    }
}
