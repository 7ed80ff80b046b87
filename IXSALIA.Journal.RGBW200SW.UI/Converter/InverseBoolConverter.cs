using System;
using System.Globalization;
using System.Windows.Data;

namespace IXSALIA.Journal.RGBW200SW.UI.Converter
{
    /// <summary>
    /// Diese Klasse erlaubt es bei einer Bindung, den Wahrheitswert des Quellwerts umgekehrt an das
    /// Ziel zu übergeben.
    /// </summary>
    public class InverseBoolConverter : IValueConverter
    {
        /// <summary>
        /// Only bool values are accepted; null or any other type throws instead of passing through.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is bool))
                throw new InvalidOperationException();
            return !(bool) value;
        }

        /// <summary>
        /// The same negation applies in both directions, so two-way bindings stay consistent.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is bool))
                throw new InvalidOperationException();
            return !(bool) value;
        }
    }
}
