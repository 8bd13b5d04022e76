/*
 * Tests the Communication link in three ways: over UDP against a loopback socket that plays the
 * device, with a port and an address that cannot be opened, and over two linked pseudo-terminals
 * for the serial path. Handlers push frames into BlockingCollections, so frames raised on other
 * threads are awaited with a timeout through Take. Finally blocks close the link even when an
 * assertion fails.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Communication;

namespace Teltebex.Tests
{
    public class CommunicationTests
    {
        private static readonly byte[] Frame = new TeltebexPacket { id = 0x02, command = 0x01, payload = new byte[1] }.Serialize();

        private static byte[] Take(BlockingCollection<byte[]> frames)
        {
            // Waits at most 3 seconds, so a frame the link never raises fails the test instead of
            // blocking it.
            Assert.True(frames.TryTake(out byte[] frame, 3000), "no frame arrived");
            return frame;
        }

        [Fact]
        public void UdpSendsToTheDeviceAndReceivesItsAnswers()
        {
            using UdpClient device = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            // Binding to port 0 lets the system pick a free port, and reading it back gives the
            // port the link must open.
            int port = ((IPEndPoint)device.Client.LocalEndPoint).Port;
            Communication.Communication link = new Communication.Communication();
            BlockingCollection<byte[]> rx = new BlockingCollection<byte[]>();
            BlockingCollection<byte[]> tx = new BlockingCollection<byte[]>();
            // The throwing handler is subscribed before rx.Add, so the Take calls below pass only
            // if the link still delivers received frames to later handlers after an earlier one
            // throws.
            link.DataRx += data => throw new InvalidOperationException("a handler that throws");
            link.DataRx += rx.Add;
            link.DataTx += tx.Add;

            Assert.True(link.Open("127.0.0.1", port, CommunicationRequest.Ethernet));
            Assert.True(link.IsConnected());
            try
            {
                link.Write(Frame);
                Assert.Equal(Frame, Take(tx));

                // Receive fills this with the link's own sending endpoint, and the device then
                // sends its answers there.
                IPEndPoint program = new IPEndPoint(IPAddress.Any, 0);
                device.Client.ReceiveTimeout = 3000;
                Assert.Equal(Frame, device.Receive(ref program));

                byte[] answer = new TeltebexPacket { id = 0x01, command = 0x01, payload = new byte[] { 0x05 } }.Serialize();
                device.Send(answer, answer.Length, program);
                device.Send(Frame, Frame.Length, program);
                Assert.Equal(answer, Take(rx));
                Assert.Equal(Frame, Take(rx));
            }
            finally
            {
                link.Disconnect();
            }

            Assert.False(link.IsConnected());
        }

        [Fact]
        public void OpenReturnsFalseForAPortOrAddressThatCannotBeOpened()
        {
            Communication.Communication link = new Communication.Communication();

            // Neither a missing device path nor an address with an octet above 255 may throw; Open
            // must report false and leave the link unconnected.
            Assert.False(link.Open("/dev/ttyTeltebexMissing", 115200, CommunicationRequest.SerialPort));
            Assert.False(link.Open("99999.0.0.1", 5000, CommunicationRequest.Ethernet));
            Assert.False(link.IsConnected());
        }

        [Fact]
        public void SerialRebuildsFramesFromTheByteStream()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            string program = Path.Combine(folder, "ttyProgram");
            string device = Path.Combine(folder, "ttyDevice");
            using Process socat = Process.Start("socat", $"pty,raw,echo=0,link={program} pty,raw,echo=0,link={device}");
            Communication.Communication link = new Communication.Communication();
            BlockingCollection<byte[]> rx = new BlockingCollection<byte[]>();
            link.DataRx += rx.Add;

            try
            {
                // Waits up to 50 × 100 ms = 5 s for the process to create both pseudo-terminal
                // links before opening them.
                for (int i = 0; i < 50 && !(File.Exists(program) && File.Exists(device)); i++)
                {
                    Thread.Sleep(100);
                }

                Assert.True(link.Open(program, 115200, CommunicationRequest.SerialPort));
                using SerialPort peer = new SerialPort(device, 115200);
                peer.Open();

                // A frame split into two writes 300 ms apart must still come out as one frame, and
                // no extra frame may follow within 300 ms.
                peer.Write(Frame, 0, 4);
                Thread.Sleep(300);
                peer.Write(Frame, 4, Frame.Length - 4);
                Assert.Equal(Frame, Take(rx));
                Assert.False(rx.TryTake(out _, 300));

                byte[] two = new byte[Frame.Length * 2];
                Frame.CopyTo(two, 0);
                Frame.CopyTo(two, Frame.Length);
                peer.Write(two, 0, two.Length);
                Assert.Equal(Frame, Take(rx));
                Assert.Equal(Frame, Take(rx));

                link.Write(Frame);
                byte[] sent = new byte[Frame.Length];
                peer.ReadTimeout = 3000;
                // Read may return fewer bytes than asked, so the loop keeps reading until the
                // whole frame has arrived or the 3-second timeout throws.
                for (int read = 0; read < sent.Length;)
                {
                    read += peer.Read(sent, read, sent.Length - read);
                }
                Assert.Equal(Frame, sent);
            }
            finally
            {
                link.Disconnect();
                socat.Kill();
                Directory.Delete(folder, true);
            }
        }
    }
}
