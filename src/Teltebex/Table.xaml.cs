/*
 * Edits two device tables, a temperature table and a power table, each held as a list of
 * name/value rows bound to a list view. Reads go out through mainWindow as command 0x0a packets,
 * and the reply comes back in ParseData, which rebuilds the matching list with CreateTable and
 * refreshes its view. Rows can also be set by hand, shifted by an offset, cleared, or loaded from
 * and saved to CSV. Writes send command 0x0b with the list packed back into bytes: temperature
 * values doubled into one byte each, power values split into a high and a low byte. Handlers index
 * both lists by the list views' SelectedIndex, so each list must stay the one bound to its view.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Controls;
using System.IO;
using System.Windows;
using System.Linq;
using Communication.IR1;

namespace Teltebex
{
    /// <summary>
    /// Table.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class Table : UILibrary.Teltebex.TeltebexPage
    {
        /// <summary>
        /// Temperature rows; CreateTable refills this same instance in place, while a CSV load
        /// replaces it with a new list.
        /// </summary>
        private List<TableList> tempTableLists = new List<TableList>();
        private List<TableList> powerTableLists = new List<TableList>();

        /// <summary>
        /// mainWindow is stored before Init because Init sends packets through it, and Init runs
        /// after InitializeComponent because it reads the combo boxes.
        /// </summary>
        public Table(MainWindow mainWindow)
        {
            this.mainWindow = mainWindow;
            InitializeComponent();
            Init();
        }

        /// <summary>
        /// Asks the device for both tables at startup; the lists stay empty until ParseData handles
        /// the replies. Exceptions from the request methods are not caught here.
        /// </summary>
        private void Init()
        {
            RequestTempTableRead();
            RequestPowerTableRead();
        }

        /// <summary>
        /// If the save dialog is cancelled, nothing is written and no message appears.
        /// </summary>
        private void BtnPowerFileSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveCsvFile(powerTableLists);
            }
            catch (Exception ex)
            {
                Console.Write(ex);
                MessageBox.Show("Error: File Save Failed (" + ex.Message + ")");
            }
        }

        private void BtnTempFileSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveCsvFile(tempTableLists);
            }
            catch (Exception ex)
            {
                Console.Write(ex);
                MessageBox.Show("Error: File Save Failed (" + ex.Message + ")");
            }
        }

        /// <summary>
        /// Values are zeroed in place, and Items.Refresh is needed because TableList raises no
        /// change notifications, so the view would not update otherwise.
        /// </summary>
        private void BtnPowerTableClear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ClearTable(powerTableLists);
                lvPower.Items.Refresh();
            }
            catch (Exception ex)
            {
                Console.Write(ex);
            }
        }

        private void BtnTempTableClear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ClearTable(tempTableLists);
                lvTemp.Items.Refresh();
            }
            catch (Exception ex)
            {
                Console.Write(ex);
            }
        }

        /// <summary>
        /// LoadCsvFile returns null when the dialog is cancelled, so the ?? keeps the current list.
        /// ItemsSource is rebound because a successful load replaces the field with a new list
        /// object. Loaded values are not clamped.
        /// </summary>
        private void BtnTempFileLoad_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                tempTableLists = LoadCsvFile() ?? tempTableLists;
                lvTemp.ItemsSource = tempTableLists;
            }
            catch (Exception ex)
            {
                Console.Write(ex);
                MessageBox.Show("Error: File Load Failed (" + ex.Message + ")");
            }
        }

        private void BtnPowerFileLoad_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                powerTableLists = LoadCsvFile() ?? powerTableLists;
                lvPower.ItemsSource = powerTableLists;
            }
            catch (Exception ex)
            {
                Console.Write(ex);
                MessageBox.Show("Error: File Load Failed (" + ex.Message + ")");
            }
        }

        /// <summary>
        /// Adds the typed offset to the selected temperature row and clamps the result to 0..5.
        /// Example: 4.5 + 1 gives 5.5, stored as 5; 2 + (-3) gives -1, stored as 0. A text that
        /// does not parse as a number throws, and the catch only logs it.
        /// </summary>
        private void BtnOffsetSet_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (txtTableOffset.Text == "")
                {
                    MessageBox.Show("Please check if the offset form is empty.");
                    return;
                }

                if (lvTemp.SelectedIndex == -1)
                {
                    MessageBox.Show("Please select the item that you want to adjust the offset.");
                    return;
                }

                double calOffset = tempTableLists[lvTemp.SelectedIndex].Value + double.Parse(txtTableOffset.Text);
                if (calOffset <= 0)
                {
                    tempTableLists[lvTemp.SelectedIndex].Value = 0;
                }
                else if (calOffset >= 5)
                {
                    tempTableLists[lvTemp.SelectedIndex].Value = 5;
                }
                else
                {
                    tempTableLists[lvTemp.SelectedIndex].Value = calOffset;
                }

                lvTemp.Items.Refresh();
            }
            catch (Exception ex)
            {
                Console.Write(ex);
            }
        }

        /// <summary>
        /// Maps the combo box index to the packet path byte. 0xff means the index is out of range,
        /// and callers check for it before sending.
        /// </summary>
        private byte GetTempTablePath(int index)
        {
            switch (index)
            {
                case 0:
                    return 0x01;
                case 1:
                    return 0x05;
                case 2:
                    return 0x02;
                case 3:
                    return 0x06;
                default:
                    return 0xff;
            }
        }

        private void BtnTempTableRead_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                RequestTempTableRead();
            }
            catch (Exception ex)
            {
                Console.Write(ex);
            }
        }

        /// <summary>
        /// Builds a read request: command 0x0a, subCommand 0x00, one-byte payload 0x01. The message
        /// box is shown before the throw, so the user sees the error even though callers only log
        /// exceptions.
        /// </summary>
        private void RequestTempTableRead()
        {
            byte path = GetTempTablePath(cboTempTableSelect.SelectedIndex);
            if (path == 0xff)
            {
                MessageBox.Show("Incorrect Temp Table Combobox Index : " + cboTempTableSelect.SelectedIndex);
                throw new Exception("Incorrect Temp Table Combobox Index : " + cboTempTableSelect.SelectedIndex);
            }

            Communication.TeltebexPacket teltebexPacket = new Communication.TeltebexPacket()
            {
                id = (byte)COMMUNICATION_ID.LIBRARY_PACKET,
                path = path,
                command = 0x0a,
                subCommand = 0x00,
                payload = new byte[1] { 0x01 }
            };

            mainWindow.SendData(teltebexPacket.Serialize());
            mainWindow.ControlTxLed();
        }

        /// <summary>
        /// Sends the current temperature rows as a write, one byte per row.
        /// </summary>
        private void BtnTempTableWrite_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<byte> payloads = new List<byte>();

                byte path = GetTempTablePath(cboTempTableSelect.SelectedIndex);
                if (path == 0xff)
                {
                    MessageBox.Show("Incorrect Temp Table Combobox Index : " + cboTempTableSelect.SelectedIndex);
                    throw new Exception("Incorrect Temp Table Combobox Index : " + cboTempTableSelect.SelectedIndex);
                }

                // Each value is doubled and truncated into a byte, the reverse of the halving in
                // CreateTable. Example: 2.5 becomes 5, while 2.3 becomes 4.6, truncated to 4,
                // which reads back as 2.0.
                foreach (var list in tempTableLists)
                {
                    payloads.Add((byte)(list.Value * 2));
                }

                Communication.TeltebexPacket teltebexPacket = new Communication.TeltebexPacket()
                {
                    id = (byte)COMMUNICATION_ID.LIBRARY_PACKET,
                    path = path,
                    command = 0x0b,
                    subCommand = 0x00,
                    payload = payloads.ToArray()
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
        /// Both power choices use path 0x00; GetPowerTableSubCommand tells them apart with
        /// subCommand 0x01 or 0x02. Callers reject the request if either helper returns 0xff.
        /// </summary>
        private byte GetPowerTablePath(int index)
        {
            switch (index)
            {
                case 0:
                case 1:
                    return 0x00;
                default:
                    return 0xff;
            }
        }

        private byte GetPowerTableSubCommand(int index)
        {
            switch (index)
            {
                case 0:
                    return 0x01;
                case 1:
                    return 0x02;
                default:
                    return 0xff;
            }
        }

        private void BtnPowerTableRead_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                RequestPowerTableRead();
            }
            catch (Exception ex)
            {
                Console.Write(ex);
            }
        }

        /// <summary>
        /// Same request layout as the temperature read, except that the subCommand selects which
        /// power table to read.
        /// </summary>
        private void RequestPowerTableRead()
        {
            byte path = GetPowerTablePath(cboPowerTableSelect.SelectedIndex);
            byte subCommand = GetPowerTableSubCommand(cboPowerTableSelect.SelectedIndex);
            if (path == 0xff || subCommand == 0xff)
            {
                MessageBox.Show("Incorrect Power Table Combobox Index : " + cboPowerTableSelect.SelectedIndex);
                throw new Exception("Incorrect Power Table Combobox Index : " + cboPowerTableSelect.SelectedIndex);
            }

            Communication.TeltebexPacket teltebexPacket = new Communication.TeltebexPacket()
            {
                id = (byte)COMMUNICATION_ID.LIBRARY_PACKET,
                path = path,
                command = 0x0a,
                subCommand = subCommand,
                payload = new byte[1] { 0x01 }
            };

            mainWindow.SendData(teltebexPacket.Serialize());
            mainWindow.ControlTxLed();
        }

        /// <summary>
        /// Sends the current power rows as a write, two bytes per row.
        /// </summary>
        private void BtnPowerTableWrite_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<byte> payloads = new List<byte>();

                byte path = GetPowerTablePath(cboPowerTableSelect.SelectedIndex);
                byte subCommand = GetPowerTableSubCommand(cboPowerTableSelect.SelectedIndex);
                if (path == 0xff || subCommand == 0xff)
                {
                    MessageBox.Show("Incorrect Power Table Combobox Index : " + cboPowerTableSelect.SelectedIndex);
                    throw new Exception("Incorrect Power Table Combobox Index : " + cboPowerTableSelect.SelectedIndex);
                }

                // Packs each value high byte first. Example: 1000 / 256 = 3.9, truncated to 3, and
                // 1000 % 256 = 232, giving 0x03 0xE8. Fractions are dropped, so 1000.7 gives the
                // same bytes. The 0..65535 clamp keeps both bytes in range.
                foreach (var list in powerTableLists)
                {
                    payloads.Add((byte)(list.Value / 256));
                    payloads.Add((byte)(list.Value % 256));
                }

                Communication.TeltebexPacket teltebexPacket = new Communication.TeltebexPacket()
                {
                    id = (byte)COMMUNICATION_ID.LIBRARY_PACKET,
                    path = path,
                    command = 0x0b,
                    subCommand = subCommand,
                    payload = payloads.ToArray()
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
        /// Clamps the typed value to 0..5 and stores it in the selected row. With no selection, the
        /// index -1 throws, and the catch only logs it.
        /// </summary>
        private void BtnTempTableValueSet_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                double value = double.Parse(txtTempTableValue.Text);
                if (value >= 5)
                {
                    tempTableLists[lvTemp.SelectedIndex].Value = 5;
                }
                else if (value <= 0)
                {
                    tempTableLists[lvTemp.SelectedIndex].Value = 0;
                }
                else
                {
                    tempTableLists[lvTemp.SelectedIndex].Value = value;
                }

                // With auto-descent on, the selection moves to the next row unless it is already
                // on the last one, so values can be entered row after row.
                if (chkTempTableAutoDescent.IsChecked.Value && lvTemp.SelectedIndex != (lvTemp.Items.Count - 1))
                {
                    lvTemp.SelectedIndex++;
                }

                lvTemp.Items.Refresh();
            }
            catch (Exception ex)
            {
                Console.Write(ex);
            }

        }

        /// <summary>
        /// Same flow as the temperature setter, but the range is 0..65535, which is the largest
        /// value the two-byte encoding can hold.
        /// </summary>
        private void BtnPowerTableValueSet_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                double value = double.Parse(txtPowerTableValue.Text);
                if (value >= 65535)
                {
                    powerTableLists[lvPower.SelectedIndex].Value = 65535;
                }
                else if (value <= 0)
                {
                    powerTableLists[lvPower.SelectedIndex].Value = 0;
                }
                else
                {
                    powerTableLists[lvPower.SelectedIndex].Value = value;
                }

                if (chkPowerTableAutoDescent.IsChecked.Value && lvPower.SelectedIndex != (lvPower.Items.Count - 1))
                {
                    lvPower.SelectedIndex++;
                }

                lvPower.Items.Refresh();

            }
            catch (Exception ex)
            {
                Console.Write(ex);
            }
        }

        /// <summary>
        /// Returns null when the dialog is cancelled, and otherwise one row per line, which can be
        /// an empty list for an empty file. Files are read as euc-kr text.
        /// </summary>
        private List<TableList> LoadCsvFile()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog()
            {
                Filter = "CSV Files (*.csv)|*.csv;"
            };

            List<TableList> tableLists = new List<TableList>();

            if (openFileDialog.ShowDialog() == true)
            {
                using (StreamReader streamReader =
                    new StreamReader(openFileDialog.FileName, Encoding.GetEncoding("euc-kr")))
                {
                    while (!streamReader.EndOfStream)
                    {
                        // Field 0 becomes the name and field 1 the value, and any further fields
                        // are ignored. A line without a comma throws an IndexOutOfRangeException,
                        // and a value that does not parse throws a FormatException. Both reach the
                        // load handler's message box.
                        string[] line = streamReader.ReadLine().Split(',');
                        tableLists.Add(new TableList()
                        {
                            Name = line[0],
                            Value = double.Parse(line[1])
                        });
                    }
                }
            }
            else
            {
                return null;
            }

            return tableLists;
        }

        /// <summary>
        /// Writes one Name,Value line per row, the same layout LoadCsvFile reads back. Cancelling
        /// the dialog writes nothing.
        /// </summary>
        private void SaveCsvFile(List<TableList> tableLists)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog()
            {
                Filter = "CSV Files (*.csv)|*.csv;"
            };

            if (saveFileDialog.ShowDialog() == true)
            {
                using (StreamWriter outputFile = new StreamWriter(saveFileDialog.FileName))
                {
                    for (int i = 0; i < tableLists.Count; i++)
                    {
                        outputFile.WriteLine("{0},{1}", tableLists[i].Name, tableLists[i].Value.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Only Value is reset; names and the row count stay as they are.
        /// </summary>
        private void ClearTable(List<TableList> tableLists)
        {
            foreach (var list in tableLists)
            {
                list.Value = 0;
            }
        }

        /// <summary>
        /// Routes a reply by its subCommand: 0x00 is the temperature table, and 0x01 and 0x02 both
        /// fill the single power list. Any other subCommand is ignored. The model name read from
        /// mainWindow decides where the row labels start.
        /// </summary>
        public void ParseData(Communication.TeltebexPacket teltebexPacket)
        {
            switch (teltebexPacket.subCommand)
            {
                case 0x00:
                    CreateTable(0x00, tempTableLists, teltebexPacket.payload, mainWindow.GetModelName());
                    lvTemp.ItemsSource = tempTableLists;
                    // CreateTable changes the already-bound list in place, so a refresh is needed
                    // for the view to show the new rows.
                    lvTemp.Items.Refresh();
                    break;
                case 0x01:
                case 0x02:
                    CreateTable(0x01, powerTableLists, teltebexPacket.payload, mainWindow.GetModelName());
                    lvPower.ItemsSource = powerTableLists;
                    lvPower.Items.Refresh();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Clears tableLists and rebuilds it from the payload. tableType 0x00 uses one byte per row
        /// and 0x01 uses two bytes per row. model 0x03 shifts the label start.
        /// </summary>
        private void CreateTable(byte tableType, List<TableList> tableLists, byte[] datas, byte model)
        {
            switch (tableType)      //temp, power
            {
                case 0x00:
                    {
                        sbyte index;
                        if (model == 0x03)
                        {
                            index = -10;
                        }
                        else
                        {
                            index = -30;
                        }
                        tableLists.Clear();
                        // Each byte is halved and labelled as a 5-wide band. Example, for a model
                        // other than 0x03: i = 2 gives the label "-20 ~ -15", and byte 7 gives the
                        // value 3.5.
                        for (int i = 0; i < datas.Length; i++)
                        {
                            tableLists.Add(new TableList()
                            {
                                Name = (index + (i * 5)).ToString() + " ~ " + (index + (i * 5) + 5).ToString(),
                                Value = datas[i] / 2d,
                            });
                        }
                    }
                    break;
                case 0x01:
                    {
                        sbyte index;
                        if (model == 0x03)
                        {
                            index = -10;
                        }
                        else
                        {
                            index = 0;
                        }
                        tableLists.Clear();
                        // Each pair of bytes is read high byte first and labelled with the start
                        // value plus the row number. Example, for a model other than 0x03: bytes
                        // 0x01 0x2C at i = 4 give the label "2" and the value 300. An odd-length
                        // payload throws on the last read, after the list has already been
                        // cleared.
                        for (int i = 0; i < datas.Length; i += 2)
                        {
                            tableLists.Add(new TableList()
                            {
                                Name = (index + (i / 2)).ToString(),
                                Value = (datas[i] * 256) + datas[i + 1],
                            });
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// A plain row with no change notification, which is why every edit is followed by
        /// Items.Refresh.
        /// </summary>
        public class TableList
        {
            public string Name { get; set; }
            public double Value { get; set; }
        }

        /// <summary>
        /// Copies the selected value into the textbox only when auto-descent is off, so with
        /// auto-descent on the typed value stays in place for the next row. The check is IsChecked
        /// == false, so an indeterminate checkbox does not count as off.
        /// </summary>
        private void LvTemp_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (chkTempTableAutoDescent.IsChecked == false && lvTemp.SelectedIndex != -1)
                {
                    txtTempTableValue.Text = tempTableLists[lvTemp.SelectedIndex].Value.ToString();
                }
            }
            catch (Exception ex)
            {
                Console.Write(ex);
            }

        }

        private void LvPower_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (chkPowerTableAutoDescent.IsChecked == false && lvPower.SelectedIndex != -1)
                {
                    txtPowerTableValue.Text = powerTableLists[lvPower.SelectedIndex].Value.ToString();
                }
            }
            catch (Exception ex)
            {
                Console.Write(ex);
            }
        }

        /// <summary>
        /// Changing the table choice sends a new read, and the list refreshes only when ParseData
        /// receives the reply.
        /// </summary>
        private void CboTempTableSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                RequestTempTableRead();
            }
            catch (Exception ex)
            {
                Console.Write(ex);
            }
        }

        private void CboPowerTableSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                RequestPowerTableRead();
            }
            catch (Exception ex)
            {
                Console.Write(ex);
            }
        }
    }
}
