/*
 * Defines a fixed binary record of 72 integer settings plus two checksum words, holds one zeroed
 * copy of it, and fills in that record's checksum pair. Setup_t uses sequential layout, so field
 * order decides memory order. CalcSums takes a record by ref, adds every setting into a 64-bit
 * accumulator, and writes sum_adj and sum_all back into the same record. The checksum fields are
 * not themselves summed, so CalcSums can be rerun after any field changes and always refreshes the
 * pair from the current settings.
 */
using System;

using System.Runtime.InteropServices;

namespace eddyRemoApp1
{
    /// <summary>
    /// Holds one Setup_t in setupp. CalcSums does not read setupp itself but works on whichever
    /// record the caller passes, setupp included.
    /// </summary>
    class SetupFormat
    {
        /// <summary>
        /// Sequential layout keeps the declared order when the struct is marshaled. Every field is
        /// a 4-byte int or UInt32, so there is no padding: the 74 fields take 296 bytes, with
        /// sum_adj and sum_all as the last 8.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Setup_t
        {
            /// <summary>
            /// work_time and now_time are UInt32 while the rest are int, which is why CalcSums adds
            /// these two directly and casts all the others.
            /// </summary>
            public UInt32 work_time;            //!< 作動時間

            public int auto_end_diam;           //!< 終了幹径
            public int auto_height;             //!< 打ち上げ高さ
            public int auto_endstop;            //!< 強制終了
            public int wheelspd_spiral;         //!< 螺旋時：ホイール押付速度
            public int spiral_upadj;            //!< 螺旋サバ読み量
            public int ast_spiral_slip;         //!< 螺旋時滑り検知(通常時)
            public int ast_virt_slip;           //!< 直動時：滑り検知(通常時)
            public int height_limit;            //!< 目標打ち上げ高さ
            public int virt_speed;              //!< 直動上昇速度
            public int press_ref;               //!< 目標押圧(直動時)
            public int toe_spiral;              //!< 螺旋時トー角
            public int toe_virt;                //!< 直動時トー角
            public int astdiff_spiral;          //!< 螺旋時差分補正値
            public int astdiff_virt;            //!< 直動時差分補正値
            public int ast_spiral;              //!< 螺旋時8番補正値
            public int ast_virt;                //!< 直動時Asst補正値
            public int cut_sawi;                //!< 切断電流閾値
            public int down_duty_limit;         //!< 直動下降duty上限値
            public UInt32 now_time;             //!< 制御時間

            public int duty_limit;              //!< 押付けDuty上限
            public int ilim_immed;              //!< 押付け瞬時電流閾値
            public int ilim_cont;               //!< 押付け連続電流閾値
            public int icont_time;              //!< 押付け連続電流時間
            public int ipg;                     //!< 押付け電流制御比例ゲイン
            public int iig;                     //!< 押付け電流制御積分ゲイン
            public int idg;                     //!< 押付け電流制御微分ゲイン
            public int ioffset;                 //!< 押付け電流制御オフセット
            public int spdlim;                  //!< 押付け速度上限値
            public int prs_refduty;             //!< 押付け：基本duty値
            public int prs_coef;                //!< 押付け：バックラッシュ加算値
            public int rel_refduty;             //!< 開放押付け：基本duty値
            public int rel_coef;                //!< 開放押付け：バックラッシュ加算値
            public int pos_compcoef;            //!< 押付け位置制御重力補償項
            public int pos_upper;               //!< 押付け位置PID積分上限値
            public int pos_lower;               //!< 押付け位置PID積分下限値
            public int poserr;                  //!< 押付けロック誤差閾値
            public int poserrtime;              //!< 押付けロック継続時間
            public int ppg;                     //!< 押付け位置制御比例ゲイン
            public int pig;                     //!< 押付け位置制御積分ゲイン
            public int iir1;                    //!< IIRフィルタ定数1
            public int iir2;                    //!< IIRフィルタ定数2
            public int iir3;                    //!< IIRフィルタ定数3

            public int w_duty_upper;            //!< ホイール押付けduty上限値
            public int w_ilim_imed;             //!< ホイール押付け瞬時電流閾値
            public int w_ilim_cont;             //!< ホイール押付け連続電流閾値
            public int w_icont_time;            //!< ホイール押付け連続電流時間
            public int w_ipg;                   //!< ホイール押付け電流制御比例ゲイン
            public int w_iig;                   //!< ホイール押付け電流制御積分ゲイン
            public int w_idg;                   //!< ホイール押付け電流制御微分ゲイン
            public int w_ioffset;               //!< ホイール押付け電流制御オフセット
            public int w_spdlim;                //!< ホイール押付け速度上限値
            public int w_spg_up;                //!< ホイール押付け：加速時速度制御比例ゲイン 
            public int w_sig_up;                //!< ホイール押付け：加速時速度制御積分ゲイン 
            public int w_spg_down;              //!< ホイール押付け：減速時速度制御比例ゲイン 
            public int w_sig_down;              //!< ホイール押付け：減速時速度制御積分ゲイン 
            public int w_pos_compcoef;          //!< ホイール押付け位置制御重力補償項
            public int w_posupper;              //!< ホイール押付け位置PID積分上限値
            public int w_poslower;              //!< ホイール押付け位置PID積分下限値
            public int w_poserr;                //!< ホイール押付けロック誤差閾値
            public int w_poserrtime;            //!< ホイール押付けロック継続時間
            public int w_ppg;                   //!< ホイール押付け位置制御比例ゲイン
            public int w_pig;                   //!< ホイール押付け位置制御積分ゲイン
            public int w_iir1;                  //!< ホイール押付け：IIRフィルタ定数1 
            public int w_iir2;                  //!< ホイール押付け：IIRフィルタ定数2 
            public int w_iir3;                  //!< ホイール押付け：IIRフィルタ定数3

            public int vbus_upper;              //!< 母線電圧上限値
            public int vbus_lower;              //!< 母線電圧下限値
            public int sawspd_hi;               //!< ソーセンサ減速閾値
            public int sawspd_low;              //!< ソーセンサ停止閾値
            public int saw_spg;                 //!< 速度制御用のP制御ゲイン
            public int saw_sig;                 //!< 速度制御用のI制御ゲイン

            /// <summary>
            /// Neither checksum field is part of the sum that CalcSums computes. After CalcSums
            /// runs, sum_adj brings the low 16 bits of the settings' sum up to 0xFFFF, and sum_all
            /// holds that total.
            /// </summary>
            public UInt32 sum_adj;              //!< checksum
            public UInt32 sum_all;              //!< checksum
        };

        /// <summary>
        /// A value-type field: passing it as ref setupp lets CalcSums update it in place. Assigning
        /// it to a local copies the whole record, and changes to that copy do not reach setupp.
        /// </summary>
        public Setup_t setupp;

        /// <summary>
        /// Leaves every field, the checksum pair included, at zero, so CalcSums has to run before
        /// the pair matches the settings. For this all-zero record, CalcSums gives sum_adj 0xFFFF
        /// and sum_all 0xFFFF.
        /// </summary>
        public SetupFormat()
        {
            this.setupp.work_time = 0;                 //!< 作動時間

            this.setupp.auto_end_diam = 0;
            this.setupp.auto_height = 0;
            this.setupp.auto_endstop = 0;
            this.setupp.wheelspd_spiral = 0;
            this.setupp.spiral_upadj = 0;
            this.setupp.ast_spiral_slip = 0;
            this.setupp.ast_virt_slip = 0;
            this.setupp.height_limit = 0;
            this.setupp.virt_speed = 0;
            this.setupp.press_ref = 0;
            this.setupp.toe_spiral = 0;
            this.setupp.toe_virt = 0;
            this.setupp.astdiff_spiral = 0;
            this.setupp.astdiff_virt = 0;
            this.setupp.ast_spiral = 0;
            this.setupp.ast_virt = 0;
            this.setupp.cut_sawi = 0;
            this.setupp.down_duty_limit = 0;
            this.setupp.now_time = 0;

            this.setupp.duty_limit = 0;
            this.setupp.ilim_immed = 0;
            this.setupp.ilim_cont = 0;
            this.setupp.icont_time = 0;
            this.setupp.ipg = 0;
            this.setupp.iig = 0;
            this.setupp.idg = 0;
            this.setupp.ioffset = 0;
            this.setupp.spdlim = 0;
            this.setupp.prs_refduty = 0;
            this.setupp.prs_coef = 0;
            this.setupp.rel_refduty = 0;
            this.setupp.rel_coef = 0;
            this.setupp.pos_compcoef = 0;
            this.setupp.pos_upper = 0;
            this.setupp.pos_lower = 0;
            this.setupp.poserr = 0;
            this.setupp.poserrtime = 0;
            this.setupp.ppg = 0;
            this.setupp.pig = 0;
            this.setupp.iir1 = 0;
            this.setupp.iir2 = 0;
            this.setupp.iir3 = 0;

            this.setupp.w_duty_upper = 0;
            this.setupp.w_ilim_imed = 0;
            this.setupp.w_ilim_cont = 0;
            this.setupp.w_icont_time = 0;
            this.setupp.w_ipg = 0;
            this.setupp.w_iig = 0;
            this.setupp.w_idg = 0;
            this.setupp.w_ioffset = 0;
            this.setupp.w_spdlim = 0;
            this.setupp.w_spg_up = 0;
            this.setupp.w_sig_up = 0;
            this.setupp.w_spg_down = 0;
            this.setupp.w_sig_down = 0;
            this.setupp.w_pos_compcoef = 0;
            this.setupp.w_posupper = 0;
            this.setupp.w_poslower = 0;
            this.setupp.w_poserr = 0;
            this.setupp.w_poserrtime = 0;
            this.setupp.w_ppg = 0;
            this.setupp.w_pig = 0;
            this.setupp.w_iir1 = 0;
            this.setupp.w_iir2 = 0;
            this.setupp.w_iir3 = 0;

            this.setupp.vbus_upper = 0;
            this.setupp.vbus_lower = 0;
            this.setupp.sawspd_hi = 0;
            this.setupp.sawspd_low = 0;
            this.setupp.saw_spg = 0;
            this.setupp.saw_sig = 0;

            this.setupp.sum_adj = 0;
            this.setupp.sum_all = 0;              //!< checksum
        }

        //! 各パラメータのチェックサム要素の計算値を求める
        //--------------------------------------------------------------------------
        // 関数名 : SetupFormat.CalcSums
        // 機能 : 各パラメータのチェックサム要素の計算値を求める
        // 補足 : なし
        // 引数 : Setup_t型構造体への参照
        // 戻値 : なし
        //--------------------------------------------------------------------------
        public void CalcSums(ref SetupFormat.Setup_t sup)
        {
            // The accumulator is 64-bit: there are at most 76 additions, none above 0xFFFFFFFF, so
            // the total stays below 2^39 and nothing wraps before the low 16 bits are taken.
            ulong locsum = 0;
            UInt32 wspos;

            locsum += sup.work_time;                 //!< 作動時間

            // Under the default unchecked context, casting int to UInt32 reinterprets negatives as
            // two's complement. So -1 adds 0xFFFFFFFF, which contributes 0xFFFF to the low 16
            // bits, the same as adding -1 in 16-bit arithmetic.
            locsum += (UInt32)sup.auto_end_diam;
            locsum += (UInt32)sup.auto_height;
            locsum += (UInt32)sup.auto_endstop;
            locsum += (UInt32)sup.wheelspd_spiral;
            locsum += (UInt32)sup.spiral_upadj;
            locsum += (UInt32)sup.ast_spiral_slip;
            locsum += (UInt32)sup.ast_virt_slip;
            locsum += (UInt32)sup.height_limit;
            locsum += (UInt32)sup.virt_speed;
            locsum += (UInt32)sup.press_ref;
            locsum += (UInt32)sup.toe_spiral;
            locsum += (UInt32)sup.toe_virt;
            locsum += (UInt32)sup.astdiff_spiral;
            locsum += (UInt32)sup.astdiff_virt;
            locsum += (UInt32)sup.ast_spiral;
            locsum += (UInt32)sup.ast_virt;
            locsum += (UInt32)sup.cut_sawi;
            locsum += (UInt32)sup.down_duty_limit;
            locsum += sup.now_time;

            locsum += (UInt32)sup.duty_limit;
            locsum += (UInt32)sup.ilim_immed;
            locsum += (UInt32)sup.ilim_cont;
            locsum += (UInt32)sup.icont_time;
            locsum += (UInt32)sup.ipg;
            locsum += (UInt32)sup.iig;
            locsum += (UInt32)sup.idg;
            locsum += (UInt32)sup.ioffset;
            locsum += (UInt32)sup.spdlim;
            locsum += (UInt32)sup.prs_refduty;
            locsum += (UInt32)sup.prs_coef;
            locsum += (UInt32)sup.rel_refduty;
            locsum += (UInt32)sup.rel_coef;
            locsum += (UInt32)sup.pos_compcoef;

            // This value is added as two 16-bit halves instead of whole. For example, pos_upper =
            // 0x00012345 adds 0x0001 and 0x2345, giving 0x2346, whereas a whole add would put
            // 0x2345 into the low 16 bits; and -1 adds 0xFFFF twice, leaving 0xFFFE. A matching
            // checksum therefore has to split the same four fields the same way.
            wspos = (UInt32)sup.pos_upper;      // 上位16 bitの加算
            locsum += wspos >> 16;
            locsum += wspos & 0xffff;           // 下位16 bitの加算

            wspos = (UInt32)sup.pos_lower;      // 上位16 bitの加算
            locsum += wspos >> 16;
            locsum += wspos & 0xffff;           // 下位16 bitの加算

            locsum += (UInt32)sup.poserr;
            locsum += (UInt32)sup.poserrtime;
            locsum += (UInt32)sup.ppg;
            locsum += (UInt32)sup.pig;
            locsum += (UInt32)sup.iir1;
            locsum += (UInt32)sup.iir2;
            locsum += (UInt32)sup.iir3;

            locsum += (UInt32)sup.w_duty_upper;
            locsum += (UInt32)sup.w_ilim_imed;
            locsum += (UInt32)sup.w_ilim_cont;
            locsum += (UInt32)sup.w_icont_time;
            locsum += (UInt32)sup.w_ipg;
            locsum += (UInt32)sup.w_iig;
            locsum += (UInt32)sup.w_idg;
            locsum += (UInt32)sup.w_ioffset;
            locsum += (UInt32)sup.w_spdlim;
            locsum += (UInt32)sup.w_spg_up;
            locsum += (UInt32)sup.w_sig_up;
            locsum += (UInt32)sup.w_spg_down;
            locsum += (UInt32)sup.w_sig_down;
            locsum += (UInt32)sup.w_pos_compcoef;

            // The wheel-side position limits get the same split into halves as pos_upper and
            // pos_lower above.
            wspos = (UInt32)sup.w_posupper;     // 上位16 bitの加算
            locsum += wspos >> 16;
            locsum += wspos & 0xffff;           // 下位16 bitの加算

            wspos = (UInt32)sup.w_poslower;     // 上位16 bitの加算
            locsum += wspos >> 16;
            locsum += wspos & 0xffff;           // 下位16 bitの加算

            locsum += (UInt32)sup.w_poserr;
            locsum += (UInt32)sup.w_poserrtime;
            locsum += (UInt32)sup.w_ppg;
            locsum += (UInt32)sup.w_pig;
            locsum += (UInt32)sup.w_iir1;
            locsum += (UInt32)sup.w_iir2;
            locsum += (UInt32)sup.w_iir3;

            locsum += (UInt32)sup.vbus_upper;
            locsum += (UInt32)sup.vbus_lower;

            locsum += (UInt32)sup.sawspd_hi;
            locsum += (UInt32)sup.sawspd_low;
            locsum += (UInt32)sup.saw_spg;
            locsum += (UInt32)sup.saw_sig;

            // Only the low 16 bits of the total are kept; for example, if the settings sum to
            // 0x12345, sum16 is 0x2345.
            UInt32 sum16 = (UInt32)(locsum & 0xffff);         // sum下位16 bit取得(checksumはsignedなのでlongで計算する)
            // sum16 is at most 0xFFFF, so this subtraction never underflows; with sum16 = 0x2345,
            // sum_adj is 0xDCBA.
            sup.sum_adj = (UInt32)(0xffff) - sum16;       // 補正分
            // sum16 plus sum_adj is always exactly 0xFFFF (for example, 0x2345 + 0xDCBA), so
            // sum_all holds 0xFFFF on every call whatever the settings. A record is consistent
            // when the low 16 bits of its settings' sum plus sum_adj give 0xFFFF.
            sup.sum_all = sup.sum_adj + sum16;            // 総和はチェックサム演算(0x00000000→0x0000ffffで計算)の結果となるように調整
        }
    }
}
