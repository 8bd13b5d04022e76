/*
 * A WPF page that shows a device's sub-status readings and sends setting commands back through the
 * main window. Init registers the editable controls, and ParseData fills every control from a
 * received Ir1SubStatus packet. The button handlers each build a one-byte-payload TeltebexPacket,
 * serialize it, pass it to mainWindow.SendData and then flash the transmit LED. EnableCtrl
 * switches the model and factory buttons and the model combo box between normal and read-only
 * styles, on top of whatever the base page does. mainWindow is shared by every send path, so it
 * must be set before any button can be clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using Communication;
using Communication.IR1;
using UILibrary.Teltebex;

namespace Teltebex
{
    /// <summary>
    /// substatus.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class SubStatus : UILibrary.Teltebex.TeltebexPage
    {

        public SubStatus(MainWindow mainWindow)
        {
            // Stored before anything else so that every later handler that calls SendData or
            // ControlTxLed has a window to talk to.
            this.mainWindow = mainWindow;
            
            // InitializeComponent creates the named XAML controls, so it must run before Init,
            // which passes those controls to AddDictionary.
            InitializeComponent();
            // Registration happens once per page instance, here in the constructor, so each
            // control is added a single time.
            Init();
        }

        /// <summary>
        /// Registers each editable control with the base page through AddDictionary. Text boxes
        /// take a number, GetNumeric and four more values, while toggles take only a number and 0.
        /// Several controls share the same second argument as a pair: 3 is used for the PAM offsets
        /// and again for the HPA power offsets added at the end.
        /// </summary>
        private void Init()
        {
            AddDictionary(txtDlInputOffset, 1, TeltebexFunctionLibrary.GetNumeric, 5, 1, 10, true);
            AddDictionary(txtUlInputOffset, 1, TeltebexFunctionLibrary.GetNumeric, 6, 1, 10, true);
            AddDictionary(txtDspDlOutputOffset, 2, TeltebexFunctionLibrary.GetNumeric, 7, 1, 10, true);
            AddDictionary(txtDspUlOutputOffset, 2, TeltebexFunctionLibrary.GetNumeric, 8, 1, 10, true);
            AddDictionary(txtPamDlOffset, 3, TeltebexFunctionLibrary.GetNumeric, 1, 1, 1, true);
            AddDictionary(txtPamUlOffset, 3, TeltebexFunctionLibrary.GetNumeric, 2, 1, 1, true);

            AddDictionary(txt1900DlOutDelay, 4, TeltebexFunctionLibrary.GetNumeric, 6, 2, 1, false);
            AddDictionary(txt1900UlOutDelay, 4, TeltebexFunctionLibrary.GetNumeric, 7, 2, 1, false);
            AddDictionary(txtDncDlOffsetAtt, 5, TeltebexFunctionLibrary.GetNumeric, 1, 1, 2, false);
            AddDictionary(txtDncUlOffsetAtt, 5, TeltebexFunctionLibrary.GetNumeric, 2, 1, 2, false);
            AddDictionary(txtUpcDlOffsetAtt, 6, TeltebexFunctionLibrary.GetNumeric, 1, 1, 2, false);
            AddDictionary(txtUpcUlOffsetAtt, 6, TeltebexFunctionLibrary.GetNumeric, 2, 1, 2, false);
            AddDictionary(txtAtt1Dl, 7, TeltebexFunctionLibrary.GetNumeric, 1, 1, 2, false);
            AddDictionary(txtAtt1Ul, 7, TeltebexFunctionLibrary.GetNumeric, 2, 1, 2, false);
            AddDictionary(txtAtt2Dl, 8, TeltebexFunctionLibrary.GetNumeric, 1, 1, 2, false);
            AddDictionary(txtAtt2Ul, 8, TeltebexFunctionLibrary.GetNumeric, 2, 1, 2, false);
            AddDictionary(txtAtt3Dl, 9, TeltebexFunctionLibrary.GetNumeric, 1, 1, 2, false);
            AddDictionary(txtAtt3Ul, 9, TeltebexFunctionLibrary.GetNumeric, 2, 1, 2, false);
            AddDictionary(txtAtt4Dl, 10, TeltebexFunctionLibrary.GetNumeric, 1, 1, 2, false);
            AddDictionary(txtAtt4Ul, 10, TeltebexFunctionLibrary.GetNumeric, 2, 1, 2, false);
            AddDictionary(txtIduDlOffset, 11, TeltebexFunctionLibrary.GetNumeric, 1, 1, 10, true);
            AddDictionary(txtIduUlOffset, 11, TeltebexFunctionLibrary.GetNumeric, 2, 1, 10, true);
            AddDictionary(txtLte5m, 12, TeltebexFunctionLibrary.GetNumeric, 2, 1, 1, true);
            AddDictionary(txtLte10m, 12, TeltebexFunctionLibrary.GetNumeric, 6, 1, 1, true);
            AddDictionary(txtLte15m, 12, TeltebexFunctionLibrary.GetNumeric, 7, 1, 1, true);
            AddDictionary(txtLte20m, 12, TeltebexFunctionLibrary.GetNumeric, 8, 1, 1, true);
            AddDictionary(txtDspTempOffset, 13, TeltebexFunctionLibrary.GetNumeric, 0, 1, 1, true);
            AddDictionary(txtAlmTh, 14, TeltebexFunctionLibrary.GetNumeric, 0, 1, 1, false);
            // These toggles use the shorter overload, with no converter and no extra numeric
            // arguments.
            AddDictionary(toggleTempAtt, 15, 0);
            AddDictionary(toggleModuleBypass, 16, 0);
            AddDictionary(toggleRfMode, 17, 0);

            AddDictionary(txtNfOffset, 18, TeltebexFunctionLibrary.GetNumeric, 2, 1, 2, false);
            // Registered with 24, leaving a gap after 18 in the second argument. The gap is not
            // filled anywhere in this file.
            AddDictionary(toggleShutdownDelayValue, 24, 0);

            AddDictionary(txtDlHpaPowerOffset, 3, TeltebexFunctionLibrary.GetNumeric, 3, 1, 10, true);
            AddDictionary(txtUlHpaPowerOffset, 3, TeltebexFunctionLibrary.GetNumeric, 4, 1, 10, true);
            
        }

        /// <summary>
        /// Copies every field of a received packet into its control. In this file, controls
        /// registered in Init are filled with GetNumeric or GetToggleData, while display-only boxes
        /// use GetTextBoxNumeric. The trailing 10 or 2 is passed through unchanged for the matching
        /// control, and calls without it use the library's default.
        /// </summary>
        public void ParseData(Ir1SubStatus packet)
        {
            RxFunctionLibrary.GetTextBoxNumeric(txtDlInputPower, packet.dlLteRssi, 10);
            RxFunctionLibrary.GetTextBoxNumeric(txtUlInputPower, packet.ulLteRssi, 10);
            // The cast to short keeps the value's low 16 bits read as signed. A raw 0xFFF6
            // therefore arrives as -10 and can show as a negative offset.
            RxFunctionLibrary.GetNumeric(txtDlInputOffset, (short)packet.dlLteInputPowerOffset, 10);
            RxFunctionLibrary.GetNumeric(txtUlInputOffset, (short)packet.ulLteInputPowerOffset, 10);

            RxFunctionLibrary.GetTextBoxNumeric(txtDspDlInputPower, packet.dlDspInput, 10);
            RxFunctionLibrary.GetTextBoxNumeric(txtDspUlInputPower, packet.ulDspInput, 10);

            RxFunctionLibrary.GetTextBoxNumeric(txtDspDlOutputPower, packet.dlOutputPower, 10);
            RxFunctionLibrary.GetTextBoxNumeric(txtDspUlOutputPower, packet.ulOutputPower, 10);
            RxFunctionLibrary.GetNumeric(txtDspDlOutputOffset, (short)packet.dlOutputPowerOffset, 10);
            RxFunctionLibrary.GetNumeric(txtDspUlOutputOffset, (short)packet.ulOutputPowerOffset, 10);

            RxFunctionLibrary.GetNumeric(txtDncDlOffsetAtt, packet.dlDncOffsetAtt, 2);
            RxFunctionLibrary.GetNumeric(txtDncUlOffsetAtt, packet.ulDncOffsetAtt, 2);
            RxFunctionLibrary.GetNumeric(txtUpcDlOffsetAtt, packet.dlUpcOffsetAtt, 2);
            RxFunctionLibrary.GetNumeric(txtUpcUlOffsetAtt, packet.ulUpcOffsetAtt, 2);
            RxFunctionLibrary.GetNumeric(txtNfOffset, packet.nfAtt, 2);
            RxFunctionLibrary.GetNumeric(txtAtt1Dl, packet.dlAtt1, 2);
            RxFunctionLibrary.GetNumeric(txtAtt2Dl, packet.dlAtt2, 2);
            RxFunctionLibrary.GetNumeric(txtAtt3Dl, packet.dlAtt3, 2);
            RxFunctionLibrary.GetNumeric(txtAtt4Dl, packet.dlAtt4, 2);
            RxFunctionLibrary.GetNumeric(txtAtt1Ul, packet.ulAtt1, 2);
            RxFunctionLibrary.GetNumeric(txtAtt2Ul, packet.ulAtt2, 2);
            RxFunctionLibrary.GetNumeric(txtAtt3Ul, packet.ulAtt3, 2);
            RxFunctionLibrary.GetNumeric(txtAtt4Ul, packet.ulAtt4, 2);

            RxFunctionLibrary.GetTextBoxNumeric(txtDncDlTempAtt, packet.dlDncTempAtt, 2);
            RxFunctionLibrary.GetTextBoxNumeric(txtDncUlTempAtt, packet.ulDncTempAtt, 2);
            RxFunctionLibrary.GetTextBoxNumeric(txtUpcDlTempAtt, packet.dlUpcTempAtt, 2);
            RxFunctionLibrary.GetTextBoxNumeric(txtUpcUlTempAtt, packet.ulUpcTempAtt, 2);
            // The error header and state are shown without a divisor argument, unlike the power
            // readings above.
            RxFunctionLibrary.GetTextBoxNumeric(txtErrorHdr, packet.errHdr);
            RxFunctionLibrary.GetTextBoxNumeric(txtErrorState, packet.errState);
            RxFunctionLibrary.GetTextBoxNumeric(txtIduDl, packet.dlIdu, 10);
            RxFunctionLibrary.GetTextBoxNumeric(txtIduUl, packet.ulIdu, 10);
            RxFunctionLibrary.GetNumeric(txtIduDlOffset, (short)packet.dlIduOffset, 10);
            RxFunctionLibrary.GetNumeric(txtIduUlOffset, (short)packet.ulIduOffset, 10);

            RxFunctionLibrary.GetNumeric(txtLte5m, packet.lte5MWindowShift);
            RxFunctionLibrary.GetNumeric(txtLte10m, packet.lte10MWindowShift);
            RxFunctionLibrary.GetNumeric(txtLte15m, packet.lte15MWindowShift);
            RxFunctionLibrary.GetNumeric(txtLte20m, packet.lte20MWindowShift);

            // Toggle state comes from the packet alone, so a toggle the user changed is
            // overwritten on the next ParseData call.
            RxFunctionLibrary.GetToggleData(toggleRfMode, packet.rfModeSwitch);
            RxFunctionLibrary.GetToggleData(toggleModuleBypass, packet.bypass);
            RxFunctionLibrary.GetToggleData(toggleTempAtt, packet.tempAttSwitch);
            
            RxFunctionLibrary.GetTextBoxNumeric(txtPamDlAdc, packet.dlPamAdcValue);
            RxFunctionLibrary.GetTextBoxNumeric(txtPamUlAdc, packet.ulPamAdcValue);
            RxFunctionLibrary.GetTextBoxNumeric(txtPamDlOutput, packet.dlPamOutputPower, 10);
            RxFunctionLibrary.GetTextBoxNumeric(txtPamUlOutput, packet.ulPamOutputPower, 10);
            RxFunctionLibrary.GetNumeric(txtPamDlOffset, packet.dlPamOutputOffset);
            RxFunctionLibrary.GetNumeric(txtPamUlOffset, packet.ulPamOutputOffset);

            RxFunctionLibrary.GetTextBoxNumeric(txtHpaTxCount, packet.hpaTxCnt);
            RxFunctionLibrary.GetTextBoxNumeric(txtHpaRxCount, packet.hpaRxCnt);
            // The HPA version goes through a dedicated one-byte version formatter rather than the
            // numeric helpers.
            RxFunctionLibrary.GetOneByteVersion(txtHpaVersion, packet.hpaVersion);
            RxFunctionLibrary.GetTextBoxNumeric(txtDlHpaOutputPower, packet.dlHpaOutputPwr, 10);
            RxFunctionLibrary.GetTextBoxNumeric(txtUlHpaOutputPower, packet.ulHpaOutputPwr, 10);
            RxFunctionLibrary.GetNumeric(txtDlHpaPowerOffset, (short)packet.dlHpaOutputPwrOffset, 10);
            RxFunctionLibrary.GetNumeric(txtUlHpaPowerOffset, (short)packet.ulHpaOutputPwrOffset, 10);
            RxFunctionLibrary.GetNumeric(txt1900DlOutDelay, packet.dlOutputDelay1900M);
            RxFunctionLibrary.GetNumeric(txt1900UlOutDelay, packet.ulOutputDelay1900M);
            RxFunctionLibrary.GetToggleData(toggleShutdownDelayValue, packet.shutdownDelayValue);
            // GetModelSelect sets the combo box from the packet. BtnModelSet_Click reads its
            // SelectedIndex back when sending.
            RxFunctionLibrary.GetModelSelect(cboModelSelect, packet.modelSelect);
            RxFunctionLibrary.GetTextBoxNumeric(txtDspTemp, packet.dspTemp, 10);
            RxFunctionLibrary.GetNumeric(txtDspTempOffset, packet.dspTempOffset);
            RxFunctionLibrary.GetNumeric(txtAlmTh, packet.dspTempAlarmThreshold);
            RxFunctionLibrary.GetTextBoxNumeric(txtHpaTemp, packet.HpaTemp);

        }

        /// <summary>
        /// Calls the base first so the base page's own enable handling runs, then restyles the
        /// three controls this page adds. flag true gives the default styles and false gives the
        /// read-only ones.
        /// </summary>
        public override void EnableCtrl(bool flag)
        {
            base.EnableCtrl(flag);
            String buttonStyle;
            String comboboxStyle;
            if (flag)
            {
                buttonStyle = "buttonDefaultStyle";
                comboboxStyle = "comboBoxDefaultStyle";
            }
            else
            {
                buttonStyle = "buttonReadOnly";
                comboboxStyle = "comboBoxReadOnly";
            }

            // The as Style cast gives null if the resource key is missing or holds another type,
            // and that null is then assigned as the style.
            btnModelSet.Style = Application.Current.Resources[buttonStyle] as Style;
            cboModelSelect.Style = Application.Current.Resources[comboboxStyle] as Style;
            btnFactorySet.Style = Application.Current.Resources[buttonStyle] as Style;
        }

        /// <summary>
        /// Asks for confirmation first, so choosing No sends nothing. Yes sends command 0x19 with
        /// path 0xFF and payload 0x01. This is the only handler that shows failures to the user;
        /// the others only write them to the console.
        /// </summary>
        private void BtnFactorySet_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MessageBox.Show("Do you want to factory reset?", "Confirm", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {

                    TeltebexPacket teltebexPacket = new TeltebexPacket
                    {
                        id = (byte)COMMUNICATION_ID.LIBRARY_PACKET,
                        path = 0xFF,
                        command = 0x19,
                        subCommand = 0x00,
                        payload = new byte[] { 0x01 }
                    };
                    // ControlTxLed comes after SendData, so the LED is not flashed if serializing
                    // or sending throws.
                    mainWindow.SendData(teltebexPacket.Serialize());
                    mainWindow.ControlTxLed();
                }
                
            }
            catch (Exception ex)
            {
                Console.Write(ex);
                MessageBox.Show("Error: Factory Reset Failed (" + ex.Message + ")");
            }
        }

        /// <summary>
        /// Sends the same subCommand 0x20 and payload 0x54 as BtnHpa_Click. Only the path differs:
        /// 0x13 here and 0x14 there.
        /// </summary>
        private void BtnModem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TeltebexPacket teltebexPacket = new TeltebexPacket
                {
                    id = (byte)COMMUNICATION_ID.LIBRARY_PACKET,
                    path = 0x13,
                    command = SUB_SET_COMMAND,
                    subCommand = 0x20,
                    payload = new byte[] { 0x54 }
                };
                mainWindow.SendData(teltebexPacket.Serialize());
                mainWindow.ControlTxLed();
            }
            catch (Exception ex)
            {
                // Errors are only written to the console, so a failed send gives no on-screen
                // feedback.
                Console.Write(ex);
            }
        }

        /// <summary>
        /// Identical to BtnModem_Click except for path 0x14, so any change to the shared subCommand
        /// or payload must be made in both.
        /// </summary>
        private void BtnHpa_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TeltebexPacket teltebexPacket = new TeltebexPacket
                {
                    id = (byte)COMMUNICATION_ID.LIBRARY_PACKET,
                    path = 0x14,
                    command = SUB_SET_COMMAND,
                    subCommand = 0x20,
                    payload = new byte[] { 0x54 }
                };
                mainWindow.SendData(teltebexPacket.Serialize());
                mainWindow.ControlTxLed();
            }
            catch (Exception ex)
            {
                Console.Write(ex);
            }
        }

        /// <summary>
        /// Maps the combo box position to a model byte and sends it with subCommand 0x17 on
        /// PATH_ID.None. For example, SelectedIndex 1 sends payload 0x0B.
        /// </summary>
        private void BtnModelSet_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                byte payload;
                int index = cboModelSelect.SelectedIndex;
                switch (index)
                {
                    // Only the first three items have codes. If the list grows, new items fall
                    // into the default case unless a case is added for them.
                    case 0:
                        payload = 0x0A;
                        break;
                    case 1:
                        payload = 0x0B;
                        break;
                    case 2:
                        payload = 0x0C;
                        break;
                    // Covers SelectedIndex -1 (nothing selected) and any index past 2. These still
                    // send a packet, with payload 0x00.
                    default:
                        payload = 0x00;
                        break;
                }

                TeltebexPacket teltebexPacket = new TeltebexPacket
                {
                    id = (byte)COMMUNICATION_ID.LIBRARY_PACKET,
                    path = (byte)PATH_ID.None,
                    command = SUB_SET_COMMAND,
                    subCommand = 0x17,
                    payload = new byte[] { payload }
                };
                // Same send-then-LED order as the other handlers, with no confirmation before
                // changing the model.
                mainWindow.SendData(teltebexPacket.Serialize());
                mainWindow.ControlTxLed();
            }
            catch (Exception ex)
            {
                Console.Write(ex);
            }
        }
    }
}
