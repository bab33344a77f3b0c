/*
 * Drives the shared window against the unit process: connecting, losing the unit, downloading the
 * log to CSV, and writing and reading communication settings and the 72 setup parameters to the
 * unit and to a file. Actions run on the form's thread, then the status label is polled for the
 * expected message. Private fields are read by reflection.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Threading;
using Xunit;

namespace eddyRemoApp1.Tests
{
    /// <summary>
    /// The program's jobs, through its window, against the unit stand-in.
    /// </summary>
    [Collection("window")]
    public class WindowTests
    {
        readonly WindowFixture w;
        Form1 f { get { return w.Form; } }

        /// <summary>
        /// xUnit makes a new instance for each test, so this reconnects if an earlier test left the
        /// window disconnected.
        /// </summary>
        public WindowTests(WindowFixture w)
        {
            this.w = w;
            if (w.Ui(() => f.usbcdc.IsConnected) == 0)
            {
                w.Connect();
            }
        }

        string Status()
        {
            return w.Ui(() => f.label_status.Text);
        }

        bool PortOpen()
        {
            object port = typeof(UsbCdc).GetField("SPort", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f.usbcdc);
            return ((SerialPort)port).IsOpen;
        }

        [Fact]
        public void PortListConnectAndDisconnect()
        {
            Assert.Contains(WindowFixture.Com, w.Ui(() => f.comboBox_port.Items.Cast<string>().ToArray()));
            Assert.True(PortOpen());
            Assert.Equal(WindowFixture.Com + " 接続中", w.Ui(() => f.label_connect.Text));

            // Ui waits for the click handler, so the port is already closed when checked.
            w.Ui(() => f.button_disconnect.PerformClick());
            Assert.False(PortOpen());
            Assert.Equal(0, f.usbcdc.IsConnected);
            Assert.Equal("未接続", w.Ui(() => f.label_connect.Text));
        }

        [Fact]
        public void UnitGoneDisconnectsAndStopsReceiving()
        {
            // The program must notice the lost unit on its own. The finally block restarts the
            // unit so the next constructor can reconnect.
            w.StopUnit();
            try
            {
                Assert.True(w.WaitUi(() => f.label_connect.Text == "未接続"));
                Assert.Equal("ポートが見つかりません", Status());
                Assert.False(PortOpen());
                Thread receiver = (Thread)typeof(UsbCdc).GetField("recvThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f.usbcdc);
                Assert.True(receiver.Join(2000));
            }
            finally
            {
                w.StartUnit();
            }
        }

        [Fact]
        public void LogDownloadWritesOneCsvRowPerEvent()
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "eddyLog");
            // Files already in ~/eddyLog are noted, so the check can require exactly one new CSV.
            string[] before = Directory.GetFiles(dir);
            w.Ui(() => f.button_logget.PerformClick());
            // Up to 20 s is allowed: the unit sends its last log packet once with a wrong check
            // byte, so five records need the retry path.
            Assert.True(w.WaitUi(() => f.label_status.Text == "5件のログを保存しました", 20000), Status());

            string csv = Directory.GetFiles(dir).Except(before).Single();
            // The regex expects a forward slash before the name, as in Unix paths.
            Assert.Matches(@"/\d{8}_\d{6}_eddy_log\.csv$", csv);
            // There is one header, then one row per event in log order. The final empty string
            // means the file ends with an empty line.
            Assert.Equal(new[] {
                "項目値,年月日,時分秒,GPS緯度,GPS経度,幹径(cm),高さ(m),バッテリ電圧(V),エラーコード,動作情報",
                "1,2026/5/12,9:30:15,,,25.3,,12.5,,,",
                "2,2026/5/12,9:31:2,35°41.1201N,139°45.3302E,25.3,1.500,,,,",
                "3,2026/5/12,9:33:40,,,18.0,-0.500,,,,",
                "1,2026/5/12,9:35:5,,,,,11.9,24,,",
                "1,2026/5/12,9:40:0,,,,,12,,3,",
                "" }, File.ReadAllLines(csv));

            // The unit still answers after the download.
            w.Ui(() => f.button_setting_read.PerformClick());
            Assert.True(w.WaitUi(() => f.label_status.Text == "通信設定を読み込みました"), Status());
        }

        [Fact]
        public void SettingsWriteThenReadBack()
        {
            w.Ui(() =>
            {
                f.textBox_serno.Text = "1234";
                f.textBox_pin.Text = "5678";
                f.textBox_mac.Text = "0013A20040A1B2C3";
                f.button_setting_write.PerformClick();
            });
            Assert.True(w.WaitUi(() => f.label_status.Text == "通信設定の書込が受理されました"), Status());

            // The boxes are emptied so only the unit's reply can refill them. The MAC is waited
            // on, then the other two are checked.
            w.Ui(() =>
            {
                f.textBox_serno.Text = f.textBox_pin.Text = f.textBox_mac.Text = "";
                f.button_setting_read.PerformClick();
            });
            Assert.True(w.WaitUi(() => f.textBox_mac.Text == "0013A20040A1B2C3"), Status());
            Assert.Equal("1234", w.Ui(() => f.textBox_serno.Text));
            Assert.Equal("5678", w.Ui(() => f.textBox_pin.Text));
        }

        [Fact]
        public void SettingsBadBoxSendsNothingAndRefusalShows()
        {
            w.Ui(() =>
            {
                // Cleared first, so a later true could only come from a reply to this click.
                f.com.setting_response_flg = false;
                f.textBox_serno.Text = "1";
                f.textBox_pin.Text = "abc";
                f.textBox_mac.Text = "0013A20040A1B2C3";
                f.button_setting_write.PerformClick();
            });
            // The flag staying false after half a second shows nothing was sent for the bad PIN.
            Thread.Sleep(500);
            Assert.False(f.com.setting_response_flg);
            Assert.Equal("PINコードは0～9999の数値で入力してください", Status());

            // The unit answers 0 to a write whose check byte is wrong.
            w.Ui(() =>
            {
                int len = f.com.make_send_setting(ref f.usbcdc.sendbuf, 1, 2, 3);
                // XOR with 0xFF always changes the check byte.
                f.usbcdc.sendbuf[len - 1] ^= 0xff;
                f.usbcdc.Send(len);
            });
            Assert.True(w.WaitUi(() => f.label_status.Text == "通信設定の書込が受理されませんでした"), Status());
        }

        /// <summary>
        /// Column 2 holds the value of each of the 72 rows, written as text.
        /// </summary>
        void FillGrid(Func<int, int> value)
        {
            w.Ui(() =>
            {
                for (int i = 0; i < 72; i++)
                {
                    f.dataGridView_setup.Rows[i].Cells[2].Value = value(i).ToString();
                }
            });
        }

        int[] Grid()
        {
            return w.Ui(() => Enumerable.Range(0, 72).Select(i => int.Parse(Convert.ToString(f.dataGridView_setup.Rows[i].Cells[2].Value))).ToArray());
        }

        [Fact]
        public void SetupGroupHiddenWithoutModeFile()
        {
            Assert.False(File.Exists("eV.txt"));
            Assert.True(w.Ui(() => f.Visible));
            Assert.False(w.Ui(() => f.groupBox_setup.Visible));
        }

        [Fact]
        public void SetupWriteToUnitThenReadBack()
        {
            // PRS_POS_UPR (34) and WHL_POS_LOR (58) go as 3-byte fields and may be negative.
            Func<int, int> value = i => i == 34 || i == 58 ? -1000 * i : 7 * i + 1;
            // Each row's comment and unit describe its own key.
            Assert.Equal(new object[] { "PRS_DUTYMAX", "押付Duty上限", "0.1%" }, w.Ui(() => new[] { 0, 1, 3 }.Select(c => f.dataGridView_setup.Rows[20].Cells[c].Value).ToArray()));
            FillGrid(value);
            w.Handler("button_setup_write_Click");
            Assert.True(w.WaitUi(() => f.label_status.Text == "設定パラメータの書込が受理されました"), Status());

            // The grid is zeroed first, so every matching value, -34000 and -58000 included, must
            // come from the unit.
            FillGrid(i => 0);
            w.Handler("button_setup_read_Click");
            Assert.True(w.WaitUi(() => f.label_status.Text == "設定パラメータを本体から読み込みました"), Status());
            Assert.Equal(Enumerable.Range(0, 72).Select(value), Grid());
        }

        [Fact]
        public void SetupSaveToFileThenLoad()
        {
            FillGrid(i => 3 * i - 100);
            w.Ui(() => f.textBox_filename.Text = "eddytest.ini");
            w.Handler("button_file_save_Click");
            string home = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // The saved file gets a prefix before _eddytest.ini in the home folder, so the newest
            // match is taken.
            string saved = Directory.GetFiles(home, "*_eddytest.ini").OrderBy(File.GetLastWriteTime).Last();

            FillGrid(i => 0);
            w.Ui(() => f.textBox_filename.Text = Path.GetFileName(saved));
            w.Handler("button_file_load_Click");
            // Deleted before the checks, so a failing check leaves no file behind.
            File.Delete(saved);
            Assert.Equal("設定ファイルを読み込みました", Status());
            Assert.Equal(Enumerable.Range(0, 72).Select(i => 3 * i - 100), Grid());
        }

        [Fact]
        public void SetupLoadOfMissingFileKeepsGrid()
        {
            FillGrid(i => i);
            w.Ui(() => f.textBox_filename.Text = "no_such_setup.ini");
            w.Handler("button_file_load_Click");
            Assert.Equal("no_such_setup.ini がありません", Status());
            Assert.Equal(Enumerable.Range(0, 72), Grid());
        }
    }
}
