/*
 * Tests Com_command's framing, BCD PIN, log-word decoding and record sorting, CommonLib's 7-bit
 * group readers and SetupFormat's sums, all without a port. Packet builds a frame as the unit
 * sends one, and Receive runs it through the receive path. That path puts the frame in recvbuf and
 * calls recv_process, just as bytes from the port would be handled.
 */
using System;
using System.Linq;
using Xunit;

namespace eddyRemoApp1.Tests
{
    /// <summary>
    /// The rules that the jobs rest on: packets, check bytes, log words, records, PIN and sums.
    /// </summary>
    public class ProtocolTests
    {
        /// <summary>
        /// The frame is the header, a length byte, the payload, then 0xFF minus the low byte of the
        /// sum of all earlier bytes. For example, header 0xC0 with no payload sums to 0xC0, giving
        /// a check byte of 0x3F.
        /// </summary>
        static byte[] Packet(byte header, byte[] payload)
        {
            byte[] pk = new byte[payload.Length + 3];
            pk[0] = header;
            pk[1] = (byte)payload.Length;
            payload.CopyTo(pk, 2);
            pk[pk.Length - 1] = (byte)(0xff - pk.Take(pk.Length - 1).Sum(b => b) % 256);
            return pk;
        }

        /// <summary>
        /// Each word becomes four bytes in BitConverter's host order, which is low byte first on
        /// little-endian machines.
        /// </summary>
        static byte[] Words(params uint[] words)
        {
            return words.SelectMany(BitConverter.GetBytes).ToArray();
        }

        /// <summary>
        /// Copies the frame to the start of recvbuf and sets com_recvlen to its length before
        /// recv_process is called.
        /// </summary>
        static Com_command.recv_pkt_t Receive(Com_command com, byte[] pk)
        {
            pk.CopyTo(com.recvbuf, 0);
            com.com_recvlen = pk.Length;
            return (Com_command.recv_pkt_t)com.recv_process();
        }

        /// <summary>
        /// EachLogWordTypeIsDecoded shows Day read as 2026/5/12, Time as 9:30:15, and Attach as
        /// diameter 25.3 with battery 12.5.
        /// </summary>
        const uint Day = 0x000034AC, Time = 0x2000978F, Attach = 0x8004E2FD;

        [Fact]
        public void RequestPacketsCarryInvertedSum()
        {
            Com_command com = new Com_command();
            byte[] buf = new byte[200];
            // A request has no payload, so it is 3 bytes long. For example, 0xC1 gives the check
            // byte 0xFF - 0xC1 = 0x3E.
            Assert.Equal(3, com.make_send_logreqcom(ref buf));
            Assert.Equal(new byte[] { 0xC0, 0x00, 0x3F }, buf.Take(3));
            com.make_send_logcontinuecom(ref buf);
            Assert.Equal(new byte[] { 0xC1, 0x00, 0x3E }, buf.Take(3));
            com.make_send_logretrycom(ref buf);
            Assert.Equal(new byte[] { 0xC2, 0x00, 0x3D }, buf.Take(3));
            com.make_send_setting_read(ref buf);
            Assert.Equal(new byte[] { 0xF0, 0x00, 0x0F }, buf.Take(3));
            com.make_send_setup_read(ref buf);
            Assert.Equal(new byte[] { 0xE0, 0x00, 0x1F }, buf.Take(3));

            // The setup write is 159 bytes: a 0x9C (156) byte payload in an 0xE1 frame. Rebuilding
            // the frame from its own payload checks the length byte and the check byte.
            Assert.Equal(159, com.make_send_setup_write(ref buf));
            Assert.Equal(Packet(0xE1, buf.Skip(2).Take(0x9C).ToArray()), buf.Take(159));
        }

        [Fact]
        public void PinIsBcdBothWays()
        {
            Com_command com = new Com_command();
            byte[] buf = new byte[200];
            // Serial 0x1234 goes as two bytes, low first, and PIN 5678 goes as BCD, 0x78 then
            // 0x56. The MAC goes as eight bytes, high first, so 12 payload bytes plus 3 give 15.
            Assert.Equal(15, com.make_send_setting(ref buf, 0x1234, 5678, 0x0013A20040A1B2C3));
            byte[] payload = { 0x34, 0x12, 0x78, 0x56, 0x00, 0x13, 0xA2, 0x00, 0x40, 0xA1, 0xB2, 0xC3 };
            Assert.Equal(Packet(0xF1, payload), buf.Take(15));

            // The PIN bytes now read low first as BCD 0x0921, which must come back as decimal 921.
            payload[2] = 0x21;
            payload[3] = 0x09;
            Assert.Equal(Com_command.recv_pkt_t.packet_setting_read, Receive(com, Packet(0xF0, payload)));
            Assert.Equal(921, com.setting_read.pincode);
            Assert.Equal(0x1234, com.setting_read.serno);
            Assert.Equal(0xC3, com.setting_read.mac7);
        }

        [Fact]
        public void WrongCheckByteAsksRetryForLogAndIsIgnoredOtherwise()
        {
            Com_command com = new Com_command();
            byte[] log = Packet(0xC0, Words(Day));
            byte[] end = Packet(0xC1, Words(Day));
            byte[] result = Packet(0xF1, new byte[] { 1 });
            Assert.Equal(Com_command.recv_pkt_t.packet_log, Receive(com, log));
            Assert.Equal(Com_command.recv_pkt_t.packet_logend, Receive(com, end));
            Assert.Equal(Com_command.recv_pkt_t.packet_setting_response, Receive(com, result));
            // Adding one changes each check byte. Log and log-end frames then give sum_ng, while
            // the setting response is dropped as packet_none.
            log[log.Length - 1]++;
            end[end.Length - 1]++;
            result[result.Length - 1]++;
            Assert.Equal(Com_command.recv_pkt_t.sum_ng, Receive(com, log));
            Assert.Equal(Com_command.recv_pkt_t.sum_ng, Receive(com, end));
            Assert.Equal(Com_command.recv_pkt_t.packet_none, Receive(com, result));
        }

        [Fact]
        public void EachLogWordTypeIsDecoded()
        {
            Com_command com = new Com_command();
            com.Init();
            // One log-end frame of eight words gives one record per word, with word i in
            // record_buf[i].
            Receive(com, Packet(0xC1, Words(Day, Time, 0x437544B0, 0x6D9E4CE4, Attach, 0xA1FE0BB4, 0xC40034B0, 0xE004A618)));
            Assert.Equal(8, com.record_index);
            Func<int, Com_command.record_t, string> field = (i, t) => com.record_buf[i].datastr[(int)t];
            Assert.Equal("2026/5/12", field(0, Com_command.record_t.year) + "/" + field(0, Com_command.record_t.month) + "/" + field(0, Com_command.record_t.day));
            Assert.Equal("9:30:15", field(1, Com_command.record_t.hour) + ":" + field(1, Com_command.record_t.minute) + ":" + field(1, Com_command.record_t.second));
            Assert.Equal("35°41.1200N", field(2, Com_command.record_t.gps_lat));
            Assert.Equal("139°45.3300E", field(3, Com_command.record_t.gps_long));
            Assert.Equal("25.3", field(4, Com_command.record_t.diam));
            Assert.Equal("12.5", field(4, Com_command.record_t.vbat));
            Assert.Equal("1", field(5, Com_command.record_t.info_type));
            Assert.Equal("18.0", field(5, Com_command.record_t.diam));
            Assert.Equal("-0.500", field(5, Com_command.record_t.height));
            Assert.Equal("4", field(6, Com_command.record_t.info_type));
            Assert.Equal("3", field(6, Com_command.record_t.doinfo));
            Assert.Equal("12", field(6, Com_command.record_t.vbat));
            Assert.Equal("24", field(7, Com_command.record_t.errcode));
            Assert.Equal("11.9", field(7, Com_command.record_t.vbat));
        }

        [Fact]
        public void SortGivesOneRecordPerEventSkippingEmptyWords()
        {
            Com_command com = new Com_command();
            com.Init();
            // day, time, attach, (empty), day, time, tree: the last event ends the log.
            Receive(com, Packet(0xC1, Words(Day, Time, Attach, 0xFFFFFFFF, Day, 0x20009868, 0xA005DCFD)));
            // pknum counts all seven words, the empty one included. Sorting rewrites record_buf
            // with recbuf_t columns, putting the latest date and time into the row of the next
            // event word.
            Assert.Equal(7, com.pknum);
            com.Sort_RecordBuffer();
            Assert.Equal(2, com.record_index);
            Func<int, Com_command.recbuf_t, string> field = (i, t) => com.record_buf[i].datastr[(int)t];
            Assert.Equal("1", field(0, Com_command.recbuf_t.infonum));
            Assert.Equal("9:30:15", field(0, Com_command.recbuf_t.hhmmss));
            Assert.Equal("12.5", field(0, Com_command.recbuf_t.vbat));
            Assert.Equal("2", field(1, Com_command.recbuf_t.infonum));
            Assert.Equal("2026/5/12", field(1, Com_command.recbuf_t.yymmdd));
            Assert.Equal("9:33:40", field(1, Com_command.recbuf_t.hhmmss));
            Assert.Equal("1.500", field(1, Com_command.recbuf_t.height));
        }

        [Fact]
        public void SignedSevenBitGroupsComeBackNegative()
        {
            CommonLib lib = new CommonLib();
            // -2 in three 7-bit groups, then 5 in two, read one after the other.
            byte[] buf = { 0x7E, 0x7F, 0x7F, 0x05, 0x00 };
            // Groups are read low first, and pos moves past each one. For example, 0x7E + 0x7F·128
            // + 0x7F·16384 = 0x1FFFFE, and with bit 20 set that gives 0x1FFFFE - 0x200000 = -2.
            uint pos = 0;
            Assert.Equal(-2, lib.SCOM_21BIT2DATA_pos(buf, ref pos));
            Assert.Equal(5, lib.UCOM_14BIT2DATA_pos(buf, ref pos));
            Assert.Equal(-1, lib.SCOM_28BIT2DATA(new byte[] { 0x7F, 0x7F, 0x7F, 0x7F }, 0));
        }

        [Fact]
        public void SumsTakePositionFieldsAsTwoHalves()
        {
            SetupFormat setup = new SetupFormat();
            setup.setupp.work_time = 5;
            setup.setupp.pos_upper = 0x00010002;
            setup.setupp.w_poslower = -1;
            setup.CalcSums(ref setup.setupp);
            // 5 + (1 + 2) + (0xFFFF + 0xFFFF) = 0x20006: low 16 bits 6.
            Assert.Equal(0xFFFFu - 6, setup.setupp.sum_adj);
            Assert.Equal(0xFFFFu, setup.setupp.sum_all);
        }

        [Fact]
        public void NegativePositionSurvivesThreeByteRoundTrip()
        {
            Com_command sender = new Com_command();
            sender.gSetupF.setupp.pos_upper = -1234;
            // -8388608 is -2^23, the lowest value a signed 3-byte field holds.
            sender.gSetupF.setupp.w_poslower = -8388608;
            byte[] buf = new byte[200];
            sender.make_send_setup_write(ref buf);

            Com_command reader = new Com_command();
            // The write's payload, reframed under the 0xE0 read header, serves as a setup-read
            // reply for a fresh Com_command.
            Assert.Equal(Com_command.recv_pkt_t.setup_read, Receive(reader, Packet(0xE0, buf.Skip(2).Take(0x9C).ToArray())));
            Assert.Equal(-1234, reader.gSetupF.setupp.pos_upper);
            Assert.Equal(-8388608, reader.gSetupF.setupp.w_poslower);
        }
    }
}
