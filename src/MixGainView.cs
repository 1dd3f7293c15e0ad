/*
 * Highlights a crosshair over the mix gain grid as the mouse moves over it. Hovering a gain cell
 * records its input and output channel and marks every cell and label on that row and column.
 * Leaving the gain list clears every highlight.
 */
using System;
using System.Windows;
using System.Windows.Input;
using ACME.UIBase;

namespace ACME
{
    public partial class MixGainView
    {
        public uint currIn { get; set; }
        public uint currOut { get; set; }

        private void GainCell_MouseEnter(object sender, MouseEventArgs e)
        {
            var element = sender as FrameworkElement;
            if (element == null)
                return;
            var model = element.DataContext as MixGainViewModel;
            // When the DataContext is not a MixGainViewModel, currIn and currOut keep their
            // previous values, so the last hovered crosshair is drawn again.
            if (model != null)
            {
                currIn = model.InputChannelNo;
                currOut = model.OutputChannelNo;
            }

            foreach (var item in InoutGainsCollection)
            {
                // A cell goes dark only when both channels differ. Hovering input 2, output 3
                // lights all of input 2 and all of output 3.
                if (currIn != item.InputChannelNo && currOut != item.OutputChannelNo)
                {
                    item.HighLight = false;
                    continue;
                }
                item.HighLight = true;
            }
            foreach (var item in InputLabelCollection)
                item.HighLight = item.InputChannelNo == currIn;
            foreach (var item in OutputLabelCollection)
                item.HighLight = item.OutputChannelNo == currOut;
        }

        private void GainInOutSetting_MouseLeave(object sender, MouseEventArgs e)
        {
            foreach (var item in InoutGainsCollection)
                item.HighLight = false;
            foreach (var item in InputLabelCollection)
                item.HighLight = false;
            foreach (var item in OutputLabelCollection)
                item.HighLight = false;
        }

    }
}
