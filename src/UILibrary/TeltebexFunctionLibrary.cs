using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using Communication;

namespace UILibrary.Teltebex
{
    /// <summary>
    /// Turns a page's numeric value into the bytes of a SET frame.
    /// </summary>
    /// <param name="value">The value shown.</param>
    /// <param name="length">The number of bytes.</param>
    /// <param name="multiply">The factor from the value shown to the value sent.</param>
    /// <param name="signed">if set to <c>true</c> the value is signed.</param>
    /// <returns>The bytes, high first.</returns>
    public delegate byte[] NumericFunction(decimal value, int length, int multiply, bool signed);

    /// <summary>
    /// Gets the values that the pages send.
    /// </summary>
    public static class TeltebexFunctionLibrary
    {
        /// <summary>
        /// Writes value × multiply in length bytes, high first, two's complement when signed; a value past the range of the length is held at its end.
        /// </summary>
        /// <param name="value">The value shown.</param>
        /// <param name="length">The number of bytes.</param>
        /// <param name="multiply">The factor from the value shown to the value sent.</param>
        /// <param name="signed">if set to <c>true</c> the value is signed.</param>
        /// <returns>The bytes, high first.</returns>
        public static byte[] GetNumeric(decimal value, int length, int multiply, bool signed)
        {
            int bits = 8 * length;
            long minimum = signed ? -(1L << (bits - 1)) : 0;
            // Math.Min keeps the shift under 64. C# masks the count, so 1L << 64 would give 1 and
            // a maximum of 0 for eight unsigned bytes.
            long maximum = signed ? (1L << (bits - 1)) - 1 : (1L << Math.Min(bits, 63)) - 1;
            // Midpoints round away from zero: 1.25 × 2 gives 3 and -0.05 × 10 gives -1. A product
            // beyond the long range throws OverflowException before the clamp can hold it.
            long number = (long)Math.Round(value * multiply, MidpointRounding.AwayFromZero);
            number = Math.Max(minimum, Math.Min(maximum, number));

            byte[] datas = new byte[length];

            for (int i = 0; i < length; i++)
            {
                // The byte cast keeps the low eight bits of each shift, which gives two's
                // complement for negatives: -25 in one byte is 0xE7.
                datas[i] = (byte)(number >> (8 * (length - 1 - i)));
            }

            return datas;
        }

        /// <summary>
        /// Gets a text box's text as ASCII bytes.
        /// </summary>
        /// <param name="functionType">The kind of control.</param>
        /// <param name="control">The text box.</param>
        /// <returns>The text's bytes.</returns>
        public static List<byte> Tbox_GetText(FunctionType functionType, object control)
        {
            // Characters outside ASCII become '?', and empty text gives an empty list.
            return Encoding.ASCII.GetBytes(((TextBox)control).Text).ToList();
        }

        /// <summary>
        /// Gets a combo box's selected index as one byte.
        /// </summary>
        /// <param name="functionType">The kind of control.</param>
        /// <param name="control">The combo box.</param>
        /// <returns>The index.</returns>
        public static List<byte> Cbox_GetIndex(FunctionType functionType, object control)
        {
            // With nothing selected, SelectedIndex -1 becomes 0xFF.
            return new List<byte> { (byte)((ComboBox)control).SelectedIndex };
        }
    }
}
