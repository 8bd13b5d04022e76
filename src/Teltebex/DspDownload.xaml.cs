/*
 * Sends a firmware image to the connected device in 2048-byte frames through a start, data and
 * final packet exchange. Opening a file loads the whole image into downloadManager and computes
 * the frame count; the start button pauses the main window's repeating and sends the start packet.
 * Every send starts a 300 ms timer and raises tryCount; replies arriving through Receive go to the
 * current state's CheckData, and when the timer fires the handler reads errorCode and the state's
 * type name to resend the same packet or move on. downloadManager holds all transfer progress and
 * is replaced with a fresh one after completion or failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Communication;
using Communication.IR1;
using UILibrary;
using Utility;
using Timer = System.Timers.Timer;

namespace Teltebex
{
    /// <summary>
    /// DspDownload.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class DspDownload
    {
        public MainWindow mainWindow;
        public DownloadManager downloadManager;
        /// <summary>
        /// The elapsed handler stops this timer first and every send starts it again, so each
        /// packet gets one timeout check.
        /// </summary>
        private Timer downloadTimer = new Timer { Interval = TIMEOUT_PERIOD };
        /// <summary>
        /// Milliseconds, as System.Timers.Timer intervals are; it is both the reply wait and the
        /// spacing between retries.
        /// </summary>
        private const short TIMEOUT_PERIOD = 300;

        /// <summary>
        /// Leaves downloadManager null and subscribes no events; only the MainWindow constructor
        /// wires the timer and the receive path.
        /// </summary>
        public DspDownload()
        {
            InitializeComponent();
        }

        public DspDownload(MainWindow window)
        {
            mainWindow = window;
            InitializeComponent();
            downloadTimer.Elapsed += DownloadTimerElapsed;
            downloadManager = new DownloadManager();
            // Because closing only hides this window, this subscription stays in place and keeps
            // feeding Receive across downloads.
            mainWindow.teltebexCommunication.DataRx += Receive;
        }

        private void BtnFileOpen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog openFileDlg = new OpenFileDialog();
                // Target 0 offers .app files and target 1 picks an extension from the checked
                // bandwidth box; any other target sets no filter, so all files are listed.
                if (cboTargetSelect.SelectedIndex == 0)
                {
                    openFileDlg.Filter = "APP Files (*.app)|*.app;";
                }
                else if (cboTargetSelect.SelectedIndex == 1)
                {
                    if (chkLte5M.IsChecked == true)
                    {
                        openFileDlg.Filter = "FPGA Files (*.dsp1)|*.dsp1;";
                    }
                    else if (chkLte10M.IsChecked == true)
                    {
                        openFileDlg.Filter = "FPGA Files (*.dsp2)|*.dsp2;";
                    }
                    else if (chkLte15M.IsChecked == true)
                    {
                        openFileDlg.Filter = "FPGA Files (*.dsp3)|*.dsp3;";
                    }
                    else if (chkLte20M.IsChecked == true)
                    {
                        openFileDlg.Filter = "FPGA Files (*.dsp4)|*.dsp4;";
                    }
                }

                Boolean? result = openFileDlg.ShowDialog();

                if (result == true)
                {
                    tbFileName.Text = UtilityManager.SplitFileName(openFileDlg.FileName);
                    FileInfo fileInfo = new FileInfo(openFileDlg.FileName);

                    using (BinaryReader br = new BinaryReader(File.Open(openFileDlg.FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    {
                        // The whole file is held in memory; frames are later sliced out of this
                        // array.
                        downloadManager.binaryDatas = br.ReadBytes((Int32) br.BaseStream.Length);
                        // Frame count is the ceiling of length over 2048: 4096 bytes give 2, 5000
                        // bytes give (5000 + 2048) / 2048 = 3, and an empty file gives 0. The
                        // UInt16 cast wraps counts above 65535.
                        if (downloadManager.binaryDatas.Length % 2048 == 0)
                        {
                            downloadManager.totalPacketNumber = (UInt16)((downloadManager.binaryDatas.Length) / 2048);
                        }
                        else
                        {
                            downloadManager.totalPacketNumber = (UInt16)(((downloadManager.binaryDatas.Length) + 2048) / 2048);
                        }
                    }

                    tbFileSize.Text = UtilityManager.GetFileSize(fileInfo.Length);
                    tbFileFrame.Text = downloadManager.totalPacketNumber.ToString();
                    btnDownloadStart.IsEnabled = true;
                    // Starting a download disables these controls and the failure paths do not
                    // re-enable them, so loading a file turns them back on.
                    chkLte5M.IsEnabled = true;
                    chkLte10M.IsEnabled = true;
                    chkLte15M.IsEnabled = true;
                    chkLte20M.IsEnabled = true;
                    cboTargetSelect.IsEnabled = true;

                    pbDownloadProgress.Value = 0;
                }
                else
                {
                    // A cancelled dialog clears the file fields and disables start, but
                    // binaryDatas from an earlier file stays in downloadManager.
                    tbFileName.Text = "";
                    tbFileSize.Text = "";
                    tbFileFrame.Text = "";
                    btnDownloadStart.IsEnabled = false;
                }
            }
            catch (Exception exception)
            {
                Console.Write(exception);
                tbFileName.Text = "";
                tbFileSize.Text = "";
                tbFileFrame.Text = "";
                btnDownloadStart.IsEnabled = false;
                MessageBox.Show("Error: File Open Failed (" + exception.Message + ")");
            }
        }

        private void BtnDownloadStart_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.mainWindow.teltebexCommunication.IsConnected())
                {
                    // Repeating on the main window is stopped so its traffic does not mix with the
                    // download; going through the debug window also flips its buttons.
                    if (this.mainWindow.debug != null)
                    {
                        this.mainWindow.debug.Pause();
                    }
                    else
                    {
                        this.mainWindow.repeatEnable = false;
                    }

                    // Inputs stay locked during the transfer so the file, target and service code
                    // cannot change midway.
                    btnDownloadStart.IsEnabled = false;
                    btnFileOpen.IsEnabled = false;
                    cboTargetSelect.IsEnabled = false;
                    chkLte5M.IsEnabled = false;
                    chkLte10M.IsEnabled = false;
                    chkLte15M.IsEnabled = false;
                    chkLte20M.IsEnabled = false;

                    SendDownloadStartData();
                }
                else
                {
                    MessageBox.Show("통신 연결을 확인해주세요.");
                }
            }
            catch (Exception exception)
            {
                Console.Write(exception);
            }
        }

        /// <summary>
        /// Makes the bandwidth boxes act like radio buttons: the clicked box is forced on, even if
        /// it was already checked, and the first other checked box in the grid is cleared, which is
        /// enough while at most one is checked.
        /// </summary>
        private void CheckBox_Clicked(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;
            checkBox.IsChecked = true;

            var anotherCheckBox = downloadGrid.Children.OfType<CheckBox>().FirstOrDefault(r => r.Equals(checkBox) == false && r.IsChecked == true);
            if (anotherCheckBox != null) anotherCheckBox.IsChecked = false;
        }

        /// <summary>
        /// Target 2 uses the same packets but with id 0xf0 in place of the library packet id, set
        /// just before serializing.
        /// </summary>
        private void DoSend(TeltebexPacket packet)
        {
            if (cboTargetSelect.SelectedIndex == 2)
            {
                packet.id = 0xf0;
            }
            mainWindow.SendData(packet.Serialize());
        }

        /// <summary>
        /// Service code comes from target and bandwidth: targets 0 and 2 give 0, target 1 gives 1,
        /// 3, 5 or 7 for chkLte5M, chkLte10M, chkLte15M or chkLte20M. With target 1 and no box
        /// checked, serviceCode keeps its previous value.
        /// </summary>
        private void SendDownloadStartData()
        {
            Byte[] tempPacketNumber = UtilityManager.TwoByteToByteArray(downloadManager.totalPacketNumber);
            if (cboTargetSelect.SelectedIndex == 0)
            {
                downloadManager.serviceCode = 0;
            }
            else if (cboTargetSelect.SelectedIndex == 1)
            {
                if (chkLte5M.IsChecked == true)
                {
                    downloadManager.serviceCode = 1;
                }
                else if (chkLte10M.IsChecked == true)
                {
                    downloadManager.serviceCode = 3;
                }
                else if (chkLte15M.IsChecked == true)
                {
                    downloadManager.serviceCode = 5;
                }
                else if (chkLte20M.IsChecked == true)
                {
                    downloadManager.serviceCode = 7;
                }
            }
            else if (cboTargetSelect.SelectedIndex == 2)
            {
                downloadManager.serviceCode = 0;
            }

            // The start payload is the service code followed by the two bytes of the frame count.
            TeltebexPacket packet = new TeltebexPacket()
            {
                id = (byte)COMMUNICATION_ID.LIBRARY_PACKET,
                path = (byte)PATH_ID.None,
                command = 0x80,
                subCommand = 0x00,
                payload = new[] { downloadManager.serviceCode, tempPacketNumber[0], tempPacketNumber[1] },
            };

            DoSend(packet);
            mainWindow.ControlTxLed();
            // Each send arms the timeout and counts one try; the retry limit in
            // DownloadTimerElapsed reads this counter.
            downloadTimer.Start();
            downloadManager.tryCount++;
        }

        private void SendDownloadActualData(Int16 index)
        {
            Byte[] tempPacketNumber = UtilityManager.TwoByteToByteArray(downloadManager.currentPacketNumber);
            // index chooses which 2048-byte slice is sent while currentPacketNumber supplies the
            // frame number and progress, so callers pass the current number as index. Progress
            // shows (current + 1) / total, so frame 0 of 4 shows 25 %.
            pbDownloadProgress.Value = ((double)(downloadManager.currentPacketNumber + 1) / downloadManager.totalPacketNumber) * 100;
            tbFrameCount.Text = (downloadManager.currentPacketNumber + 1).ToString();

            List<byte> dataList = new List<byte> { tempPacketNumber[0], tempPacketNumber[1] };

            // The last frame may be short: with 5000 bytes, index 2 has 5000 - 4096 = 904 bytes
            // left, so bytes 4096 to 4999 are sent.
            if ((downloadManager.binaryDatas.Length - index * 2048) >= 2048)
            {
                for (int i = index * 2048; i < (index + 1) * 2048; i++)
                {
                    dataList.Add(downloadManager.binaryDatas[i]);
                }
            }
            else
            {
                for (int i = index * 2048; i < downloadManager.binaryDatas.Length; i++)
                {
                    dataList.Add(downloadManager.binaryDatas[i]);
                }
            }

            TeltebexPacket packet = new TeltebexPacket()
            {
                id = (byte)COMMUNICATION_ID.LIBRARY_PACKET,
                path = (byte)PATH_ID.None,
                command = 0x80,
                subCommand = 0x01,
                payload = dataList.ToArray(),
            };

            DoSend(packet);
            mainWindow.ControlTxLed();
            downloadTimer.Start();
            downloadManager.tryCount++;
        }

        private void SendDownloadFinalData()
        {
            List<byte> dataList = new List<byte>();
            Byte[] totalPacketNumber = UtilityManager.TwoByteToByteArray(downloadManager.totalPacketNumber);

            // The CRC covers the whole file, not the frame payloads with their frame numbers.
            downloadManager.fileCrc = ProtocolManager.CreateCRC(downloadManager.binaryDatas.ToList(), false);
            dataList.Add(totalPacketNumber[0]);
            dataList.Add(totalPacketNumber[1]);
            // High byte first: a CRC of 0x1234 is sent as 0x12 then 0x34.
            dataList.Add((Byte)(downloadManager.fileCrc / 256));
            dataList.Add((Byte)(downloadManager.fileCrc % 256));

            TeltebexPacket packet = new TeltebexPacket()
            {
                id = (byte)COMMUNICATION_ID.LIBRARY_PACKET,
                path = (byte)PATH_ID.None,
                command = 0x80,
                subCommand = 0x02,
                payload = dataList.ToArray(),
            };
            DoSend(packet);
            mainWindow.ControlTxLed();
            downloadTimer.Start();
            downloadManager.tryCount++;
        }

        public void Receive(Byte[] data)
        {
            TeltebexPacket packet = new TeltebexPacket();
            packet.Deserialize(data);
            // Only command 0x80 replies reach the state object; the outcome is acted on later by
            // the timer handler, not here.
            if (packet.command == 0x80)
            {
                // _state is read at this moment, so after the manager is replaced, later replies
                // go to the fresh manager's state.
                downloadManager._state.CheckData(downloadManager, packet);
            }
        }

        private void DownloadTimerElapsed(Object sender, ElapsedEventArgs e)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate()
            {
                // Runs on the UI thread because it touches controls and the manager shared with
                // the click handlers; each send's Start re-arms the stopped timer for one new
                // wait.
                downloadTimer.Stop();
                
                if (this.mainWindow.teltebexCommunication.IsConnected())
                {
                    // Unless a reply set errorCode to ACCEPTED before the timeout, the packet for
                    // the current state is resent.
                    if (downloadManager.errorCode != DownloadManager.ACCEPTED)
                    {
                        // tryCount rises by one per send and is cleared on acceptance, so a packet
                        // keeps being sent until the count passes 10, and then the transfer is
                        // abandoned.
                        if (downloadManager.tryCount <= 10)
                        {
                            switch (downloadManager._state.GetType().Name)
                            {
                                case "StartState":
                                    SendDownloadStartData();
                                    break;
                                case "DataState":
                                    // currentPacketNumber already points past the frame just sent,
                                    // so it is stepped back to resend that frame and then forward
                                    // again: after frame 4 it reads 5, frame 4 is resent, and it
                                    // returns to 5.
                                    downloadManager.currentPacketNumber--;
                                    SendDownloadActualData(downloadManager.currentPacketNumber);
                                    downloadManager.currentPacketNumber++;
                                    break;
                                case "FinalState":
                                    SendDownloadFinalData();
                                    break;
                            }
                        }
                        else
                        {
                            MessageBox.Show("Error Code: " + downloadManager.GetErrorCode()+ " " + downloadManager._state.GetType().Name);
                            btnFileOpen.IsEnabled = true;
                            // Replacing the manager drops the loaded file and progress while start
                            // stays disabled, so the file must be opened again before retrying.
                            downloadManager = new DownloadManager();

                            if (this.mainWindow.debug != null)
                            {
                                this.mainWindow.debug.Resume();
                            }
                            else
                            {
                                this.mainWindow.repeatEnable = true;
                            }
                        }
                    }
                    else
                    {
                        // Acceptance resets the retry budget and the code, so the next packet
                        // starts with a clean count.
                        downloadManager.tryCount = 0;
                        downloadManager.errorCode = 0;
                        // In states other than DataState and FinalState, acceptance sends nothing
                        // here.
                        switch (downloadManager._state.GetType().Name)
                        {
                            case "DataState":
                                // All frames have been sent and the last acknowledged: with 3
                                // frames, sending 0, 1 and 2 leaves the counter at 3, equal to the
                                // total, so the final packet goes next.
                                if (downloadManager.currentPacketNumber == downloadManager.totalPacketNumber)
                                {
                                    SendDownloadFinalData();
                                }
                                else
                                {
                                    SendDownloadActualData(downloadManager.currentPacketNumber);
                                    downloadManager.currentPacketNumber++;
                                }

                                break;
                            case "FinalState":
                                MessageBox.Show("Download Complete.");

                                btnFileOpen.IsEnabled = true;
                                cboTargetSelect.IsEnabled = true;
                                chkLte5M.IsEnabled = true;
                                chkLte10M.IsEnabled = true;
                                chkLte15M.IsEnabled = true;
                                chkLte20M.IsEnabled = true;
                                if (this.mainWindow.debug != null)
                                {
                                    this.mainWindow.debug.Resume();
                                }
                                else
                                {
                                    this.mainWindow.repeatEnable = true;
                                }
                                downloadManager = new DownloadManager();
                                // Window_Closing cancels this and hides instead, so the same
                                // window and its receive subscription are reused the next time.
                                Close();
                                break;
                        }
                    }
                }
                else
                {
                    // Losing the connection ends the transfer without retries, cleaned up the same
                    // way as running out of tries.
                    MessageBox.Show("통신 연결을 확인해주세요.");
                    btnFileOpen.IsEnabled = true;
                    downloadManager = new DownloadManager();

                    if (this.mainWindow.debug != null)
                    {
                        this.mainWindow.debug.Resume();
                    }
                    else
                    {
                        this.mainWindow.repeatEnable = true;
                    }
                }
            }));
        }

        private void CboTargetSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Bandwidth boxes only matter for target 1, where they pick both the file
                // extension and the service code; Hidden keeps their layout space.
                if (cboTargetSelect.SelectedIndex == 1)
                {
                    chkLte5M.Visibility = Visibility.Visible;
                    chkLte10M.Visibility = Visibility.Visible;
                    chkLte15M.Visibility = Visibility.Visible;
                    chkLte20M.Visibility = Visibility.Visible;
                }
                else
                {
                    chkLte5M.Visibility = Visibility.Hidden;
                    chkLte10M.Visibility = Visibility.Hidden;
                    chkLte15M.Visibility = Visibility.Hidden;
                    chkLte20M.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception exception)
            {
                Console.Write(exception);
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing is cancelled so the window instance survives and can be shown again; the
            // hide is posted with BeginInvoke so it runs after the Closing event has returned.
            e.Cancel = true;
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new FHideWindow(_HideThisWindow));
        }

        private delegate void FHideWindow();

        private void _HideThisWindow()
        {
            Hide();
        }
    }
}
