/*
 * Shows transmitted and received bytes as hex lines in a text box, lets the user feed a hex-typed
 * packet into the main window's parser, and pauses or resumes the main window's repeat flag.
 * PrintDebugDataWithHeader is the entry point for TX and RX logging; it moves onto the UI thread,
 * trims old text, then appends through PrintDebugData. Pause and Resume keep the two buttons
 * mutually exclusive, and the download window also calls them so repeating stops during a
 * transfer.
 */
using System;
using System.Windows;
using Communication;
using Utility;
using static System.Convert;
using Timer = System.Timers.Timer;

namespace Teltebex
{
    /// <summary>
    /// Debug.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class Debug
    {
        public Boolean btnResumeEnable = false;
        public Boolean btnPauseEnable = false;
        public MainWindow mainWindow;

        /// <summary>
        /// Leaves mainWindow null, so members that reach the main window need the other
        /// constructor.
        /// </summary>
        public Debug()
        {
            InitializeComponent();
        }

        public Debug(MainWindow window)
        {
            this.mainWindow = window;
            InitializeComponent();
        }

        private void BtnTextBoxClear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                txtRecvData.Text = "";
                this.mainWindow.ReleaseMemory();
            }
            catch (Exception exception)
            {
                Console.Write(exception);
            }
        }

        /// <summary>
        /// Reads the text box as hex, deserializes it into a packet and hands it to the main
        /// window's parser as if it had been received; malformed input throws and is only written
        /// to the console.
        /// </summary>
        private void SendButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TeltebexPacket teltebexPacket = new TeltebexPacket();
                teltebexPacket.Deserialize(UtilityManager.HexToByte(txtSendData.Text));
                mainWindow.ParseData(teltebexPacket);
            }
            catch (Exception exception)
            {
                Console.Write(exception);
            }
        }

        private void BtnResume_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Resume();
            }
            catch (Exception exception)
            {
                Console.Write(exception);
            }
        }

        private void BtnPause_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Pause();
            }
            catch (Exception exception)
            {
                Console.Write(exception);
            }
        }

        public void Resume()
        {
            btnResume.IsEnabled = false;
            btnPause.IsEnabled = true;
            // Setting repeatEnable on the main window is what actually starts or stops its
            // repeating; the button states only mirror it.
            this.mainWindow.repeatEnable = true;
        }

        public void Pause()
        {
            btnResume.IsEnabled = true;
            btnPause.IsEnabled = false;
            this.mainWindow.repeatEnable = false;
        }

        /// <summary>
        /// Keeps the text box bounded: past 100000 characters the first 5000 are dropped before
        /// appending, so a 100001-character log becomes 95001 characters plus the new data.
        /// </summary>
        public void PrintDebugData(String data)
        {
            int len = txtRecvData.Text.Length;
            String temp = txtRecvData.Text;
            if (len > 100000)
            {
                temp = txtRecvData.Text.Remove(0, 5000);
            }
            temp += data;
            txtRecvData.Text = temp;
        }

        /// <summary>
        /// Debug Window에 Debug Data를 출력한다.(Hex 기반)
        /// </summary>
        /// <param name="data">Debug창에 출력할 데이터</param>
        /// <param name="header">디버그창 앞에 붙일 Header</param>
        public void PrintDebugDataWithHeader(byte[] data, String header)
        {
            try
            {
                // Dispatcher.Invoke lets TX and RX logging be called from non-UI threads; the
                // caller blocks until the UI thread has appended the line.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate()
                {
                    int len = txtRecvData.Text.Length;
                    // Past 5000 characters the front is cut by the byte count of the new data, not
                    // by its hex length: 6000 characters and a 10-byte packet leave 5990 before
                    // appending.
                    if (len > 5000)
                    {
                        if (len > data.Length)
                        {

                            txtRecvData.Text = txtRecvData.Text.Substring(data.Length);
                        }
                        else
                        {
                            txtRecvData.Text = "";
                        }
                        
                    }
                    PrintDebugData("[" + header + "]: " + UtilityManager.ByteArrayToHex(data, mainWindow.debug.chb_isCodeStyle.IsChecked.Value) + "\r\n");
                    // The always-on-top checkbox is applied on every logged packet, so toggling it
                    // takes effect at the next TX or RX.
                    if (cbAlwaysTop.IsChecked.Value == true)
                    {
                        Topmost = true;
                    }
                    else
                    {
                        Topmost = false;
                    }
                }));
                
            }
            catch (Exception exception)
            {
                Console.Write(exception);
            }
        }
        public void TXPrintDebugData(byte[] data)
        {
            PrintDebugDataWithHeader(data,"TX");
        }
        public void RXPrintDebugData(byte[] data)
        {
            PrintDebugDataWithHeader(data, "RX");
        }
    }
}
