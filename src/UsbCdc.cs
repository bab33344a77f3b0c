/*
 * Talks to a device over a serial COM port. Ports are listed through the WMI Win32_SerialPort
 * class, opened at 9600 baud 8N1, and polled by a background thread. That thread drains every
 * available byte into a framing step. The framing step waits for a header byte, reads the packet
 * length from the second byte, and copies each finished packet into recv_combuf while bumping
 * recvnum. Callers set ComPort, call PortOpen, fill sendbuf and call Send, and finish with
 * Disconnect.
 */
using System.Collections;
using System.IO;
using System.IO.Ports;
using System.Management;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace eddyRemoApp1 {
    public class UsbCdc {
        public string ComPort;
        public int IsConnected;
        SerialPort SPort;
        const int baudrate = 9600;
        /// <summary>
        /// With a zero read timeout, SerialPort.Read throws TimeoutException instead of waiting
        /// when no byte is ready, and Read relies on its catch for that case.
        /// </summary>
        const int readtimeout_ms = 0;
        const int writetimeout_ms = 10;
        const int recv_event_bytenum = 1;

        public byte[] sendbuf;
        public byte[] recvbuf;
        /// <summary>
        /// Counts completed packets; Reset zeroes it together with pre_recvnum.
        /// </summary>
        public uint recvnum;
        public uint pre_recvnum;
        const int buflen = 2048;
        Thread recvThread;

        public UsbCdc() {
            SPort = new SerialPort();
            sendbuf = new byte[buflen];
            recvbuf = new byte[buflen];
            rcvtemp = new byte[buflen];
            recv_combuf = new byte[buflen];
            this.recvnum = 0;
            recvpos = 0;
            this.pre_recvnum = 0;
        }
        const int post_openclose_msec = 200;

        ~UsbCdc() {
        }

        public void Disconnect() {
            try {
                // Pending input is discarded before closing, and counters are reset only after the
                // receive thread is stopped. A port that is gone can't discard or may fail to close;
                // the receive thread is still stopped and the port disposed.
                SPort.DiscardInBuffer();
            } catch {
            }
            try {
                SPort.Close();
            } catch {
            }
            try {
                Thread.Sleep(post_openclose_msec);
                if (recvThread != null) {
                    recvThread.Abort();
                }
                Reset();
                SPort.Dispose();
            } catch {
            }
        }

        /// <summary>
        /// ComPort must be set before the call. If opening fails, an error message box is shown,
        /// false is returned and no receive thread is started.
        /// </summary>
        public bool PortOpen() {
            SPort.PortName = this.ComPort;
            SPort.BaudRate = baudrate;

            SPort.ReadTimeout = readtimeout_ms;
            SPort.WriteTimeout = writetimeout_ms;

            SPort.Parity = Parity.None;
            SPort.DataBits = 8;
            SPort.StopBits = StopBits.One;
            SPort.Handshake = Handshake.None;

            SPort.RtsEnable = false;
            SPort.DtrEnable = true;

            SPort.ReadBufferSize = buflen;
            SPort.WriteBufferSize = buflen;

            try {
                SPort.Open();
                Thread.Sleep(post_openclose_msec);

                SPort.DiscardInBuffer();
                SPort.DiscardOutBuffer();

                // The thread loops without end; only the Abort in Disconnect stops it.
                recvThread = new Thread(new ThreadStart(receiving));
                recvThread.Start();
            } catch {
                MessageBox.Show("ポートオープンエラー");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the DeviceID of each Win32_SerialPort instance that contains a COM name, or null
        /// rather than an empty array when none does.
        /// </summary>
        public static string[] GetDeviceNames() {
            ArrayList rtnl = new ArrayList();
            // The pattern is not anchored, so a match anywhere in the DeviceID is enough; the
            // first digit must be 1 to 9.
            var regax = new Regex("(COM[1-9][0-9]?[0-9]?)");

            System.Management.ManagementClass mcPnPDevTest = new System.Management.ManagementClass("Win32_SerialPort");
            ManagementObjectCollection moc = mcPnPDevTest.GetInstances();

            foreach (ManagementObject mo in moc) {
                var description = mo.GetPropertyValue("DeviceID");

                if (description == null) {
                    continue;
                }

                string desc = description.ToString();

                if (!regax.IsMatch(desc)) {
                    continue;
                }
                rtnl.Add(desc);
            }
            if (rtnl.Count > 0) {
                string[] s_array = new string[rtnl.Count];
                int cnt = 0;
                foreach (var x in rtnl) {
                    s_array[cnt++] = x.ToString();
                }
                return s_array;
            } else {
                return null;
            }
        }

        public string[] Usb_Port_Check() {
            string[] comm_list = GetDeviceNames();
            return comm_list;
        }

        const string remo_device_name = "TinyUSB Device";

        /// <summary>
        /// True when pname equals a listed DeviceID exactly, for example "COM3"; a fresh WMI query
        /// runs on every call.
        /// </summary>
        public bool IsUsbOn(string pname) {
            bool rtn = false;
            string[] comm_list = GetDeviceNames();

            if (comm_list != null) {
                for (int i = 0; i < comm_list.Length; i++) {
                    if (pname == comm_list[i]) {
                        rtn = true;
                    }
                }
            }
            return rtn;
        }

        /// <summary>
        /// Writes the first len bytes of sendbuf, so len must not exceed 2048. A failure or a 10 ms
        /// write timeout is swallowed without notice.
        /// </summary>
        public void Send(int len) {
            try {
                SPort.Write(sendbuf, 0, len);
            } catch {
            }
        }

        const int recv_sleep_num = 1;
        public int readlen;

        /// <summary>
        /// Size checks begin only after this many bytes, so the length byte at index 1 has arrived
        /// before it is used.
        /// </summary>
        const int onepacket_minlen = 1+2+1;
        int recvpos;
        public byte[] recv_combuf;
        public int recv_comlen;
        bool recv_start_flg;
        byte[] rcvtemp;

        /// <summary>
        /// Drops a partly collected packet, so the next header byte starts a new one.
        /// </summary>
        public void BufferReset() {
            recvpos = 0;
            recv_start_flg = false;
        }


        /// <summary>
        /// Only these six byte values can start a packet; bytes seen outside a packet are skipped.
        /// </summary>
        bool IsReadHeaderAvailable(byte buf) {
            if (
              (buf == 0xc0)
             || (buf == 0xc1)
             || (buf == 0xf1)
             || (buf == 0xf0)
             || (buf == 0xe1)
             || (buf == 0xe0)
            ) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Publishes a finished packet in recv_combuf and recv_comlen, then clears the framing
        /// state so the next byte must again be a header.
        /// </summary>
        void ReadSetBuffer(byte[] buf, int pklen) {
            int i;
            for (i = 0; i < pklen; i++) {
                recv_combuf[i] = buf[i];
            }
            this.recv_comlen = pklen;

            recvpos = 0;
            recv_start_flg = false;
            recvnum++;

        }

        void ReadCheck(ref byte[] buf, int readbyte) {
            int i;
            for (i = 0; i < readbyte; i++) {
                if (!recv_start_flg) {
                    recv_start_flg = IsReadHeaderAvailable(buf[i]);
                }

                if (recv_start_flg) {
                    recvbuf[recvpos++] = buf[i];
                    if (recvpos >= onepacket_minlen) {
                        // For example, bytes C0 03 give 2 + 3 + 1 = 6, so the packet completes on
                        // its sixth byte.
                        int pksize = 2 + recvbuf[1] + 1;
                        if (recvpos >= pksize) {
                            ReadSetBuffer(recvbuf, pksize);
                        }
                    }
                }
            }
        }
        void Reset() {
            recvnum = 0;
            pre_recvnum = 0;
            BufferReset();
        }


        /// <summary>
        /// Keeps reading while BytesToRead reports data, so one call can take in several bursts.
        /// Returns the total bytes passed to ReadCheck; an exception ends the loop early, and the
        /// count so far is returned.
        /// </summary>
        int Read() {
            int readbyte = 0;

            try {
                do {
                    int read_size = SPort.BytesToRead;

                    if (read_size > 0) {
                        byte[] buf = new byte[read_size];
                        int r_len = read_size;
                        int block = 0;
                        int offset = 0;

                        while (r_len > 0) {
                            // Each call asks for the bytes still missing at the current offset,
                            // so a partial read is completed by the next call.
                            block = SPort.Read(buf, offset, r_len);
                            r_len -= block;
                            offset += block;
                        }
                        ReadCheck(ref buf, read_size);
                        readbyte += read_size;
                    } else {
                        break;
                    }
                } while (true);
            } catch {

            }
            return readbyte;
        }
        /// <summary>
        /// Polls roughly once per millisecond; readlen holds the byte count of the latest pass.
        /// </summary>
        void receiving() {

            while (true) {
                this.readlen = Read();
                Thread.Sleep(recv_sleep_num);
            }
        }

        StreamWriter sw_send;
        StreamWriter sw_read;
        string dirname;
    }
}
