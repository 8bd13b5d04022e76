/*
 * Lets the user view and set host board fields over the device link. Init builds two lookups from
 * the page's controls: aid codes to control names for incoming data, and control names to aid
 * descriptors for outgoing data. The edit handlers record each touched control's name in
 * changedItems. The control button turns those names into a zero-padded payload, sends it as a Set
 * packet and then forgets them. ParseData walks an incoming payload of aid, length and data
 * records and writes each value back into its control, while EnableCtrl switches styles between
 * editable and read-only.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Communication;
using UILibrary.Teltebex;

namespace Teltebex
{
    public partial class HostBoardStatus : TeltebexPage
    {
        /// <summary>
        /// Inbound lookup from aid code to control name, used by ParseData. Both the Accessory and
        /// TunerSerialNumber codes resolve to the combo box.
        /// </summary>
        Dictionary<ushort, string> aidToNameDict = new Dictionary<ushort, string>();
        /// <summary>
        /// Outbound descriptors keyed by control name. Each holds the aid, a fixed field length, a
        /// read function and its control and function types.
        /// </summary>
        Dictionary<string, GSIAid> aids = new Dictionary<string, GSIAid>();
        /// <summary>
        /// Names of edited controls waiting to be sent, in edit order. InputName adds each name at
        /// most once.
        /// </summary>
        List<string> changedItems = new List<string>();

        public HostBoardStatus(MainWindow mainWindow)
        {
            this.mainWindow = mainWindow;

            InitializeComponent();
            // Init runs after InitializeComponent because it reads the Name of controls that
            // InitializeComponent creates.
            Init();
        }

        private void Init()
        {
            this.cb1w2w20w.SelectedIndex = 0;

            aidToNameDict.Add((ushort)Constants.AidForHostBoard.SerialNumber, this.txtSerialNumber.Name);
            aidToNameDict.Add((ushort)Constants.AidForHostBoard.iPodModelNumber, this.txtAddress.Name);
            aidToNameDict.Add((ushort)Constants.AidForHostBoard.Version, this.txtVersion.Name);
            aidToNameDict.Add((ushort)Constants.AidForHostBoard.Accessory, this.cb1w2w20w.Name);

            aidToNameDict.Add((ushort)Constants.AidForHostBoard.IPv4, this.IPv4.Name);
            aidToNameDict.Add((ushort)Constants.AidForHostBoard.IPv6, this.IPv6.Name);
            aidToNameDict.Add((ushort)Constants.AidForHostBoard.IMEI, this.IMEI.Name);
            aidToNameDict.Add((ushort)Constants.AidForHostBoard.ICCID, this.ICCID.Name);
            aidToNameDict.Add((ushort)Constants.AidForHostBoard.MSIDNPhoneNumber, this.MSIDN.Name);

            aidToNameDict.Add((ushort)Constants.AidForHostBoard.TunerSerialNumber, this.cb1w2w20w.Name);


            // The number is the field's fixed length, and MakePayload pads shorter values with
            // zero bytes up to it.
            aids.Add(this.txtAddress.Name, AidBuilder.MakeAid(Constants.AidForHostBoard.iPodModelNumber, 100, TeltebexFunctionLibrary.Tbox_GetText));
            aids.Add(this.txtSerialNumber.Name, AidBuilder.MakeAid(Constants.AidForHostBoard.SerialNumber, 20, TeltebexFunctionLibrary.Tbox_GetText));
            aids.Add(this.txtVersion.Name, AidBuilder.MakeAid(Constants.AidForHostBoard.Version, 12, TeltebexFunctionLibrary.Tbox_GetText));

            aids.Add(this.IPv4.Name, AidBuilder.MakeAid(Constants.AidForHostBoard.IPv4, 17, TeltebexFunctionLibrary.Tbox_GetText));
            aids.Add(this.IPv6.Name, AidBuilder.MakeAid(Constants.AidForHostBoard.IPv6, 17, TeltebexFunctionLibrary.Tbox_GetText));
            aids.Add(this.IMEI.Name, AidBuilder.MakeAid(Constants.AidForHostBoard.IMEI, 17, TeltebexFunctionLibrary.Tbox_GetText));
            aids.Add(this.ICCID.Name, AidBuilder.MakeAid(Constants.AidForHostBoard.ICCID, 17, TeltebexFunctionLibrary.Tbox_GetText));
            aids.Add(this.MSIDN.Name, AidBuilder.MakeAid(Constants.AidForHostBoard.MSIDNPhoneNumber, 17, TeltebexFunctionLibrary.Tbox_GetText));


            // The combo box is read by selected index into one byte. Its read-write control type
            // is what makes ParseData route incoming data to the combo box handler.
            aids.Add(this.cb1w2w20w.Name, AidBuilder.MakeAid(Constants.AidForHostBoard.TunerSerialNumber, 1, TeltebexFunctionLibrary.Cbox_GetIndex, ControlType.ReadWrite, FunctionType.Cbox));

        }

        /// <summary>
        /// Both edit handlers only mark the control as changed. Values are read later, when the
        /// button builds the payload.
        /// </summary>
        protected void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            string name = ((TextBox)sender).Name;

            InputName(name, false);
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string name = ((ComboBox)sender).Name;

            InputName(name, false);
        }

        protected bool InputName(string name, bool removeFlag)
        {
            bool flag = false;
            int indexbuffer = -1;

            for (int i = 0; i < changedItems.Count; i++)
            {
                if (changedItems[i] == name)
                {
                    indexbuffer = i;
                    flag = true;

                    break;
                }
            }

            // With removeFlag the call toggles: a name already present is removed and false is
            // returned, while an absent name is added and true is returned.
            if (removeFlag)
            {
                if (flag)
                {
                    changedItems.RemoveAt(indexbuffer);

                    return false;
                }
                else
                {
                    changedItems.Add(name);

                    return true;
                }
            }
            else
            {
                // Without removeFlag the name is only ensured present, so this branch always
                // returns true.
                if (flag)
                { return true; }
                else
                {
                    changedItems.Add(name);

                    return true;
                }
            }
        }

        public List<byte> MakePayload(List<byte> payload)
        {
            foreach (string str in changedItems)
            {
                if (aids.ContainsKey(str))
                {
                    // Names with no descriptor are skipped. The value is read fresh from the
                    // control found by FindName, so the payload reflects the control at send time,
                    // not at edit time.
                    var item = aids[str];

                    //get value
                    item.value = item.dataFunction(item.functionType, FindName(str));

                    //combine into payload
                    int tmp = item.value.Count;
                    payload.AddRange(AidBuilder.Seriallize(item));

                    // Example: Version has length 12, so a 5-byte value gets 7 zero bytes appended
                    // after the serialized item.
                    if (tmp < item.length)
                    {
                        for (int i = tmp; i < item.length; i++)
                        {
                            payload.Add(0);
                        }
                    }

                }
            }
            // The list passed in is extended in place and then returned.
            return payload;
        }

        public override void EnableCtrl(bool flag)
        {
            string tboxDefaultStyle;
            string tboxAddressDefaultStyle;
            string buttonDefaultStyle;
            string comboBoxDefaultStyle;


            // true selects the editable styles; false selects the read-only styles and also drops
            // pending edits.
            if (flag)
            {
                tboxDefaultStyle = "textBoxDefault";
                tboxAddressDefaultStyle = "textBoxAddressDefault";
                buttonDefaultStyle = "buttonDefaultStyle";
                comboBoxDefaultStyle = "comboBoxDefaultStyle";

            }
            else
            {
                tboxDefaultStyle = "textBoxReadOnly";
                tboxAddressDefaultStyle = "textBoxReadOnly";
                buttonDefaultStyle = "buttonReadOnly";
                comboBoxDefaultStyle = "comboBoxReadOnly";

                // Discarding pending names here keeps edits made before disabling out of a later
                // send.
                changedItems.Clear();
            }

            // Styles are looked up by key in the application resources. Only these four controls
            // are restyled.
            this.txtSerialNumber.Style = Application.Current.Resources[tboxDefaultStyle] as Style;
            this.txtAddress.Style = Application.Current.Resources[tboxAddressDefaultStyle] as Style;
            this.btnControl.Style = Application.Current.Resources[buttonDefaultStyle] as Style;

            this.cb1w2w20w.Style = Application.Current.Resources[comboBoxDefaultStyle] as Style;

        }

        private void BtnControl_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<byte> payloads = new List<byte>();

                payloads = MakePayload(payloads);

                // An empty payload means nothing changed, so no packet is sent.
                if (payloads.Count != 0)
                {
                    var packet = new TeltebexPacket()
                    {
                        id = (byte)Constants.PacketId.HostBoardId,
                        path = (byte)Constants.PacketPath.Action,
                        command = (byte)Constants.PacketCommand.Set,
                        subCommand = 0x00,
                        payload = payloads.ToArray()
                    };

                    mainWindow.SendData(packet.Serialize());

                    mainWindow.ControlTxLed();

                    // Pending names are cleared only after a send. If building or sending throws,
                    // the catch leaves them in place.
                    changedItems.Clear();
                }

            }
            catch (Exception ex)
            {
                Console.Write(ex);
                MessageBox.Show("Error: Host Board Set Failed (" + ex.Message + ")");
            }
        }


        /// <summary>
        /// Each record is a 2-byte aid, a 1-byte length and that many data bytes. The loop reads
        /// records until index reaches the end of the payload.
        /// </summary>
        public void ParseData(TeltebexPacket packet)
        {
            int index = 0;

            while (index < packet.payload.Length)
            {
                var tmpPayload = new List<byte>();
                tmpPayload.AddRange(packet.payload);

                // The aid is big-endian: bytes 0x01 0x02 give 1*256 + 2 = 258.
                ushort aid = (ushort)(packet.payload[index] * 256 + packet.payload[index + 1] % 256);
                index += 2;

                // The length is one byte, so a single record carries at most 255 data bytes.
                byte length = packet.payload[index];
                index += 1;

                byte[] data = tmpPayload.GetRange(index, length).ToArray();
                index += length;


                // Unknown aids are skipped, but index has already moved past their data, so
                // parsing goes on with the next record.
                if (aidToNameDict.ContainsKey(aid))
                {
                    // Text box fields are written as ASCII. Otherwise a read-write control is
                    // treated as the combo box.
                    if (aids[aidToNameDict[aid]].functionType == FunctionType.Tbox)
                    {
                        RxFunctionLibrary.GetAsciiData((TextBox)this.FindName(aidToNameDict[aid]), data);

                    }
                    else if (aids[aidToNameDict[aid]].controlType == ControlType.ReadWrite)
                    {
                        // Only the first data byte is passed, and it is used as the selected
                        // index.
                        RxFunctionLibrary.GetComboboxData((ComboBox)this.FindName(aidToNameDict[aid]), data[0]);

                    }
                }
            }

        }
    }
}
