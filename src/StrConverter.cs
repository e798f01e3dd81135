/*
 * One-way WPF converter that turns a task state code into Russian status text.
 */
using System;
using System.Windows.Data;

namespace LikeMe
{
    class StrConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Console.WriteLine(value);
            // "0", "1" and "2" map to running, done and queued. Any other value falls through to
            // "undefined", while a null value throws at ToString.
            switch (value.ToString())
            {
                case "0":
                    return "выполняется";
                case "1":
                    return "выполнено";
                case "2":
                    return "в очереди";
            }
            return "неопределено";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Binding back from text to a code is rejected.
            throw new NotSupportedException();
        }
    }
}
