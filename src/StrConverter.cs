using System;
using System.Windows.Data;

namespace LikeMe
{
    class StrConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Console.WriteLine(value);
            String cur_str = "";
            switch (value.ToString())
            {
                case "0":
                    cur_str = "выполняется";
                    return cur_str;
                case "1":
                    cur_str = "выполнено";
                    return cur_str;
                case "2":
                    cur_str = "в очереди";
                    return cur_str;
            }
            return "неопределено";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
