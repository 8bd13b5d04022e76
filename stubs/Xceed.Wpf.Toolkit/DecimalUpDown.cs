// Stand-in for the Extended WPF Toolkit's DecimalUpDown (Xceed.Wpf.Toolkit), which the package registry
// does not serve. It holds only what Teltebex uses: a text box whose Up and Down keys step the number by 1
// and raise ValueChanged.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// A text box for a decimal number; Up and Down step it by 1.
    /// </summary>
    public class DecimalUpDown : TextBox
    {
        /// <summary>Raised when Up or Down steps the number.</summary>
        public event RoutedPropertyChangedEventHandler<object> ValueChanged;

        /// <summary>
        /// Steps the number on Up and Down unless the box is read-only.
        /// </summary>
        /// <param name="e">The key.</param>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            if (IsReadOnly || (e.Key != Key.Up && e.Key != Key.Down))
            {
                return;
            }

            decimal oldValue;
            decimal.TryParse(Text, NumberStyles.Number, CultureInfo.CurrentCulture, out oldValue);
            decimal newValue = oldValue + (e.Key == Key.Up ? 1 : -1);
            Text = newValue.ToString(CultureInfo.CurrentCulture);
            e.Handled = true;
            ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<object>(oldValue, newValue));
        }
    }
}
