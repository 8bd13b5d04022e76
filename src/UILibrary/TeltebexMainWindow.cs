using System.Windows;

namespace UILibrary.Teltebex
{
    /// <summary>
    /// The main window that the pages send through.
    /// </summary>
    public abstract class TeltebexMainWindow : Window
    {
        /// <summary>Control mode: the pages send what is edited.</summary>
        public bool isControl = false;

        /// <summary>
        /// Sends a frame to the device.
        /// </summary>
        /// <param name="data">The frame's bytes.</param>
        public abstract void SendData(byte[] data);

        /// <summary>
        /// Blinks the TX lamp.
        /// </summary>
        public abstract void ControlTxLed();

        /// <summary>
        /// Blinks the RX lamp.
        /// </summary>
        public abstract void ControlRxLed();

        /// <summary>
        /// Gets the device's model code.
        /// </summary>
        /// <returns>The model code.</returns>
        public abstract byte GetModelName();
    }
}
