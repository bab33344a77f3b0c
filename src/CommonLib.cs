/*
 * Reads and writes integers in a byte array at a cursor passed by ref. The get_* readers and
 * set_buf_* writers use little-endian order, lowest byte at pos, and each advances pos by the
 * bytes it touched, so calls can be chained across a packed record. The UCOM/SCOM decoders read
 * values packed seven bits per byte, first byte lowest, ignoring bit 7 of each byte. UCOM results
 * are unsigned, and SCOM results take bit 6 of the last byte as the sign. The plain decoders leave
 * pos untouched, and their _pos wrappers advance it by 2, 3 or 4. No method checks bounds, so a
 * short buffer throws before pos moves.
 */
using System;

namespace eddyRemoApp1 {
    // ucom, scom生成用共通関数
    internal class CommonLib {
        // データを正しい順序で返す(リトルエンディアン)
        public int get_int(byte[] buf, ref UInt32 pos) {
            // The shifted bytes never overlap, so adding them works like OR. A top byte of 0x80 or
            // more wraps into a negative int, so FF FF FF FF gives -1.
            int ret = (buf[pos + 3] << 24) + (buf[pos + 2] << 16) + (buf[pos + 1] << 8) + buf[pos];
            pos += 4;
            return ret;
        }

        public UInt32 get_uint(byte[] buf, ref UInt32 pos) {
            UInt32 ret = (((UInt32)(buf[pos + 3])) << 24) + (((UInt32)(buf[pos + 2])) << 16) + (((UInt32)(buf[pos + 1])) << 8) + buf[pos];
            pos += 4;
            return ret;
        }

        public int get_int_from3byte(byte[] buf, ref UInt32 pos) {
            Int32 ret = 0;

            UInt32 t = (((UInt32)(buf[pos + 2])) << 16) + (((UInt32)(buf[pos + 1])) << 8) + buf[pos];
            // Bit 23 is the sign. For a negative value, UInt64.MaxValue times (0x1000000 - t)
            // wraps to its negation in unchecked arithmetic, and the Int32 cast keeps that: t =
            // 0xFFFFFE gives 2, then -2.
            if (0 == (t & 0x800000)) {
                // 正の数
                ret = (Int32)(t);
            }
            else {
                // 負の数
                ret = (Int32)(UInt64.MaxValue * ((UInt32)(0x1000000) - t));
            }
            pos += 3;
            return ret;
        }

        public UInt16 get_ushort(byte[] buf, ref UInt32 pos) {
            UInt16 ret = (UInt16)((buf[pos + 1] << 8) + buf[pos]);
            pos += 2;
            return ret;
        }

        public Int16 get_short(byte[] buf, ref UInt32 pos) {
            // The cast reinterprets 0x8000 and above as negative, so FE FF reads as -2.
            Int16 ret = (Int16)((buf[pos + 1] << 8) + buf[pos]);
            pos += 2;
            return ret;
        }

        public byte get_byte(byte[] buf, ref UInt32 pos) {
            byte ret = buf[pos];
            pos += 1;
            return ret;
        }

        public UInt16 UCOM_14BIT2DATA(byte[] buf, UInt32 pos) {
            // Each byte gives its low seven bits, first byte lowest: 01 02 gives 1 + 2*128 = 257.
            UInt16 ret = (UInt16)((buf[pos] & 0x7f) | ((buf[pos + 1] & 0x7f) << 7));
            return ret;
        }

        public UInt64 UCOM_21BIT2DATA(byte[] buf, UInt32 pos) {
            UInt64 ret = (UInt64)((buf[pos] & 0x7f) | ((buf[pos + 1] & 0x7f) << 7) | (((buf[pos + 2] & 0x7f)) << (7 + 7)));
            return ret;
        }

        public UInt64 UCOM_28BIT2DATA(byte[] buf, UInt32 pos) {
            UInt64 ret = (UInt64)((buf[pos] & 0x7f) | ((buf[pos + 1] & 0x7f) << 7) | (((buf[pos + 2] & 0x7f)) << (7 + 7)) | (((buf[pos + 3] & 0x7f)) << (7 + 7 + 7)));
            return ret;
        }

        public Int16 SCOM_14BIT2DATA(byte[] buf, UInt32 pos) {
            Int16 ret = (Int16)((buf[pos] & 0x7f) | ((buf[pos + 1] & 0x7f) << 7));
            // Bit 6 of the second byte is bit 13 of the result. Setting bits 14 and 15
            // sign-extends it, so 7F 7F gives -1.
            if (0 != (buf[pos + 1] & 0x40)) {
                ret = (Int16)(ret | (0xc000));
            }
            return ret;
        }

        /// <summary>
        /// Bit 6 of the last byte is the sign. The cast through Int32 carries it into the upper
        /// 32 bits as well, so a negative value comes back negative.
        /// </summary>
        public Int64 SCOM_21BIT2DATA(byte[] buf, UInt32 pos) {
            Int64 ret = (Int64)((buf[pos] & 0x7f) | ((buf[pos + 1] & 0x7f) << 7) | (((buf[pos + 2] & 0x7f)) << (7 + 7)));
            if (0 != (buf[pos + 2] & 0x40)) {
                ret = (Int32)(ret | (0xFFE00000));
            }
            return ret;
        }

        public Int64 SCOM_28BIT2DATA(byte[] buf, UInt32 pos) {
            Int64 ret = (Int64)((buf[pos] & 0x7f) | ((buf[pos + 1] & 0x7f) << 7) | (((buf[pos + 2] & 0x7f)) << (7 + 7)) | (((buf[pos + 3] & 0x7f)) << (7 + 7 + 7)));
            // Bit 6 of the fourth byte is bit 27. OR with 0xF0000000 fills bits 28 to 31, and the
            // Int32 cast makes the result negative, so 7F 7F 7F 7F gives -1.
            if (0 != (buf[pos + 3] & 0x40)) {
                ret = (Int32)(ret | (0xF0000000));
            }
            return ret;
        }

        public UInt16 UCOM_14BIT2DATA_pos(byte[] buf, ref UInt32 pos) {
            UInt16 ret = UCOM_14BIT2DATA(buf, pos);
            // Two packed bytes are consumed whatever the decoded value, keeping the cursor aligned
            // for the next field.
            pos += 2;
            return ret;
        }

        public UInt64 UCOM_21BIT2DATA_pos(byte[] buf, ref UInt32 pos) {
            UInt64 ret = UCOM_21BIT2DATA(buf, pos);
            pos += 3;
            return ret;
        }

        public UInt64 UCOM_28BIT2DATA_pos(byte[] buf, ref UInt32 pos) {
            UInt64 ret = UCOM_28BIT2DATA(buf, pos);
            pos += 4;
            return ret;
        }

        public Int16 SCOM_14BIT2DATA_pos(byte[] buf, ref UInt32 pos) {
            Int16 ret = SCOM_14BIT2DATA(buf, pos);
            pos += 2;
            return ret;
        }

        public Int64 SCOM_21BIT2DATA_pos(byte[] buf, ref UInt32 pos) {
            Int64 ret = SCOM_21BIT2DATA(buf, pos);
            pos += 3;
            return ret;
        }

        public Int64 SCOM_28BIT2DATA_pos(byte[] buf, ref UInt32 pos) {
            Int64 ret = SCOM_28BIT2DATA(buf, pos);
            pos += 4;
            return ret;
        }

        public void set_buf_4byte(Int32 data, ref byte[] buf, ref UInt32 pos) {
            // A right shift of a negative int fills with sign bits, but the byte cast keeps only
            // the low eight, so -2 writes FE FF FF FF.
            buf[pos + 3] = (byte)(data >> 24);
            buf[pos + 2] = (byte)((data >> 16) & 0xff);
            buf[pos + 1] = (byte)((data >> 8) & 0xff);
            buf[pos] = (byte)(data & 0xff);
            pos += 4;
        }

        public void set_buf_4byte_uint(UInt32 data, ref byte[] buf, ref UInt32 pos) {
            buf[pos + 3] = (byte)(data >> 24);
            buf[pos + 2] = (byte)((data >> 16) & 0xff);
            buf[pos + 1] = (byte)((data >> 8) & 0xff);
            buf[pos] = (byte)(data & 0xff);
            pos += 4;
        }

        public void set_buf_3byte_int(Int32 data, ref byte[] buf, ref UInt32 pos) {
            // 名前の通り24bitで作ります。ですので 8bitを出力しないように
            UInt32 value;
            if (0 <= data) {
                value = (UInt32)data;
            }
            else {
                // Negative values are stored as 24-bit two's complement by adding 2^24, so -1
                // becomes 0xFFFFFF. The masks below keep only the low 24 bits.
                value = (UInt32)(16777216 + data);
            }
            buf[pos + 2] = (byte)((value & 0xff0000) >> 16);
            buf[pos + 1] = (byte)((value & 0x00ff00) >> 8);
            buf[pos] = (byte)(value & 0x0000ff);
            pos += 3;
        }

        public void set_buf_2byte_ushort(UInt16 data, ref byte[] buf, ref UInt32 pos) {
            buf[pos + 1] = (byte)(data >> 8);
            buf[pos] = (byte)(data & 0xff);
            pos += 2;
        }

        public void set_buf_2byte_short(Int16 data, ref byte[] buf, ref UInt32 pos) {
            // -2 writes FE FF, the same bytes get_short reads back as -2.
            buf[pos + 1] = (byte)(data >> 8);
            buf[pos] = (byte)(data & 0xff);
            pos += 2;
        }

        public void set_buf_1byte(byte data, ref byte[] buf, ref UInt32 pos) {
            buf[pos] = data;
            pos += 1;
        }
    }
}
