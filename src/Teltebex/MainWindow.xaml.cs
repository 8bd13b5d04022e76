/*
 * Main window of a desktop tool that talks to a device over a serial port or UDP, shows its status
 * pages and polls it for status. Initialize builds the debug window, the first page and the
 * communication object; ReceiveEvent then carries each incoming frame through ParseData to the
 * header fields and to whichever page is shown. The connect buttons open the link and start a
 * background thread, SendDataRepeat, which sends a read request each second while status mode is
 * on. EnterControlMode switches between control and status mode, and the flag it sets is the one
 * that thread reads. All outgoing frames pass through SendData, and each send or receive briefly
 * lights an indicator.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Media;
using System.Windows.Shapes;

using Communication;
using UILibrary.Teltebex;
using Communication.IR1;
using Utility;
using Form = System.Windows.Forms.Application;
using System.Text.RegularExpressions;

namespace Teltebex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : TeltebexMainWindow
    {
        /// <summary>
        /// Shared link used by every send and by both connect handlers. Its DataRx event feeds
        /// ReceiveEvent and the debug window, and DataTx feeds only the debug window.
        /// </summary>
        public Communication.Communication teltebexCommunication;

        /// <summary>
        /// Model code from the last main status frame (command 0x01, id 0x01). It starts at zero,
        /// so the AMP button stays hidden until a frame reports model 12.
        /// </summary>
        public byte Model { get; set; } = 0x00;
        public DspDownload dspDownload;
        public Debug debug;
        public Table table;
        public MainStatus mainStatus;
        public SubStatus subStatus;
        public AmpStatus ampStatus;
        public HostBoardStatus hostBoardStatus;
        /// <summary>
        /// Background polling thread. It is created again on each successful connect and is stopped
        /// and joined on disconnect or close.
        /// </summary>
        public Thread repeatProcess;
        /// <summary>
        /// Polling gate. EnterControlMode sets it to the opposite of control mode, so requests go
        /// out only in status mode; it stays false until EnterControlMode(false) runs with a page
        /// shown.
        /// </summary>
        public bool repeatEnable = false;
        /// <summary>
        /// Pause in milliseconds between polling rounds, so at most one read request is sent per
        /// second.
        /// </summary>
        readonly int pollingInterval = 1000;
        /// <summary>
        /// Exit flag checked at the top of each polling loop; it is set to true before Join so the
        /// thread leaves its loop.
        /// </summary>
        public bool waitSleepJoin = false;

        public MainWindow()
        {
            // The named controls must exist before Initialize touches frContent, cboComPort and
            // the IP boxes.
            InitializeComponent();
            Initialize();
        }

        private void Initialize()
        {
            // The debug window is created before InitCommunicationManager because that method
            // subscribes to its print methods.
            debug = new Debug(this);
            frContent.Content = null;
            mainStatus = new MainStatus(this);
            frContent.Navigate(mainStatus);
            GetSerialPort();
            // Fills the UDP fields from the saved settings before any connection exists.
            InitUDPIniConfig();
            InitCommunicationManager();
            this.Focus();
            dspDownload = new DspDownload(this);
        }

        private void InitCommunicationManager()
        {
            // Handlers are attached once here; BtnDebug_Click adds another pair when it has to
            // rebuild the debug window.
            this.teltebexCommunication = new Communication.Communication();
            teltebexCommunication.DataRx += ReceiveEvent;
            teltebexCommunication.DataRx += debug.RXPrintDebugData;
            teltebexCommunication.DataTx += debug.TXPrintDebugData;
        }

        #region InitConfig
        private void InitUDPIniConfig()
        {
            // The settings file is looked up in the folder of the running executable, the same
            // file BtnUDPConnect_Click writes after a successful connect.
            FileInfo fileInfo = new FileInfo(System.Windows.Forms.Application.ExecutablePath);
            string pathApp = fileInfo.Directory.FullName.ToString();
            string pathConfig = @"\RKTConfig.ini";
            IniUtility ini = new IniUtility(pathApp + pathConfig);

            string ipAddress = ini.GetIniValue("CALRIVIOConfig", "UDPAddress");
            string ipPort = ini.GetIniValue("CALRIVIOConfig", "UDPPort");

            // If either key is missing or empty, the IP and port boxes keep the values they had
            // before this call.
            if (ipPort == "" || ipAddress == "")
            {
                return;
            }

            string[] ip = ipAddress.Split('.');
            this.tbIP1.Text = ip[0];
            this.tbIP2.Text = ip[1];
            this.tbIP3.Text = ip[2];
            this.tbIP4.Text = ip[3];
            this.tbPort.Text = ipPort;
        }

        #endregion

        #region InitIOStrucuture
        /// <summary>
        /// Picking the last entry, which GetSerialPort always adds as the "Refresh" entry, builds
        /// the port list again.
        /// </summary>
        private void COMPortComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.cboComPort.SelectedIndex != -1)
            {

                // With ports COM3 and COM5 the list is COM3, COM5, Refresh, so index 2 equals
                // Count - 1 and starts a rescan.
                if (this.cboComPort.SelectedIndex == this.cboComPort.Items.Count - 1)
                {
                    GetSerialPort();
                }
            }
        }


        /// <summary>
        /// Clearing the items also clears the selection, so after a refresh the user must pick a
        /// port again.
        /// </summary>
        private void GetSerialPort()
        {
            this.cboComPort.Items.Clear();

            foreach (string port in SerialPort.GetPortNames())
            {
                this.cboComPort.Items.Add(port);
            }

            this.cboComPort.Items.Add("Refresh");
        }
        #endregion

        #region GUI Siganl Event

        private void BtnReset_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Nothing is sent unless the user answers Yes.
                MessageBoxResult result = MessageBox.Show("Device will reset. Continue?", "Confirm", MessageBoxButton.YesNo);

                if (result == MessageBoxResult.Yes)
                {
                    // Fixed frame sent on confirmation: path 0xFF, command 0x17 and a one-byte
                    // payload of 0x01.
                    TeltebexPacket packet = new TeltebexPacket()
                    {
                        id = (byte)COMMUNICATION_ID.LIBRARY_PACKET,
                        path = 0xFF,
                        command = 0x17,
                        subCommand = 0x00,
                        payload = new byte[] { 0x01 }
                    };
                    byte[] dataFrame = packet.Serialize();
                    // SendData only writes if the link is connected; otherwise the frame goes to
                    // the debug window, but the TX indicator still flashes.
                    SendData(dataFrame);
                    ControlTxLed();
                }
            }
            catch (Exception error)
            {
                Console.Write(error);
                MessageBox.Show("Error: Reset Failed (" + error.Message + ")");
            }
        }

        /// <summary>
        /// The download window is reused, so its fields and progress are cleared and the start
        /// button is disabled before each showing.
        /// </summary>
        private void BtnDspUpgrade_Click(object sender, RoutedEventArgs e)
        {
            dspDownload.tbFileName.Text = "";
            dspDownload.tbFileSize.Text = "";
            dspDownload.tbFileFrame.Text = "";
            dspDownload.tbFrameCount.Text = "";
            dspDownload.btnDownloadStart.IsEnabled = false;
            dspDownload.pbDownloadProgress.Value = 0;
            dspDownload.Show();
        }

        /// <summary>
        /// Each navigation handler marks its own button as selected, resets the others, builds a
        /// new page instance and returns to status mode, which also turns polling back on.
        /// </summary>
        private void BtnMain_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                btnMain.Style = Application.Current.Resources["buttonSelected"] as Style;
                btnSub.Style = Application.Current.Resources["buttonDefaultStyle"] as Style;
                btnAmp.Style = Application.Current.Resources["buttonDefaultStyle"] as Style;
                btnTable.Style = Application.Current.Resources["buttonDefaultStyle"] as Style;
                btnHost.Style = Application.Current.Resources["buttonDefaultStyle"] as Style;
                // The old page is dropped first; the page field is replaced, so ParseData sends
                // frames to the newest instance.
                frContent.Content = null;
                mainStatus = new MainStatus(this);
                frContent.Navigate(mainStatus);
                EnterControlMode(false);
            }
            catch (Exception exMessage)
            {
                Console.Write(exMessage);
            }
        }

        private void BtnSub_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                btnSub.Style = Application.Current.Resources["buttonSelected"] as Style;
                btnMain.Style = Application.Current.Resources["buttonDefaultStyle"] as Style;
                btnAmp.Style = Application.Current.Resources["buttonDefaultStyle"] as Style;
                btnTable.Style = Application.Current.Resources["buttonDefaultStyle"] as Style;
                btnHost.Style = Application.Current.Resources["buttonDefaultStyle"] as Style;
                // The temperature box is blanked here because Status refills it only from main
                // status frames (id 0x01).
                this.txtTemperature.Text = "-";
                frContent.Content = null;
                subStatus = new SubStatus(this);
                frContent.Navigate(subStatus);
                EnterControlMode(false);
            }
            catch (Exception exMessage)
            {
                Console.Write(exMessage);
            }
        }

        private void BtnAmp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                btnAmp.Style = Application.Current.Resources["buttonSelected"] as Style;
                btnMain.Style = Application.Current.Resources["buttonDefaultStyle"] as Style;
                btnSub.Style = Application.Current.Resources["buttonDefaultStyle"] as Style;
                btnTable.Style = Application.Current.Resources["buttonDefaultStyle"] as Style;
                btnHost.Style = Application.Current.Resources["buttonDefaultStyle"] as Style;
                frContent.Content = null;
                ampStatus = new AmpStatus(this);
                frContent.Navigate(ampStatus);
                EnterControlMode(false);
                // AMP and Table pages get read-only looks on the mode buttons after
                // EnterControlMode has set its own styles.
                btnControl.Style = Application.Current.Resources["buttonReadOnly"] as Style;
                btnStatus.Style = Application.Current.Resources["buttonReadOnly"] as Style;
            }
            catch (Exception exMessage)
            {
                Console.Write(exMessage);
            }
        }

        private void BtnTable_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                btnAmp.Style = Application.Current.Resources["buttonDefaultStyle"] as Style;
                btnMain.Style = Application.Current.Resources["buttonDefaultStyle"] as Style;
                btnSub.Style = Application.Current.Resources["buttonDefaultStyle"] as Style;
                btnTable.Style = Application.Current.Resources["buttonSelected"] as Style;
                btnHost.Style = Application.Current.Resources["buttonDefaultStyle"] as Style;
                frContent.Content = null;
                table = new Table(this);
                frContent.Navigate(table);
                EnterControlMode(false);
                btnControl.Style = Application.Current.Resources["buttonReadOnly"] as Style;
                btnStatus.Style = Application.Current.Resources["buttonReadOnly"] as Style;
            }
            catch (Exception exMessage)
            {
                Console.Write(exMessage);
            }
        }

        private void BtnHost_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                btnAmp.Style = Application.Current.Resources["buttonDefaultStyle"] as Style;
                btnMain.Style = Application.Current.Resources["buttonDefaultStyle"] as Style;
                btnSub.Style = Application.Current.Resources["buttonDefaultStyle"] as Style;
                btnTable.Style = Application.Current.Resources["buttonDefaultStyle"] as Style;
                btnHost.Style = Application.Current.Resources["buttonSelected"] as Style;
                frContent.Content = null;
                hostBoardStatus = new HostBoardStatus(this);
                frContent.Navigate(hostBoardStatus);
                EnterControlMode(false);
            }
            catch (Exception exMessage)
            {
                Console.Write(exMessage);
            }
        }
        /// <summary>
        /// One button toggles the serial link. The button text also counts as "connected", so a
        /// link that dropped while the text still says Disconnect goes down the disconnect path.
        /// </summary>
        private void BtnSerial_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!(teltebexCommunication.IsConnected() || this.btnSerialConnect.Content.ToString().Contains("Disconnect")))
                {
                    if (this.cboComPort.SelectedIndex >= 0)
                    {
                        string comPort = this.cboComPort.SelectedItem.ToString();
                        // The baud rate is fixed; only the port name comes from the user.
                        int baudRate = 115200;
                        if (teltebexCommunication.Open(comPort, baudRate, CommunicationRequest.SerialPort))
                        {
                            EnableSerialUi(false);
                            // Polling starts only after Open succeeds; a failed Open shows
                            // "Connect Failed 1", and having no port selected shows "Connect
                            // Failed 2".
                            this.repeatProcess = new Thread(new ThreadStart(SendDataRepeat));
                            this.repeatProcess.Start();
                            this.waitSleepJoin = false;
                        }
                        else
                        {
                            MessageBox.Show("Error: Connect Failed 1");
                        }
                    }
                    else
                    {
                        MessageBox.Show("Error: Connect Failed 2");
                    }
                }
                else
                {
                    // Teardown order: stop the poll thread, close the link, unlock the UI, then
                    // wait for the thread to end before the memory trim.
                    this.repeatProcess.Abort();

                    if (teltebexCommunication.IsConnected())
                    {
                        teltebexCommunication.Disconnect();
                    }

                    EnableSerialUi(true);

                    if (this.repeatProcess.IsAlive)
                    {
                        // The exit flag is set before Join so that a thread still running its loop
                        // leaves at the next check.
                        this.waitSleepJoin = true;
                        this.repeatProcess.Join();
                    }

                    ReleaseMemory();
                }
            }
            catch (Exception errorMessage)
            {
                Console.Write(errorMessage);
                MessageBox.Show("Error: Connect Failed 3");
            }
        }

        /// <summary>
        /// One button toggles the UDP link, and all five fields must pass CheckUDPForm for either
        /// direction.
        /// </summary>
        private void BtnUDPConnect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (CheckUDPForm() == true)
                {
                    if (teltebexCommunication.IsConnected())
                    {
                        this.repeatProcess.Abort();

                        teltebexCommunication.Disconnect();
                        EnableUdpUi(true);

                        if (this.repeatProcess.IsAlive)
                        {
                            this.waitSleepJoin = true;
                            this.repeatProcess.Join();
                        }

                        ReleaseMemory();
                    }
                    else
                    {
                        string ipAddress = this.tbIP1.Text + "." + this.tbIP2.Text + "." + this.tbIP3.Text + "." + this.tbIP4.Text;
                        int ipPort = Convert.ToInt32(this.tbPort.Text);

                        if (teltebexCommunication.Open(ipAddress, ipPort, CommunicationRequest.Ethernet))
                        {
                            EnableUdpUi(false);
                            // The exit flag is cleared before the new thread starts, so it does
                            // not see a true value left from the last disconnect.
                            this.waitSleepJoin = false;
                            this.repeatProcess = new Thread(new ThreadStart(SendDataRepeat));
                            this.repeatProcess.Start();

                            // The address and port are saved only after a successful Open, so
                            // InitUDPIniConfig restores the last one that worked.
                            FileInfo fileInfo = new FileInfo(System.Windows.Forms.Application.ExecutablePath);
                            string pathApp = fileInfo.Directory.FullName.ToString();
                            string pathConfig = @"\RKTConfig.ini";
                            IniUtility ini = new IniUtility(pathApp + pathConfig);
                            ini.SetIniValue("CALRIVIOConfig", "UDPAddress", ipAddress);
                            ini.SetIniValue("CALRIVIOConfig", "UDPPort", ipPort.ToString());
                        }
                        else
                        {
                            MessageBox.Show("Error: Connect Failed(UDP Error 1)");
                        }
                    }
                }
                else
                {
                    MessageBox.Show("Error: Connect Failed(UDP Error 2)");
                }
            }
            catch (Exception errorMessage)
            {
                Console.Write(errorMessage);
                MessageBox.Show("Error: Connect Failed 4");
            }
        }

        /// <summary>
        /// A closed WPF window cannot be shown again, and EnableSerialUi and EnableUdpUi close the
        /// debug window on disconnect. Show then throws, and the catch builds a new window and
        /// subscribes it to both link events.
        /// </summary>
        private void BtnDebug_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                debug.Show();
                debug.Activate();
            }
            catch (Exception)
            {
                debug = new Debug(this);
                this.teltebexCommunication.DataRx += debug.RXPrintDebugData;
                this.teltebexCommunication.DataTx += debug.TXPrintDebugData;
                debug.Show();
                debug.Activate();
            }
        }
        #endregion

        #region Contorl, Status Setting
        /// <summary>
        /// Does nothing unless the frame holds a TeltebexPage. Otherwise it sets the mode button
        /// styles, tells the page to enable or disable its controls, locks or unlocks the serial
        /// number field, and sets polling to the opposite of the mode.
        /// </summary>
        public void EnterControlMode(bool flag)
        {
            if (frContent.Content is TeltebexPage page)
            {
                // isControl is set on the base window class; the rest of this method keeps the
                // buttons, the page and the polling flag in line with it.
                isControl = flag;

                if (flag == true)
                {
                    btnControl.Style = Application.Current.Resources["buttonSelected"] as Style;
                    btnStatus.Style = Application.Current.Resources["buttonDefaultStyle"] as Style;
                }
                else
                {
                    btnStatus.Style = Application.Current.Resources["buttonSelected"] as Style;
                    btnControl.Style = Application.Current.Resources["buttonDefaultStyle"] as Style;
                }

                page.EnableCtrl(flag);

                if (flag == true)
                {
                    this.txtSerialNumber.Style = Application.Current.Resources["textBoxDefault"] as Style;
                    this.btnSerialNumber.Style = Application.Current.Resources["buttonDefaultStyle"] as Style;
                }
                else
                {
                    this.txtSerialNumber.Style = Application.Current.Resources["textBoxReadOnly"] as Style;
                    this.btnSerialNumber.Style = Application.Current.Resources["buttonReadOnly"] as Style;
                }

                // Polling runs only in status mode, so periodic reads do not overwrite values the
                // user is editing in control mode.
                repeatEnable = !flag;
            }
        }

        private void BtnControl_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EnterControlMode(true);
            }
            catch (Exception exMessage)
            {
                Console.Write(exMessage);
            }
        }

        private void BtnStatus_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EnterControlMode(false);
            }
            catch (Exception exMessage)
            {
                Console.Write(exMessage);
            }
        }

        private void BtnSerialNumber_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Text is sent as UTF-8 bytes. Payloads shorter than 13 bytes are padded with
                // zeros to exactly 13, and longer ones are sent as they are.
                byte[] arraySerialNumber = System.Text.Encoding.UTF8.GetBytes(txtSerialNumber.Text);

                if (arraySerialNumber.Length < 13)
                {
                    List<byte> temp = new List<byte>();

                    for (int i = 0; i < arraySerialNumber.Length; i++)
                    {
                        temp.Add(arraySerialNumber[i]);
                    }

                    // Example: "AB12" gives 4 bytes, and this loop adds 9 zero bytes to reach 13.
                    for (int i = arraySerialNumber.Length; i < 13; i++)
                    {
                        temp.Add(0x00);
                    }

                    arraySerialNumber = temp.ToArray();
                }

                // A SET frame with sub-command 0x21 carries the serial number; the device's later
                // status frames refill txtSerialNumber through Status.
                TeltebexPacket packet = new TeltebexPacket()
                {
                    id = (byte)COMMUNICATION_ID.LIBRARY_PACKET,
                    path = (byte)PATH_ID.None,
                    command = (byte)PACKET_COMMAND.SET,
                    subCommand = 0x21,
                    payload = arraySerialNumber
                };
                byte[] dataFrame = packet.Serialize();
                SendData(dataFrame);
                ControlTxLed();
            }
            catch (Exception error)
            {
                Console.Write(error);
                MessageBox.Show("Error: Serial Number Write Failed (" + error.Message + ")");
            }
        }
        #endregion

        #region GUI Enable Function
        /// <summary>
        /// While connected, the COM list and the UDP tab are locked so only one link can be used.
        /// The debug window's send controls follow the link state, and it is closed on disconnect.
        /// </summary>
        private void EnableSerialUi(bool isEnable)
        {
            // Serial
            this.cboComPort.IsEnabled = isEnable;

            // UDP
            this.tabUdp.IsEnabled = isEnable;

            if (isEnable)
            {
                // Connect
                this.btnSerialConnect.Content = "Connect";

                // Debug
                if (this.debug != null)
                {
                    this.debug.btnSend.IsEnabled = false;
                    this.debug.btnTextBoxClear.IsEnabled = false;
                    this.debug.txtSendData.IsEnabled = false;
                    this.debug.txtSendData.Text = "";
                    // After this Close the old debug window cannot be shown again, which is why
                    // BtnDebug_Click rebuilds it.
                    debug.Close();
                }
            }
            else
            {
                // Connected
                this.btnSerialConnect.Content = "Disconnect";
                if (this.debug != null)
                {
                    this.debug.btnSend.IsEnabled = true;
                    this.debug.btnTextBoxClear.IsEnabled = true;
                    this.debug.txtSendData.IsEnabled = true;
                    this.debug.txtRecvData.Text = "";
                    this.debug.Resume();
                }
            }
        }

        /// <summary>
        /// Mirror of EnableSerialUi for UDP: the serial tab and the address fields are locked while
        /// connected, and the debug send controls are enabled only while connected.
        /// </summary>
        private void EnableUdpUi(bool isEnable)
        {
            // 기본탭
            this.tabSerial.IsEnabled = isEnable;

            // Enable
            this.tbIP1.IsEnabled = isEnable;
            this.tbIP2.IsEnabled = isEnable;
            this.tbIP3.IsEnabled = isEnable;
            this.tbIP4.IsEnabled = isEnable;
            this.tbPort.IsEnabled = isEnable;

            //Debug
            this.debug.btnSend.IsEnabled = !isEnable;
            this.debug.btnTextBoxClear.IsEnabled = !isEnable;
            this.debug.txtSendData.IsEnabled = !isEnable;

            if (isEnable)
            {
                this.btnUDPConnect.Content = "Connect";
                this.debug.txtSendData.Text = "";
                debug.Close();
            }
            else
            {
                // Connected
                this.btnUDPConnect.Content = "Disconnect";
                this.debug.txtRecvData.Text = "";
                this.debug.Resume();
            }
        }

        /// <summary>
        /// Each of the four octets and the port must be 1 to 5 ASCII digits. "192" and "8080" pass,
        /// while "", "1a" and "123456" fail; numeric ranges are not checked here.
        /// </summary>
        private bool CheckUDPForm()
        {
            if (!CheckFormat(tbIP1.Text))
                return false;

            if (!CheckFormat(tbIP2.Text))
                return false;

            if (!CheckFormat(tbIP3.Text))
                return false;

            if (!CheckFormat(tbIP4.Text))
                return false;

            if (!CheckFormat(tbPort.Text))
                return false;

            return true;

            bool CheckFormat(string itemText)
            {
                string ptn = "^[0-9]{1,5}$";

                return Regex.IsMatch(itemText, ptn);
            }
        }        
        #endregion

 
        #region Parsing Data
        /// <summary>
        /// Runs on the link's receive thread. The frame is decoded there, and the parsing and
        /// indicator work is moved to the UI thread because they change controls.
        /// </summary>
        private void ReceiveEvent(byte[] receivedData)
        {
            TeltebexPacket packet;

            try
            {
                if (receivedData != null)
                {
                    packet = new TeltebexPacket();
                    packet.Deserialize(receivedData);

                    // Invoke blocks the receive thread until ParseData and the RX flash finish on
                    // the UI thread.
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        ParseData(packet);
                        ControlRxLed();
                    }));
                }
            }
            catch (Exception Message)
            {
                // A frame that fails to decode is only logged, and the UI is not touched.
                Console.Write("Error In ReceiveEvent: " + Message);
            }
        }

        /// <summary>
        /// Routes frames by command byte: 0x01 to Status, 0x16 to the Sub page, and 0x0A to the
        /// Table page. Any other command is ignored.
        /// </summary>
        public void ParseData(TeltebexPacket packet)
        {
            try
            {
                switch (packet.command)
                {
                    case 0x01:
                        {
                            Status(packet);
                            break;
                        }
                    case 0x16:
                        {
                            // The payload becomes an Ir1SubStatus struct, which is passed on only
                            // while the Sub page is shown.
                            Ir1SubStatus subStatus = UtilityManager.ByteToStruct<Ir1SubStatus>(packet.payload);

                            if (this.frContent.Content.GetType().Name == "SubStatus")
                            {
                                this.subStatus.ParseData(subStatus);
                            }
                            break;
                        }
                    case 0x0A:
                        {
                            // The table field stays set after leaving the Table page, so 0x0A
                            // frames still reach that page object.
                            if (table != null)
                            {
                                this.table.ParseData(packet);
                            }
                            break;
                        }
                }
            }
            catch (Exception error)
            {
                Console.Write(error);
            }
        }

        /// <summary>
        /// Main status frames (id 0x01) update the header fields and the Model code. The AMP button
        /// and the host board page are updated for every frame with command 0x01, whatever its id.
        /// </summary>
        private void Status(TeltebexPacket packet)
        {
            byte id = packet.id;

            if (id == 0x01)
            {
                Ir1MainStatus mainStatus = UtilityManager.ByteToStruct<Ir1MainStatus>(packet.payload);
                // Header fields are filled from the decoded struct whatever page is shown; only
                // the page-specific part below depends on the current page.
                RxFunctionLibrary.GetTextBoxNumeric(this.txtTemperature, mainStatus.temperature, 10.0f);
                RxFunctionLibrary.GetTextBoxVersionData16(this.txtIcmVersion, mainStatus.icmVersion);
                RxFunctionLibrary.GetTextBoxVersionData16(this.txtFpgaVersion, mainStatus.dspVersion);
                RxFunctionLibrary.GetTextBoxDeviceModel(this.txtModel, mainStatus.model);
                RxFunctionLibrary.GetAsciiData(this.txtSerialNumber, mainStatus.icmSerialNumber);

                if (this.frContent.Content.GetType().Name == "MainStatus")
                {
                    this.mainStatus.ParseData(mainStatus);
                }
                // Model is stored after the page update, and the visibility check below reads it.
                this.Model = mainStatus.model;
            }

            // AMP Not Support
            if (this.Model == 12)
            {
                this.btnAmp.Visibility = Visibility.Visible;
            }
            else
            {
                this.btnAmp.Visibility = Visibility.Hidden;
            }

            // Host board replies use command 0x01 with a different id, so the whole packet goes to
            // that page for it to decode.
            if (this.frContent.Content.GetType().Name == "HostBoardStatus")
            {
                this.hostBoardStatus.ParseData(packet);
            }
        }
        #endregion

        #region Repeat Data
        /// <summary>
        /// Poll loop run on the background thread. It sleeps first, skips rounds while polling is
        /// off, and ends on the exit flag or a lost link. Each round builds and sends its request
        /// on the UI thread because it reads button state.
        /// </summary>
        public void SendDataRepeat()
        {
            while (true)
            {
                // The exit flag is checked only before the one-second sleep, so a stop can take up
                // to a full interval to be noticed.
                if (this.waitSleepJoin == true)
                {
                    break;
                }

                Thread.Sleep(this.pollingInterval);

                if (!this.repeatEnable)
                {
                    continue;
                }

                // 패킷 연결이 안되어 있으면 예외처리하기
                if (!teltebexCommunication.IsConnected())
                {
                    break;
                }

                bool sendRequest = true;

                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        byte readCommand = 0x00;
                        byte readId = 0x00;

                        // The request type comes from the first disabled navigation button, in the
                        // order Main, Sub, Host, Amp, Table. Main asks for command 0x01, Sub for
                        // 0x16, and Host for command 0x01 with the host board id.
                        if (this.btnMain.IsEnabled == false)
                        {
                            readCommand = 0x01;
                            readId = (byte)COMMUNICATION_ID.LIBRARY_PACKET;
                            sendRequest = true;
                        }
                        else if (this.btnSub.IsEnabled == false)
                        {
                            readCommand = 0x16;
                            readId = (byte)COMMUNICATION_ID.LIBRARY_PACKET;
                            sendRequest = true;
                        }
                        else if (this.btnHost.IsEnabled == false)
                        {
                            readCommand = 0x01;
                            readId = (byte)Constants.PacketId.HostBoardId;
                            sendRequest = true;
                        }
                        else if (this.btnAmp.IsEnabled == false)
                        {
                            // AMP DSP Not support
                            sendRequest = true;
                        }
                        else if (this.btnTable.IsEnabled == false)
                        {
                            // Nothing
                            sendRequest = false;
                        }
                        else
                        {
                            sendRequest = false;
                        }

                        if (sendRequest == true)
                        {
                            // Read requests carry no path, sub-command zero and a one-byte zero
                            // payload.
                            TeltebexPacket packet = new TeltebexPacket()
                            {
                                id = readId,
                                path = (byte)PATH_ID.None,
                                command = readCommand,
                                subCommand = 0x00,
                                payload = new byte[1]
                            };

                            byte[] sendDataFrame = packet.Serialize();

                            SendData(sendDataFrame);
                            ControlTxLed();
                        }

                    }));
            }
        }

        /// <summary>
        /// The TX indicator flashes for every frame passed to SendData, including frames written
        /// only to the debug window.
        /// </summary>
        public override void ControlTxLed()
        {
            ControlLed(recTx);
        }
        public override void ControlRxLed()
        {
            ControlLed(recRx);
        }

        public override byte GetModelName()
        {
            return this.Model;
        }

        /// <summary>
        /// Turns the indicator green and starts a one-shot 200 ms timer. The timer fires on a pool
        /// thread, so resetting the color to white and stopping the timer go back through the
        /// Dispatcher. Each call makes its own timer.
        /// </summary>
        private void ControlLed(Object led)
        {
            Rectangle recLed = (Rectangle)led;

            recLed.Fill = new SolidColorBrush(Colors.Lime);

            System.Timers.Timer ledTimer = new System.Timers.Timer()
            {
                Interval = 200
            };
            ledTimer.Elapsed += (sender, args) =>
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() =>
                {
                    recLed.Fill = new SolidColorBrush(Colors.White);
                    ledTimer.Stop();
                }));
            };
            ledTimer.Start();
        }
        /// <summary>
        /// Single exit for outgoing frames. Without a link the frame is printed to the debug window
        /// under the "Not Connected TX" header and nothing is sent.
        /// </summary>
        public override void SendData(byte[] data)
        {
            if (teltebexCommunication.IsConnected())
            {
                teltebexCommunication.Write(data);
            }
            else
            {
                debug.PrintDebugDataWithHeader(data, "Not Connected TX");
            }
        }
        #endregion

        #region Release Memory
        [DllImport("kernel32.dll")]
        private static extern int SetProcessWorkingSetSize(IntPtr processHandle, int minimumWorkingSetSize, int maximumWorkingSetSize);
        /// <summary>
        /// Forces a full collection and runs pending finalizers. On Windows NT it then calls
        /// SetProcessWorkingSetSize with -1 for both limits, which asks the OS to trim the process
        /// working set.
        /// </summary>
        public void ReleaseMemory()
        {
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                SetProcessWorkingSetSize(System.Diagnostics.Process.GetCurrentProcess().Handle, -1, -1);
            }
        }
        #endregion


        #region WPF Closing Event
        /// <summary>
        /// Shutdown order: close the link, flag the poll thread to exit and stop it, close the
        /// debug window, trim memory, then end the whole application so windows such as the
        /// download window close too.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);

            if (teltebexCommunication.IsConnected())
            {
                teltebexCommunication.Disconnect();
            }

            if (this.repeatProcess != null && this.repeatProcess.IsAlive)
            {
                this.waitSleepJoin = true;
                this.repeatProcess.Abort();
            }

            if (this.debug != null)
            {
                debug.Close();
            }

            ReleaseMemory();

            Application.Current.Shutdown();
        }
        #endregion
    }
    namespace Properties
    {
        /// <summary>
        /// Lookup class for the assembly's resource strings, built on one shared ResourceManager.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        /// <summary>
        ///   지역화된 문자열 등을 찾기 위한 강력한 형식의 리소스 클래스입니다.
        /// </summary>
        internal class Resources
        {   
            private static global::System.Resources.ResourceManager resourceMan;    
            /// <summary>
            /// Null until set; a null culture makes lookups use the current UI culture.
            /// </summary>
            private static global::System.Globalization.CultureInfo resourceCulture;
            
            [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            internal Resources()
            {
            }
            
            [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
            internal static global::System.Resources.ResourceManager ResourceManager
            {
                // The manager is created on first access and kept for later calls.
                get
                {
                    if ((resourceMan == null))
                    {
                        // Looks up resources under the name "Teltebex.Properties.Resources" in the
                        // assembly that holds this class.
                        global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Teltebex.Properties.Resources", typeof(Resources).Assembly);
                        resourceMan = temp;
                    }
                    return resourceMan;
                }
            }
            
            [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
            internal static global::System.Globalization.CultureInfo Culture
            {
                // Culture override used by resource lookups.
                get
                {
                    return resourceCulture;
                }
                set
                {
                    resourceCulture = value;
                }
            }
        }
    }
}
