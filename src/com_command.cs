/*
 * Builds and parses the byte packets exchanged between the PC and the remote unit, and turns
 * downloaded log words into one string row per event. Every packet is a header byte, a length
 * byte, a payload and a check byte, where the check byte is 0xff minus the low byte of the sum of
 * all bytes before it. The make_send_* methods fill a caller's buffer in this layout and return
 * its length, and format_check verifies incoming packets the same way. The caller puts a received
 * packet in recvbuf and its length in com_recvlen and calls recv_process. recv_process either
 * appends decoded log words to record_buf as raw rows or updates the settings, the setup
 * parameters and the flags the caller polls. After the log end packet sets comp_flg,
 * Sort_RecordBuffer regroups the raw rows, each group opened by a day word, into merged rows; Init
 * must run before each download because it resets the counters and the string slots the sort
 * reads.
 */
using System;

namespace eddyRemoApp1
{
    class Com_command
    {
        /// <summary>
        /// Decoded numeric fields of one log word. The values in data are indexed by the data_*_t
        /// enum that matches data_type, and data_pnum is that enum's data_num count.
        /// </summary>
        public struct DataBuf_t
        {
            public int data_type; //enum log_datatype_tに対応
            public int data_pnum; //dataの個数
            public int[] data; // 最大要素数
        }

        /// <summary>
        /// Headers of PC-to-unit commands; every packet built with them is header, length, payload,
        /// check byte.
        /// </summary>
        public const int header_pc2remo_logreq = 0xc0;
        public const int header_pc2remo_logcontinue = 0xc1;
        public const int header_pc2remo_logretry = 0xc2;
        public const int header_pc2remo_setup_req = 0xe0;
        public const int header_pc2remo_setup_send = 0xe1;

        /// <summary>
        /// Length bytes for the setup request (no payload) and the setup write (0x9C = 156).
        /// </summary>
        public const int datanum_pc2remo_setup_req = 0x00;
        public const int datanum_pc2remo_setup_send = 0x9C;

        /// <summary>
        /// The setting write carries 12 payload bytes: serial number (2), BCD pin code (2) and an
        /// 8-byte address. With header, length and check byte that gives setting_comlen 15.
        /// </summary>
        public const int header_pc2remo_setting = 0xf1;
        public const int datanum_pc2remo_setting = 0x0c;
        public const int header_pc2remo_setting_read = 0xf0;
        public const int datanum_pc2remo_setting_read = 0x00;

        /// <summary>
        /// Headers the unit sends. 0xc0 and 0xc1 reuse the values of the log request and continue
        /// commands, and format_check tells received packets apart by this first byte alone.
        /// </summary>
        public const int header_remo2pc_logdata = 0xc0;
        public const int header_remo2pc_logend = 0xc1;
        public const int header_remo2pc_setting = 0xf1;
        /// <summary>
        /// Exact length bytes format_check requires before it accepts a setting reply (one result
        /// byte), a setting read reply (12 bytes, same layout as the setting write) or a setup
        /// packet.
        /// </summary>
        public const int datanum_remo2pc_setting = 0x01;
        public const int header_remo2pc_setting_read = 0xf0;
        public const int datanum_remo2pc_setting_read = 0x0c;
        public const int header_remo2pc_setup_send = 0xe0;
        public const int header_remo2pc_setup_rcvcomp = 0xe1;

        public const int datanum_remo2pc_setup_send = 0x9C;
        public const int datanum_remo2pc_setup_rcvcomp = 0x01;


        private string[] info_type_str =
        {
            "0","1","2","3","4","5","6"
        };

        /// <summary>
        /// Type code in the top three bits of each log word. get_data_type masks with 0x7, so only
        /// codes 0 to 7 can occur and log_datatype_num is a count.
        /// </summary>
        public enum log_datatype_t
        {
            day = 0,
            time = 1,
            gps_lat = 2,
            gps_long = 3,
            attach = 4,
            tree = 5,
            doinfo = 6,
            err_code = 7,
            log_datatype_num = 8,
        }

        /// <summary>
        /// 16-bit heights at or above 32768 are read as negative by subtracting 65535; see
        /// Convert_height_toString.
        /// </summary>
        private const double height_minus_thre = (32768);
        private const double height_minus_refval = (65535);

        /// <summary>
        /// Room for up to 15 decoded values per log word; the largest decoder fills three.
        /// </summary>
        public const int data_per_onerecord_maxlen = 15;
        /// <summary>
        /// Decode scratch area. recv_logdata sets data_index back to 0 after every word, so during
        /// a download only entry 0 is written.
        /// </summary>
        public DataBuf_t[] data_buf = new DataBuf_t[data_buflen];
        private  const int data_buflen = 70000;

        /// <summary>
        /// Raw rows during a download (one per log word, record_t layout) and, after
        /// Sort_RecordBuffer, merged rows in recbuf_t layout. In either phase record_index is the
        /// number of filled rows.
        /// </summary>
        public RecordBuf_t[] record_buf = new RecordBuf_t[data_buflen];
        public int record_index = 0;

        /// <summary>
        /// Snapshot of the raw rows that Sort_RecordBuffer reads while it rewrites record_buf.
        /// </summary>
        private RecordBuf_t[] work_buf = new RecordBuf_t[data_buflen];

        private const int record_buflen = 70000;
        private const int record_datalen = 15;
        public int data_index = 0;

        /// <summary>
        /// recvbuf is filled by the caller before recv_process. com_recvlen must be the whole
        /// packet length including the trailing check byte, because format_check reads the check
        /// byte at com_recvlen - 1.
        /// </summary>
        public byte[] recvbuf = new byte[com_buflen];
        public byte[] sendbuf = new byte[com_buflen];
        private const int com_buflen = 1024;
        public int com_recvlen;

        /// <summary>
        /// Header, length and check byte take one byte each.
        /// </summary>
        public const int sum_len = 1;
        public const int header_len = 1;
        public const int size_len = 1;

        /// <summary>
        /// Byte offsets inside a packet: header at 0, length at 1, payload from 2.
        /// </summary>
        public enum com_index
        {
            header = 0x00,
            size,
            data_top
        }

        /// <summary>
        /// Each log word is 4 bytes, so a log packet with length byte 40 carries 10 words.
        /// </summary>
        private const int onerecord_len = 4;
        private const int datalen_pos = 1;
        private const int datatop_pos = 2;

        /// <summary>
        /// The reply's result byte follows the length byte; value 1 means success.
        /// </summary>
        private const int setting_response_result_pos = 2;
        private const int setting_response_result_ok = 1;
        private const int setup_response_result_pos = 2;
        private const int setup_response_result_ok = 1;

        /// <summary>
        /// Offsets in the setting read reply: serial number at bytes 2-3 with the low byte first,
        /// BCD pin code at bytes 4-5, address at bytes 6-13.
        /// </summary>
        private const int setting_read_serno_pos = 2;
        private const int setting_read_pincode_pos = 4;
        private const int setting_read_macaddr_pos = 6;
        private const int record_attach_len = 5;
        private const int record_err_emg_len = 4;
        private const int record_other_len = 3;

        /// <summary>
        /// Results of format_check. packet_none (0) covers unknown headers, and also setting or
        /// setup replies whose length byte or check byte is wrong; sum_ng is returned for log
        /// packets only.
        /// </summary>
        public enum recv_pkt_t
        {
            packet_none = 0,
            packet_log,
            packet_logend,
            packet_setting_response,
            packet_setting_read,
            setup_writecomp,
            setup_read,
            sum_ng
        }
        /// <summary>
        /// Set by recv_process when the log end packet arrives; cleared only by Init.
        /// </summary>
        public bool comp_flg;

        /// <summary>
        /// Counts how often the ten-entry sort window filled up without a group being closed; this
        /// class never resets it.
        /// </summary>
        private int log_sort_misscount;

        /// <summary>
        /// One row of strings. Raw rows use the record_t slots and sorted rows use the recbuf_t
        /// slots.
        /// </summary>
        public struct RecordBuf_t
        {
            public string[] datastr;
        }

        /// <summary>
        /// The log request, continue and retry commands and the two read requests are 3 bytes each:
        /// header, zero length, check byte.
        /// </summary>
        private const int logreq_com_len = 3;
        private const int logreq_dsize = 0;
        /// <summary>
        /// Unit scales. Diameter 235 becomes "23.5", height 1500 becomes "1.500", and a combined
        /// degree-minute value of 3541 splits into 35 degrees and 41 minutes.
        /// </summary>
        private const double diam_mm_to_cm_div = (10);
        private const double height_mm_to_m_div = (1000);
        private const int gps_deg_min_dev = 100;
        private const int setting_comlen = 15;
        private const int setting_read_comlen = 3;
        private const int setup_read_comlen = 3;

        /// <summary>
        /// A battery value of 1234 is shown as 12.34.
        /// </summary>
        private const double vbat_div = 100;
        private const int data_fmt_index_b0 = 3;
        private const int data_fmt_index_b1 = 2;
        private const int data_fmt_index_b2 = 1;
        private const int data_fmt_index_b3 = 0;

        /// <summary>
        /// Bit widths of the packed fields, used as shift amounts by the get_ decoders.
        /// data_bitnum_height (16) also serves as the shift for byte 2 when the four bytes are
        /// assembled.
        /// </summary>
        private const int data_yymmdd_bitnum_day = 5;
        private const int data_yymmdd_bitnum_month = 4;
        private const int data_yymmdd_bitnum_year = 6;
        private const int data_time_bitnum_second = 6;
        private const int data_time_bitnum_minute = 6;
        private const int data_time_bitnum_hour = 5;
        private const int data_gps_bitnum_second = 14;
        private const int data_gps_bitnum_degmin = 15;
        private const int data_bitnum_diam = 8;
        private const int data_bitnum_vbat = 12;
        private const int data_bitnum_height = 16;
        private const int data_bitnum_errcode = 8;
        private const int data_bitnum_info_type = 4;
        private const int data_bitnum_doinfo = 12;
        /// <summary>
        /// The year field holds only the offset from 2000, in six bits, so it can represent 2000 to
        /// 2063.
        /// </summary>
        public const int year_origin = 2000;
        /// <summary>
        /// A day word closes a group only when the window holds at least three entries counting
        /// that day word. That means at least one other word lies between it and the previous day
        /// word.
        /// </summary>
        private const int temp_num_min = 3;

        /// <summary>
        /// The type code occupies bits 29-31 of the word.
        /// </summary>
        private const int data_bitshiftnum_type = 29;

        private const string record_info_attach = "1";
        private const string record_info_auto = "2";
        private const string record_info_error = "3";

        /// <summary>
        /// Same codes in the same order as log_datatype_t.
        /// </summary>
        public enum log_dtype_csv_t
        {
            day = 0,
            time,
            gps_lat,
            gps_long,
            attach,
            tree,
            doinfo,
            err_code,
            num
        }

        /// <summary>
        /// Slot layout of a raw row. info (0) is the same slot as recbuf_t.infonum, which
        /// recv_log_dataval_tostr fills with the word's type code; num equals record_datalen (15).
        /// </summary>
        public enum record_t
        {
            info = 0,
            year,
            month,
            day,
            hour,
            minute,
            second,
            gps_lat,
            gps_long,
            diam,
            height,
            vbat,
            errcode,
            info_type,
            doinfo,
            num
        };

        /// <summary>
        /// Indices into DataBuf_t.data for each word type; each data_num becomes data_pnum.
        /// </summary>
        public enum data_day_t
        {
            year = 0,
            month,
            day,
            data_num,
        }

        public enum data_time_t
        {
            hour = 0,
            minute,
            second,
            data_num,
        }
        public enum data_gps_latitude_longlitude_t
        {
            degree = 0,
            second,
            data_num,
        }
        public enum data_attach_info_t
        {
            vbat = 0,
            diameter,
            data_num,
        }
        public enum data_tree_info_t
        {
            infotype = 0,
            height,
            diameter,
            data_num,
        }
        public enum data_err_code_t
        {
            vbat = 0,
            errcode,
            data_num,
        }

        /// <summary>
        /// Values of the 4-bit info_type field of tree and doinfo words, in the same order that
        /// log_dtype_sort_t repeats from auto_start on.
        /// </summary>
        private enum info_type_t
        {
            start = 0,
            end,
            suspend,
            err,
            connect,
            detach,
            emg,//acceleration error
        }

        public enum data_doinfo_t
        {
            info_type,
            doinfo,
            vbat,
            num,
        }

        /// <summary>
        /// Ranges used by check_yymmddhhmm_str; the day limit does not depend on the month.
        /// </summary>
        private const int date_month_min = 1;
        private const int date_month_max = 12;
        private const int date_day_min = 1;
        private const int date_day_max = 31;
        private const int date_hour_min = 0;
        private const int date_hour_max = 23;
        private const int date_minute_min = 0;
        private const int date_minute_max = 59;


        /// <summary>
        /// Size of the sliding window Sort_RecordBuffer uses to collect the words of one event.
        /// </summary>
        private const int sort_temp_buflen = 10;
        /// <summary>
        /// Slot layout of a sorted row written by Sort_SetRecord. Date and time each become a
        /// single string, so only ten slots are used.
        /// </summary>
        public enum recbuf_t
        {
            infonum = 0,
            yymmdd,
            hhmmss,
            gps_lat,
            gps_long,
            diam,
            height,
            vbat,
            errcode,
            doinfo,
            num
        };

        /// <summary>
        /// Event codes written into slot 0 of sorted rows.
        /// </summary>
        public enum log_dtype_sort_t
        {
            attach = 1,
            auto_start,
            auto_end,
            auto_suspend,
            error,
            connect,
            detach,
            emg,
            num
        }

        /// <summary>
        /// Set to true by recv_process when the matching reply arrives and never reset in this
        /// class. The _result fields record whether the reply's result byte was 1.
        /// </summary>
        public bool setting_response_flg = false;
        public bool setting_response_result = false;

        public bool setup_response_flg = false;
        public bool setup_response_result = false;

        public bool setup_read_flg = false;

        /// <summary>
        /// Values from the setting read reply. mac0 is packet byte 6, which make_send_setting fills
        /// with the highest byte of the address.
        /// </summary>
        public struct Set_t
        {
            public int serno;
            public int pincode;
            public byte mac0;
            public byte mac1;
            public byte mac2;
            public byte mac3;
            public byte mac4;
            public byte mac5;
            public byte mac6;
            public byte mac7;
        }

        public Set_t setting_read;
        /// <summary>
        /// Set once setting_read has been filled; this class never resets it.
        /// </summary>
        public bool setting_read_compflg = false;

        private ErrInfo gErrInfo = null;
        private CommonLib gCommonLib = null;
        /// <summary>
        /// Holds the setup parameters. SetSetupReadVal fills them from a setup read reply and
        /// make_send_setup_write serializes them.
        /// </summary>
        public SetupFormat gSetupF = new SetupFormat();

        /// <summary>
        /// Count of 4-byte words received since Init, including all-0xff filler words that produce
        /// no row.
        /// </summary>
        public int pknum = 0;

        private System.IO.StreamWriter sw_presort;
        private string dirname;

        /// <summary>
        /// Allocates all 70000 numeric and string rows up front. The string slots stay null until
        /// Init blanks record_buf and Sort_Init copies into work_buf.
        /// </summary>
        public Com_command()
        {
            int i;
            for (i = 0; i < data_buflen; i++)
            {
                data_buf[i].data = new int[data_per_onerecord_maxlen];
            }

            for (i = 0; i < data_buflen; i++)
            {
                record_buf[i].datastr = new string[record_datalen];
            }

            for (i = 0; i < data_buflen; i++)
            {
                work_buf[i].datastr = new string[record_datalen];
            }

            data_index = 0;
            gErrInfo = new ErrInfo();
            gCommonLib = new CommonLib();
        }

        ~Com_command()
        {
        }

        /// <summary>
        /// Call before each download. It clears the counters and comp_flg and writes empty strings
        /// into every record_buf slot; Sort_SetMidBuffer needs these because it reads the Length of
        /// every slot.
        /// </summary>
        public void Init()
        {
            comp_flg = false;
            data_index = 0;
            int i;
            int j;
            for (i = 0; i < data_buflen; i++)
            {
                for (j = 0; j < data_per_onerecord_maxlen; j++)
                {
                    data_buf[i].data[j] = 0;
                }
            }

            for (i = 0; i < record_buf.Length; i++)
            {
                for (j = 0; j < record_datalen; j++)
                {
                    record_buf[i].datastr[j] = "";
                }
            }
            record_index = 0;
            pknum = 0;
        }

        /// <summary>
        /// Assembles the word little-endian from buf[pos..pos+3]. Day is bits 0-4, month bits 5-8
        /// and the year offset bits 9-14. Example: (24&lt;&lt;9)|(5&lt;&lt;5)|17 = 12465 gives
        /// 2024, 5, 17.
        /// </summary>
        private void get_yymmdd(byte[] buf, int pos,ref int year, ref int month, ref int day)
        {
            UInt32 tmp;
            tmp = ((UInt32)(buf[pos + 3]) << 24) + ((UInt32)(buf[pos + 2]) << data_bitnum_height) + ((UInt32)(buf[pos + 1]) << 8) + ((UInt32)(buf[pos]));
            day = (int)tmp & (date_day_max);
            month = (int)(tmp >> data_yymmdd_bitnum_day) & (0xf);
            year = ((int)(tmp >> (data_yymmdd_bitnum_day+ data_yymmdd_bitnum_month)) & (0x3f)) + year_origin;
        }

        /// <summary>
        /// Second is bits 0-5, minute bits 6-11 and hour bits 12-16. Example:
        /// (13&lt;&lt;12)|(45&lt;&lt;6)|30 = 56158 gives 13, 45, 30.
        /// </summary>
        private void get_time(byte[] buf, int pos,ref int hour, ref int minute, ref int second)
        {
            UInt32 tmp;
            tmp = ((UInt32)(buf[pos + 3]) << 24) + ((UInt32)(buf[pos + 2]) << data_bitnum_height) + ((UInt32)(buf[pos + 1]) << 8) + ((UInt32)(buf[pos]));
            second = (int)tmp & (0x3f);
            minute = (int)(tmp >> data_time_bitnum_second) & (0x3f);
            hour = (int)(tmp >> (data_time_bitnum_second + data_time_bitnum_minute)) & (0x1f);
        }

        /// <summary>
        /// second is the low 14 bits and degree the 15 bits above them (bits 14-28). degree holds
        /// degrees times 100 plus minutes; the Convert_gps methods split it later.
        /// </summary>
        private void get_gps_lat_long(byte[] buf, int pos,ref int degree, ref int second)
        {
            UInt32 tmp;
            tmp = ((UInt32)(buf[pos + 3]) << 24) + ((UInt32)(buf[pos + 2]) << data_bitnum_height) + ((UInt32)(buf[pos + 1]) << 8) + ((UInt32)(buf[pos]));
            second = (int)tmp & (0x3fff);
            degree = (int)(tmp >> data_gps_bitnum_second) & (0x7fff);
        }

        /// <summary>
        /// diameter is bits 0-7 and vbat bits 8-19.
        /// </summary>
        private void get_attach_info(byte[] buf, int pos, ref int vbat, ref int diameter)
        {
            UInt32 tmp;
            tmp = ((UInt32)(buf[pos + 3]) << 24) + ((UInt32)(buf[pos + 2]) << data_bitnum_height) + ((UInt32)(buf[pos + 1]) << 8) + ((UInt32)(buf[pos]));
            diameter = (int)tmp & (0xff);
            vbat = (int)(tmp >> (data_bitnum_diam)) & (0xfff);
        }

        /// <summary>
        /// diameter is bits 0-7, height bits 8-23 and the info type bits 24-27. height is unsigned
        /// here; Convert_height_toString applies the sign.
        /// </summary>
        private void get_tree_info(byte[] buf, int pos, ref int data_type,ref int height, ref int diameter)
        {
            UInt32 tmp;
            tmp = ((UInt32)(buf[pos + 3]) << 24) + ((UInt32)(buf[pos + 2]) << data_bitnum_height) + ((UInt32)(buf[pos + 1]) << 8) + ((UInt32)(buf[pos]));
            diameter = (int)tmp & (0xff);
            height = (int)(tmp >> (data_bitnum_diam)) & (0xffff);
            data_type = (int)(tmp >> (data_bitnum_diam + data_bitnum_height)) & (0xf);
        }
 

        /// <summary>
        /// errcode is bits 0-7 and vbat bits 8-19.
        /// </summary>
        private void get_errcode(byte[] buf, int pos, ref int vbat, ref int errcode)
        {
            UInt32 tmp;
            tmp = ((UInt32)(buf[pos + 3]) << 24) + ((UInt32)(buf[pos + 2]) << data_bitnum_height) + ((UInt32)(buf[pos + 1]) << 8) + ((UInt32)(buf[pos]));
            errcode = (int)tmp & (0xff);
            vbat = (int)(tmp >> (data_bitnum_errcode)) & (0xfff);
        }

        /// <summary>
        /// Unlike the other decoders, vbat is the lowest field here: vbat bits 0-11, doinfo bits
        /// 12-23, info type bits 24-27.
        /// </summary>
        private void get_doinfo(byte[] buf, int pos, ref int info_type,ref int doinfo,ref int vbat)
        {
            UInt32 tmp;
            tmp = ((UInt32)(buf[pos + 3]) << 24) + ((UInt32)(buf[pos + 2]) << data_bitnum_height) + ((UInt32)(buf[pos + 1]) << 8) + ((UInt32)(buf[pos]));
            vbat = (int)tmp & (0xfff);
            doinfo = (int)(tmp >> data_bitnum_doinfo) & (0xfff);
            info_type = (int)(tmp >> (data_bitnum_doinfo + data_bitnum_doinfo)) & (0xf);
        }

        /// <summary>
        /// Reads only the top three bits, so the word 0x20000000 has type 1 (time).
        /// </summary>
        private int get_data_type(byte[] buf, int pos)
        {
            UInt32 tmp;
            tmp = ((UInt32)(buf[pos + 3]) << 24) + ((UInt32)(buf[pos + 2]) << data_bitnum_height) + ((UInt32)(buf[pos + 1]) << 8) + ((UInt32)(buf[pos]));
            int data_type = (int)(tmp >> data_bitshiftnum_type)& (0x7);
            return data_type;
        }

        /// <summary>
        /// 0xff minus the value, the bitwise complement of a byte. Each check byte is this function
        /// applied to checksum's result.
        /// </summary>
        private byte byte_invert(byte val)
        {
            byte ret = (byte)(0xff - val);
            return ret;
        }


        /// <summary>
        /// Dispatches on the header byte. Log packets need only a valid check byte. Setting and
        /// setup replies also need the exact length byte; otherwise they fall back to packet_none.
        /// The check compares buf[pak_len-1] with the complement of the sum of every byte before
        /// it.
        /// </summary>
        private int format_check(byte[] buf , int pak_len)
        {
            int type = 0;
            byte tmp;
            switch (buf[0])
            {
                case header_remo2pc_logdata:
                    tmp = checksum(buf, pak_len - 1);
                    if (byte_invert(tmp) == buf[pak_len - 1])
                    {
                        type = (int)recv_pkt_t.packet_log;
                    }
                    else
                    {
                        type = (int)recv_pkt_t.sum_ng;
                    }
                    break;
                case header_remo2pc_logend:
                    tmp = checksum(buf, pak_len - 1);
                    if (byte_invert(tmp) == buf[pak_len - 1])
                    {
                        type = (int)recv_pkt_t.packet_logend;
                    }
                    else
                    {
                        type = (int)recv_pkt_t.sum_ng;
                    }
                    break;
                case header_remo2pc_setting:
                    if(datanum_remo2pc_setting == buf[datalen_pos])
                    {
                        tmp = checksum(buf, pak_len - 1);
                        if (byte_invert(tmp) == buf[pak_len - 1])
                        {
                            type = (int)recv_pkt_t.packet_setting_response;
                        }
                    }
                    break;
                case header_remo2pc_setting_read:
                    if(datanum_remo2pc_setting_read == buf[datalen_pos])
                    {
                        tmp = checksum(buf, pak_len - 1);
                        if (byte_invert(tmp) == buf[pak_len - 1])
                        {
                            type = (int)recv_pkt_t.packet_setting_read;
                        }
                    }
                    break;
                case header_remo2pc_setup_rcvcomp:
                    if(datanum_remo2pc_setup_rcvcomp == buf[datalen_pos] )
                    {
                        tmp = checksum(buf, pak_len - 1);
                        if (byte_invert(tmp) == buf[pak_len - 1])
                        {
                            type = (int)recv_pkt_t.setup_writecomp;
                        }
                    }

                    break;
                case header_remo2pc_setup_send:
                    if(datanum_remo2pc_setup_send == buf[datalen_pos] )
                    {
                        tmp = checksum(buf, pak_len - 1);
                        if (byte_invert(tmp) == buf[pak_len - 1])
                        {
                            type = (int)recv_pkt_t.setup_read;
                        }
                    }

                    break;
            }
            return type;
        }

        /// <summary>
        /// Adds the first len bytes and keeps the low 8 bits. Example: header 0xc0 and length 0 sum
        /// to 0xc0, and its complement 0x3f becomes the check byte of a log request.
        /// </summary>
        private byte checksum(byte[] buf, int len)
        {
            int i;
            int sum;
            sum = 0;
            for (i = 0; i < len; i++)
            {
                sum += buf[i];
            }

            byte ret = (byte)(sum & 0xff);
            return ret;
        }



        /// <summary>
        /// Example: 1500 gives "1.500". 65035 is at least 32768, so it becomes 65035 - 65535 = -500
        /// and gives "-0.500". Formatting follows the current culture.
        /// </summary>
        private String Convert_height_toString(int height)
        {
            double val;
            if(height<height_minus_thre)
            {
                val = height;
            }
            else
            {
                val = height - height_minus_refval;
            }
            val /= height_mm_to_m_div;
            string val_str = val.ToString("F3");
            return val_str;
        }

        private String Convert_toString_general(int val)
        {
            string val_str = val.ToString();
            return val_str;
        }

        private String Convert_diam_toString(int diam)
        {
            double val = diam;
            val /= diam_mm_to_cm_div;
            String val_str = val.ToString("F1");
            return val_str;
        }

        /// <summary>
        /// Uses the default ToString, so 1200 shows as "12" and 1234 as "12.34".
        /// </summary>
        private String Convert_volt_toString(int volt)
        {
            double val = volt / vbat_div;
            String val_str = val.ToString();
            return val_str;
        }

        /// <summary>
        /// Example: deg_min 3541 and second 1234 give 35°41.1234 followed by N; the hemisphere
        /// letter is always N.
        /// </summary>
        private String Convert_gps_toString_Latitude(int deg_min,int second)
        {
            int deg = 0;
            int mnt = 0;
            deg = deg_min / gps_deg_min_dev;
            mnt = deg_min % gps_deg_min_dev;
            String gps_val_str = deg.ToString() +"°"+ mnt.ToString()+"."+second.ToString() +"N";
            return gps_val_str;
        }

        /// <summary>
        /// Same split as the latitude, always followed by E.
        /// </summary>
        private String Convert_gps_toString_Longlitude(int deg_min,int second)
        {
            int deg = 0;
            int mnt = 0;
            deg = deg_min / gps_deg_min_dev;
            mnt = deg_min % gps_deg_min_dev;

            String gps_val_str = deg.ToString() + "°" + mnt.ToString() + "." + second.ToString() +"E";
            return gps_val_str;
        }


        /// <summary>
        /// Joins the numbers with slashes and no padding, e.g. 2024/5/7.
        /// </summary>
        private String Convert_yymmdd_toString(int year , int month , int day)
        {
            String yymmdd_val_str = year.ToString()+"/"+month.ToString()+"/"+day.ToString();
            return yymmdd_val_str;
        }

        private String Convert_time_toString(int hour,int minute,int second)
        {
            String hhmmss_val_str = 
                hour.ToString() +":"+ minute.ToString() + ":" + second.ToString();
            return hhmmss_val_str;
        }
        private String Convert_errcode_toString(int errcode)
        {
            String errcode_val_str = errcode.ToString();
            return errcode_val_str;
        }

        /// <summary>
        /// Zeroes all 70000 decode entries. recv_process calls it after every packet, so no decoded
        /// value carries over to the next packet.
        /// </summary>
        private void temp_data_buf_clear()
        {
            for (int j = 0; j < data_buf.Length; j++)
            {
                for (int k = 0; k < data_per_onerecord_maxlen; k++)
                {
                    data_buf[j].data[k] = 0;
                }
                data_buf[j].data_pnum = 0;
                data_buf[j].data_type = 0;
            }
        }

        /// <summary>
        /// A field that fails to parse stays -1 and so fails its range test. year is accepted but
        /// never checked, and no second is taken.
        /// </summary>
        private bool check_yymmddhhmm_str(String year, String month, String day, String hour, String minute)
        {
            bool ret = false;
            int month_int = -1;
            int day_int = -1;
            int hour_int = -1;
            int minute_int = -1;

            try
            {
                month_int = int.Parse(month);
            }
            catch { }

            try
            {
                day_int = int.Parse(day);
            }
            catch { }

            try
            {
                hour_int = int.Parse(hour);
            }
            catch { }
            try
            {
                minute_int = int.Parse(minute);
            }
            catch { }

            if ((date_month_min <= month_int && month_int <= date_month_max) &&
                (date_day_min <= day_int && day_int <= date_day_max) &&
                (date_hour_min <= hour_int && hour_int <= date_hour_max) &&
                (date_minute_min <= minute_int && minute_int <= date_minute_max))
            {
                ret = true;
            }

            return ret;
        }


        /// <summary>
        /// Joins a raw row's year, month and day strings for a sorted row.
        /// </summary>
        String set_yymmdd_str(String year, String month, String day)
        {
            String yymmdd_val_str = year + "/" + month + "/" + day ;
            return yymmdd_val_str;
        }

        String set_hhmmss_str(String hour, String minute, String second)
        {
            String hhmmss_val_str =
                hour + ":" + minute + ":" +second ;
            return hhmmss_val_str;
        }



        /// <summary>
        /// Copies every raw row's strings into work_buf, then blanks record_buf so sorted rows can
        /// be written into it from index 0. work_buf keeps the old values because only string
        /// references are copied into its own arrays.
        /// </summary>
        private void Sort_Init(int rec_buflen)
        {
            int i;
            int j;

            for (i = 0; i < data_buflen; i++)
            { 
                for (j = 0; j < record_datalen; j++)
                {
                    work_buf[i].datastr[j] = record_buf[i].datastr[j];
                }

            }

            for (i = 0; i < record_buf.Length; i++)
            {
                for (j = 0; j < record_datalen; j++)
                {
                    record_buf[i].datastr[j] = "";
                }
            }
        }

        /// <summary>
        /// Sets end on the last raw row. Otherwise, if the newest window entry is a day word, sets
        /// hit when the window holds three or more entries, or ignore when that day word sits at
        /// index 1, directly after the previous day word. A day word at index 0 sets nothing.
        /// </summary>
        private void Sort_CheckData(ref bool hit,ref bool end,ref bool ignore,int bufindex_now, int ntemp,int rec_buflen ,ref RecordBuf_t[] tempbuf,int i)
        {
            if (i == rec_buflen-1)
            {
                end = true;
            }
            else
            {

                // tempbuf[ntemp-1] is the entry just added at bufindex_now; slot 0 of a raw row
                // holds its type code.
                if (int.Parse(tempbuf[ntemp-1].datastr[(int)recbuf_t.infonum]) == (int)log_datatype_t.day)
                {
                    if (ntemp >= temp_num_min)
                    {
                        hit = true;
                    }
                    else if(bufindex_now == 1)
                    {
                        ignore = true;
                    }
                }
            }
        }

        /// <summary>
        /// Picks the sorted record type. A non-empty field at index record_t.vbat gives attach (1).
        /// Otherwise the info_type value plus 2 is used, so start 0 becomes auto_start 2 and emg 6
        /// becomes emg 8. is_ok stays false when neither field is usable, and the record is then
        /// skipped.
        /// </summary>
        private String Sort_get_rectype(ref RecordBuf_t mid, ref bool is_ok)
        {
            String ret = "";
            if ((mid.datastr[(int)record_t.vbat] != null) && (mid.datastr[(int)record_t.vbat].Length > 0))
            {
                ret = ((int)log_dtype_sort_t.attach).ToString();
                is_ok = true;
            }
            else
            {
                try
                {
                    if (mid.datastr[(int)record_t.info_type].Length > 0)
                    {
                        try
                        {
                            int base_val;
                            base_val = int.Parse(mid.datastr[(int)record_t.info_type]);
                            base_val = base_val + 2;
                            ret = base_val.ToString();
                            is_ok = true;
                        }
                        catch
                        {
                        }
                    }
                }
                catch { }

            }
            return ret;
        }

        /// <summary>
        /// Writes one sorted row at record_index and advances the index only when both flags are
        /// true. rectype goes into slot 0, the date and time pieces are joined, and the other
        /// fields are copied as strings.
        /// </summary>
        private void Sort_SetRecord(bool is_ok, bool is_date_ok, ref RecordBuf_t[] recbuf,ref RecordBuf_t mid,String rectype)
        {
            if (is_ok && is_date_ok)
            {
                recbuf[record_index].datastr[(int)recbuf_t.infonum] = rectype;
                recbuf[record_index].datastr[(int)recbuf_t.yymmdd] = set_yymmdd_str(mid.datastr[(int)record_t.year], mid.datastr[(int)record_t.month], mid.datastr[(int)record_t.day]);
                recbuf[record_index].datastr[(int)recbuf_t.hhmmss] = set_hhmmss_str(mid.datastr[(int)record_t.hour], mid.datastr[(int)record_t.minute], mid.datastr[(int)record_t.second]);
                recbuf[record_index].datastr[(int)recbuf_t.gps_lat] = mid.datastr[(int)record_t.gps_lat];
                recbuf[record_index].datastr[(int)recbuf_t.gps_long] = mid.datastr[(int)record_t.gps_long];
                recbuf[record_index].datastr[(int)recbuf_t.diam] = mid.datastr[(int)record_t.diam];

                recbuf[record_index].datastr[(int)recbuf_t.vbat] = mid.datastr[(int)record_t.vbat];
                recbuf[record_index].datastr[(int)recbuf_t.height] = mid.datastr[(int)record_t.height];

                recbuf[record_index].datastr[(int)recbuf_t.errcode] = mid.datastr[(int)record_t.errcode];
                recbuf[record_index].datastr[(int)recbuf_t.doinfo] = mid.datastr[(int)record_t.doinfo];
                record_index++;
            }
        }

        /// <summary>
        /// Empties every slot of mid so the fields of one event do not carry into the next group.
        /// </summary>
        private void Sort_BufferShift(ref RecordBuf_t mid)
        {
            for (int j = 0; j < record_datalen; j++)
            {
                mid.datastr[j] = "";
            }
        }


        /// <summary>
        /// Merges window entries 0..bufindex_now-1 field by field. A later non-empty string
        /// overwrites an earlier one. The entry at bufindex_now is the day word that closed the
        /// group, so it is left out. On end, the entry at bufindex_now is the log's last word,
        /// which belongs to the group being closed, so it is merged too.
        /// </summary>
        private void Sort_SetMidBuffer(ref RecordBuf_t mid,bool end,int bufindex_now,ref RecordBuf_t[] tempbuf)
        {
            int i;
            int j;
            int loop_num;
            if(end==false)
            {
                loop_num = bufindex_now;
            }
            else
            {
                loop_num = bufindex_now + 1;
            }
            for (i = 0; i < loop_num; i++)
            {
                for (j = 0; j < record_datalen; j++)
                {
                    if (tempbuf[i].datastr[j].Length > 0)
                    {
                        mid.datastr[j] = tempbuf[i].datastr[j];
                    }
                }
            }
        }

        /// <summary>
        /// Regroups raw rows into events. Words are pushed into a ten-entry window. When a day word
        /// closes a group, the entries before it are merged into mid_buf, classified and written as
        /// one sorted row, and the day word moves to index 0 to open the next group. record_index
        /// holds the raw count on entry and the sorted count on exit.
        /// </summary>
        public void Sort_RecordBuffer()
        {
            int i;
            // The raw row count must be read here, before record_index is reset below.
            int rec_buflen = record_index;

            RecordBuf_t[] temp_buf = new RecordBuf_t[sort_temp_buflen];
            RecordBuf_t mid_buf = new RecordBuf_t
            {
                datastr = new string[record_datalen]
            };

            for (i = 0; i < sort_temp_buflen; i++)
            {
                temp_buf[i].datastr = new string[record_datalen];

            }
            Sort_Init(rec_buflen);

            int temp_loopindex = 0;

            record_index = 0;
            for (i = 0; i < rec_buflen; i++)
            {
                int bufindex_now;
                // Copies the struct, so the window entry shares its string array with work_buf[i].
                temp_buf[temp_loopindex] = work_buf[i];
                bufindex_now = temp_loopindex;
                temp_loopindex++;
                // The tenth entry fills the window. It is not checked, the window restarts at
                // index 0, and the following words overwrite the earlier entries.
                if (temp_loopindex >= sort_temp_buflen)
                {
                    temp_loopindex = 0;
                    log_sort_misscount++;
                }
                else
                {
                    bool hit = false;
                    bool end = false;
                    bool ignore = false;
                    Sort_CheckData(ref hit, ref  end, ref ignore,bufindex_now, temp_loopindex, rec_buflen, ref temp_buf, i);

                    // Example: for rows day, time, gps_lat, gps_long, tree, day, the second day
                    // arrives at index 5 with ntemp 6. hit is set, and entries 0-4 are merged into
                    // one row.
                    if (hit || end)
                    {
                        Sort_SetMidBuffer(ref mid_buf,end, bufindex_now, ref temp_buf);
                        String result = "";
                        bool is_ok = false;
                        result = Sort_get_rectype(ref mid_buf, ref is_ok);
                        // date_jdg_ok is fixed at true, so is_ok alone decides whether a row is
                        // written.
                        bool date_jdg_ok = true;
                        Sort_SetRecord(is_ok, date_jdg_ok, ref record_buf, ref mid_buf, result);
                        // The closing day word becomes entry 0 of the next group, and
                        // temp_loopindex 1 places the next word at index 1.
                        temp_buf[0] = temp_buf[bufindex_now];
                        Sort_BufferShift(ref mid_buf);
                        temp_loopindex = 1;
                    }
                    else
                    {
                        // Two day words in a row: the earlier one is dropped and the newer one
                        // restarts the window.
                        if(ignore)
                        {
                            temp_buf[0] = work_buf[i];
                            temp_loopindex = 1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Packs a decimal number into BCD, one digit per nibble, so 1234 becomes 0x1234. Only
        /// values 0 to 9999 round-trip through get_pincode.
        /// </summary>
        private ushort convert_pincode_int_to_com(ushort val)
        {
            UInt32 ret32 = 0;

            ushort ret;
            ushort[] tmp = new ushort[4];
            tmp[3] = (ushort)(val / 1000);
            tmp[2] = (ushort)((val % 1000) / 100);
            tmp[1] = (ushort)((val % 100) / 10);
            tmp[0] = (ushort)((val % 10));

            ret32 = (((UInt32)tmp[3]) << 12) + (((UInt32)tmp[2]) << 8) + (((UInt32)tmp[1]) << 4) + ((UInt32)tmp[0]);
            ret = (ushort)ret32;
            return ret;
        }
        /// <summary>
        /// Inverse of convert_pincode_int_to_com. Each nibble is taken as a decimal digit, so
        /// 0x1234 gives 1234.
        /// </summary>
        private ushort get_pincode(ushort com_val)
        {
            UInt32 ret32 = 0;
            ushort ret;
            ushort[] tmp = new ushort[4];
            tmp[3] = (ushort)((com_val & (0xf000)) >> 12);
            tmp[2] = (ushort)((com_val & (0x0f00)) >> 8);
            tmp[1] = (ushort)((com_val & (0x00f0)) >> 4);
            tmp[0] = (ushort)((com_val & (0x000f)));

            ret32 = (((UInt32)tmp[3]) * 1000) + (((UInt32)tmp[2]) * 100) + (((UInt32)tmp[1]) * 10)+ ((UInt32)tmp[0]);
            ret = (ushort)ret32;
            return ret;
        }

        /// <summary>
        /// Decodes the word at pos into data_buf[data_index] with the decoder for its type, then
        /// records the type and the number of values. Every type code from 0 to 7 has a case.
        /// </summary>
        private void recv_datatype_reaction(int datatype, int pos)
        {
            switch (datatype)
            {
                case (int)log_datatype_t.day:
                    get_yymmdd(recvbuf, pos, ref data_buf[data_index].data[(int)data_day_t.year], ref data_buf[data_index].data[(int)data_day_t.month], ref data_buf[data_index].data[(int)data_day_t.day]);
                    data_buf[data_index].data_pnum = (int)data_day_t.data_num;
                    data_buf[data_index].data_type = datatype;
                    break;
                case (int)log_datatype_t.time:
                    get_time(recvbuf, pos,ref data_buf[data_index].data[(int)data_time_t.hour], ref data_buf[data_index].data[(int)data_time_t.minute], ref data_buf[data_index].data[(int)data_time_t.second]);
                    data_buf[data_index].data_pnum = (int)data_time_t.data_num;
                    data_buf[data_index].data_type = datatype;
                    break;
                case (int)log_datatype_t.gps_lat:
                    get_gps_lat_long(recvbuf, pos, ref data_buf[data_index].data[(int)data_gps_latitude_longlitude_t.degree], ref data_buf[data_index].data[(int)data_gps_latitude_longlitude_t.second]);
                    data_buf[data_index].data_pnum = (int)data_gps_latitude_longlitude_t.data_num;
                    data_buf[data_index].data_type = datatype;
                    break;
                case (int)log_datatype_t.gps_long:
                    get_gps_lat_long(recvbuf, pos, ref data_buf[data_index].data[(int)data_gps_latitude_longlitude_t.degree], ref data_buf[data_index].data[(int)data_gps_latitude_longlitude_t.second]);
                    data_buf[data_index].data_pnum = (int)data_gps_latitude_longlitude_t.data_num;
                    data_buf[data_index].data_type = datatype;
                    break;
                case (int)log_datatype_t.attach:
                    get_attach_info(recvbuf, pos, ref data_buf[data_index].data[(int)data_attach_info_t.vbat], ref data_buf[data_index].data[(int)data_attach_info_t.diameter]);
                    data_buf[data_index].data_pnum = (int)data_attach_info_t.data_num;
                    data_buf[data_index].data_type = datatype;
                    break;
                case (int)log_datatype_t.tree:
                    get_tree_info(recvbuf, pos, ref data_buf[data_index].data[(int)data_tree_info_t.infotype], ref data_buf[data_index].data[(int)data_tree_info_t.height], ref data_buf[data_index].data[(int)data_tree_info_t.diameter]);
                    data_buf[data_index].data_pnum = (int)data_tree_info_t.data_num;
                    data_buf[data_index].data_type = datatype;
                    break;
                case (int)log_datatype_t.err_code:

                    get_errcode(recvbuf, pos, ref data_buf[data_index].data[(int)data_err_code_t.vbat], ref data_buf[data_index].data[(int)data_err_code_t.errcode]);
                    data_buf[data_index].data_pnum = (int)data_err_code_t.data_num;
                    data_buf[data_index].data_type = datatype;
                    break;
                case (int)log_datatype_t.doinfo:
                    get_doinfo(recvbuf, pos, ref data_buf[data_index].data[(int)data_doinfo_t.info_type], ref data_buf[data_index].data[(int)data_doinfo_t.doinfo], ref data_buf[data_index].data[(int)data_doinfo_t.vbat]);
                    data_buf[data_index].data_pnum = (int)data_doinfo_t.num;
                    data_buf[data_index].data_type = datatype;
                    break;
            }
        }

        /// <summary>
        /// Converts the decoded values into strings in the matching record_t slots of
        /// record_buf[record_index], writing only the slots that belong to this word type. It
        /// stores the type code in slot 0 and returns that code.
        /// </summary>
        private int recv_log_dataval_tostr(int data_type)
        {
            int num = 0;
            switch (data_type)
            {
                case (int)log_datatype_t.day:
                    record_buf[record_index].datastr[(int)record_t.year] = data_buf[data_index].data[(int)data_day_t.year].ToString();
                    record_buf[record_index].datastr[(int)record_t.month] = data_buf[data_index].data[(int)data_day_t.month].ToString();
                    record_buf[record_index].datastr[(int)record_t.day] = data_buf[data_index].data[(int)data_day_t.day].ToString();
                    num = (int)log_datatype_t.day;
                    record_buf[record_index].datastr[(int)recbuf_t.infonum] = num.ToString();

                    break;
                case (int)log_datatype_t.time:
                    record_buf[record_index].datastr[(int)record_t.hour] = data_buf[data_index].data[(int)data_time_t.hour].ToString();
                    record_buf[record_index].datastr[(int)record_t.minute] = data_buf[data_index].data[(int)data_time_t.minute].ToString();
                    record_buf[record_index].datastr[(int)record_t.second] = data_buf[data_index].data[(int)data_time_t.second].ToString();
                    num = (int)log_datatype_t.time;
                    record_buf[record_index].datastr[(int)recbuf_t.infonum] = num.ToString();
                    break;
                case (int)log_datatype_t.gps_lat:
                    record_buf[record_index].datastr[(int)record_t.gps_lat] = Convert_gps_toString_Latitude(data_buf[data_index].data[(int)data_gps_latitude_longlitude_t.degree], data_buf[data_index].data[(int)data_gps_latitude_longlitude_t.second]);
                    num = (int)log_datatype_t.gps_lat;
                    record_buf[record_index].datastr[(int)recbuf_t.infonum] = num.ToString();
                    break;
                case (int)log_datatype_t.gps_long:
                    record_buf[record_index].datastr[(int)record_t.gps_long] = Convert_gps_toString_Longlitude(data_buf[data_index].data[(int)data_gps_latitude_longlitude_t.degree], data_buf[data_index].data[(int)data_gps_latitude_longlitude_t.second]);
                    num = (int)log_datatype_t.gps_long;
                    record_buf[record_index].datastr[(int)recbuf_t.infonum] = num.ToString();

                    break;
                case (int)log_datatype_t.attach:
                    record_buf[record_index].datastr[(int)record_t.diam] = Convert_diam_toString(data_buf[data_index].data[(int)data_attach_info_t.diameter]);
                    record_buf[record_index].datastr[(int)record_t.vbat] = Convert_volt_toString(data_buf[data_index].data[(int)data_attach_info_t.vbat]);
                    num = (int)log_datatype_t.attach;
                    record_buf[record_index].datastr[(int)recbuf_t.infonum] = num.ToString();
                    break;
                case (int)log_datatype_t.tree:
                    record_buf[record_index].datastr[(int)record_t.info_type] = Convert_toString_general(data_buf[data_index].data[(int)data_tree_info_t.infotype]);
                    record_buf[record_index].datastr[(int)record_t.diam] = Convert_diam_toString(data_buf[data_index].data[(int)data_tree_info_t.diameter]);
                    record_buf[record_index].datastr[(int)record_t.height] = Convert_height_toString(data_buf[data_index].data[(int)data_tree_info_t.height]);
                    num = (int)log_datatype_t.tree;
                    record_buf[record_index].datastr[(int)recbuf_t.infonum] = num.ToString();
                    break;
                case (int)log_datatype_t.err_code:
                    record_buf[record_index].datastr[(int)record_t.errcode] = Convert_errcode_toString(data_buf[data_index].data[(int)data_err_code_t.errcode]);
                    record_buf[record_index].datastr[(int)record_t.vbat] = Convert_volt_toString(data_buf[data_index].data[(int)data_err_code_t.vbat]);
                    num = (int)log_datatype_t.err_code;
                    record_buf[record_index].datastr[(int)recbuf_t.infonum] = num.ToString();
                    break;
                case (int)log_datatype_t.doinfo:
                    record_buf[record_index].datastr[(int)record_t.info_type] = Convert_toString_general(data_buf[data_index].data[(int)data_doinfo_t.info_type]);
                    record_buf[record_index].datastr[(int)record_t.doinfo] = Convert_errcode_toString(data_buf[data_index].data[(int)data_doinfo_t.doinfo]);
                    record_buf[record_index].datastr[(int)record_t.vbat] = Convert_volt_toString(data_buf[data_index].data[(int)data_doinfo_t.vbat]);
                    num = (int)log_datatype_t.doinfo;
                    record_buf[record_index].datastr[(int)recbuf_t.infonum] = num.ToString();

                    break;
            }
            return num;
        }

        /// <summary>
        /// Walks the payload in 4-byte steps: data_len / 4 words starting at offset 2, ignoring any
        /// remainder under 4. Each word except all-0xff filler becomes one raw row at record_index.
        /// </summary>
        private void recv_logdata()
        {
            int data_len = recvbuf[datalen_pos];
            int pos = (int)com_index.data_top;
            int loop_max = data_len / onerecord_len;
            pknum += loop_max;
            for (int i = 0; i < loop_max; i++)
            {
                // An all-0xff word carries no data and is skipped without using a row.
                if(recvbuf[pos] == 0xff
                    &&(recvbuf[pos+1] == 0xff)
                    &&(recvbuf[pos+2] == 0xff)
                    &&(recvbuf[pos+3] == 0xff))
                {
                    pos+=onerecord_len;
                    continue;
                }
                int data_type = get_data_type(recvbuf,pos);
                // The type is stored before decoding and again inside recv_datatype_reaction;
                // recv_log_dataval_tostr reads it back.
                data_buf[data_index].data_type = data_type;
                recv_datatype_reaction(data_type,pos);

                pos += onerecord_len;

                recv_log_dataval_tostr(data_buf[data_index].data_type);
                // One row per word; Sort_RecordBuffer groups the rows into events later.
                record_index++;
                data_index = 0;
            }
        }

        /// <summary>
        /// Classifies recvbuf, acts on it, and returns the recv_pkt_t value so the caller can
        /// choose the next command.
        /// </summary>
        public int recv_process()
        {
            int type = format_check(recvbuf,com_recvlen);
            // The log end packet still carries words, so after comp_flg is set it is decoded below
            // like a normal log packet.
            if (type == (int)recv_pkt_t.packet_logend)
            {
                comp_flg = true;
            }
            switch (type)
            {
                case (int)recv_pkt_t.packet_log:
                    recv_logdata();
                    break;
                case (int)recv_pkt_t.packet_logend:
                    recv_logdata();
                    break;
                case (int)recv_pkt_t.packet_setting_response:
                    setting_response_flg = true;
                    if (recvbuf[setting_response_result_pos] == setting_response_result_ok)
                    {
                        setting_response_result = true;
                    }
                    else
                    {
                        setting_response_result = false;
                    }
                    break;
                case (int)recv_pkt_t.packet_setting_read:
                    // The serial number arrives low byte first, e.g. bytes 0x39, 0x30 give 0x3039
                    // = 12345.
                    setting_read.serno = (recvbuf[setting_read_serno_pos] & (0xff))+(recvbuf[setting_read_serno_pos + 1] << 8);
                    // The pin code arrives as BCD low byte first and is turned back into its
                    // decimal value.
                    ushort pincode_com = (ushort)((recvbuf[setting_read_pincode_pos] & (0xff))+(recvbuf[setting_read_pincode_pos + 1] << 8));
                    setting_read.pincode = get_pincode(pincode_com);
                    setting_read.mac0 = recvbuf[setting_read_macaddr_pos];
                    setting_read.mac1 = recvbuf[setting_read_macaddr_pos + 1];
                    setting_read.mac2 = recvbuf[setting_read_macaddr_pos + 2];
                    setting_read.mac3 = recvbuf[setting_read_macaddr_pos + 3];
                    setting_read.mac4 = recvbuf[setting_read_macaddr_pos + 4];
                    setting_read.mac5 = recvbuf[setting_read_macaddr_pos + 5];
                    setting_read.mac6 = recvbuf[setting_read_macaddr_pos + 6];
                    setting_read.mac7 = recvbuf[setting_read_macaddr_pos + 7];
                    setting_read_compflg = true;
                    break;
                case (int)recv_pkt_t.setup_writecomp:
                    setup_response_flg = true;
                    if (recvbuf[setup_response_result_pos] == setup_response_result_ok)
                    {
                        setup_response_result = true;
                    }
                    else
                    {
                        setup_response_result = false;
                    }
                    break;
                case (int)recv_pkt_t.setup_read:
                    SetSetupReadVal(recvbuf);
                    setup_read_flg = true;
                    break;

            }
            // Runs for every packet type, including rejected ones.
            temp_data_buf_clear();
            return type;
        }

        /// <summary>
        /// Reads fields from offset 2 in the same order make_send_setup_write writes them, with the
        /// CommonLib readers advancing work_num past each field. The trailing sum_adj and sum_all
        /// fields are not read back.
        /// </summary>
        private void SetSetupReadVal(byte[] buf)
        {
            UInt32 work_num = datatop_pos;
            gSetupF.setupp.work_time = gCommonLib.get_uint(buf, ref work_num);
            gSetupF.setupp.auto_end_diam = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.auto_height = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.auto_endstop = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.wheelspd_spiral = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.spiral_upadj = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.ast_spiral_slip = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.ast_virt_slip = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.height_limit = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.virt_speed = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.press_ref = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.toe_spiral = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.toe_virt = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.astdiff_spiral = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.astdiff_virt = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.ast_spiral = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.ast_virt = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.cut_sawi = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.down_duty_limit = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.now_time = gCommonLib.get_uint(buf, ref work_num);
            gSetupF.setupp.duty_limit = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.ilim_immed = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.ilim_cont = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.icont_time = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.ipg = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.iig = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.idg = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.ioffset = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.spdlim = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.prs_refduty = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.prs_coef = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.rel_refduty = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.rel_coef = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.pos_compcoef = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.pos_upper = gCommonLib.get_int_from3byte(buf, ref work_num);
            gSetupF.setupp.pos_lower = gCommonLib.get_int_from3byte(buf, ref work_num);
            gSetupF.setupp.poserr = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.poserrtime = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.ppg = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.pig = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.iir1 = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.iir2 = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.iir3 = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.w_duty_upper = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.w_ilim_imed = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.w_ilim_cont = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.w_icont_time = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.w_ipg = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.w_iig = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.w_idg = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.w_ioffset = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.w_spdlim = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.w_spg_up = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.w_sig_up = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.w_spg_down = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.w_sig_down = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.w_pos_compcoef = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.w_posupper = gCommonLib.get_int_from3byte(buf, ref work_num);
            gSetupF.setupp.w_poslower = gCommonLib.get_int_from3byte(buf, ref work_num);
            gSetupF.setupp.w_poserr = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.w_poserrtime = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.w_ppg = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.w_pig = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.w_iir1 = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.w_iir2 = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.w_iir3 = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.vbus_upper = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.vbus_lower = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.sawspd_hi = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.sawspd_low = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.saw_spg = gCommonLib.get_ushort(buf, ref work_num);
            gSetupF.setupp.saw_sig = gCommonLib.get_ushort(buf, ref work_num);

        }


       /// <summary>
       /// Retry, request and continue share one 3-byte layout and differ only in the header. For
       /// 0xc2 the check byte is 0xff - 0xc2 = 0x3d.
       /// </summary>
       public int make_send_logretrycom(ref byte[] buf)
        {
            buf[0] = header_pc2remo_logretry;
            buf[1] = logreq_dsize;
            byte tmp = checksum(buf, 2);
            buf[2] = byte_invert(tmp);

            return logreq_com_len;
        }


       /// <summary>
       /// Header 0xc0, so the packet is c0 00 3f.
       /// </summary>
       public int make_send_logreqcom(ref byte[] buf)
        {
            buf[0] = header_pc2remo_logreq;
            buf[1] = logreq_dsize;
            byte tmp = checksum(buf, 2);
            buf[2] = byte_invert(tmp);

            return logreq_com_len;
        }

       /// <summary>
       /// Header 0xc1, so the check byte is 0x3e.
       /// </summary>
       public int make_send_logcontinuecom(ref byte[] buf)
        {
            buf[0] = header_pc2remo_logcontinue;
            buf[1] = logreq_dsize;
            byte tmp = checksum(buf, 2);
            buf[2] = byte_invert(tmp);

            return logreq_com_len;
        }

       /// <summary>
       /// Writes the serial number low byte first, the pin code converted to BCD low byte first,
       /// and the address highest byte first into bytes 6-13. The check byte is computed over the
       /// first 14 bytes. Example: pin code 1234 becomes 0x1234 and is sent as 0x34, 0x12.
       /// </summary>
       public int make_send_setting(ref byte[] buf, int serno, int pincode, UInt64 macaddr)
        {
            buf[0] = header_pc2remo_setting;
            buf[1] = datanum_pc2remo_setting;

            buf[2] = (byte)(serno & 0xff);
            buf[3] = (byte)(serno >> 8);

            byte tmp;
            // The ushort cast keeps only the low 16 bits of pincode before the BCD conversion.
            ushort pincode_com = convert_pincode_int_to_com((ushort)pincode);
            buf[4] = (byte)(pincode_com  & 0xff);
            buf[5] = (byte)(pincode_com >> 8);

            buf[6] = (byte)((macaddr & 0xff00_0000_0000_0000) >> 56);
            buf[7] = (byte)((macaddr & 0x00ff_0000_0000_0000) >> 48);
            buf[8] = (byte)((macaddr & 0x0000_ff00_0000_0000) >> 40);
            buf[9] = (byte)((macaddr & 0x0000_00ff_0000_0000) >> 32);
            buf[10] = (byte)((macaddr & 0x0000_0000_ff00_0000) >> 24);
            buf[11] = (byte)((macaddr & 0x0000_0000_00ff_0000) >> 16);
            buf[12] = (byte)((macaddr & 0x0000_0000_0000_ff00) >> 8);
            buf[13] = (byte)(macaddr & 0x0000_0000_0000_00ff);

            tmp = checksum(buf, 14);
            buf[14] = byte_invert(tmp);

            return setting_comlen;
        }

       /// <summary>
       /// Header 0xf0, zero length, check byte 0x0f.
       /// </summary>
       public int make_send_setting_read(ref byte[] buf)
        {
            buf[0] = header_pc2remo_setting_read;
            buf[1] = datanum_pc2remo_setting_read;
            byte tmp = checksum(buf, 2);
            buf[2] = byte_invert(tmp);

            return setting_read_comlen;
        }

        /// <summary>
        /// The length byte is the fixed 0x9C, while the real payload is whatever the CommonLib
        /// writers produce. The return value is their end position plus one for the check byte.
        /// </summary>
        public int make_send_setup_write(ref byte[] buf)
        {
            buf[0] = header_pc2remo_setup_send;
            buf[1] = datanum_pc2remo_setup_send;

            // Runs before serialization, so the packet carries sum_adj and sum_all as CalcSums
            // leaves them.
            gSetupF.CalcSums(ref gSetupF.setupp);

            byte tmp;
            UInt32 work_num = datatop_pos;
            // Fields are written from offset 2 in the same order SetSetupReadVal reads them,
            // followed by sum_adj and sum_all.
            gCommonLib.set_buf_4byte((int)gSetupF.setupp.work_time, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.auto_end_diam, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.auto_height, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.auto_endstop, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.wheelspd_spiral, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.spiral_upadj, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.ast_spiral_slip, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.ast_virt_slip, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.height_limit, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.virt_speed, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.press_ref, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.toe_spiral, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.toe_virt, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.astdiff_spiral, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.astdiff_virt, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.ast_spiral, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.ast_virt, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.cut_sawi, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.down_duty_limit, ref buf, ref work_num);
            gCommonLib.set_buf_4byte_uint(gSetupF.setupp.now_time, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.duty_limit, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.ilim_immed, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.ilim_cont, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.icont_time, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.ipg, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.iig, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.idg, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.ioffset, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.spdlim, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.prs_refduty, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.prs_coef, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.rel_refduty, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.rel_coef, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.pos_compcoef, ref buf, ref work_num);
            gCommonLib.set_buf_3byte_int(gSetupF.setupp.pos_upper, ref buf, ref work_num);
            gCommonLib.set_buf_3byte_int(gSetupF.setupp.pos_lower, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.poserr, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.poserrtime, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.ppg, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.pig, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.iir1, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.iir2, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.iir3, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.w_duty_upper, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.w_ilim_imed, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.w_ilim_cont, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.w_icont_time, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.w_ipg, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.w_iig, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.w_idg, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.w_ioffset, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.w_spdlim, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.w_spg_up, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.w_sig_up, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.w_spg_down, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.w_sig_down, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.w_pos_compcoef, ref buf, ref work_num);
            gCommonLib.set_buf_3byte_int(gSetupF.setupp.w_posupper, ref buf, ref work_num);
            gCommonLib.set_buf_3byte_int(gSetupF.setupp.w_poslower, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.w_poserr, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.w_poserrtime, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.w_ppg, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.w_pig, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.w_iir1, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.w_iir2, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.w_iir3, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.vbus_upper, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.vbus_lower, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.sawspd_hi, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.sawspd_low, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.saw_spg, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.saw_sig, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.sum_adj, ref buf, ref work_num);
            gCommonLib.set_buf_2byte_short((short)gSetupF.setupp.sum_all, ref buf, ref work_num);

            // The check byte covers the header, the length and every written field, and goes
            // directly after the last field.
            tmp = checksum(buf, (int)work_num);
            buf[work_num] = byte_invert(tmp);
            work_num++;
            return (int)work_num;
        }
        /// <summary>
        /// Header 0xe0, zero length, check byte 0x1f.
        /// </summary>
        public int make_send_setup_read(ref byte[] buf)
        {
            buf[0] = header_pc2remo_setup_req;
            buf[1] = datanum_pc2remo_setup_req;
            byte tmp = checksum(buf, 2);
            buf[2] = byte_invert(tmp);

            return setup_read_comlen;
        }
    }
}
