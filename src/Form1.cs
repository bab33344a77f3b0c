/*
 * Drives a remote unit over a serial port from one window: the user picks and opens a port, then
 * downloads the log, reads or writes the pairing settings (serial number, PIN, 16-hex-digit MAC)
 * and reads or writes the setup parameter block shown in a grid or kept in a file. Button handlers
 * only send requests; timer1_Tick polls UsbCdc for a new reply, hands it to
 * Com_command.recv_process and passes the packet type to RecvReaction. Grid row i, ParaValeus[i]
 * and setup_fields[i] are matched by index, so all three must list the parameters in the same
 * order.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;

namespace eddyRemoApp1
{
    /// <summary>
    /// Main window: creates the port, protocol, log, setup-file and mode classes once and joins
    /// them. Each reply from the unit is taken from UsbCdc by timer1 and handed to Com_command.
    /// </summary>
    public partial class Form1 : Form
    {
        /// <summary>
        /// Each helper is created once with the form and shared by every handler; usbcdc.sendbuf is
        /// passed by ref to each make_send_ builder, and the builder's result goes to Send.
        /// </summary>
        internal UsbCdc usbcdc = new UsbCdc();
        internal Com_command com = new Com_command();
        internal LogOutput logout = new LogOutput();
        internal SetupFileAccess setupfile = new SetupFileAccess();
        internal ModeChg modechg = new ModeChg();

        /// <summary>
        /// timer1 ticks every 10 ms, so the port is looked for about once a second.
        /// </summary>
        const int usbcheck_ticks = 100;
        /// <summary>
        /// Counts ticks since the last port check and is reset to 0 once it reaches usbcheck_ticks.
        /// </summary>
        int usbcheck_count;
        /// <summary>
        /// Set while LogOutput writes the downloaded records; its output_flg turns false when done.
        /// </summary>
        bool log_saving;

        /// <summary>
        /// ParaValeus[i] is the i-th field of Setup_t (GetFields keeps the declaration order);
        /// sum_adj and sum_all follow the 72 parameters and are left out.
        /// </summary>
        static readonly FieldInfo[] setup_fields = typeof(SetupFormat.Setup_t).GetFields();
        /// <summary>
        /// Column_value, the third column of name, comment, value and unit, and the only one the
        /// user can edit.
        /// </summary>
        const int grid_value_col = 2;

        public Form1()
        {
            InitializeComponent();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // SetMode must run before mode_Maker is read, so the setup group appears only in maker
            // mode.
            modechg.SetMode();
            groupBox_setup.Visible = modechg.mode_Maker;
            // Adds one row per parameter, so ParaToGrid and GridToPara can index Rows[i] directly.
            for (int i = 0; i < setupfile.ParaNamesLen; i++)
            {
                dataGridView_setup.Rows.Add(setupfile.ParaNames[i], setupfile.ParaComment[i], setupfile.ParaValeus[i], setupfile.ParaUnit[i]);
            }
            PortListUpdate();
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (usbcdc.IsConnected == 1)
            {
                PortClose();
            }
        }

        private void PortListUpdate()
        {
            // The previous choice is restored by value; if that port is gone, SelectedIndex is -1
            // and the first port is chosen instead.
            object selected = comboBox_port.SelectedItem;
            comboBox_port.Items.Clear();
            string[] ports = usbcdc.Usb_Port_Check();
            if (ports != null)
            {
                comboBox_port.Items.AddRange(ports);
                comboBox_port.SelectedItem = selected;
                if (comboBox_port.SelectedIndex < 0)
                {
                    comboBox_port.SelectedIndex = 0;
                }
            }
        }

        private void comboBox_port_DropDown(object sender, EventArgs e)
        {
            PortListUpdate();
        }

        private void button_connect_Click(object sender, EventArgs e)
        {
            if (comboBox_port.SelectedItem == null)
            {
                label_status.Text = "ポートがありません";
                return;
            }
            usbcdc.ComPort = comboBox_port.SelectedItem.ToString();
            // When PortOpen returns false the controls stay in the disconnected state.
            if (usbcdc.PortOpen())
            {
                usbcdc.IsConnected = 1;
                SetConnectState(true);
                label_status.Text = "";
            }
        }

        private void button_disconnect_Click(object sender, EventArgs e)
        {
            PortClose();
        }

        private void PortClose()
        {
            usbcdc.Disconnect();
            usbcdc.IsConnected = 0;
            SetConnectState(false);
        }

        private void SetConnectState(bool connected)
        {
            // For example, port COM3 shows "COM3 接続中".
            label_connect.Text = connected ? usbcdc.ComPort + " 接続中" : "未接続";
            comboBox_port.Enabled = !connected;
            button_connect.Enabled = !connected;
            button_disconnect.Enabled = connected;
            button_logget.Enabled = connected;
            button_setting_read.Enabled = connected;
            button_setting_write.Enabled = connected;
            button_setup_read.Enabled = connected;
            button_setup_write.Enabled = connected;
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // Checked before the connection test, so the saved-count message still appears after a
            // disconnect.
            if (log_saving && !logout.output_flg)
            {
                log_saving = false;
                label_status.Text = com.record_index.ToString() + "件のログを保存しました";
            }
            if (usbcdc.IsConnected == 0)
            {
                return;
            }
            // A changed recvnum marks a new reply; only recv_comlen bytes are copied, and
            // pre_recvnum is updated so the same reply is not decoded again on the next tick.
            if (usbcdc.recvnum != usbcdc.pre_recvnum)
            {
                Array.Copy(usbcdc.recv_combuf, com.recvbuf, usbcdc.recv_comlen);
                com.com_recvlen = usbcdc.recv_comlen;
                usbcdc.pre_recvnum = usbcdc.recvnum;
                RecvReaction(com.recv_process());
            }
            // Every 100 ticks (about 1 s) the open port is looked for; if it has gone, the
            // connection is closed as though Disconnect had been pressed.
            if (++usbcheck_count >= usbcheck_ticks)
            {
                usbcheck_count = 0;
                if (!usbcdc.IsUsbOn(usbcdc.ComPort))
                {
                    PortClose();
                    label_status.Text = "ポートが見つかりません";
                }
            }
        }

        /// <summary>
        /// Types not listed here are ignored. The log arrives one packet per request: each
        /// packet_log is answered with a continue request, a sum_ng with a retry of the same
        /// packet, until packet_logend.
        /// </summary>
        private void RecvReaction(int type)
        {
            switch (type)
            {
                case (int)Com_command.recv_pkt_t.packet_log:
                    label_status.Text = "ログ受信中 " + com.pknum.ToString();
                    usbcdc.Send(com.make_send_logcontinuecom(ref usbcdc.sendbuf));
                    break;
                case (int)Com_command.recv_pkt_t.sum_ng:
                    usbcdc.Send(com.make_send_logretrycom(ref usbcdc.sendbuf));
                    break;
                case (int)Com_command.recv_pkt_t.packet_logend:
                    // Records are sorted before being handed to LogOutput, and output_flg is set
                    // only after all record_index records are buffered; log_saving lets
                    // timer1_Tick report when output_flg turns false.
                    com.Sort_RecordBuffer();
                    for (int i = 0; i < com.record_index; i++)
                    {
                        logout.SetDataToBuffer(com.record_buf[i].datastr, (int)Com_command.recbuf_t.num);
                    }
                    log_saving = true;
                    logout.output_flg = true;
                    break;
                case (int)Com_command.recv_pkt_t.packet_setting_read:
                    textBox_serno.Text = com.setting_read.serno.ToString();
                    textBox_pin.Text = com.setting_read.pincode.ToString();
                    // Gives 16 uppercase hex digits, mac0 first; bytes 01,23,45,67,89,AB,CD,EF
                    // give "0123456789ABCDEF", the form button_setting_write_Click accepts.
                    textBox_mac.Text = string.Format("{0:X2}{1:X2}{2:X2}{3:X2}{4:X2}{5:X2}{6:X2}{7:X2}",
                        com.setting_read.mac0, com.setting_read.mac1, com.setting_read.mac2, com.setting_read.mac3,
                        com.setting_read.mac4, com.setting_read.mac5, com.setting_read.mac6, com.setting_read.mac7);
                    label_status.Text = "通信設定を読み込みました";
                    break;
                case (int)Com_command.recv_pkt_t.packet_setting_response:
                    label_status.Text = com.setting_response_result ? "通信設定の書込が受理されました" : "通信設定の書込が受理されませんでした";
                    break;
                case (int)Com_command.recv_pkt_t.setup_read:
                    // The struct is boxed so FieldInfo.GetValue reads one copy; the unchecked cast
                    // turns a UInt32 above int.MaxValue negative, e.g. 0xFFFFFFFF becomes -1.
                    object box = com.gSetupF.setupp;
                    for (int i = 0; i < setupfile.ParaNamesLen; i++)
                    {
                        setupfile.ParaValeus[i] = unchecked((int)Convert.ToInt64(setup_fields[i].GetValue(box)));
                    }
                    ParaToGrid();
                    label_status.Text = "設定パラメータを本体から読み込みました";
                    break;
                case (int)Com_command.recv_pkt_t.setup_writecomp:
                    label_status.Text = com.setup_response_result ? "設定パラメータの書込が受理されました" : "設定パラメータの書込が受理されませんでした";
                    break;
            }
        }

        private void button_logget_Click(object sender, EventArgs e)
        {
            com.Init();
            usbcdc.BufferReset();
            usbcdc.Send(com.make_send_logreqcom(ref usbcdc.sendbuf));
            label_status.Text = "ログ受信中";
        }

        private void button_setting_read_Click(object sender, EventArgs e)
        {
            usbcdc.Send(com.make_send_setting_read(ref usbcdc.sendbuf));
        }

        private void button_setting_write_Click(object sender, EventArgs e)
        {
            int serno;
            int pincode;
            ulong macaddr;
            // Each check stops at the first bad field, names it in the status line and sends
            // nothing. The serial number must fit 16 bits.
            if (!int.TryParse(textBox_serno.Text, out serno) || serno < 0 || serno > 65535)
            {
                label_status.Text = "製造番号は0～65535の数値で入力してください";
                return;
            }
            if (!int.TryParse(textBox_pin.Text, out pincode) || pincode < 0 || pincode > 9999)
            {
                label_status.Text = "PINコードは0～9999の数値で入力してください";
                return;
            }
            // Exactly 16 characters, all hex digits: AllowHexSpecifier takes no "0x" prefix or
            // sign, and 16 hex digits always fit a ulong.
            if (textBox_mac.Text.Length != 16 || !ulong.TryParse(textBox_mac.Text, NumberStyles.AllowHexSpecifier, null, out macaddr))
            {
                label_status.Text = "MACアドレスは16桁の16進数で入力してください";
                return;
            }
            usbcdc.Send(com.make_send_setting(ref usbcdc.sendbuf, serno, pincode, macaddr));
        }

        private void ParaToGrid()
        {
            for (int i = 0; i < setupfile.ParaNamesLen; i++)
            {
                // Values go in as int; after a user edit a cell may hold a string, which is why
                // GridToPara reads through Convert.ToString.
                dataGridView_setup.Rows[i].Cells[grid_value_col].Value = setupfile.ParaValeus[i];
            }
        }

        /// <summary>
        /// Takes the grid's values into ParaValeus; false, with the parameter named in the status
        /// line, when one is not a number.
        /// </summary>
        private bool GridToPara()
        {
            for (int i = 0; i < setupfile.ParaNamesLen; i++)
            {
                // Stops at the first bad row; ParaValeus entries before it have already been
                // replaced, and later ones keep their old values.
                if (!int.TryParse(Convert.ToString(dataGridView_setup.Rows[i].Cells[grid_value_col].Value), out setupfile.ParaValeus[i]))
                {
                    label_status.Text = setupfile.ParaNames[i] + " の設定値が数値ではありません";
                    return false;
                }
            }
            return true;
        }

        private void button_setup_read_Click(object sender, EventArgs e)
        {
            usbcdc.Send(com.make_send_setup_read(ref usbcdc.sendbuf));
        }

        private void button_setup_write_Click(object sender, EventArgs e)
        {
            if (!GridToPara())
            {
                return;
            }
            // Each value is written into a boxed copy, as UInt32 where the field is UInt32 (so -1
            // becomes 4294967295, the reverse of the read), else as int; the copy must be assigned
            // back because setupp is a struct.
            object box = com.gSetupF.setupp;
            for (int i = 0; i < setupfile.ParaNamesLen; i++)
            {
                int val = setupfile.ParaValeus[i];
                setup_fields[i].SetValue(box, setup_fields[i].FieldType == typeof(UInt32) ? (object)(UInt32)val : val);
            }
            com.gSetupF.setupp = (SetupFormat.Setup_t)box;
            usbcdc.Send(com.make_send_setup_write(ref usbcdc.sendbuf));
        }

        private void button_file_save_Click(object sender, EventArgs e)
        {
            // Nothing is saved when any grid value is not a number, so the file gets the values
            // the grid shows.
            if (!GridToPara())
            {
                return;
            }
            setupfile.WriteSetup(textBox_filename.Text);
            label_status.Text = "設定ファイルを保存しました";
        }

        private void button_file_load_Click(object sender, EventArgs e)
        {
            // On success the loaded ParaValeus are shown in the grid; a false result is reported
            // as a missing file.
            if (setupfile.ReadSetup(textBox_filename.Text))
            {
                ParaToGrid();
                label_status.Text = "設定ファイルを読み込みました";
            }
            else
            {
                label_status.Text = textBox_filename.Text + " がありません";
            }
        }
    }
}
