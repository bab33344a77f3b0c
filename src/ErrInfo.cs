/*
 * Maps numeric error codes to Japanese display texts. The enum fixes each code's number by its
 * position. The constructor fills one slot of the ErrName array for each code, so after
 * construction a caller reads a text with ErrName[(int)code] or with a raw integer that matches a
 * code. ErrName is an instance field, so each new ErrInfo builds and fills its own array. The
 * field is public and writable, so any holder of an instance can replace texts afterwards.
 */
namespace eddyRemoApp1
{
    /// <summary>
    /// Holds no state besides the name table, and it has no lookup method. Range checks on an index
    /// are left to the array itself.
    /// </summary>
    class ErrInfo
    {
        /// <summary>
        /// Only ERR_CODE_NONE has an explicit value. Every later member is one more than the member
        /// before it. Inserting or removing a member in the middle therefore renumbers everything
        /// after it, which changes which incoming integer maps to which text.
        /// </summary>
        public enum ErrCodeIndex
        {
            ERR_CODE_NONE = 0,
            ERR_CODE_CURRENT_EXCEED,
            ERR_CODE_CURRENT_OVER,
            ERR_CODE_SAW_TRANSCEIVER,
            ERR_CODE_EXB_TRANSCEIVER,
            ERR_CODE_BATTERY_VOLTAGE,
            ERR_CODE_MOTDRIVE_FAULT,
            ERR_CODE_POSITION_OVER,
            ERR_CODE_SARVO_HIGHTEMP,
            ERR_CODE_PRESS_OUTRANGE,
            ERR_CODE_FALL_DETECTION,
            ERR_CODE_OPERATE_CHECK,
            ERR_CODE_SETUP_TIMEOUT,
            ERR_CODE_LOGIC_ERROR,
            ERR_CODE_STR_DIFFERENCE,
            ERR_CODE_PRS_OPEN_CURRENT,
            ERR_CODE_SAWBRD_SETUP,
            ERR_CODE_SAW_TILT_SENSOR,
            ERR_CODE_AUTO_QUICK_TMOUT,
            ERR_CODE_AUTO_RISE_TMOUT,
            ERR_CODE_AUTO_FALL_TMOUT,
            /// <summary>
            /// The trailing numbers on these lines are notes only. The compiler assigns values by
            /// position. Counting up from NONE = 0 gives WIFI_TIMEOUT = 21, which agrees with the
            /// note.
            /// </summary>
            ERR_CODE_WIFI_TIMEOUT,    //21   
            ERR_CODE_PRESS_SENSOR,    //22  
            ERR_CODE_PRESS_CONTROL,   //23  
            ERR_CODE_HEIGHT_LIMIT,    //24 
            ERR_CODE_SRV_TRANSCEIVER, //25 
            ERR_CODE_SAWBRD_LOWVOL,   //26 
            ERR_CODE_SAWBRD_OVERCUR,  //27 
            ERR_CODE_SAWBRD_SPEED,    //28 
            ERR_CODE_SAWBRD_INSSPIN,  //29 
            ERR_CODE_SAWBRD_CURRENT,  //30 
            ERR_CODE_SAWBRD_UNKNOWN,  //31 
            ERR_CODE_SAWBRD_BATTERY,  //32 
            ERR_CODE_SAWBRD_FETAH,    //33 
            ERR_CODE_SAWBRD_FETAL,    //34 
            ERR_CODE_SAWBRD_FETBH,    //35 
            ERR_CODE_SAWBRD_FETBL,    //36 
            ERR_CODE_SAWBRD_FETCH,    //37 
            ERR_CODE_SAWBRD_FETCL,    //38 
            ERR_CODE_SAWBRD_TEMP,     //39 
            ERR_CODE_STR_OUTRANGE,    //40
            ERR_CODE_SERVO_POWER,     //41
            ERR_CODE_EEPROM_CRUSH,    //42
            ERR_CODE_LOCK_OPEN,       //43
            ERR_CODE_SAWUNIT_OFF,     //44
            /// <summary>
            /// MAX is a count, not an error. It must stay the last member because it sizes ErrName.
            /// With 45 members before it (0 to 44), MAX equals 45.
            /// </summary>
            ERR_CODE_MAX              //45

        };

        /// <summary>
        /// One slot per code below ERR_CODE_MAX (45), so valid indexes run 0 to 44 and MAX itself
        /// has no slot. Callers indexing with a raw code of 45 or more get an
        /// IndexOutOfRangeException.
        /// </summary>
        public string[] ErrName = new string[(int)ErrCodeIndex.ERR_CODE_MAX];

        /// <summary>
        /// Assigns exactly one text to each code from 0 to 44, which covers every slot in the
        /// array. Any code added later before MAX that gets no assignment here stays null. A caller
        /// that reads it receives null instead of a text.
        /// </summary>
        public ErrInfo()
        {
           // Code 0 is a real slot whose text reports that no error is present. Callers can
           // display it like any other code, without a special case for zero.
           ErrName[(int)ErrCodeIndex.ERR_CODE_NONE] = "エラーなし";
            ErrName[(int)ErrCodeIndex.ERR_CODE_CURRENT_EXCEED] = "瞬時電流超過";
            ErrName[(int)ErrCodeIndex.ERR_CODE_CURRENT_OVER] = "連続電流超過";
            ErrName[(int)ErrCodeIndex.ERR_CODE_SAW_TRANSCEIVER] = "チェンソー通信";
            ErrName[(int)ErrCodeIndex.ERR_CODE_EXB_TRANSCEIVER] = "拡張ボード通信";
            ErrName[(int)ErrCodeIndex.ERR_CODE_BATTERY_VOLTAGE] = "Bldc電圧異常";
            ErrName[(int)ErrCodeIndex.ERR_CODE_MOTDRIVE_FAULT] = "モータドライバフォルト";
            ErrName[(int)ErrCodeIndex.ERR_CODE_POSITION_OVER] = "位置限界";
            ErrName[(int)ErrCodeIndex.ERR_CODE_SARVO_HIGHTEMP] = "サーボ温度異常";
            ErrName[(int)ErrCodeIndex.ERR_CODE_PRESS_OUTRANGE] = "押しつけ圧センサ";
            ErrName[(int)ErrCodeIndex.ERR_CODE_FALL_DETECTION] = "落下検知エラー";
            ErrName[(int)ErrCodeIndex.ERR_CODE_OPERATE_CHECK] = "動作チェックエラー";
            ErrName[(int)ErrCodeIndex.ERR_CODE_SETUP_TIMEOUT] = "原点出しタイムアウト";
            ErrName[(int)ErrCodeIndex.ERR_CODE_LOGIC_ERROR] = "動作確認処理ロジックエラー";
            ErrName[(int)ErrCodeIndex.ERR_CODE_STR_DIFFERENCE] = "ステア角度差エラー";
            ErrName[(int)ErrCodeIndex.ERR_CODE_PRS_OPEN_CURRENT] = "押しつけ開時電流エラー";
            ErrName[(int)ErrCodeIndex.ERR_CODE_SAWBRD_SETUP] = "チェンソー駆動部セットアップエラー";
            ErrName[(int)ErrCodeIndex.ERR_CODE_SAW_TILT_SENSOR] = "チェンソー傾きセンサエラー";
            ErrName[(int)ErrCodeIndex.ERR_CODE_AUTO_QUICK_TMOUT] = "オート動作チェンソー加速タイムアウト";
            ErrName[(int)ErrCodeIndex.ERR_CODE_AUTO_RISE_TMOUT] = "オート動作開始時ステアタイムアウト";
            ErrName[(int)ErrCodeIndex.ERR_CODE_AUTO_FALL_TMOUT] = "オート動作終了動作ステアタイムアウト";
            ErrName[(int)ErrCodeIndex.ERR_CODE_WIFI_TIMEOUT] = "無線Lanタイムアウト";
            // From here on, the trailing numbers repeat the enum's positional values. The index
            // actually used comes from the enum member, not from the note.
            ErrName[(int)ErrCodeIndex.ERR_CODE_PRESS_SENSOR] = "押しつけ圧センサ絶対値異常"; //22
            ErrName[(int)ErrCodeIndex.ERR_CODE_PRESS_CONTROL] = "押しつけ制御異常";          //23
            ErrName[(int)ErrCodeIndex.ERR_CODE_HEIGHT_LIMIT] = "高さ上限";                  //24
            ErrName[(int)ErrCodeIndex.ERR_CODE_SRV_TRANSCEIVER] = "サーボ通信エラー";           //25
            ErrName[(int)ErrCodeIndex.ERR_CODE_SAWBRD_LOWVOL] =  "チェンソー駆動部(低電圧)";      //26
            ErrName[(int)ErrCodeIndex.ERR_CODE_SAWBRD_OVERCUR] = "チェンソー駆動部(オーバーカレント)";    //27 
            ErrName[(int)ErrCodeIndex.ERR_CODE_SAWBRD_SPEED] = "チェンソー駆動部(速度異常)";       //28
            ErrName[(int)ErrCodeIndex.ERR_CODE_SAWBRD_INSSPIN] = "チェンソー駆動部(InstaSpinエラー)";       //29 
            ErrName[(int)ErrCodeIndex.ERR_CODE_SAWBRD_CURRENT] = "チェンソー駆動部(連続電流)";      //30 
            ErrName[(int)ErrCodeIndex.ERR_CODE_SAWBRD_UNKNOWN] = "チェンソー駆動部フォルト(要因つかめず)";      //31 
            ErrName[(int)ErrCodeIndex.ERR_CODE_SAWBRD_BATTERY] = "チェンソー駆動部フォルト(電源)";      //32
            ErrName[(int)ErrCodeIndex.ERR_CODE_SAWBRD_FETAH]   = "チェンソー駆動部フォルト(FETAH)";      //33 
            ErrName[(int)ErrCodeIndex.ERR_CODE_SAWBRD_FETAL]   = "チェンソー駆動部フォルト(FETAL)";      //34 
            ErrName[(int)ErrCodeIndex.ERR_CODE_SAWBRD_FETBH]   = "チェンソー駆動部フォルト(FETBH)";      //35 
            ErrName[(int)ErrCodeIndex.ERR_CODE_SAWBRD_FETBL]   = "チェンソー駆動部フォルト(FETBL)";      //36 
            ErrName[(int)ErrCodeIndex.ERR_CODE_SAWBRD_FETCH]   = "チェンソー駆動部フォルト(FETCH)";      //37 
            ErrName[(int)ErrCodeIndex.ERR_CODE_SAWBRD_FETCL]   = "チェンソー駆動部フォルト(FETCL)";      //38 
            ErrName[(int)ErrCodeIndex.ERR_CODE_SAWBRD_TEMP]    = "チェンソー駆動部フォルト(温度)";      //39 
            ErrName[(int)ErrCodeIndex.ERR_CODE_STR_OUTRANGE] = "ステア角度範囲外";              //40
            ErrName[(int)ErrCodeIndex.ERR_CODE_SERVO_POWER] = "サーボ12V電源PowerGood異常";    //41
            ErrName[(int)ErrCodeIndex.ERR_CODE_EEPROM_CRUSH] = "外部FlashRAMの破損異常";       //42
            ErrName[(int)ErrCodeIndex.ERR_CODE_LOCK_OPEN] = "ロックセンサ外れ異常";            //43
            // Fills index 44, the highest slot the array has. A raw code of 45 (MAX) or above has
            // no text and throws instead of returning one.
            ErrName[(int)ErrCodeIndex.ERR_CODE_SAWUNIT_OFF] = "チェンソー着座センサ外れ異常";



    }

    }
}
