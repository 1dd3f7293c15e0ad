using System.Windows;
using System.Windows.Controls;

namespace ACME
{
    /// <summary>
    /// The line of the boot window that shows what is loading.
    /// </summary>
    public class LoadingView : UserControl
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(LoadingView));

        public LoadingView()
        {
            var text = new TextBlock();
            text.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("Text") { Source = this });
            Content = text;
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }
}
