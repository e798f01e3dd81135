/*
 * Two static helpers: M shows a message box, and Enc converts a string to UTF-16 bytes, then to
 * UTF-8 bytes, and decodes it back.
 */
using System.Text;
using System.Windows;

namespace LikeMe
{
    class Short
    {
        public static void M(string message)
        {
            MessageBox.Show(message);
        }

        public static string Enc(string str)
        {
            Encoding inputEncoding = Encoding.Unicode;
            byte[] _bytes = inputEncoding.GetBytes(str);
            Encoding _out = Encoding.UTF8;
            return _out.GetString(Encoding.Convert(inputEncoding, _out, _bytes));
        }
    }
}
