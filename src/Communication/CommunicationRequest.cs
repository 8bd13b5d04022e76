namespace Communication
{
    /// <summary>
    /// The link that <see cref="Communication.Open"/> opens.
    /// </summary>
    public enum CommunicationRequest
    {
        SerialPort,
        Ethernet,
    }
}
