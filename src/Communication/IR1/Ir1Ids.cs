namespace Communication.IR1
{
    /// <summary>
    /// The subCommand of a Main page SET frame: which setting it carries.
    /// </summary>
    public enum MSG_ID : byte
    {
        DL_USER_ATTEN = 0x01,
        DL_USER_BAND_ON_OFF = 0x02,
        DL_SERVICE_ON_OFF = 0x03,
        DL_SHUTDOWN_ON_OFF = 0x04,
        DL_ALC_ON_OFF = 0x05,
        DL_ALC_LIMIT = 0x06,
        DL_LOW_POWER_LIMIT = 0x07,
        DL_AGC_ON_OFF = 0x08,
        DL_BALANCE_ON_OFF = 0x09,
        DL_BALANCE_LEVEL = 0x0A,
        DL_ILC_ON_OFF = 0x0B,
        DL_ILC_VALUE = 0x0C,
        DL_ICS_ON_OFF = 0x0D,
        DL_OVER_OUTPUT_LEVEL = 0x0E,
        DL_LOW_OUTPUT_LEVEL = 0x0F,
        RF_CONFIGURATION = 0x10,
    }

    /// <summary>
    /// The path of a frame: none, downlink or uplink.
    /// </summary>
    public enum PATH_ID : byte
    {
        None = 0x00,
        DL = 0x01,
        UL = 0x02,
    }

    /// <summary>
    /// The id of a frame.
    /// </summary>
    public enum COMMUNICATION_ID : byte
    {
        LIBRARY_PACKET = 0x02,
    }

    /// <summary>
    /// The command of a frame.
    /// </summary>
    public enum PACKET_COMMAND : byte
    {
        SET = 0x02,
    }
}
