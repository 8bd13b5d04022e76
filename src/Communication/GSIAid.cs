using System.Collections.Generic;

namespace Communication
{
    /// <summary>
    /// Whether an AID's control is written as well as read.
    /// </summary>
    public enum ControlType
    {
        ReadWrite,
    }

    /// <summary>
    /// The kind of control that an AID's value comes from.
    /// </summary>
    public enum FunctionType
    {
        Tbox,
        Cbox,
    }

    /// <summary>
    /// Gets an AID's value from its control.
    /// </summary>
    /// <param name="functionType">The kind of control.</param>
    /// <param name="control">The control.</param>
    /// <returns>The value's bytes.</returns>
    public delegate List<byte> DataFunction(FunctionType functionType, object control);

    /// <summary>
    /// One AID of the host board: its number, length, value and the control it is read from.
    /// </summary>
    public class GSIAid
    {
        public Constants.AidForHostBoard aid;
        public int length;
        public List<byte> value = new List<byte>();
        public DataFunction dataFunction;
        public ControlType controlType;
        public FunctionType functionType;
    }

    /// <summary>
    /// Makes AIDs and writes their records: aid (2 bytes, high first), length (1 byte), data.
    /// </summary>
    public static class AidBuilder
    {
        /// <summary>
        /// Makes an AID.
        /// </summary>
        /// <param name="aid">The AID.</param>
        /// <param name="length">The length of its data.</param>
        /// <param name="dataFunction">Gets its value from its control.</param>
        /// <param name="controlType">Its control type.</param>
        /// <param name="functionType">The kind of its control.</param>
        /// <returns>The AID.</returns>
        public static GSIAid MakeAid(Constants.AidForHostBoard aid, int length, DataFunction dataFunction,
            ControlType controlType = ControlType.ReadWrite, FunctionType functionType = FunctionType.Tbox)
        {
            return new GSIAid
            {
                aid = aid,
                length = length,
                dataFunction = dataFunction,
                controlType = controlType,
                functionType = functionType,
            };
        }

        /// <summary>
        /// Writes the AID's record with the length byte = its length and its value cut to that length;
        /// the caller pads a shorter value.
        /// </summary>
        /// <param name="item">The AID.</param>
        /// <returns>The record's bytes.</returns>
        public static List<byte> Seriallize(GSIAid item)
        {
            List<byte> record = new List<byte> { (byte)((ushort)item.aid >> 8), (byte)item.aid, (byte)item.length };
            record.AddRange(item.value.GetRange(0, System.Math.Min(item.value.Count, item.length)));
            return record;
        }
    }
}
