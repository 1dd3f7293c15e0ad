using System;
using System.Linq;
using ACME.Data;

namespace ACME.ViewModel
{
    /// <summary>
    /// The EQ curve of the main window: a channel's response in dB and the canvas it is drawn on,
    /// with frequency on a log axis from MinFreq to MaxFreq and gain from +MaxGain (top) to -MaxGain.
    /// </summary>
    public static class EQCurve
    {
        public const double MinFreq = 20;

        public const double MaxFreq = 20000;

        public const double MaxGain = 15;

        public const double MinQ = 0.4;

        public const double MaxQ = 20;

        /// <summary>
        /// A peaking filter's gain at freq: the band's own gain at its centre, 0 dB far from it.
        /// </summary>
        public static double BandDb(EQBand band, double freq)
        {
            double a = Math.Pow(10, band.Gain / 40), w = freq / band.Freq, d = (1 - w * w) * (1 - w * w);
            return 10 * Math.Log10((d + Math.Pow(w * a / band.Q, 2)) / (d + Math.Pow(w / (a * band.Q), 2)));
        }

        /// <summary>
        /// A Butterworth high- or low-pass filter of Slope dB per octave: -3 dB at its frequency.
        /// </summary>
        public static double FilterDb(FilterSetting filter, double freq, bool highPass)
        {
            double r = Math.Pow(freq / filter.Freq, filter.Slope / 3.0);
            return -10 * Math.Log10(1 + (highPass ? 1 / r : r));
        }

        /// <summary>
        /// The channel's EQ bands summed, with its high- and low-pass filters.
        /// </summary>
        public static double ResponseDb(OutputChannelData channel, double freq)
        {
            return channel.EQs.Sum(b => BandDb(b, freq)) + FilterDb(channel.Hpf, freq, true) + FilterDb(channel.Lpf, freq, false);
        }

        public static double XOf(double freq, double width)
        {
            return width * Math.Log(freq / MinFreq) / Math.Log(MaxFreq / MinFreq);
        }

        public static double FreqOf(double x, double width)
        {
            return MinFreq * Math.Pow(MaxFreq / MinFreq, x / width);
        }

        public static double YOf(double gain, double height)
        {
            return height * (MaxGain - gain) / (2 * MaxGain);
        }

        public static double GainOf(double y, double height)
        {
            return MaxGain - 2 * MaxGain * y / height;
        }

        /// <summary>
        /// The band whose point (its frequency and gain) is nearest to (x, y), -1 when none lies within reach.
        /// </summary>
        public static int NearestBand(OutputChannelData channel, double x, double y, double width, double height, double reach)
        {
            int nearest = -1;
            for (int i = 0; i < channel.EQs.Count; i++)
            {
                double dx = XOf(channel.EQs[i].Freq, width) - x, dy = YOf(channel.EQs[i].Gain, height) - y;
                double distance = Math.Sqrt(dx * dx + dy * dy);
                if (distance <= reach)
                {
                    reach = distance;
                    nearest = i;
                }
            }
            return nearest;
        }

        /// <summary>
        /// Puts the band's point at (x, y), kept inside the axes: whole Hz and tenths of a dB.
        /// </summary>
        public static void MoveBand(EQBand band, double x, double y, double width, double height)
        {
            band.Freq = Math.Round(Math.Clamp(FreqOf(x, width), MinFreq, MaxFreq));
            band.Gain = Math.Round(Math.Clamp(GainOf(y, height), -MaxGain, MaxGain), 1);
        }

        /// <summary>
        /// Each wheel notch (120) up narrows the band by a tenth, down widens it, within MinQ and MaxQ.
        /// </summary>
        public static void StepQ(EQBand band, int wheelDelta)
        {
            band.Q = Math.Round(Math.Clamp(band.Q * Math.Pow(1.1, wheelDelta / 120.0), MinQ, MaxQ), 2);
        }
    }
}
