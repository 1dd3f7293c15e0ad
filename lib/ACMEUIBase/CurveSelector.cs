/*
 * Shows one check box per channel in a wrapping panel. Selected tracks the checked channels, and
 * SelectionChanged is raised after each click.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ACME.Data;

namespace ACME.UIBase
{
    /// <summary>
    /// A check box per channel: the checked channels' curves are drawn besides the current one.
    /// </summary>
    public class CurveSelector : UserControl
    {
        private readonly WrapPanel boxes = new WrapPanel();

        public CurveSelector()
        {
            Content = boxes;
        }

        public IList<OutputChannelData> Selected { get; } = new List<OutputChannelData>();

        public event EventHandler SelectionChanged;

        public void SetChannels(IEnumerable<OutputChannelData> channels)
        {
            // Clearing both keeps Selected consistent with the new boxes, which all start
            // unchecked.
            boxes.Children.Clear();
            Selected.Clear();
            foreach (var channel in channels)
            {
                var box = new CheckBox { Content = channel.Name, Margin = new Thickness(2) };
                box.Click += (s, e) =>
                {
                    if (box.IsChecked == true)
                    {
                        // Selected follows click order, not the panel's order.
                        Selected.Add(channel);
                    }
                    else
                    {
                        Selected.Remove(channel);
                    }
                    // Raised on every click, after Selected already reflects it.
                    SelectionChanged?.Invoke(this, EventArgs.Empty);
                };
                boxes.Children.Add(box);
            }
        }
    }
}
