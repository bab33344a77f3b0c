/*
 * Keeps a table of 72 settings as parallel arrays of key name, Japanese label, unit text and
 * integer value, and moves the values between that table and INI-style text files in the user's
 * Documents folder. The constructor fills in the names, labels and units. ReadSetup fills
 * ParaValeus through the Win32 GetPrivateProfileInt call, and WriteSetup writes ParaValeus out as
 * plain lines under a timestamped file name. Index i means the same setting in every array, so the
 * arrays have to be changed together.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace eddyRemoApp1 {
    class SetupFileAccess {
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern uint GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, uint nSize, string lpFileName);

        /// <summary>
        /// Returns the key's value from the named section, parsed as an integer, or nDefault when
        /// the key or the file is missing; this is how ReadSetup leaves absent keys at 0.
        /// </summary>
        [DllImport("KERNEL32.DLL")]
        public static extern uint GetPrivateProfileInt(string lpAppName, string lpKeyName, int nDefault, string lpFileName);

        [DllImport("kernel32.dll")]
        private static extern int WritePrivateProfileString(string lpApplicationName, string lpKeyName, string lpstring, string lpFileName);

        /// <summary>
        /// Sizes the four arrays in the constructor and bounds the loops in ReadSetup and
        /// WriteSetup. The arrays are sized only once, so raising this value after construction
        /// sends those loops past the array ends. Its value of 72 equals the number of Setup_t
        /// fields that come before the checksum pair.
        /// </summary>
        public int ParaNamesLen = 72;
        /// <summary>
        /// INI key for each index, read and written exactly as given, so renaming one changes which
        /// file line feeds that index.
        /// </summary>
        public string[] ParaNames;
        /// <summary>
        /// ParaComment and ParaUnit hold descriptive text for each index and are set only in the
        /// constructor; the file methods use only ParaNames and ParaValeus.
        /// </summary>
        public string[] ParaComment;
        public string[] ParaUnit;
        /// <summary>
        /// Integer value for each index: all zeros until a successful ReadSetup overwrites every
        /// entry, and the only values WriteSetup saves.
        /// </summary>
        public int[] ParaValeus;

        /// <summary>
        /// Must match the "Setting" section name that ReadSetup passes to GetPrivateProfileInt, or
        /// the keys in a written file would not be found when the file is read.
        /// </summary>
        private const string file_top = "[Setting]";
        public SetupFileAccess()
        {
            ParaNames = new string[this.ParaNamesLen];
            ParaValeus = new int[this.ParaNamesLen];
            ParaComment = new string[this.ParaNamesLen];
            ParaUnit = new string[this.ParaNamesLen];
            // Prefix groups: CTRL_ and SPLC_ fill 0 to 19, PRS_ fills 20 to 42, and WHL_ fills 43
            // to 65 with the PRS_ suffixes in the same order (for example, PRS_POS_UPR at 34 pairs
            // with WHL_POS_UPR at 57, 23 apart). VBUS_ and SLFOC_ fill 66 to 71.
            ParaNames[0] = "CTRL_WORKTM";
            ParaNames[1] = "CTRL_END_DIAM";
            ParaNames[2] = "CTRL_END_HIGHT";
            ParaNames[3] = "CTRL_END_FLG";
            ParaNames[4] = "CTRL_SPIN_SPD";
            ParaNames[5] = "CTRL_SPIN_CRCT";
            ParaNames[6] = "CTRL_ASST_SPIN";
            ParaNames[7] = "CTRL_ASST_RISE";
            ParaNames[8] = "SPLC_LMT_HIGHT";
            ParaNames[9] = "SPLC_RISE_SPD";
            ParaNames[10] = "SPLC_PRS_VAL";
            ParaNames[11] = "SPLC_ROT_TOE";
            ParaNames[12] = "SPLC_DRCT_TOE";
            ParaNames[13] = "SPLC_SPIN_SLIP";
            ParaNames[14] = "SPLC_RISE_SLIP";
            ParaNames[15] = "SPLC_ASST_SPIN";
            ParaNames[16] = "SPLC_ASST_RISE";
            ParaNames[17] = "SPLC_CUT_CUR";
            ParaNames[18] = "SPLC_DCND_SPDMAX";
            ParaNames[19] = "SPLC_RTC_TIME";
            ParaNames[20] = "PRS_DUTYMAX";
            ParaNames[21] = "PRS_CUR_MAX";
            ParaNames[22] = "PRS_CUR_UPR";
            ParaNames[23] = "PRS_UPR_TM";
            ParaNames[24] = "PRS_CUR_GAIN_P";
            ParaNames[25] = "PRS_CUR_GAIN_I";
            ParaNames[26] = "PRS_CUR_GAIN_D";
            ParaNames[27] = "PRS_CUR_OFS";
            ParaNames[28] = "PRS_SPD_MAX";
            ParaNames[29] = "PRS_GAIN_P";
            ParaNames[30] = "PRS_GAIN_I";
            ParaNames[31] = "PRS_DWN_GAIN_P";
            ParaNames[32] = "PRS_DWN_GAIN_I";
            ParaNames[33] = "PRS_POS_CRCT";
            ParaNames[34] = "PRS_POS_UPR";
            ParaNames[35] = "PRS_POS_LOR";
            ParaNames[36] = "PRS_POS_ERRMAX";
            ParaNames[37] = "PRS_POS_ERRTM";
            ParaNames[38] = "PRS_POS_GAIN_P";
            ParaNames[39] = "PRS_POS_GAIN_I";
            ParaNames[40] = "PRS_IIRFIL1";
            ParaNames[41] = "PRS_IIRFIL2";
            ParaNames[42] = "PRS_IIRFIL3";
            ParaNames[43] = "WHL_DUTYMAX";
            ParaNames[44] = "WHL_CUR_MAX";
            ParaNames[45] = "WHL_CUR_UPR";
            ParaNames[46] = "WHL_UPR_TM";
            ParaNames[47] = "WHL_CUR_GAIN_P";
            ParaNames[48] = "WHL_CUR_GAIN_I";
            ParaNames[49] = "WHL_CUR_GAIN_D";
            ParaNames[50] = "WHL_CUR_OFS";
            ParaNames[51] = "WHL_SPD_MAX";
            ParaNames[52] = "WHL_GAIN_P";
            ParaNames[53] = "WHL_GAIN_I";
            ParaNames[54] = "WHL_DWN_GAIN_P";
            ParaNames[55] = "WHL_DWN_GAIN_I";
            ParaNames[56] = "WHL_POS_CRCT";
            ParaNames[57] = "WHL_POS_UPR";
            ParaNames[58] = "WHL_POS_LOR";
            ParaNames[59] = "WHL_POS_ERRMAX";
            ParaNames[60] = "WHL_POS_ERRTM";
            ParaNames[61] = "WHL_POS_GAIN_P";
            ParaNames[62] = "WHL_POS_GAIN_I";
            ParaNames[63] = "WHL_IIRFIL1";
            ParaNames[64] = "WHL_IIRFIL2";
            ParaNames[65] = "WHL_IIRFIL3";
            ParaNames[66] = "VBUS_UPR";
            ParaNames[67] = "VBUS_LOR";
            ParaNames[68] = "SLFOC_TRGT_SPD_H";
            ParaNames[69] = "SLFOC_TRGT_SPD_L";
            ParaNames[70] = "SLFOC_GAIN_P";
            ParaNames[71] = "SLFOC_GAIN_I";
            ParaComment[0] = "時間";
            ParaComment[1] = "終了幹径";
            ParaComment[2] = "打ち上げ高さ";
            ParaComment[3] = "強制終了";
            ParaComment[4] = "螺旋速度";
            ParaComment[5] = "螺旋サバ読み量";
            ParaComment[6] = "滑り検知率（螺旋時）";
            ParaComment[7] = "滑り検知率（直動時）";
            ParaComment[8] = "高さ上限";
            ParaComment[9] = "上昇速度";
            ParaComment[10] = "目標押圧（直動時）";
            ParaComment[11] = "螺旋時トー角";
            ParaComment[12] = "直動時トー角";
            ParaComment[13] = "螺旋時8番アシスト（滑り時）";
            ParaComment[14] = "直動時アシスト（滑り時）";
            ParaComment[15] = "螺旋時8番アシスト（通常）";
            ParaComment[16] = "直動時アシスト（通常）";
            ParaComment[17] = "切断電流閾値";
            ParaComment[18] = "直動下降Duty上限";
            ParaComment[19] = "制御時間";
            ParaComment[20] = "押付Duty上限";
            ParaComment[21] = "押付瞬時電流閾値";
            ParaComment[22] = "押付連続電流閾値";
            ParaComment[23] = "押付連続電流時間";
            ParaComment[24] = "押付電流制御PGain";
            ParaComment[25] = "押付電流制御IGain";
            ParaComment[26] = "押付電流制御DGain";
            ParaComment[27] = "押付電流オフセット";
            ParaComment[28] = "押付速度上限";
            ParaComment[29] = "押付速度制御PGain";
            ParaComment[30] = "押付速度制御IGain";
            ParaComment[31] = "押付速度制御PGain（下降時）";
            ParaComment[32] = "押付速度制御IGain（下降時）";
            ParaComment[33] = "押付重力補償項";
            ParaComment[34] = "押付位置上限";
            ParaComment[35] = "押付位置下限";
            ParaComment[36] = "押付位置誤差上限";
            ParaComment[37] = "押付位置誤差時間";
            ParaComment[38] = "押付位置制御PGain";
            ParaComment[39] = "押付位置制御IGain";
            ParaComment[40] = "押付速度IIRフィルタ定数1";
            ParaComment[41] = "押付速度IIRフィルタ定数2";
            ParaComment[42] = "押付速度IIRフィルタ定数3";
            ParaComment[43] = "能動Duty上限";
            ParaComment[44] = "能動瞬時電流閾値";
            ParaComment[45] = "能動連続電流閾値";
            ParaComment[46] = "能動連続電流時間";
            ParaComment[47] = "能動電流制御PGain";
            ParaComment[48] = "能動電流制御IGain";
            ParaComment[49] = "能動電流制御DGain";
            ParaComment[50] = "能動電流オフセット";
            ParaComment[51] = "能動速度上限";
            ParaComment[52] = "能動速度制御PGain";
            ParaComment[53] = "能動速度制御IGain";
            ParaComment[54] = "能動速度制御PGain（下降時）";
            ParaComment[55] = "能動速度制御IGain（下降時）";
            ParaComment[56] = "能動重力補償項";
            ParaComment[57] = "能動位置上限";
            ParaComment[58] = "能動位置下限";
            ParaComment[59] = "能動位置誤差上限";
            ParaComment[60] = "能動位置誤差時間";
            ParaComment[61] = "能動位置制御PGain";
            ParaComment[62] = "能動位置制御IGain";
            ParaComment[63] = "能動速度IIRフィルタ定数1";
            ParaComment[64] = "能動速度IIRフィルタ定数2";
            ParaComment[65] = "能動速度IIRフィルタ定数3";
            ParaComment[66] = "母線電圧上限";
            ParaComment[67] = "母線電圧下限";
            ParaComment[68] = "ソーセンサ減速閾値";
            ParaComment[69] = "ソーセンサ停止閾値";
            ParaComment[70] = "ソーセンサ速度制御PGain";
            ParaComment[71] = "ソーセンサ速度制御IGain";
            // Units such as 0.1mm or 0.1% mean the integer counts tenths of that unit; empty
            // strings mark settings with no listed unit.
            ParaUnit[0] = "";
            ParaUnit[1] = "mm";
            ParaUnit[2] = "mm";
            ParaUnit[3] = "1/0";
            ParaUnit[4] = "mm/sec";
            ParaUnit[5] = "mm";
            ParaUnit[6] = "%";
            ParaUnit[7] = "%";
            ParaUnit[8] = "mm";
            ParaUnit[9] = "mm/sec";
            ParaUnit[10] = "0.1mm";
            ParaUnit[11] = "0.1deg";
            ParaUnit[12] = "0.1deg";
            ParaUnit[13] = "指示値";
            ParaUnit[14] = "指示値";
            ParaUnit[15] = "指示値";
            ParaUnit[16] = "指示値";
            ParaUnit[17] = "mA";
            ParaUnit[18] = "0.1%";
            ParaUnit[19] = "";
            ParaUnit[20] = "0.1%";
            ParaUnit[21] = "AD値";
            ParaUnit[22] = "AD値";
            ParaUnit[23] = "msec";
            ParaUnit[24] = "";
            ParaUnit[25] = "";
            ParaUnit[26] = "";
            ParaUnit[27] = "";
            ParaUnit[28] = "Pulse/sec";
            ParaUnit[29] = "";
            ParaUnit[30] = "";
            ParaUnit[31] = "";
            ParaUnit[32] = "";
            ParaUnit[33] = "mV";
            ParaUnit[34] = "Pulse";
            ParaUnit[35] = "Pulse";
            ParaUnit[36] = "";
            ParaUnit[37] = "";
            ParaUnit[38] = "";
            ParaUnit[39] = "";
            ParaUnit[40] = "Hz";
            ParaUnit[41] = "";
            ParaUnit[42] = "";
            ParaUnit[43] = "0.1%";
            ParaUnit[44] = "AD値";
            ParaUnit[45] = "AD値";
            ParaUnit[46] = "msec";
            ParaUnit[47] = "";
            ParaUnit[48] = "";
            ParaUnit[49] = "";
            ParaUnit[50] = "";
            ParaUnit[51] = "Pulse/sec";
            ParaUnit[52] = "";
            ParaUnit[53] = "";
            ParaUnit[54] = "";
            ParaUnit[55] = "";
            ParaUnit[56] = "mV";
            ParaUnit[57] = "Pulse";
            ParaUnit[58] = "Pulse";
            ParaUnit[59] = "";
            ParaUnit[60] = "";
            ParaUnit[61] = "";
            ParaUnit[62] = "";
            ParaUnit[63] = "Hz";
            ParaUnit[64] = "";
            ParaUnit[65] = "";
            ParaUnit[66] = "";
            ParaUnit[67] = "";
            ParaUnit[68] = "AD値";
            ParaUnit[69] = "AD値";
            ParaUnit[70] = "";
            ParaUnit[71] = "";
        }

        /// <summary>
        /// Returns false and leaves ParaValeus untouched when the file is missing; otherwise it
        /// reads every key and returns true. fname is appended to the Documents folder path, so it
        /// must be a bare name or a relative path.
        /// </summary>
        public bool ReadSetup(string fname)
        {
            string documents = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            string path = documents + "\\" + fname;

            // This check matters because GetPrivateProfileInt returns the default for a missing
            // file, which would otherwise quietly set every value to zero. The Console lines only
            // report the result to standard output.
            if (System.IO.File.Exists(path)) {
                Console.WriteLine("存在します");
            } else
            {
                Console.WriteLine("存在しません");
                return false;
            }


            for (int i = 0; i < ParaNamesLen; i++)
            {
				// A key absent from the file yields the default 0, so a partial file still returns
				// true, with zeros in the gaps.
				uint result = GetPrivateProfileInt("Setting", ParaNames[i], 0, path);

				// Under the default unchecked context the uint result is reinterpreted as int, so
				// bit patterns above int.MaxValue come out negative.
				ParaValeus[i] = (int)result;
            }
            return true;
        }

        /// <summary>
        /// Writes a [Setting] header, then one Name = value line for each index in order. It
        /// returns true whenever it completes, while file or encoding errors surface as exceptions.
        /// </summary>
        public bool WriteSetup(string fname)
        {
            bool result = true;
            System.DateTime now = System.DateTime.Now;
            // Uses local time as year, two-digit month, day, hour, minute and second, giving a
            // prefix shaped like yyyyMMdd_HHmmss_. An fname of setup.ini thus becomes that prefix
            // plus setup.ini, so ReadSetup(fname) does not open this output unless the file is
            // renamed. Two writes with the same fname in the same second share a path, and the
            // later one replaces the earlier.
            string nowstr = now.Year.ToString() +
                now.Month.ToString("00") +
                now.Day.ToString("00") + "_" +  
                now.Hour.ToString("00") +
                now.Minute.ToString("00") +
                now.Second.ToString("00") + "_";

            string documents = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string path = documents + "\\" + nowstr + fname;

            // GetEncoding throws if the runtime has no Shift_JIS code page available.
            System.Text.Encoding sjisEnc = System.Text.Encoding.GetEncoding("shift_jis");
            // With append set to false, this creates the file or truncates an existing one.
            System.IO.StreamWriter sw = new System.IO.StreamWriter(path, false, sjisEnc);

            sw.WriteLine(file_top);

            for(int i = 0;i< this.ParaNamesLen;i++)
            {
                // For example, index 0 holding 30 writes the line CTRL_WORKTM = 30.
                string wri = ParaNames[i] +" = "+ ParaValeus[i].ToString();
                sw.WriteLine(wri);
            }

            // Close flushes the buffered lines and releases the file, so the file is complete only
            // after this call.
            sw.Close();
            return result;
        }
    }
}
