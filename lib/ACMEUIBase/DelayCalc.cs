/*
 * Wraps each output channel's fine-tune in an item whose properties read and write it directly,
 * and binds the dialog to that list. Saving pushes into those tunes only the text boxes whose
 * validation passes, then asks the controller to write settings once. An F5 converter and a range
 * rule support the bindings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ACME.Data;
using ACME.Interface;

namespace ACME.UIBase
{
    /// <summary>
    /// The delay calculator: the fine-tune values of every output channel, edited in text boxes and saved together.
    /// </summary>
    public class DelayCalc : DialogViewBase
    {
        /// <summary>Shows a number with 5 decimals and reads it back.</summary>
        public static IValueConverter DecimallConverterF5 { get; } = new F5Converter();

        public List<delayCalcItem> Settings { get; set; }

        public override void InitShow(IContext ctx)
        {
            base.InitShow(ctx);
            // Cast throws InvalidCastException if any output channel entry is not an
            // OutputChannelData.
            Settings = ctx.ActiveDeviceData.OutputChannelDatas.Cast<OutputChannelData>().Select(c => new delayCalcItem(c.FineTune)).ToList();
            // Settings raises no change notice, and assigning the same DataContext again would not
            // refresh bindings; clearing it first forces them to re-read the new list.
            DataContext = null;
            DataContext = this;
        }

        /// <summary>
        /// Takes the edited values that pass their rules into the channels and writes them.
        /// </summary>
        protected void Save_Button_Click(object sender, RoutedEventArgs e)
        {
            // Walks the dialog's whole visual tree for text boxes, nested ones included.
            foreach (var box in ControlUtil.FindChildren<TextBox>(this, null))
            {
                var binding = box.GetBindingExpression(TextBox.TextProperty);
                // ValidateWithoutUpdate runs the binding's rules without touching the source; a
                // failing box leaves its value unchanged, and a box without a Text binding is
                // skipped.
                if (binding != null && binding.ValidateWithoutUpdate())
                {
                    // The update goes through the converter's ConvertBack into the item's setter.
                    binding.UpdateSource();
                }
            }
            // Runs once after all boxes, and even when no box passed validation.
            controller.WriteSettings();
        }

        /// <summary>
        /// The fine-tune values of one channel.
        /// </summary>
        public class delayCalcItem
        {
            private readonly DelayFineTune tune;

            public delayCalcItem(DelayFineTune tune)
            {
                this.tune = tune;
            }

            public double LastSlitDend
            {
                get { return tune.SlitDend; }
                set { tune.SlitDend = value; }
            }

            public double LastSlitC
            {
                get { return tune.SlitC; }
                set { tune.SlitC = value; }
            }

            public double LastSlitR
            {
                get { return tune.SlitR; }
                set { tune.SlitR = value; }
            }

            public double LastSlitI
            {
                get { return tune.SlitI; }
                set { tune.SlitI = value; }
            }

            public double LastSlitL
            {
                get { return tune.SlitL; }
                set { tune.SlitL = value; }
            }

            public double LastSpeedCorrect
            {
                get { return tune.SpeedCorrect; }
                set { tune.SpeedCorrect = value; }
            }

            public double LastSideLength
            {
                get { return tune.SideLength; }
                set { tune.SideLength = value; }
            }
        }

        private class F5Converter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Throws if value is not a boxed double; 1.5 becomes "1.50000" in an English
                // culture and "1,50000" in a German one.
                return ((double)value).ToString("F5", culture);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // double.Parse throws FormatException on non-numeric text; on save, only boxes
                // whose validation passed reach this call.
                return double.Parse((string)value, culture);
            }
        }
    }

    /// <summary>
    /// Accepts a number from Min to Max.
    /// </summary>
    public class MyDataRangeRule : ValidationRule
    {
        public double Min { get; set; }

        public double Max { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            double number;
            // NumberStyles.Float allows a sign, a decimal point, an exponent and surrounding
            // spaces, but not thousands separators; both bounds are inclusive, NaN fails both
            // comparisons, and a non-string value parses as null and fails.
            if (double.TryParse(value as string, NumberStyles.Float, cultureInfo, out number) && number >= Min && number <= Max)
            {
                return ValidationResult.ValidResult;
            }
            // With Min 0 and Max 10, the message reads "0 ~ 10".
            return new ValidationResult(false, Min + " ~ " + Max);
        }
    }
}
