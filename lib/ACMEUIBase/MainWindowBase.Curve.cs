/*
 * Draws and edits the EQ curve on CurveCanvas. ReInitCurveCanvas clears the canvas and rebuilds
 * it: gray response lines for the other channels the selector picks, a blue line for the current
 * channel, and one dot per band. A mouse down picks the nearest band and captures the mouse. Each
 * move reshapes that band locally and redraws, and the mouse up commits the channel once. The
 * wheel steps Q and commits at once. All handlers share selectedBand and curveSize, so every
 * pixel-to-value conversion uses the same size the dots were drawn at.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using ACME.Data;
using ACME.ViewModel;

namespace ACME.UIBase
{
    /// <summary>
    /// The EQ curve: the current channel's response with a point per band to drag (frequency, gain) and
    /// to turn with the wheel (Q), plus the curves of the channels the curve selector picks.
    /// </summary>
    public abstract partial class MainWindowBase
    {
        /// <summary>
        /// Index into the current channel's EQs, or -1 for no band. The CurrentChannel handler in
        /// the main file sets it back to -1, so an index never carries over to another channel.
        /// </summary>
        private int selectedBand = -1;

        /// <summary>
        /// True only between a mouse down that hit a band and got mouse capture and the next mouse
        /// up. Otherwise the move and up handlers do nothing.
        /// </summary>
        private bool draggingBand;

        /// <summary>
        /// Canvas size at the last redraw, zero included. curvePanel_LayoutUpdated compares it with
        /// RenderSize to notice a resize.
        /// </summary>
        private Size curveSize;

        protected void ReInitCurveCanvas()
        {
            var canvas = CurveCanvas;
            var channel = Vm.CurrentChannel;
            if (canvas == null)
            {
                return;
            }
            // The canvas is cleared before the size and channel checks, so with no channel or a
            // zero-size canvas it is left empty rather than showing an old curve.
            canvas.Children.Clear();
            curveSize = canvas.RenderSize;
            if (channel == null || curveSize.Width <= 0 || curveSize.Height <= 0)
            {
                return;
            }
            // A null selector adds no lines. The current channel is skipped here so that it is
            // drawn once, last and in blue, which puts it above the gray lines.
            foreach (var other in CurveSelectorControl?.Selected ?? Enumerable.Empty<OutputChannelData>())
            {
                if (other != channel)
                {
                    canvas.Children.Add(ResponseLine(other, Brushes.Gray));
                }
            }
            canvas.Children.Add(ResponseLine(channel, Brushes.DodgerBlue));
            for (int i = 0; i < channel.EQs.Count; i++)
            {
                // Each dot is a circle of diameter 2 * PointRadiu, for example 8 px for the
                // default radius of 4. The selected band is drawn in OrangeRed.
                var point = new Ellipse { Width = 2 * PointRadiu, Height = 2 * PointRadiu, Fill = i == selectedBand ? Brushes.OrangeRed : Brushes.DodgerBlue };
                // Canvas.Left and Top place the top-left corner, so subtracting the radius centers
                // the dot on the band's frequency and gain position.
                Canvas.SetLeft(point, EQCurve.XOf(channel.EQs[i].Freq, curveSize.Width) - PointRadiu);
                Canvas.SetTop(point, EQCurve.YOf(channel.EQs[i].Gain, curveSize.Height) - PointRadiu);
                canvas.Children.Add(point);
            }
        }

        private Polyline ResponseLine(OutputChannelData channel, Brush brush)
        {
            var line = new Polyline { Stroke = brush, StrokeThickness = 1.5 };
            // Samples one point every 2 px from 0 to the width inclusive, so a 400 px canvas gives
            // 201 points. Each x is turned into a frequency, the channel's response in dB is
            // computed at it, and that dB value is mapped to y.
            for (double x = 0; x <= curveSize.Width; x += 2)
            {
                line.Points.Add(new Point(x, EQCurve.YOf(EQCurve.ResponseDb(channel, EQCurve.FreqOf(x, curveSize.Width)), curveSize.Height)));
            }
            return line;
        }

        private void SelectBand(int band)
        {
            // Set before the redraw so that the dot colors show the new choice.
            selectedBand = band;
            // A negative band leaves the list's selection as it is but still removes the highlight
            // from the curve.
            if (EQList != null && band >= 0)
            {
                EQList.SelectedIndex = band;
                EQList.ScrollIntoView(EQList.SelectedItem);
            }
            ReInitCurveCanvas();
        }

        /// <summary>
        /// Writes the current channel through the controller, copied to the channels linked with it.
        /// </summary>
        private void CommitCurrentChannel()
        {
            Vm.CommitChannel(Vm.CurrentChannel);
            ReInitCurveCanvas();
        }

        protected void curvePanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Vm.CurrentChannel == null || CurveCanvas == null)
            {
                return;
            }
            var p = e.GetPosition(CurveCanvas);
            // The hit distance is 2 * PointRadiu, twice the drawn radius, so a click just beside a
            // dot still grabs it. A negative result means no band, as the checks below and in
            // SelectBand treat it.
            SelectBand(EQCurve.NearestBand(Vm.CurrentChannel, p.X, p.Y, curveSize.Width, curveSize.Height, 2 * PointRadiu));
            // Dragging starts only when a band was hit and capture succeeded. Capture keeps move
            // and up events coming to the canvas outside its bounds, and it stops Window_MouseMove
            // from dragging the window.
            draggingBand = selectedBand >= 0 && CurveCanvas.CaptureMouse();
        }

        protected void curvePanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (draggingBand)
            {
                var p = e.GetPosition(CurveCanvas);
                // The band is changed in place and redrawn on every move. Nothing goes to the
                // device until the mouse up, so a drag costs a single write.
                EQCurve.MoveBand(Vm.CurrentChannel.EQs[selectedBand], p.X, p.Y, curveSize.Width, curveSize.Height);
                ReInitCurveCanvas();
            }
        }

        protected void curvePanel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (draggingBand)
            {
                // The flag is cleared and capture released before the single commit that sends the
                // final position.
                draggingBand = false;
                CurveCanvas.ReleaseMouseCapture();
                CommitCurrentChannel();
            }
        }

        protected void curvePanel_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (selectedBand >= 0 && Vm.CurrentChannel != null)
            {
                // Each wheel event steps Q by the event's Delta and commits straight away. Marking
                // it handled keeps the wheel from scrolling a parent.
                EQCurve.StepQ(Vm.CurrentChannel.EQs[selectedBand], e.Delta);
                CommitCurrentChannel();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Redraws once the canvas has another size than the curve was drawn for.
        /// </summary>
        protected void curvePanel_LayoutUpdated(object sender, EventArgs e)
        {
            // LayoutUpdated fires on every layout pass, so comparing sizes limits the redraws to
            // real resizes.
            if (CurveCanvas != null && CurveCanvas.RenderSize != curveSize)
            {
                ReInitCurveCanvas();
            }
        }

        /// <summary>
        /// A control of an EQ row took the focus: its band becomes the selected one.
        /// </summary>
        protected void GainUD_GotFocus(object sender, RoutedEventArgs e)
        {
            var band = ((FrameworkElement)sender).DataContext as EQBand;
            if (band != null && Vm.CurrentChannel != null)
            {
                // IndexOf gives -1 when the row's band is not in the current channel's list, which
                // SelectBand treats as no selection.
                SelectBand(Vm.CurrentChannel.EQs.IndexOf(band));
            }
        }
    }
}
