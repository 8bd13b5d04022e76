using System;

namespace Communication
{
    /// <summary>
    /// The state of a DSP download: the file, the frame counters, the retries and the device's last answer.
    /// </summary>
    public class DownloadManager
    {
        /// <summary>The answer's payload[0] when the device accepts a frame.</summary>
        public const byte ACCEPTED = 0x01;

        public byte[] binaryDatas;
        public UInt16 totalPacketNumber;
        public Int16 currentPacketNumber;
        public byte serviceCode;
        public int tryCount;
        public ushort fileCrc;

        /// <summary>The last answer's payload[0]: 1 accepted, 0 no answer, else the device's error code.</summary>
        public byte errorCode;

        public DownloadState _state = new StartState();

        /// <summary>
        /// Gets the error code as text.
        /// </summary>
        /// <returns>"No Reply" for 0, else the code.</returns>
        public string GetErrorCode()
        {
            return errorCode == 0 ? "No Reply" : "0x" + errorCode.ToString("X2");
        }
    }

    /// <summary>
    /// A step of the download; the device's answers (command 0x80) move it on.
    /// </summary>
    public abstract class DownloadState
    {
        /// <summary>
        /// Stores the answer's payload[0] in errorCode; the steps move the manager's state on when the answer accepts them.
        /// </summary>
        /// <param name="manager">The download.</param>
        /// <param name="packet">The device's answer.</param>
        public virtual void CheckData(DownloadManager manager, TeltebexPacket packet)
        {
            manager.errorCode = packet.payload[0];
        }

        /// <summary>
        /// Tells whether the answer accepts the frame of this subCommand.
        /// </summary>
        protected static bool IsAccepted(DownloadManager manager, TeltebexPacket packet, byte subCommand)
        {
            return manager.errorCode == DownloadManager.ACCEPTED && packet.subCommand == subCommand;
        }
    }

    /// <summary>
    /// The start frame (subCommand 0x00) is sent; its acceptance moves to <see cref="DataState"/>.
    /// </summary>
    public class StartState : DownloadState
    {
        public override void CheckData(DownloadManager manager, TeltebexPacket packet)
        {
            base.CheckData(manager, packet);

            if (IsAccepted(manager, packet, 0x00))
            {
                manager._state = new DataState();
            }
        }
    }

    /// <summary>
    /// Data frames (subCommand 0x01) are sent; the final frame's (0x02) acceptance moves to <see cref="FinalState"/>.
    /// </summary>
    public class DataState : DownloadState
    {
        public override void CheckData(DownloadManager manager, TeltebexPacket packet)
        {
            base.CheckData(manager, packet);

            if (IsAccepted(manager, packet, 0x02))
            {
                manager._state = new FinalState();
            }
        }
    }

    /// <summary>
    /// The final frame is accepted: the download is complete.
    /// </summary>
    public class FinalState : DownloadState
    {
    }
}
