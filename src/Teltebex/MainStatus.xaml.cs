/*
 * A WPF status page for one device: it shows status values received from the device and lets the
 * operator turn functions on and off and choose the service bands. Init registers the editable
 * controls with AddDictionary, and ParseData writes each field of a received Ir1MainStatus packet
 * into its control. The LTE bandwidth combo box sets maxSelect, the most service bands that may be
 * checked at once; BandClicked enforces that limit and keeps the checked bands next to each other.
 * Most changes end in CheckLteFrequency, which turns the bandwidth, the checked bands and the
 * offset into the downlink and uplink frequency text. BtnServiceControl_Click packs the same
 * inputs into a 14-byte payload and sends it through mainWindow.
 */
namespace Teltebex
{
    using Communication;
    using Communication.IR1;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using UILibrary.Teltebex;

    /// <summary>
    /// MainStatus.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainStatus : TeltebexPage
    {
        /// <summary>
        /// Upper limit on how many of the four service band toggles BandClicked lets stay checked.
        /// The bandwidth handler sets it to the combo box index plus one, so index 0 gives 1 and
        /// index 3 gives 4.
        /// </summary>
        private byte maxSelect;

        /// <summary>
        /// Initializes a new instance of the <see cref="MainStatus"/> class.
        /// </summary>
        /// <param name="mainWindow">The main window.</param>
        public MainStatus(MainWindow mainWindow)
        {
            // Init and the event handlers read mainWindow (isControl, SendData, ControlTxLed), so
            // it is stored before anything else runs.
            this.mainWindow = mainWindow;
            InitializeComponent();
            // Runs after InitializeComponent because Init uses named XAML controls, and WPF only
            // assigns those fields inside InitializeComponent.
            this.Init();
        }

        /// <summary>
        /// Inits this instance.
        /// </summary>
        private void Init()
        {
            // Defaults
            this.cboLteBandwidth.SelectedIndex = 0;
            // The value 1 matches what the bandwidth handler assigns for index 0, so the band
            // limit agrees with the default selection from the start.
            this.maxSelect = 1;

            // Dictionary
            this.AddDictionary(txtDlUserAtten, MSG_ID.DL_USER_ATTEN, TeltebexFunctionLibrary.GetNumeric, PATH_ID.DL, 1, 2);
            // The uplink entries in this list reuse the DL_ message ids, and PATH_ID.UL is the
            // only thing that sets them apart from their downlink partners.
            this.AddDictionary(txtUlUserAtten, MSG_ID.DL_USER_ATTEN, TeltebexFunctionLibrary.GetNumeric, PATH_ID.UL, 1, 2);
            this.AddDictionary(toggleDlBand, MSG_ID.DL_USER_BAND_ON_OFF, PATH_ID.DL);
            this.AddDictionary(toggleUlBand, MSG_ID.DL_USER_BAND_ON_OFF, PATH_ID.UL);
            this.AddDictionary(toggleDlService, MSG_ID.DL_SERVICE_ON_OFF, PATH_ID.DL);
            this.AddDictionary(toggleUlService, MSG_ID.DL_SERVICE_ON_OFF, PATH_ID.UL);
            this.AddDictionary(toggleShutdown, MSG_ID.DL_SHUTDOWN_ON_OFF, PATH_ID.DL);
            this.AddDictionary(toggleAlc, MSG_ID.DL_ALC_ON_OFF, PATH_ID.DL);
            this.AddDictionary(txtDlAlcLimit, MSG_ID.DL_ALC_LIMIT, TeltebexFunctionLibrary.GetNumeric, PATH_ID.DL, 1);
            this.AddDictionary(txtUlAlcLimit, MSG_ID.DL_ALC_LIMIT, TeltebexFunctionLibrary.GetNumeric, PATH_ID.UL, 1);
            this.AddDictionary(txtDlLowPowerLimit, MSG_ID.DL_LOW_POWER_LIMIT, TeltebexFunctionLibrary.GetNumeric, PATH_ID.DL, 1);
            this.AddDictionary(txtUlLowPowerLimit, MSG_ID.DL_LOW_POWER_LIMIT, TeltebexFunctionLibrary.GetNumeric, PATH_ID.UL, 1);
            this.AddDictionary(toggleAgc, MSG_ID.DL_AGC_ON_OFF, PATH_ID.DL);
            this.AddDictionary(toggleBalance, MSG_ID.DL_BALANCE_ON_OFF, PATH_ID.DL);
            this.AddDictionary(txtBalanceLevel, MSG_ID.DL_BALANCE_LEVEL, TeltebexFunctionLibrary.GetNumeric, PATH_ID.DL, 1);
            // ILC and ICS toggles are registered with no path argument, while txtIlcValue passes
            // PATH_ID.None explicitly.
            this.AddDictionary(toggleIlc, MSG_ID.DL_ILC_ON_OFF);
            this.AddDictionary(txtIlcValue, MSG_ID.DL_ILC_VALUE, TeltebexFunctionLibrary.GetNumeric, PATH_ID.None, 1, 1, true);
            this.AddDictionary(toggleIcs, MSG_ID.DL_ICS_ON_OFF);
            this.AddDictionary(txtDlOverOutputValue, MSG_ID.DL_OVER_OUTPUT_LEVEL, TeltebexFunctionLibrary.GetNumeric, PATH_ID.DL, 1);
            this.AddDictionary(txtUlOverOutputValue, MSG_ID.DL_OVER_OUTPUT_LEVEL, TeltebexFunctionLibrary.GetNumeric, PATH_ID.UL, 1);
            this.AddDictionary(txtDlLowOutputValue, MSG_ID.DL_LOW_OUTPUT_LEVEL, TeltebexFunctionLibrary.GetNumeric, PATH_ID.DL, 1, 1, true);
        }

        /// <summary>
        /// Parses the data.
        /// </summary>
        /// <param name="packet">The packet.</param>
        public void ParseData(Ir1MainStatus packet)
        {
            // Every control is overwritten from the packet on each call. The last numeric argument
            // given to the RxFunctionLibrary helpers varies by field (10 or 2 here, or none) and
            // is passed through unchanged.
            RxFunctionLibrary.GetTextBoxNumeric(this.txtDlRssi, packet.dlLteRssi, 10);
            RxFunctionLibrary.GetTextBoxNumeric(this.txtUlRssi, packet.ulLteRssi, 10);
            RxFunctionLibrary.GetNumeric(this.txtDlUserAtten, packet.dlUserAttn, 2);
            RxFunctionLibrary.GetNumeric(this.txtUlUserAtten, packet.ulUserAttn, 2);
            RxFunctionLibrary.GetTextBoxNumeric(this.txtDlCurrentGain, packet.dlCurrentGain, 2);
            RxFunctionLibrary.GetTextBoxNumeric(this.txtUlCurrentGain, packet.ulCurrentGain, 2);
            RxFunctionLibrary.GetTextBoxNumeric(this.txtDlOutputPower, packet.dlOutputPower, 10);
            RxFunctionLibrary.GetTextBoxNumeric(this.txtUlOutputPower, packet.ulOutputPower, 10);
            RxFunctionLibrary.GetTextBoxNumeric(this.txtDlIsolation, packet.dlIsolation, 10);
            RxFunctionLibrary.GetTextBoxNumeric(this.txtUlIsolation, packet.ulIsolation, 10);
            RxFunctionLibrary.GetToggleData(this.toggleDlBand, packet.dlBandOnOff);
            RxFunctionLibrary.GetToggleData(this.toggleUlBand, packet.ulBandOnOff);
            RxFunctionLibrary.GetToggleData(this.toggleDlService, packet.dlServiceOnOff);
            RxFunctionLibrary.GetToggleData(this.toggleUlService, packet.ulServiceOnOff);
            RxFunctionLibrary.GetToggleData(this.toggleShutdown, packet.shutdownOnOff);
            RxFunctionLibrary.GetToggleData(this.toggleAlc, packet.alcOnOff);
            RxFunctionLibrary.GetNumeric(this.txtDlAlcLimit, packet.dlAlcLimit);
            RxFunctionLibrary.GetNumeric(this.txtUlAlcLimit, packet.ulAlcLimit);
            RxFunctionLibrary.GetNumeric(this.txtDlLowPowerLimit, packet.dlLowPowerLimit);
            RxFunctionLibrary.GetNumeric(this.txtUlLowPowerLimit, packet.ulLowPowerLimit);
            RxFunctionLibrary.GetToggleData(this.toggleAgc, packet.agcMode);
            RxFunctionLibrary.GetToggleData(this.toggleBalance, packet.balanceSwitch);
            RxFunctionLibrary.GetNumeric(this.txtBalanceLevel, packet.balanceLevel);
            RxFunctionLibrary.GetToggleData(this.toggleIlc, packet.ilcSwitch);
            RxFunctionLibrary.GetNumeric(this.txtIlcValue, packet.ilcLevel);
            RxFunctionLibrary.GetToggleData(this.toggleIcs, packet.icsSwitch);
            RxFunctionLibrary.GetAntennaStatus(this.txtAntennaStatus, packet.antennaStatus);
            // One alarm flag value feeds several ellipses, and each ellipse gets a different third
            // argument. The uplink flag is read only with 0, 2, 3 and 6, while the downlink flag
            // is read with 0 through 6.
            RxFunctionLibrary.GetAlarmData(this.ellipseDlOverOutput, packet.dlGeneralAlarmFlag, 0);
            RxFunctionLibrary.GetAlarmData(this.ellipseDlLowOutput, packet.dlGeneralAlarmFlag, 1);
            RxFunctionLibrary.GetAlarmData(this.ellipseDlPll, packet.dlGeneralAlarmFlag, 2);
            RxFunctionLibrary.GetAlarmData(this.ellipseDlIsolation, packet.dlGeneralAlarmFlag, 3);
            RxFunctionLibrary.GetAlarmData(this.ellipseShutdown, packet.dlGeneralAlarmFlag, 4);
            RxFunctionLibrary.GetAlarmData(this.ellipseRfHwFail, packet.dlGeneralAlarmFlag, 5);
            RxFunctionLibrary.GetAlarmData(this.ellipseDlVswr, packet.dlGeneralAlarmFlag, 6);
            RxFunctionLibrary.GetAlarmData(this.ellipseUlOverOutput, packet.ulGeneralAlarmFlag, 0);
            RxFunctionLibrary.GetAlarmData(this.ellipseUlPll, packet.ulGeneralAlarmFlag, 2);
            RxFunctionLibrary.GetAlarmData(this.ellipseUlIsolation, packet.ulGeneralAlarmFlag, 3);
            RxFunctionLibrary.GetAlarmData(this.ellipseUlVswr, packet.ulGeneralAlarmFlag, 6);
            RxFunctionLibrary.GetAlarmData(this.ellipseDlAmpAlarm, packet.dlAmpAlarmFlag, 0);
            RxFunctionLibrary.GetAlarmData(this.ellipseUlAmpAlarm, packet.ulAmpAlarmFlag, 0);
            RxFunctionLibrary.GetAlarmData(this.ellipseOverTemp, packet.commonAlarmFlag, 0);
            RxFunctionLibrary.GetAlarmData(this.ellipseDspHwFail, packet.commonAlarmFlag, 2);
            RxFunctionLibrary.GetAlarmData(this.ellipseDcFail, packet.commonAlarmFlag, 5);
            RxFunctionLibrary.GetAlarmData(this.ellipseHpaComm, packet.commonAlarmFlag, 6);
            RxFunctionLibrary.GetNumeric(this.txtDlOverOutputValue, packet.dlOverOutputLevel);
            RxFunctionLibrary.GetNumeric(this.txtUlOverOutputValue, packet.ulOverOutputLevel);
            RxFunctionLibrary.GetNumeric(this.txtDlLowOutputValue, packet.dlLowOutputLevel);
            // Indexes 0 to 3 of serviceBandSet are read, so the packet must carry at least four
            // entries or this call throws.
            RxFunctionLibrary.GetServiceBand(this.toggleServiceBand1, packet.serviceBandSet[0]);
            RxFunctionLibrary.GetServiceBand(this.toggleServiceBand2, packet.serviceBandSet[1]);
            RxFunctionLibrary.GetServiceBand(this.toggleServiceBand3, packet.serviceBandSet[2]);
            RxFunctionLibrary.GetServiceBand(this.toggleServiceBand4, packet.serviceBandSet[3]);
            // The bandwidth and the offset are set before CheckLteFrequency runs, so the displayed
            // frequencies match the values just received. CheckLteFrequency has no catch of its
            // own, so a parse failure inside it reaches the caller of ParseData.
            RxFunctionLibrary.GetComboboxData(this.cboLteBandwidth, packet.lteBandwidth);
            RxFunctionLibrary.GetLteOffset(this.txtLteFreqOffset, packet.lteFrequencyOffset);
            this.CheckLteFrequency();
        }

        /// <summary>
        /// Enables the control.
        /// </summary>
        /// <param name="flag">if set to <c>true</c> [flag].</param>
        public override void EnableCtrl(bool flag)
        {
            // The base class handles the shared controls first. This method then restyles the
            // controls this page manages itself: the service button, the bandwidth combo box, the
            // offset box and the four band toggles.
            base.EnableCtrl(flag);

            string numericStyle, buttonStyle, comboStyle, toggleButtonStyle;
            if (flag)
            {
                numericStyle = "decimalUpDownDefault";
                buttonStyle = "buttonDefaultStyle";
                comboStyle = "comboBoxDefaultStyle";
                toggleButtonStyle = "toggleButtonServiceBand";
            }
            else
            {
                numericStyle = "decimalUpDownReadOnly";
                buttonStyle = "buttonReadOnly";
                comboStyle = "comboBoxReadOnly";
                toggleButtonStyle = "toggleBandReadOnly";
            }

            // Each style is looked up by key in the application resources. A missing key returns
            // null through the as-cast, and assigning null removes the explicit style from the
            // control.
            this.btnServiceControl.Style = Application.Current.Resources[buttonStyle] as Style;
            this.cboLteBandwidth.Style = Application.Current.Resources[comboStyle] as Style;
            this.txtLteFreqOffset.Style = Application.Current.Resources[numericStyle] as Style;
            this.toggleServiceBand1.Style = Application.Current.Resources[toggleButtonStyle] as Style;
            this.toggleServiceBand2.Style = Application.Current.Resources[toggleButtonStyle] as Style;
            this.toggleServiceBand3.Style = Application.Current.Resources[toggleButtonStyle] as Style;
            this.toggleServiceBand4.Style = Application.Current.Resources[toggleButtonStyle] as Style;
        }

        /// <summary>
        /// Button(btnServiceControl) Click Event - Get User Input Data and Check if it is valid(Number or String). Then Create Packet Object.
        /// Packet Serialize.
        /// </summary>
        /// <param name="sender">object sender.</param>
        /// <param name="e">e RoutedEventArgs.</param>
        private void BtnServiceControl_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Nothing is built or sent unless the user answers Yes.
                if (MessageBoxResult.Yes == MessageBox.Show("Do you want to set service band?", "Confirm", MessageBoxButton.YesNo))
                {
                    // Payload layout: bytes 0 to 3 hold one flag per service band (1 if checked),
                    // bytes 4 to 11 are zero, byte 12 is the bandwidth index, and byte 13 is the
                    // offset divided by 100. If a toggle's IsChecked is null, .Value throws, and
                    // the catch below reports it.
                    var payload = new byte[14];

                    // Service Band Set
                    if (this.toggleServiceBand1.IsChecked.Value)
                    {
                        payload[0] = 1;
                    }
                    else
                    {
                        payload[0] = 0;
                    }

                    if (this.toggleServiceBand2.IsChecked.Value)
                    {
                        payload[1] = 1;
                    }
                    else
                    {
                        payload[1] = 0;
                    }

                    if (this.toggleServiceBand3.IsChecked.Value)
                    {
                        payload[2] = 1;
                    }
                    else
                    {
                        payload[2] = 0;
                    }

                    if (this.toggleServiceBand4.IsChecked.Value)
                    {
                        payload[3] = 1;
                    }
                    else
                    {
                        payload[3] = 0;
                    }

                    // A new byte array already starts as all zeros, so these lines only state
                    // outright that bytes 4 to 11 are sent as zero.
                    payload[4] = 0;
                    payload[5] = 0;
                    payload[6] = 0;
                    payload[7] = 0;
                    payload[8] = 0;
                    payload[9] = 0;
                    payload[10] = 0;
                    payload[11] = 0;
                    // The combo box index is sent as it is, so 0 to 3 map to the same four cases
                    // used by the selection handler and CheckLteFrequency.
                    payload[12] = (byte)this.cboLteBandwidth.SelectedIndex;
                    // Integer division truncates: "1550" gives 15 and "550" gives 5. Text that is
                    // not an integer makes int.Parse throw, which sends control to the error
                    // message. The display in CheckLteFrequency divides the same text by 1000
                    // instead.
                    payload[13] = (byte)(int.Parse(this.txtLteFreqOffset.Text) / 100);
                    // A SET command with the RF_CONFIGURATION sub-command and no path carries the
                    // whole band configuration in one packet.
                    TeltebexPacket packet = new TeltebexPacket()
                    {
                        id = (byte)COMMUNICATION_ID.LIBRARY_PACKET,
                        path = (byte)PATH_ID.None,
                        command = (byte)PACKET_COMMAND.SET,
                        subCommand = (byte)MSG_ID.RF_CONFIGURATION,
                        payload = payload,
                    };
                    // The packet is serialized and sent, and only then is the TX indicator
                    // updated. A throw in SendData skips the LED update.
                    this.mainWindow.SendData(packet.Serialize());
                    this.mainWindow.ControlTxLed();
                }
            }
            catch (Exception ex)
            {
                // Any failure here is written to the console and also shown to the user, so a
                // rejected service band set is visible.
                Console.Write(ex);
                MessageBox.Show("Error: Service Band Set Failed (" + ex.Message + ")");
            }
        }

        /// <summary>
        /// LTE Comboboc Selecte Event - 캐리어 갯수에 따라 최대선택 가능 Band 갯수 변경
        /// </summary>
        /// <param name="sender">Object sender</param>
        /// <param name="e">SelectionChangedEventArgs e</param>
        private void CboLteBandwidth_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Band limits and toggle states change only when mainWindow.isControl is true.
                // Otherwise the selection, for example one set by ParseData, leaves maxSelect and
                // the toggles as they are.
                if (this.mainWindow.isControl)
                {
                    switch (this.cboLteBandwidth.SelectedIndex)
                    {
                        // One band allowed: all toggles are cleared and enabled, so the user must
                        // pick a band again.
                        case 0:
                            this.maxSelect = 1;
                            this.toggleServiceBand1.IsChecked = false;
                            this.toggleServiceBand2.IsChecked = false;
                            this.toggleServiceBand3.IsChecked = false;
                            this.toggleServiceBand4.IsChecked = false;
                            this.toggleServiceBand1.IsEnabled = true;
                            this.toggleServiceBand2.IsEnabled = true;
                            this.toggleServiceBand3.IsEnabled = true;
                            this.toggleServiceBand4.IsEnabled = true;
                            break;
                        case 1:
                            // Existing checks are cleared only when narrowing from a limit above 2
                            // (coming from index 2 or 3). Coming from index 0, the single checked
                            // band is kept because it is still within the new limit.
                            if (this.maxSelect > 2)
                            {
                                this.toggleServiceBand1.IsChecked = false;
                                this.toggleServiceBand2.IsChecked = false;
                                this.toggleServiceBand3.IsChecked = false;
                                this.toggleServiceBand4.IsChecked = false;
                            }

                            this.maxSelect = 2;
                            this.toggleServiceBand1.IsEnabled = true;
                            this.toggleServiceBand2.IsEnabled = true;
                            this.toggleServiceBand3.IsEnabled = true;
                            this.toggleServiceBand4.IsEnabled = true;
                            break;
                        case 2:
                            // Same rule as case 1: the selection is cleared only when the previous
                            // limit (4) is above the new one.
                            if (this.maxSelect > 3)
                            {
                                this.toggleServiceBand1.IsChecked = false;
                                this.toggleServiceBand2.IsChecked = false;
                                this.toggleServiceBand3.IsChecked = false;
                                this.toggleServiceBand4.IsChecked = false;
                            }

                            this.maxSelect = 3;
                            this.toggleServiceBand1.IsEnabled = true;
                            this.toggleServiceBand2.IsEnabled = true;
                            this.toggleServiceBand3.IsEnabled = true;
                            this.toggleServiceBand4.IsEnabled = true;
                            break;
                        // All four bands are checked and disabled. Cases 0 to 2 re-enable them,
                        // because they set IsEnabled to true again.
                        case 3:
                            this.maxSelect = 4;
                            this.toggleServiceBand1.IsChecked = true;
                            this.toggleServiceBand2.IsChecked = true;
                            this.toggleServiceBand3.IsChecked = true;
                            this.toggleServiceBand4.IsChecked = true;
                            this.toggleServiceBand1.IsEnabled = false;
                            this.toggleServiceBand2.IsEnabled = false;
                            this.toggleServiceBand3.IsEnabled = false;
                            this.toggleServiceBand4.IsEnabled = false;
                            break;
                    }

                    // Recomputed for every index so the frequency boxes follow the new band
                    // selection. An index outside 0 to 3 leaves the toggles alone but still
                    // recomputes.
                    this.CheckLteFrequency();
                }
            }
            catch (Exception ex)
            {
                Console.Write(ex);
            }
        }

        /// <summary>
        /// Confirms the toggle.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        /// <param name="message">The message.</param>
        /// <param name="flag">if set to <c>true</c> [flag].</param>
        private void ConfirmToggle(object sender, RoutedEventArgs e, string message, bool flag)
        {
            // By the time this runs, the click has already flipped IsChecked, and flag is the new
            // state.
            ToggleButton toggleButton = (ToggleButton)sender;
            if (MessageBoxResult.Yes == MessageBox.Show(message, "Confirm", MessageBoxButton.YesNo))
            {
                if (flag)
                {
                    Tb_Checked_Main(sender, e);
                }
                else
                {
                    Tb_Unchecked_Main(sender, e);
                }
            }
            else
            {
                // On No, the toggle is set back to its state before the click, and neither
                // Tb_Checked_Main nor Tb_Unchecked_Main is called.
                toggleButton.IsChecked = !flag;
            }
        }

        #region Toggle Button Click Event

        /// <summary>
        /// Handles the Clicked event of the ToggleDlBand control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ToggleDlBand_Clicked(object sender, RoutedEventArgs e)
        {
            try
            {
                // IsChecked already holds the post-click value, so true means the user is turning
                // the channel on. A null IsChecked makes .Value throw, and the catch only logs it.
                if (((ToggleButton)sender).IsChecked.Value)
                {
                    this.ConfirmToggle(sender, e, "Downlink Channel will be turned on. Continue?", true);
                }
                else
                {
                    this.ConfirmToggle(sender, e, "Downlink Channel will be turned off. Continue?", false);
                }
            }
            catch (Exception ex)
            {
                Console.Write(ex);
            }
        }

        /// <summary>
        /// Handles the Click event of the ToggleUlBand control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ToggleUlBand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same pattern as the downlink band handler, with the uplink message.
                if (((ToggleButton)sender).IsChecked.Value)
                {
                    this.ConfirmToggle(sender, e, "Uplink Channel will be turned on. Continue?", true);
                }
                else
                {
                    this.ConfirmToggle(sender, e, "Uplink Channel will be turned off. Continue ?", false);
                }
            }
            catch (Exception ex)
            {
                Console.Write(ex);
            }
        }

        /// <summary>
        /// Handles the Click event of the ToggleService control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ToggleService_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The service toggles for both directions can share this handler, because
                // ConfirmToggle acts on whichever sender raised the click.
                if (((ToggleButton)sender).IsChecked.Value)
                {
                    this.ConfirmToggle(sender, e, "Service will be turned on. Continue?", true);
                }
                else
                {
                    this.ConfirmToggle(sender, e, "Service will be turned off. Continue ?", false);
                }
            }
            catch (Exception ex)
            {
                Console.Write(ex);
            }
        }

        /// <summary>
        /// Handles the Click event of the ToggleShutdown control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ToggleShutdown_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same confirm-then-forward pattern. A No answer restores the toggle through
                // ConfirmToggle.
                if (((ToggleButton)sender).IsChecked.Value)
                {
                    this.ConfirmToggle(sender, e, "Shutdown Function will be turned on. Continue?", true);
                }
                else
                {
                    this.ConfirmToggle(sender, e, "Shutdown Function will be turned off. Continue ?", false);
                }
            }
            catch (Exception ex)
            {
                Console.Write(ex);
            }
        }

        /// <summary>
        /// Handles the Click event of the ToggleAlc control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ToggleAlc_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same confirm-then-forward pattern for the ALC toggle.
                if (((ToggleButton)sender).IsChecked.Value)
                {
                    this.ConfirmToggle(sender, e, "ALC Function will be turned on. Continue?", true);
                }
                else
                {
                    this.ConfirmToggle(sender, e, "ALC Function will be turned off. Continue ?", false);
                }
            }
            catch (Exception ex)
            {
                Console.Write(ex);
            }
        }

        /// <summary>
        /// Handles the Click event of the ToggleAgc control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ToggleAgc_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same confirm-then-forward pattern for the AGC toggle.
                if (((ToggleButton)sender).IsChecked.Value)
                {
                    this.ConfirmToggle(sender, e, "AGC Function will be turned on. Continue?", true);
                }
                else
                {
                    this.ConfirmToggle(sender, e, "AGC Function will be turned off. Continue ?", false);
                }
            }
            catch (Exception ex)
            {
                Console.Write(ex);
            }
        }

        /// <summary>
        /// Handles the Click event of the ToggleBalance control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ToggleBalance_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same confirm-then-forward pattern for the balance toggle.
                if (((ToggleButton)sender).IsChecked.Value)
                {
                    this.ConfirmToggle(sender, e, "Gain Balance will be turned on. Continue?", true);
                }
                else
                {
                    this.ConfirmToggle(sender, e, "Gain Balance will be turned off. Continue ?", false);
                }
            }
            catch (Exception ex)
            {
                Console.Write(ex);
            }
        }

        /// <summary>
        /// Handles the Click event of the ToggleIlc control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ToggleIlc_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same confirm-then-forward pattern for the ILC toggle.
                if (((ToggleButton)sender).IsChecked.Value)
                {
                    this.ConfirmToggle(sender, e, "ILC Balance will be turned on. Continue?", true);
                }
                else
                {
                    this.ConfirmToggle(sender, e, "ILC Balance will be turned off. Continue ?", false);
                }
            }
            catch (Exception ex)
            {
                Console.Write(ex);
            }
        }

        /// <summary>
        /// Handles the Click event of the ToggleIcs control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ToggleIcs_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same confirm-then-forward pattern for the ICS toggle.
                if (((ToggleButton)sender).IsChecked.Value)
                {
                    this.ConfirmToggle(sender, e, "ICS Balance will be turned on. Continue?", true);
                }
                else
                {
                    this.ConfirmToggle(sender, e, "ICS Balance will be turned off. Continue ?", false);
                }
            }
            catch (Exception ex)
            {
                Console.Write(ex);
            }
        }
        #endregion

        /// <summary>
        /// LTE 주파수 체크
        /// </summary>
        private void CheckLteFrequency()
        {
            // Any bandwidth and band combination not matched below leaves both at 0, so the boxes
            // show only the offset.
            double dl = 0, ul = 0;

            switch (this.cboLteBandwidth.SelectedIndex)
            {
                // One band: the first checked toggle in order 1 to 4 decides. The values step by 5
                // (1827.5, 1832.5, 1837.5, 1842.5), and every uplink value in this method is 95
                // below its downlink value.
                case 0:
                    if (this.toggleServiceBand1.IsChecked.Value)
                    {
                        dl = 1827.5;
                        ul = 1732.5;
                    }
                    else if (this.toggleServiceBand2.IsChecked.Value)
                    {
                        dl = 1832.5;
                        ul = 1737.5;
                    }
                    else if (this.toggleServiceBand3.IsChecked.Value)
                    {
                        dl = 1837.5;
                        ul = 1742.5;
                    }
                    else if (this.toggleServiceBand4.IsChecked.Value)
                    {
                        dl = 1842.5;
                        ul = 1747.5;
                    }

                    break;
                // Two bands: each value is the midpoint of the two single-band values, for example
                // bands 2 and 3 give (1832.5 + 1837.5) / 2 = 1835. Pairs that are not adjacent
                // match no branch.
                case 1:
                    if (this.toggleServiceBand1.IsChecked.Value && this.toggleServiceBand2.IsChecked.Value)
                    {
                        dl = 1830;
                        ul = 1735;
                    }
                    else if (this.toggleServiceBand2.IsChecked.Value && this.toggleServiceBand3.IsChecked.Value)
                    {
                        dl = 1835;
                        ul = 1740;
                    }
                    else if (this.toggleServiceBand3.IsChecked.Value && this.toggleServiceBand4.IsChecked.Value)
                    {
                        dl = 1840;
                        ul = 1745;
                    }

                    break;
                // Three bands: bands 1 to 3 give the mean of 1827.5, 1832.5 and 1837.5, which is
                // 1832.5. Bands 2 to 4 give 1837.5.
                case 2:
                    if (this.toggleServiceBand1.IsChecked.Value && this.toggleServiceBand2.IsChecked.Value && this.toggleServiceBand3.IsChecked.Value)
                    {
                        dl = 1832.5;
                        ul = 1737.5;
                    }
                    else if (this.toggleServiceBand2.IsChecked.Value && this.toggleServiceBand3.IsChecked.Value && this.toggleServiceBand4.IsChecked.Value)
                    {
                        dl = 1837.5;
                        ul = 1742.5;
                    }

                    break;
                // All four bands: the mean of the four single-band values, (1827.5 + 1842.5) / 2 =
                // 1835. No toggle is checked here.
                case 3:
                    dl = 1835;
                    ul = 1740;
                    break;
            }

            double offset;

            // An empty or null offset counts as zero, so clearing the box does not throw.
            if (this.txtLteFreqOffset.Text == null || this.txtLteFreqOffset.Text == string.Empty)
            {
                offset = 0;
            }
            else
            {
                // The text is divided by 1000 before being added. With "500", 1835 becomes 1835.5.
                // Text that is not numeric makes double.Parse throw, and each caller handles that
                // in its own way.
                offset = double.Parse(this.txtLteFreqOffset.Text) / 1000;
            }

            // The values are written with the current culture's default number format.
            this.txtDlFrequency.Text = (dl + offset).ToString();
            this.txtUlFrequency.Text = (ul + offset).ToString();
        }

        /// <summary>
        /// Txts the lte frequency keyboard up event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        private void TxtLteFreqOffset_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // Recomputing on every key release keeps the frequencies current while the user
                // types. A half-typed value that fails to parse is only logged.
                this.CheckLteFrequency();
            }
            catch (Exception ex)
            {
                Console.Write(ex);
            }
        }

        /// <summary>
        /// Txts the lte frequency value changed event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedPropertyChangedEventArgs{Object}"/> instance containing the event data.</param>
        private void TxtLteFreqOffset_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                // Handles changes made without typing, such as spinner steps or programmatic
                // updates, with the same logging on parse failure.
                this.CheckLteFrequency();
            }
            catch (Exception ex)
            {
                Console.Write(ex);
            }
        }

        /// <summary>
        /// Bands the clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void BandClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                // The click has already flipped the sender's IsChecked, so the checks below judge
                // the new selection and undo the click when it breaks a rule.
                byte selectedBandNum = 0;
                var toggleSender = (ToggleButton)sender;
                List<ToggleButton> toggleButtons = new List<ToggleButton>()
                {
                    this.toggleServiceBand1,
                    this.toggleServiceBand2,
                    this.toggleServiceBand3,
                    this.toggleServiceBand4,
                };
                selectedBandNum = this.GetSelectedBandNum(toggleButtons);
                // Too many bands: with maxSelect 2 and bands 1 and 2 checked, clicking band 3
                // gives a count of 3, and band 3 is unchecked again.
                if (selectedBandNum > this.maxSelect)
                {
                    toggleSender.IsChecked = false;
                }
                else if (selectedBandNum != 0 && this.GetBandContinuous(toggleButtons) == false)
                {
                    if (toggleSender.IsChecked.Value)
                    {
                        toggleSender.IsChecked = false;
                    }
                    else if (toggleSender.IsChecked.Value == false)
                    {
                        toggleSender.IsChecked = true;
                    }
                }

                this.CheckLteFrequency();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Gets the number of the selected band.
        /// </summary>
        /// <param name="toggleButtons">The toggle buttons.</param>
        /// <returns>Selected Band Number</returns>
        private byte GetSelectedBandNum(List<ToggleButton> toggleButtons)
        {
            // Counts the checked toggles. A null IsChecked throws from .Value.
            byte selectedBandNum = 0;
            toggleButtons.ForEach(button =>
            {
                if (button.IsChecked.Value)
                {
                    selectedBandNum++;
                }
            });
            return selectedBandNum;
        }

        /// <summary>
        /// Gets the band continuous.
        /// </summary>
        /// <param name="toggleButtons">The toggle buttons.</param>
        /// <returns>Band Continuous</returns>
        private bool GetBandContinuous(List<ToggleButton> toggleButtons)
        {
            // True only when every checked toggle forms one unbroken run in list order. The run
            // counter resets on each unchecked toggle, and result becomes true once a run reaches
            // the total.
            bool result = false;
            byte cntContinuous = 0;
            byte selectedBandNum = 0;
            toggleButtons.ForEach(button =>
            {
                if (button.IsChecked.Value)
                {
                    selectedBandNum++;
                }
            });

            // With nothing checked, false is returned. BandClicked tests for a count of zero
            // before calling, so it never reaches this case.
            if (selectedBandNum == 0)
            {
                return false;
            }

            // Trace for 0,1,1,0 with a total of 2: the counter goes 0, 1, 2, where it matches and
            // sets true, then back to 0. For 1,0,1,0 it never passes 1, so the result stays false.
            toggleButtons.ForEach(button =>
            {
                if (button.IsChecked.Value)
                {
                    cntContinuous++;
                    if (cntContinuous == selectedBandNum)
                    {
                        result = true;
                    }
                }
                else
                {
                    cntContinuous = 0;
                }
            });
            return result;
        }
    }
}
