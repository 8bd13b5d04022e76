using System.Text;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using Xceed.Wpf.Toolkit;

namespace UILibrary.Teltebex
{
    /// <summary>
    /// Shows the values of status replies in the pages' controls.
    /// </summary>
    public static class RxFunctionLibrary
    {
        /// <summary>
        /// Shows value ÷ divisor in a text box.
        /// </summary>
        public static void GetTextBoxNumeric(TextBox textBox, double value, double divisor = 1)
        {
            textBox.Text = (value / divisor).ToString();
        }

        /// <summary>
        /// Shows value ÷ divisor in a numeric box.
        /// </summary>
        public static void GetNumeric(DecimalUpDown numeric, double value, double divisor = 1)
        {
            numeric.Text = (value / divisor).ToString();
        }

        /// <summary>
        /// Checks the toggle button when the value is 1.
        /// </summary>
        public static void GetToggleData(ToggleButton toggleButton, byte value)
        {
            toggleButton.IsChecked = value == 1;
        }

        /// <summary>
        /// Checks the service band's button when the value is 1.
        /// </summary>
        public static void GetServiceBand(ToggleButton toggleButton, byte value)
        {
            toggleButton.IsChecked = value == 1;
        }

        /// <summary>
        /// Fills the lamp red when the flag's bit is set, green when not.
        /// </summary>
        public static void GetAlarmData(Ellipse ellipse, byte flags, int bit)
        {
            ellipse.Fill = (flags & (1 << bit)) != 0 ? Brushes.Red : Brushes.Lime;
        }

        /// <summary>
        /// Selects the combo box's item at that index.
        /// </summary>
        public static void GetComboboxData(ComboBox comboBox, byte index)
        {
            comboBox.SelectedIndex = index;
        }

        /// <summary>
        /// Shows the LTE frequency offset, sent in 100 kHz steps, in kHz.
        /// </summary>
        public static void GetLteOffset(DecimalUpDown numeric, sbyte offset)
        {
            numeric.Text = (offset * 100).ToString();
        }

        /// <summary>
        /// Shows a 16-bit version as high.low.
        /// </summary>
        public static void GetTextBoxVersionData16(TextBox textBox, ushort version)
        {
            textBox.Text = (version >> 8) + "." + (version & 0xFF);
        }

        /// <summary>
        /// Shows a one-byte version as high nibble.low nibble.
        /// </summary>
        public static void GetOneByteVersion(TextBox textBox, byte version)
        {
            textBox.Text = (version >> 4) + "." + (version & 0x0F);
        }

        /// <summary>
        /// Shows the bytes as ASCII text up to the first 0.
        /// </summary>
        public static void GetAsciiData(TextBox textBox, byte[] datas)
        {
            string text = Encoding.ASCII.GetString(datas);
            int end = text.IndexOf('\0');
            textBox.Text = end < 0 ? text : text.Substring(0, end);
        }

        /// <summary>
        /// Shows the device's model code.
        /// </summary>
        public static void GetTextBoxDeviceModel(TextBox textBox, byte model)
        {
            textBox.Text = "0x" + model.ToString("X2");
        }

        /// <summary>
        /// Selects the model's item: 0x0A, 0x0B, 0x0C, the codes that Model Set sends.
        /// </summary>
        public static void GetModelSelect(ComboBox comboBox, byte model)
        {
            comboBox.SelectedIndex = model >= 0x0A && model <= 0x0C ? model - 0x0A : -1;
        }

        /// <summary>
        /// Shows the antenna status code.
        /// </summary>
        public static void GetAntennaStatus(TextBox textBox, byte status)
        {
            textBox.Text = status.ToString();
        }
    }
}
