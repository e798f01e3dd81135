/*
 * Stand-in for the MahApps.Metro library, which the package registry here does not serve. It holds
 * only what LikeMe's windows use: MetroWindow (a plain Window), NumericUpDown (a text box that takes
 * digits and reads back as a number) and DialogManager.ShowMessageAsync (a modal message box that
 * can be awaited). It gives none of the library's look.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
    }

    public class NumericUpDown : TextBox
    {
        public double Minimum { get; set; } = double.MinValue;

        /// <summary>
        /// The number in the box, raised to Minimum; null when the box is empty.
        /// </summary>
        public double? Value
        {
            get
            {
                double value;
                if (!double.TryParse(Text, out value))
                    return null;
                return Math.Max(value, Minimum);
            }
            set { Text = value.ToString(); }
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            e.Handled = !e.Text.All(char.IsDigit);
            base.OnPreviewTextInput(e);
        }
    }
}

namespace MahApps.Metro.Controls.Dialogs
{
    public static class DialogManager
    {
        public static Task ShowMessageAsync(MetroWindow window, string title, string message)
        {
            MessageBox.Show(window, message, title);
            return Task.FromResult(true);
        }
    }
}
