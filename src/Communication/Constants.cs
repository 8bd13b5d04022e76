namespace Communication
{
    /// <summary>
    /// Ids, paths, commands and AIDs of the host board's frames.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The host board's AIDs.
        /// </summary>
        public enum AidForHostBoard : ushort
        {
            SerialNumber = 0x0001,
            iPodModelNumber = 0x0002,
            Version = 0x0003,
            Accessory = 0x0004,
            IPv4 = 0x0005,
            IPv6 = 0x0006,
            IMEI = 0x0007,
            ICCID = 0x0008,
            MSIDNPhoneNumber = 0x0009,
            TunerSerialNumber = 0x000A,
        }

        /// <summary>
        /// Frame ids.
        /// </summary>
        public enum PacketId : byte
        {
            HostBoardId = 0xF0,
        }

        /// <summary>
        /// Frame paths.
        /// </summary>
        public enum PacketPath : byte
        {
            Action = 0x01,
        }

        /// <summary>
        /// Frame commands.
        /// </summary>
        public enum PacketCommand : byte
        {
            Set = 0x02,
        }
    }
}
