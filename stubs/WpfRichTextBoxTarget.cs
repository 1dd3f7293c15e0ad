// Stands in for NLog.Wpf's WpfRichTextBoxTarget and WpfRichTextBoxRowColoringRule (package NLog.Wpf, not served here):
// each rendered line becomes a row of the RichTextBox ControlName in the open window of type FormName,
// coloured by the first rule whose condition holds.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using NLog.Conditions;

namespace NLog.Targets
{
    public class WpfRichTextBoxTarget : TargetWithLayout
    {
        /// <summary>
        /// These defaults colour only Fatal, Error and Warn rows, while NLog.Wpf's default rules
        /// also colour Info, Debug and Trace rows.
        /// </summary>
        private static readonly WpfRichTextBoxRowColoringRule[] DefaultRowColoringRules =
        {
            new WpfRichTextBoxRowColoringRule("level == LogLevel.Fatal", "White", "Red"),
            new WpfRichTextBoxRowColoringRule("level == LogLevel.Error", "Red", "Transparent"),
            new WpfRichTextBoxRowColoringRule("level == LogLevel.Warn", "Orange", "Transparent"),
        };

        public string ControlName { get; set; }

        public string FormName { get; set; }

        public bool AutoScroll { get; set; }

        public int MaxLines { get; set; }

        public bool UseDefaultRowColoringRules { get; set; }

        public IList<WpfRichTextBoxRowColoringRule> RowColoringRules { get; } = new List<WpfRichTextBoxRowColoringRule>();

        protected override void Write(LogEventInfo logEvent)
        {
            string text = RenderLogEvent(Layout, logEvent);
            var rules = UseDefaultRowColoringRules ? RowColoringRules.Concat(DefaultRowColoringRules) : RowColoringRules;
            var rule = rules.FirstOrDefault(r => true.Equals(r.Condition.Evaluate(logEvent)));
            Application.Current.Dispatcher.BeginInvoke(new Action(() => AddRow(text, rule)));
        }

        private void AddRow(string text, WpfRichTextBoxRowColoringRule rule)
        {
            var window = Application.Current.Windows.Cast<Window>().FirstOrDefault(w => w.GetType().Name == FormName);
            if (window?.FindName(ControlName) is not RichTextBox box)
            {
                return;
            }

            var row = new Paragraph(new Run(text)) { Margin = new Thickness(0) };
            if (rule != null)
            {
                var brushes = new BrushConverter();
                row.Foreground = (Brush)brushes.ConvertFromString(rule.FontColor);
                row.Background = (Brush)brushes.ConvertFromString(rule.BackgroundColor);
            }
            var rows = box.Document.Blocks;
            rows.Add(row);
            // A MaxLines of 0, which is the default here, removes every row as soon as it is
            // added, whereas in NLog.Wpf 0 means no limit.
            while (rows.Count > MaxLines)
            {
                rows.Remove(rows.FirstBlock);
            }
            if (AutoScroll)
            {
                box.ScrollToEnd();
            }
        }
    }

    public class WpfRichTextBoxRowColoringRule
    {
        public WpfRichTextBoxRowColoringRule(string condition, string fontColor, string backgroundColor)
        {
            Condition = ConditionParser.ParseExpression(condition);
            FontColor = fontColor;
            BackgroundColor = backgroundColor;
        }

        public ConditionExpression Condition { get; }

        public string FontColor { get; }

        public string BackgroundColor { get; }
    }
}
