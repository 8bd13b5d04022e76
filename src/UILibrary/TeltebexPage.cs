using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Communication;
using Communication.IR1;
using Xceed.Wpf.Toolkit;

namespace UILibrary.Teltebex
{
    /// <summary>
    /// A status page: its registered controls send SET frames in Control mode.
    /// </summary>
    public class TeltebexPage : Page
    {
        /// <summary>The set command of the Sub page's settings.</summary>
        public const byte SUB_SET_COMMAND = 0x09;

        public TeltebexMainWindow mainWindow;

        /// <summary>
        /// Keyed by the control instance. A control not registered here sends nothing.
        /// </summary>
        private readonly Dictionary<object, Setting> settings = new Dictionary<object, Setting>();

        /// <summary>
        /// What a registered control sends.
        /// </summary>
        private class Setting
        {
            public byte subCommand;
            public byte path;
            public NumericFunction function;
            public int length;
            public int multiply;
            public bool signed;
        }

        /// <summary>
        /// Switches the registered controls between editable and read-only.
        /// </summary>
        /// <param name="flag">if set to <c>true</c> the controls are editable.</param>
        public virtual void EnableCtrl(bool flag)
        {
            foreach (object control in settings.Keys)
            {
                string style;

                if (control is DecimalUpDown)
                {
                    style = flag ? "decimalUpDownDefault" : "decimalUpDownReadOnly";
                }
                else
                {
                    // Every registered control that is not a DecimalUpDown gets the toggle style,
                    // since only DecimalUpDown and ToggleButton can be registered.
                    style = flag ? "toggleButtonServiceBand" : "toggleBandReadOnly";
                }

                ((FrameworkElement)control).Style = Application.Current.Resources[style] as Style;
            }
        }

        /// <summary>
        /// Registers a Main page numeric setting.
        /// </summary>
        protected void AddDictionary(DecimalUpDown control, MSG_ID msgId, NumericFunction function, PATH_ID pathId, byte length, int multiply = 1, bool signed = false)
        {
            AddDictionary(control, (byte)msgId, function, (byte)pathId, length, multiply, signed);
        }

        /// <summary>
        /// Registers a Main page on/off setting.
        /// </summary>
        protected void AddDictionary(ToggleButton control, MSG_ID msgId, PATH_ID pathId = PATH_ID.None)
        {
            AddDictionary(control, (byte)msgId, (byte)pathId);
        }

        /// <summary>
        /// Registers a numeric setting sent with this subCommand and path.
        /// </summary>
        protected void AddDictionary(DecimalUpDown control, byte subCommand, NumericFunction function, byte path, byte length, int multiply, bool signed)
        {
            // Indexer assignment, so a second registration of the same control replaces the first.
            settings[control] = new Setting
            {
                subCommand = subCommand,
                path = path,
                function = function,
                length = length,
                multiply = multiply,
                signed = signed,
            };
        }

        /// <summary>
        /// Registers an on/off setting sent with this subCommand and path.
        /// </summary>
        protected void AddDictionary(ToggleButton control, byte subCommand, byte path)
        {
            // No encoder: toggles go only through the Tb_ handlers, whose payload is a fixed 1 or
            // 0.
            settings[control] = new Setting { subCommand = subCommand, path = path };
        }

        /// <summary>
        /// Sends a Main page numeric setting when Up or Down steps it.
        /// </summary>
        protected void NumericValueChangedMain(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // ValueChanged also fires when code sets the value, as status replies do. Send drops
            // it unless isControl is set.
            SendNumeric(sender, (byte)PACKET_COMMAND.SET);
        }

        /// <summary>
        /// Sends a Main page numeric setting on Enter.
        /// </summary>
        protected void NumericKeyUpMain(object sender, KeyEventArgs e)
        {
            // Only Enter sends typed text. Other key releases while typing send nothing.
            if (e.Key == Key.Enter)
            {
                SendNumeric(sender, (byte)PACKET_COMMAND.SET);
            }
        }

        /// <summary>
        /// Sends a Main page setting on (1).
        /// </summary>
        protected void Tb_Checked_Main(object sender, RoutedEventArgs e)
        {
            Send(sender, (byte)PACKET_COMMAND.SET, setting => new byte[] { 1 });
        }

        /// <summary>
        /// Sends a Main page setting off (0).
        /// </summary>
        protected void Tb_Unchecked_Main(object sender, RoutedEventArgs e)
        {
            Send(sender, (byte)PACKET_COMMAND.SET, setting => new byte[] { 0 });
        }

        /// <summary>
        /// Sends a Sub page numeric setting when Up or Down steps it.
        /// </summary>
        protected void NumericValueChangedSub(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            SendNumeric(sender, SUB_SET_COMMAND);
        }

        /// <summary>
        /// Sends a Sub page numeric setting on Enter.
        /// </summary>
        protected void NumericKeyUpSub(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                SendNumeric(sender, SUB_SET_COMMAND);
            }
        }

        /// <summary>
        /// Sends a Sub page setting on (1).
        /// </summary>
        protected void Tb_Checked_Sub(object sender, RoutedEventArgs e)
        {
            Send(sender, SUB_SET_COMMAND, setting => new byte[] { 1 });
        }

        /// <summary>
        /// Sends a Sub page setting off (0).
        /// </summary>
        protected void Tb_Unchecked_Sub(object sender, RoutedEventArgs e)
        {
            Send(sender, SUB_SET_COMMAND, setting => new byte[] { 0 });
        }

        private void SendNumeric(object sender, byte command)
        {
            // The text is parsed inside Send's try and after its mode check, so Status mode never
            // parses it. Empty or malformed text ends in the "Set Failed" box. decimal.Parse
            // follows the current culture's number format.
            Send(sender, command, setting => setting.function(decimal.Parse(((DecimalUpDown)sender).Text), setting.length, setting.multiply, setting.signed));
        }

        /// <summary>
        /// Sends a registered control's setting; nothing in Status mode, where status replies set the same controls.
        /// </summary>
        private void Send(object sender, byte command, Func<Setting, byte[]> getPayload)
        {
            try
            {
                Setting setting;

                // The mode check comes first, and an unregistered sender returns silently.
                if (!mainWindow.isControl || !settings.TryGetValue(sender, out setting))
                {
                    return;
                }

                // Path and subCommand come from the registration and the command from the handler:
                // PACKET_COMMAND.SET for Main pages, SUB_SET_COMMAND for Sub pages.
                TeltebexPacket packet = new TeltebexPacket()
                {
                    id = (byte)COMMUNICATION_ID.LIBRARY_PACKET,
                    path = setting.path,
                    command = command,
                    subCommand = setting.subCommand,
                    payload = getPayload(setting),
                };
                mainWindow.SendData(packet.Serialize());
                mainWindow.ControlTxLed();
            }
            catch (Exception ex)
            {
                Console.Write(ex);
                MessageBox.Show("Error: Set Failed (" + ex.Message + ")");
            }
        }
    }
}
