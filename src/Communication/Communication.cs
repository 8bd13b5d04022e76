using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Communication
{
    /// <summary>
    /// Handles the bytes of one frame.
    /// </summary>
    /// <param name="data">The frame's bytes.</param>
    public delegate void DataEventHandler(byte[] data);

    /// <summary>
    /// The link to the device: a serial port, or UDP to an address and port.
    /// </summary>
    public class Communication
    {
        /// <summary>Raised once for every complete frame received.</summary>
        public event DataEventHandler DataRx;

        /// <summary>Raised with the bytes of every write.</summary>
        public event DataEventHandler DataTx;

        private SerialPort serialPort;
        private UdpClient udpClient;
        private readonly List<byte> rxBuffer = new List<byte>();

        /// <summary>
        /// Opens the link.
        /// </summary>
        /// <param name="target">The serial port's name, or the device's IP address.</param>
        /// <param name="value">The baud rate, or the device's UDP port.</param>
        /// <param name="request">Serial port or Ethernet (UDP).</param>
        /// <returns><c>true</c> when open; <c>false</c> when the port or address can't be opened.</returns>
        public bool Open(string target, int value, CommunicationRequest request)
        {
            Disconnect();

            try
            {
                if (request == CommunicationRequest.SerialPort)
                {
                    rxBuffer.Clear();
                    serialPort = new SerialPort(target, value);
                    serialPort.DataReceived += SerialDataReceived;
                    serialPort.Open();
                }
                else
                {
                    udpClient = new UdpClient();
                    udpClient.Connect(new IPEndPoint(IPAddress.Parse(target), value));
                    UdpClient client = udpClient;
                    new Thread(() => UdpReceive(client)) { IsBackground = true }.Start();
                }

                return true;
            }
            catch (Exception exception)
            {
                Console.Write(exception);
                Disconnect();
                return false;
            }
        }

        /// <summary>
        /// Tells whether the link is open.
        /// </summary>
        /// <returns><c>true</c> when open.</returns>
        public bool IsConnected()
        {
            return (serialPort != null && serialPort.IsOpen) || udpClient != null;
        }

        /// <summary>
        /// Closes the link.
        /// </summary>
        public void Disconnect()
        {
            if (serialPort != null)
            {
                serialPort.DataReceived -= SerialDataReceived;
                serialPort.Close();
                serialPort = null;
            }

            if (udpClient != null)
            {
                udpClient.Close();
                udpClient = null;
            }
        }

        /// <summary>
        /// Sends the bytes and raises <see cref="DataTx"/> with them.
        /// </summary>
        /// <param name="data">The bytes to send.</param>
        public void Write(byte[] data)
        {
            if (serialPort != null)
            {
                serialPort.Write(data, 0, data.Length);
            }
            else
            {
                udpClient.Send(data, data.Length);
            }

            Raise(DataTx, data);
        }

        private void SerialDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            SerialPort port = (SerialPort)sender;
            byte[] buffer = new byte[port.BytesToRead];
            int count = port.Read(buffer, 0, buffer.Length);

            for (int i = 0; i < count; i++)
            {
                rxBuffer.Add(buffer[i]);
            }

            while (true)
            {
                int start = rxBuffer.IndexOf(TeltebexPacket.START);

                if (start < 0)
                {
                    rxBuffer.Clear();
                    return;
                }

                rxBuffer.RemoveRange(0, start);

                if (rxBuffer.Count < 7)
                {
                    return;
                }

                int length = ((rxBuffer[5] << 8) | rxBuffer[6]) + TeltebexPacket.FRAME_OVERHEAD;

                if (rxBuffer.Count < length)
                {
                    return;
                }

                byte[] frame = rxBuffer.GetRange(0, length).ToArray();
                rxBuffer.RemoveRange(0, length);
                Raise(DataRx, frame);
            }
        }

        private void UdpReceive(UdpClient client)
        {
            IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);

            while (true)
            {
                try
                {
                    Raise(DataRx, client.Receive(ref remote));
                }
                catch (SocketException) when (client == udpClient)
                {
                    // The device's port was not listening yet (ICMP port unreachable): keep receiving.
                }
                catch (Exception)
                {
                    // Disconnect closed the socket.
                    return;
                }
            }
        }

        /// <summary>
        /// Calls every handler, each on its own, so that one that throws ends neither the others nor reception.
        /// </summary>
        private static void Raise(DataEventHandler handlers, byte[] data)
        {
            if (handlers == null)
            {
                return;
            }

            foreach (DataEventHandler handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(data);
                }
                catch (Exception exception)
                {
                    Console.Write(exception);
                }
            }
        }
    }
}
