/*
 * Drives a measuring device through a command protocol. It builds command strings, tracks the
 * outcome of the last command, and decodes the device's text and binary replies into three-axis
 * magnetic samples, calibration data and memory listings. The Set* methods stamp m_CommandRsp with
 * the send time, mark the result pending (-1) and store the command in m_strCmd. The Send* methods
 * and the bool-returning wrappers write a command straight through raise_OnWriteCmd and leave the
 * result slot alone. Replies arrive through the CmdResp overrides RespLine (text lines) and
 * RespBin (byte stream), which set the result and hand complete packets to the decoders, while
 * GetRetCmd polls that result with a five-second limit. Decoded samples are appended to
 * m_rspBinDat and, once openCsvFile has succeeded, also written as CSV lines whose layout depends
 * on setWriteTimeFormat and setWriteMode.
 */
using System;
using Axel;
using System.Collections.Generic;
using System.Linq;

using System.Runtime.InteropServices;
using System.Diagnostics;


/// <summary>
/// All decoding state lives in instance fields and carries over from one reply call to the next:
/// the receive buffer, the snoop flag, the pending memlr entry and the per-axis min/max extrema.
/// </summary>
public class MbCmd : CmdResp
{
    // コマンド送信結果用構造体
    public class _command_resp
    {
        public string strCmdName;           // コマンド名
        /// <summary>
        /// GetRetCmd measures its five-second timeout from this stamp, so it has to be set before
        /// the reply can arrive.
        /// </summary>
        public DateTime dtSendDt;           // 発行時刻
        /// <summary>
        /// Every Set* method writes -1 here to mean no reply yet, and GetRetCmd returns as soon as
        /// the value is anything else.
        /// </summary>
        public short iResult;               // 0 <= 結果 <= 2 正常、異常、タイムアウト

        public _command_resp()
        {
        }
    };

    /// <summary>
    /// When true, OnOneRecord and OnOneRecordMtb widen the per-axis min/max and recompute the
    /// midpoint offsets for every decoded sample; SetCalFlg changes it.
    /// </summary>
    public bool m_flgCalibration = false;                          // 計算を行う場合、true

    /// <summary>
    /// Bytes carried between RespBin calls. A packet split across two reads stays at the front of
    /// this list until its remaining bytes arrive.
    /// </summary>
    protected List<byte>  m_RxBin;                // 受信データ
    protected string      m_strCmd;               // コマンド文字列
    /// <summary>
    /// While true, RespBin discards bytes up to and including the next 0xc1 before it tries to
    /// match any packet.
    /// </summary>
    protected bool        m_bSnoop;               // スニップモードの有効フラグ
    /// <summary>
    /// Filled by IsBatt inside RespBin and handed out by getBattDat; it stays 0 until a battery
    /// reply has been seen.
    /// </summary>
    protected float       m_fVolt;                // batdat保存用
    /// <summary>
    /// Its time, X, Y and Z lists are appended together for each decoded sample, so index i in each
    /// list belongs to the same sample.
    /// </summary>
    protected dataReceiveMbCmd m_rspBinDat;       // リアルタイムデータ測定保存用
    protected dataReceiveMemlrCmd m_rspMemlrDat;  // メモリデータ一覧取得保存用

    /// <summary>
    /// Holds the entry header (1 to 8) seen last in a memlr listing. The next listing line goes
    /// into that slot, and OnMemlrRecord then sets this back to 0, so further lines before another
    /// header are dropped.
    /// </summary>
    protected int m_flgMemlrNo = 0;               // メモリデータ一覧取得数保存用 0:非取得中
    /// <summary>
    /// Only a successful openCsvFile sets this to true; the record decoders write a CSV line for
    /// each sample only while it is true.
    /// </summary>
    protected bool m_flgWrite;                    // csvファイルの書き込みを行うフラグ true: 書き込みを行う,false: 書き込みを行わない
    protected MyFileAccess m_fileAccess = new MyFileAccess();    // 関数操作用クラス
    /// <summary>
    /// When true, the CSV time field is written as HHMMSSmmm, built from the device's millisecond
    /// counter, instead of the raw count.
    /// </summary>
    protected bool m_flgWriteTimeFormat;          //　時間表示を絶対時間に変更するフラグ
    /// <summary>
    /// When true, CSV lines carry the axis values as received plus the correction matrix entries,
    /// instead of the corrected hx, hy, hz.
    /// </summary>
    protected bool m_flgWriteMode = false;        //　保存ファイルの形式をファイル形式に変更するフラグ
    protected List<string> m_lstMemList = new List<string>();
    // コマンド送信結果
    protected readonly _command_resp m_CommandRsp = new _command_resp();

    /*---------------------------------------------------------------------------------------------
     *    磁気センサ校正
     *--------------------------------------------------------------------------------------------*/
    protected CalMag m_CalMag = new CalMag();
    /// <summary>
    /// Working record shared by the decoders: the record decoders fill bectl, OnCalRecord fills
    /// cal, and CalMag derives mag and mat from them.
    /// </summary>
    protected CalMag._cal_ret m_dat  = new CalMag._cal_ret();   // 計算データ構造体
    protected int[] m_bectl    = new int[5];
    protected double[,] m_mat  = new double[3, 3];

    /// <summary>
    /// The extrema start at opposite sentinels, so the first calibration sample replaces both max
    /// and min. CalbInit restores the same values.
    /// </summary>
    protected double  m_iXCalMax = -999999999.0;
    protected double  m_iXCalMin =  999999999.0;
    /// <summary>
    /// Each offset is the midpoint of that axis's extrema. For example, hx samples ranging from -20
    /// to 40 give an X offset of 10.
    /// </summary>
    protected double  m_iXOffset = 0.0;

    protected double  m_iYCalMax = -999999999.0;
    protected double  m_iYCalMin =  999999999.0;
    protected double  m_iYOffset = 0.0;

    protected double  m_iZCalMax = -999999999.0;
    protected double  m_iZCalMin =  999999999.0;
    protected double  m_iZOffset = 0.0;

    /// <summary>
    /// コマンド：メモリ測定開始コマンド
    /// </summary>
    /// <param name="bAbsolute">コマンドタイプ：true 絶対時刻、false 相対時刻</param>
    /// <param name="nStartTime">開始時刻</param>
    /// <param name="nSampling">サンプリング間隔[ms]</param>
    /// <param name="nCount">ログ保持数</param>
    /// <param name="nTimes">間隔発行数</param>
    /// <returns>コマンド文字列</returns>
    protected string GetMbCmd(bool bAbsolute, uint nStartTime, int nSampling, int nCount, int nTimes)
    {
        // A relative start time gets a leading '+' and an absolute one gets none, and the time is
        // zero-padded to nine digits. For example, bAbsolute=false, 5, 100, 10, 1 gives "mb
        // +000000005 100 10 1".
        string strFormat = (bAbsolute ? "" : "+");      // 実行コマンドフォーマット

        // mb 開始時刻 サンプリング間隔[ms] ログ保持数 間隔発行数
        return string.Format("mb {0}{1} {2} {3} {4}", strFormat, nStartTime.ToString("000000000"), nSampling, nCount, nTimes);
    }

    /// <summary>
    /// コマンド：ライブ測定開始コマンド
    /// </summary>
    /// <param name="bAbsolute">コマンドタイプ：true 絶対時刻、false 相対時刻</param>
    /// <param name="nStartTime">開始時刻</param>
    /// <param name="nSampling">サンプリング間隔[ms]</param>
    /// <param name="nCount">ログ保持数</param>
    /// <param name="nTimes">間隔発行数</param>
    /// <returns>コマンド文字列</returns>
    protected string GetMtbCmd(bool bAbsolute, uint nStartTime, int nSampling, int nCount, int nTimes)
    {
        // Same layout as GetMbCmd under the mtb verb. For example, true, 120, 50, 3, 2 gives "mtb
        // 000000120 50 3 2".
        string strFormat = (bAbsolute ? "" : "+");      // 実行コマンドフォーマット

        // mtb 開始時刻 サンプリング間隔[ms] ログ保持数 間隔発行数
        return string.Format("mtb {0}{1} {2} {3} {4}", strFormat, nStartTime.ToString("000000000"), nSampling, nCount, nTimes);
    }

    /// <summary>
    /// コマンド：自動ON-OFFコマンド
    /// </summary>
    /// <param name="bAbsolute">コマンドタイプ：true 絶対時刻、false 相対時刻</param>
    /// <param name="flgOff">自動ON-OFFのフラグ</param>
    /// <returns>コマンド文字列</returns>
    protected string GetSniffCmd(bool bAbsolute, bool flgOff)
    {
        // Unlike the other builders, the sniff strings carry their own CR LF terminator.
        if (flgOff == true)
        {
            // sniffデータの解析をおこなわないコマンド(true)
            return "sniff off\r\n";
        }

        return "sniff 5\r\n";
    }

    /// <summary>
    /// コマンド：メモリ測定開始コマンド
    /// </summary>
    /// <param name="bAbsolute">コマンドタイプ：true 絶対時刻、false 相対時刻</param>
    /// <param name="iMode">測定開始のモード</param>
    /// <returns>コマンド文字列</returns>
    protected string GetMemCmd(bool bAbsolute, int iMode)
    {
        // mem モード
        return string.Format("{0}{1}", "mem", " " + iMode);
    }

    /// <summary>
    /// コマンド：メモリ一覧取得コマンド
    /// </summary>
    /// <param name="bAbsolute">コマンドタイプ：true 絶対時刻、false 相対時刻</param>
    /// <returns>コマンド文字列</returns>
    protected string GetMemlrCmd(bool bAbsolute)
    {
        return string.Format("{0}", "memlr");
    }

    /// <summary>
    /// コマンド：メモリ取得コマンド
    /// </summary>
    /// <param name="bAbsolute">コマンドタイプ：true 絶対時刻、false 相対時刻</param>
    /// <param name="iLst">選択するメモリ番号</param>
    /// <returns>コマンド文字列</returns>
    protected string GetMemrCmd(bool bAbsolute, int iLst)
    {
        // memr メモリ番号
        return string.Format("{0}{1}", "memr", " " + iLst);
    }

    /// <summary>
    /// コマンド：メモリ削除コマンド
    /// </summary>
    /// <param name="bAbsolute">コマンドタイプ：true 絶対時刻、false 相対時刻</param>
    /// <returns>コマンド文字列</returns>
    protected string GetMemersCmd(bool bAbsolute)
    {
        return string.Format("{0}", "memers");
    }

    /// <summary>
    /// コマンド：実行中のコマンド表示させるコマンド
    /// </summary>
    /// <param name="bAbsolute">コマンドタイプ：true 動作、false 不動作</param>
    /// <returns>コマンド文字列</returns>
    protected string GetMsetcCmd(bool bAbsolute)
    {
        // Yields "msetc on" when bAbsolute is true and "msetc off" otherwise.
        string strCmd;

        if (bAbsolute == true)
        {
            strCmd = "on";
        }
        else 
        {
            strCmd = "off";
        }

        strCmd = "msetc " + strCmd;
        
        // 実行中のコマンド表示を行うコマンド
        return strCmd;
    }

    /// <summary>
    /// コマンド応答行受信 override from CmdResp
    /// </summary>
    /// <param name="strCmdToken">送信コマンド</param>
    /// <param name="strLine">受信行</param>
    /// <returns>処理を継続するとき true</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    override public
    bool RespLine(string[] strCmdToken, string strLine)
    {
        // 送信トークン参照できないとき、何もしない
        if ((strCmdToken == null) || (strCmdToken.Length == 0))
        {
            // Returning true lets the caller keep delivering lines even though no command can be
            // matched.
            return true;
        }
        // 受信データがmemlrのとき
        if(strCmdToken[0].ToLower() == "memlr")
        {
            // 受信データがメモリ番号の記載されている行のとき
            if (strLine.Length >= 11 && strLine.Substring(0, 11).ToLower() == "mem entry 1")
            {
                // A header line is matched on its first 11 characters, ignoring case. The header
                // itself is not stored; it only selects the slot for the line that follows it.
                m_flgMemlrNo = 1;
            }

            else if (strLine.Length >= 11 && strLine.Substring(0, 11).ToLower() == "mem entry 2")
            {
                m_flgMemlrNo = 2;
            }

            else if (strLine.Length >= 11 && strLine.Substring(0, 11).ToLower() == "mem entry 3")
            {
                m_flgMemlrNo = 3;
            }

            else if (strLine.Length >= 11 && strLine.Substring(0, 11).ToLower() == "mem entry 4")
            {
                m_flgMemlrNo = 4;
            }

            else if (strLine.Length >= 11 && strLine.Substring(0, 11).ToLower() == "mem entry 5")
            {
                m_flgMemlrNo = 5;
            }

            else if (strLine.Length >= 11 && strLine.Substring(0, 11).ToLower() == "mem entry 6")
            {
                m_flgMemlrNo = 6;
            }

            else if (strLine.Length >= 11 && strLine.Substring(0, 11).ToLower() == "mem entry 7")
            {
                m_flgMemlrNo = 7;
            }

            else if (strLine.Length >= 11 && strLine.Substring(0, 11).ToLower() == "mem entry 8")
            {
                m_flgMemlrNo = 8;
            }
            // 受信データが"ok"の行のとき
            else if (strLine.Length >= 2 && strLine.Substring(0, 2).ToLower() == "ok")
            {
                // Under memlr, an ok line is matched by its prefix, and the method still falls
                // through to return true instead of stopping as the plain ok case below does.
                m_CommandRsp.iResult = (short)CmdResp.RETRES.RETRES_OK;   // 正常終了
                Debug.WriteLine("memlr command ret OK");
            }
            else
            {
                // memory entry 1の場合
                if(m_flgMemlrNo == 1)
                {
                    // 受信データ取得
                    OnMemlrRecord(1, strLine);
                }
                // memory entry 2の場合
                else if (m_flgMemlrNo == 2)
                {
                    // 受信データ取得
                    OnMemlrRecord(2, strLine);
                }
                // memory entry 3の場合
                else if (m_flgMemlrNo == 3)
                {
                    // 受信データ取得
                    OnMemlrRecord(3, strLine);

                }
                // memory entry 4の場合
                else if (m_flgMemlrNo == 4)
                {
                    // 受信データ取得
                    OnMemlrRecord(4, strLine);
                }
                // memory entry 5の場合
                else if (m_flgMemlrNo == 5)
                {
                    // 受信データ取得
                    OnMemlrRecord(5, strLine);
                }
                // memory entry 6の場合
                else if (m_flgMemlrNo == 6)
                {
                    // 受信データ取得
                    OnMemlrRecord(6, strLine);
                }
                // memory entry 7の場合
                else if (m_flgMemlrNo == 7)
                {
                    // 受信データ取得
                    OnMemlrRecord(7, strLine);
                }
                // memory entry 8の場合
                else if (m_flgMemlrNo == 8)
                {
                    // 受信データ取得
                    OnMemlrRecord(8, strLine);
                }

            }
                       
        }
        // 受信データが"ok"の行のとき
        else if (strLine.ToLower() == "ok")
        {
            // Outside memlr, the whole lowercased line must equal ok; a line such as "ok 1"
            // matches nothing and processing continues.
            m_CommandRsp.iResult = (short)CmdResp.RETRES.RETRES_OK;   // 正常終了
            Debug.WriteLine("MbCmd::RespLine : command ret OK");
            return false;               // ここで処理を打ち切る
        }

        // 受信データが"ng"の行のとき
        else if (strLine.ToLower() == "ng")
        {
            m_CommandRsp.iResult = (short)CmdResp.RETRES.RETRES_NG;       // 異常終了
            Debug.WriteLine("MbCmd::RespLine : command ret NG");
            return false;                   // ここで処理を打ち切る
        }

        // 処理を継続するとき、true を返す。
        return true;
    }

    /// <summary>
    /// コマンド応答バイナリ行受信 override from CmdResp
    /// </summary>
    /// <param name="strCmdToken">送信コマンド</param>
    /// <param name="RxBuf">受信バイトリスト</param>
    override public
    void RespBin(string[] strCmdToken, List<byte> RxBuf)
    {
        // New bytes are appended after whatever was left over by the previous call. m_RxBin must
        // already refer to a list when the first bytes arrive.
        m_RxBin.AddRange(RxBuf);
        // Filled by IsSett when a sett reply is found at the front; otherwise it stays at its
        // default value.
        DateTime dtSendTime = default(DateTime);
        if (m_RxBin.Count == 0) return;

        // Each pass removes at most one packet or reply from the front. The loop ends when the
        // buffer is empty or when nothing at the front can be matched yet.
        do
        {
            // snoop時の処理
            if (m_bSnoop && (m_RxBin.Count > 0))
            {
                do
                {
                    // 0xc1 closes every binary packet (index 19 for mtb, 18 for mb and 14 for
                    // mcalb), so it marks where the next packet may begin.
                    if (m_RxBin[0] == 0xc1)
                    {
                        break;
                    }

                    // Drops one byte that cannot start a packet.
                    m_RxBin.RemoveRange(0, 1);
                } while (m_RxBin.Count > 0);

                // If no 0xc1 was found, the buffer is now empty and snoop mode stays on for the
                // next call.
                if (m_RxBin.Count > 0)
                {
                    m_bSnoop = false; // バイナリ切り替え処理終わったので解除

                    m_RxBin.RemoveRange(0, 1);  // 0xc1取り除く
                }
            }

            //mtbデータの判定
            if (m_RxBin.Count >= 20)
            {
                // A live record is 20 bytes: the letters 'mtb', four time bytes, three four-byte
                // axis values, then 0xc1 at index 19.
                if ((m_RxBin[0] == 'm') && (m_RxBin[1] == 't') && (m_RxBin[2] == 'b') && (m_RxBin[19] == 0xc1))
                {
                    // mtbデータ処理
                    OnOneRecordMtb(m_RxBin);
                    m_RxBin.RemoveRange(0, 20); // 使った分削除
                    // continue re-tests the loop condition, so an emptied buffer ends the call
                    // here.
                    continue;
                }
                else
                {
                    // Twenty or more bytes that do not form a live record put the parser back into
                    // snoop mode. The mb, mcalb and text checks below still run on the same bytes
                    // in this pass, and snoop mode ends again when one of them takes them.
                    m_bSnoop = true; // 値が合わないので、バイナリ切り替えへ
                }
            }

            // mbデータの判定
            if ((m_RxBin.Count >= 19) && (m_RxBin[0] == 'm') && (m_RxBin[1] == 'b') && (m_RxBin[18] == 0xc1))
            {
                // mbデータ処理
                OnOneRecord(m_RxBin);

                // The record is decoded before its 19 bytes are removed, because OnOneRecord reads
                // them by index from the front of this same list: 'mb', four time bytes, three
                // four-byte axes, and 0xc1 at index 18.
                m_RxBin.RemoveRange(0, 19); // 使った分削除
            }

            // calbデータの判定
            else if ((m_RxBin.Count >= 15) && (m_RxBin[0] == 'm') && (m_RxBin[1] == 'c') && (m_RxBin[2] == 'a') && (m_RxBin[3] == 'l') && (m_RxBin[4] == 'b') && (m_RxBin[14] == 0xc1))
            {
                // An mcalb packet is 15 bytes: five tag bytes, nine data bytes at indexes 5 to 13,
                // then 0xc1 at index 14.
                OnCalRecord(m_RxBin);

                m_RxBin.RemoveRange(0, 15); // 使った分削除
            }
            else
            {
                // batdatの判定
                if (IsBatt(ref m_RxBin, ref m_fVolt))
                {
                    // A recognised battery reply means the stream is back in step, so snoop mode
                    // is cleared.
                    m_bSnoop = false;
                    Debug.WriteLine("MbCmd::RespBin() volt " + m_fVolt);
                }
                // settの判定
                else if (IsSett(ref m_RxBin, ref dtSendTime))
                {
                    m_bSnoop = false;
                    DateTime dtTime = DateTime.Now;
                    // Difference between the current time of day and the time reported by sett,
                    // cut to whole milliseconds. It is only logged.
                    TimeSpan tsTimeSpan = TimeSpan.FromMilliseconds((int)(dtTime.TimeOfDay - dtSendTime.TimeOfDay).TotalMilliseconds);

                    Debug.WriteLine("AgebCmd::RespBin() sett found " + dtSendTime.ToString("HH:mm:ss.fff") + " PC=" + dtTime.ToString("HH:mm:ss.fff") + " diff=" + tsTimeSpan.TotalMilliseconds + " ms");
                }

                // OKの判定
                if (IsOk(ref m_RxBin))
                {
                    m_CommandRsp.iResult = (short)CmdResp.RETRES.RETRES_OK;   // 正常終了
                    Debug.WriteLine("MbCmd::RespBin() OK found");
                }

                // NGの判定
                else if(IsNg(ref m_RxBin))
                {
                    m_CommandRsp.iResult = (short)CmdResp.RETRES.RETRES_NG;   // 異常終了
                    Debug.WriteLine("MbCmd::RespBin() NG found");
                }
                else
                {
                    // A batt or sett match with no OK or NG after it also ends here, so any
                    // remaining bytes wait for the next call. If the mtb check turned snoop mode
                    // on, it stays on and the next call resynchronises on 0xc1.
                    break;  // 残りがあれば、跨がったパケットがあるので次へ
                }
            }
            // A packet or reply was taken from the front, so the next packet is kept.
            m_bSnoop = false;
        } while (m_RxBin.Count != 0);

    }

    /// <summary>
    /// 受信された完全な３軸磁気データを処理する
    /// </summary>
    /// <param name="RxBin">受信バイナリ</param>
    public void
    OnOneRecord(List<byte> RxBin)
    {
        // Bytes 2 to 5 form a big-endian millisecond counter, shifted through p one byte at a
        // time. For example, bytes 00 00 03 E8 give 3×256 + 232 = 1000.
        UInt32[] p = new UInt32[3];
        Union2 Buf = new Union2();

        // 受信データの要素を作り直す
        p[2] = RxBin[2] * (UInt32)0x100;
        p[1] = (RxBin[3] + p[2]) * (UInt32)0x100;
        p[0] = (RxBin[4] + p[1]) * (UInt32)0x100;
        UInt32 uTime = RxBin[5] + p[0];
        // Each axis is four bytes loaded into Union2 in the order b3, b2, b1, b0 and read back
        // through a. The X value is stored negated.
        Buf.b3 = RxBin[6];
        Buf.b2 = RxBin[7];
        Buf.b1 = RxBin[8];
        Buf.b0 = RxBin[9];
        m_dat.bectl[0] = -Buf.a;
        Buf.b3 = RxBin[10];
        Buf.b2 = RxBin[11];
        Buf.b1 = RxBin[12];
        Buf.b0 = RxBin[13];
        m_dat.bectl[1] = Buf.a;
        Buf.b3 = RxBin[14];
        Buf.b2 = RxBin[15];
        Buf.b1 = RxBin[16];
        Buf.b0 = RxBin[17];
        m_dat.bectl[2] = Buf.a;

        // 地磁気補正行列を作る
        m_CalMag.calCorrect(ref m_dat);

        // 補正用の計算が必要なとき
        if (m_flgCalibration == true)
        {
            // 複写
            CalMag._cal_ret dat = m_dat;
            // max x の更新
            if (m_iXCalMax < dat.mag.hx) m_iXCalMax = dat.mag.hx;
            // min xの更新
            if (m_iXCalMin > dat.mag.hx) m_iXCalMin = dat.mag.hx;

            // オフセットの計算
            m_iXOffset = (m_iXCalMin + m_iXCalMax) * 0.5;

            // max y の更新
            if (m_iYCalMax < dat.mag.hy) m_iYCalMax = dat.mag.hy;
            // min y の更新
            if (m_iYCalMin > dat.mag.hy) m_iYCalMin = dat.mag.hy;

            // オフセットの計算
            m_iYOffset = (m_iYCalMin + m_iYCalMax) * 0.5;

            // max z の更新
            if (m_iZCalMax < dat.mag.hz) m_iZCalMax = dat.mag.hz;
            // min z の更新
            if (m_iZCalMin > dat.mag.hz) m_iZCalMin = dat.mag.hz;

            // オフセットの計算
            m_iZOffset = (m_iZCalMin + m_iZCalMax) * 0.5;
        }

        // X, Y の畝計算
        CalMag._gio_mag_loc m = m_dat.mag;
        // Z の畝計算
        m_rspBinDat.m_dFukukaku = m.hz / m_iZCalMax * 90.0;
        m.hx = m.hx - m_iXOffset;
        m.hy = m.hy - m_iYOffset;
        m.hz = m.hz - m_iZOffset;
        
        // 地磁気フォーマットとremote-watchシステムで扱うデータの変換
        m_rspBinDat.time.Add( (Int32)uTime);                    // 時刻
        // Together with the time entry above, each sample adds one entry to every list, so the
        // four lists stay equal in length. delLstRspBinDat and init rely on that.
        m_rspBinDat.X.Add(m_dat.mag.hx);   // X軸
        m_rspBinDat.Y.Add(m_dat.mag.hy);   // Y軸
        m_rspBinDat.Z.Add(m_dat.mag.hz);   // Z軸

        // 書き込み要求があるとき
        if (m_flgWrite == true)
        {
            // 時間表示を絶対時間で上書きするとき
            if (m_flgWriteTimeFormat == true)
            {
                // 保存ファイル形態を変更するとき
                if (m_flgWriteMode == true)
                {
                    // Splits the counter into fields. For example, uTime 3723456 gives 3723 s and
                    // 456 ms, then 3 s, 2 min and 1 h, written as 010203456. Hours do not wrap at
                    // 24.
                    UInt32 nTotalSecs = uTime / 1000;                           // 経過秒
                    UInt32 nMilliSecs = uTime - nTotalSecs * 1000;              // 1000分の1秒
                    UInt32 nSeconds  = nTotalSecs % 60;                         // 秒
                    UInt32 nMinutes  = uTime / 60000 % 60;                      // 分
                    UInt32 nHours    = uTime / 60000 / 60;                      // 時

                    string c = ",";
                    int[] bectl = m_dat.bectl;
                    // Extended line: the tag, an empty field, the time, the three axis values as
                    // received (the stored X is negated back), then the matrix entries [0,1]
                    // through [2,2] in row order.
                    string csv = "mb,," + nHours.ToString("00") + nMinutes.ToString("00") + nSeconds.ToString("00")
                        + nMilliSecs.ToString("000") + c + (-bectl[0]) + c + bectl[1] + c + bectl[2] + "," + m_dat.mat[0, 1]
                        + "," + m_dat.mat[0, 2]
                        + "," + m_dat.mat[1, 0]
                        + "," + m_dat.mat[1, 1]
                        + "," + m_dat.mat[1, 2]
                        + "," + m_dat.mat[2, 0]
                        + "," + m_dat.mat[2, 1]
                        + "," + m_dat.mat[2, 2];
                    m_fileAccess.write(ref csv);
                }
                // 保存ファイル形態が通常のとき
                else
                {
                    // Same time split as above, but the line carries the corrected hx, hy, hz
                    // instead of the raw values and matrix.
                    UInt32 nTotalSecs = uTime / 1000;                           // 経過秒
                    UInt32 nMilliSecs = uTime - nTotalSecs * 1000;              // 1000分の1秒
                    UInt32 nSeconds = nTotalSecs % 60;                          // 秒
                    UInt32 nMinutes = uTime / 60000 % 60;                       // 分
                    UInt32 nHours = uTime / 60000 / 60;                         // 時
                    CalMag._gio_mag_loc dat = m_dat.mag;
                    string c = ",";
                    string csvMag = "mb,," + nHours.ToString("00") + nMinutes.ToString("00") + nSeconds.ToString("00") + nMilliSecs.ToString("000") + c +
                        dat.hx + c + dat.hy + c + dat.hz;
                    m_fileAccess.write(ref csvMag);
                }
            }
            // 時間表示を相対時間のままにするとき
            else
            {
                // 保存ファイル形態を変更するとき
                if (m_flgWriteMode == true)
                {
                    string c = ",";
                    int[] bectl = m_dat.bectl;
                    // Relative-time variant: the raw millisecond count goes into the time field
                    // unchanged, so 3723456 is written as is.
                    string csv = "mb,," + uTime + c + (-bectl[0]) + c + bectl[1] + c + bectl[2] + "," + m_dat.mat[0, 1]
                        + "," + m_dat.mat[0, 2]
                        + "," + m_dat.mat[1, 0]
                        + "," + m_dat.mat[1, 1]
                        + "," + m_dat.mat[1, 2]
                        + "," + m_dat.mat[2, 0]
                        + "," + m_dat.mat[2, 1]
                        + "," + m_dat.mat[2, 2];
                    m_fileAccess.write(ref csv);
                }
                // 保存ファイル形態が通常のとき
                else
                {
                    CalMag._gio_mag_loc dat = m_dat.mag;
                    string c = ",";
                    // Relative-time normal line: the tag, an empty field, the raw count, then the
                    // corrected hx, hy, hz.
                    string csvMag = "mb,," + uTime + c +
                        dat.hx + c + dat.hy + c + dat.hz;
                    m_fileAccess.write(ref csvMag);
                }
            }
        }
        
    }


    /// <summary>
    /// 受信された完全な３軸磁気データを処理する
    /// </summary>
    /// <param name="RxBin">受信バイナリ</param>
    public void
    OnOneRecordMtb(List<byte> RxBin)
    {
        // Same decoding as OnOneRecord, shifted by one byte for the three-letter 'mtb' tag: time
        // in bytes 3 to 6, and the axes in bytes 7 to 10, 11 to 14 and 15 to 18.
        UInt32[] p = new UInt32[3];
        Union2 Buf = new Union2();

        // 受信データの要素を作り直す
        p[2] = RxBin[3] * (UInt32)0x100;
        p[1] = (RxBin[4] + p[2]) * (UInt32)0x100;
        p[0] = (RxBin[5] + p[1]) * (UInt32)0x100;
        UInt32 uTime = RxBin[6] + p[0];
        Buf.b3 = RxBin[7];
        Buf.b2 = RxBin[8];
        Buf.b1 = RxBin[9];
        Buf.b0 = RxBin[10];
        // As in OnOneRecord, X is stored negated, and the extended CSV lines negate it back.
        m_dat.bectl[0] = -Buf.a;
        Buf.b3 = RxBin[11];
        Buf.b2 = RxBin[12];
        Buf.b1 = RxBin[13];
        Buf.b0 = RxBin[14];
        m_dat.bectl[1] = Buf.a;
        Buf.b3 = RxBin[15];
        Buf.b2 = RxBin[16];
        Buf.b1 = RxBin[17];
        Buf.b0 = RxBin[18];
        m_dat.bectl[2] = Buf.a;

        // 地磁気補正行列を作る
        m_CalMag.calCorrect(ref m_dat);

        // 補正用の計算が必要なとき
        if (m_flgCalibration == true)
        {
            // 複写
            CalMag._cal_ret dat = m_dat;
            // max x の更新
            if (m_iXCalMax < dat.mag.hx) m_iXCalMax = dat.mag.hx;
            // min xの更新
            if (m_iXCalMin > dat.mag.hx) m_iXCalMin = dat.mag.hx;

            // オフセットの計算
            m_iXOffset = (m_iXCalMin + m_iXCalMax) * 0.5;

            // max y の更新
            if (m_iYCalMax < dat.mag.hy) m_iYCalMax = dat.mag.hy;
            // min y の更新
            if (m_iYCalMin > dat.mag.hy) m_iYCalMin = dat.mag.hy;

            // オフセットの計算
            m_iYOffset = (m_iYCalMin + m_iYCalMax) * 0.5;

            // max z の更新
            if (m_iZCalMax < dat.mag.hz) m_iZCalMax = dat.mag.hz;
            // min z の更新
            if (m_iZCalMin > dat.mag.hz) m_iZCalMin = dat.mag.hz;

            // オフセットの計算
            m_iZOffset = (m_iZCalMin + m_iZCalMax) * 0.5;
        }
        
        // X, Y の畝計算
        CalMag._gio_mag_loc m = m_dat.mag;
        // Z の畝計算
        m_rspBinDat.m_dFukukaku = m.hz / m_iZCalMax * 90.0;
        m.hx = m.hx - m_iXOffset;
        m.hy = m.hy - m_iYOffset;
        m.hz = m.hz - m_iZOffset;

        // 地磁気フォーマットとremote-watchシステムで扱うデータの変換
        m_rspBinDat.time.Add((Int32)uTime);                   // 時刻
        m_rspBinDat.X.Add( m_dat.mag.hx);    // X軸
        m_rspBinDat.Y.Add( m_dat.mag.hy);    // Y軸
        m_rspBinDat.Z.Add( m_dat.mag.hz);    // Z軸


        // 書き込み要求があるとき
        if (m_flgWrite == true)
        {
            // 時間表示を絶対時間で上書きするとき
            if (m_flgWriteTimeFormat == true)
            {
                // 保存ファイル形態を変更するとき
                if (m_flgWriteMode == true)
                {
                    // Field split as in OnOneRecord; these lines are tagged mtb instead of mb.
                    UInt32 nTotalSecs = uTime / 1000;                           // 経過秒
                    UInt32 nMilliSecs = uTime - nTotalSecs * 1000;              // 1000分の1秒
                    UInt32 nSeconds = nTotalSecs % 60;                          // 秒
                    UInt32 nMinutes = uTime / 60000 % 60;                       // 分
                    UInt32 nHours = (uTime / 60000) / 60;                       // 時

                    string c = ",";
                    int[] bectl = m_dat.bectl;
                    string csv = "mtb,," + nHours.ToString("00") + nMinutes.ToString("00") + nSeconds.ToString("00")
                        + nMilliSecs.ToString("000") + c + (-bectl[0]) + c + bectl[1] + c + bectl[2] + "," + m_dat.mat[0, 1]
                        + "," + m_dat.mat[0, 2]
                        + "," + m_dat.mat[1, 0]
                        + "," + m_dat.mat[1, 1]
                        + "," + m_dat.mat[1, 2]
                        + "," + m_dat.mat[2, 0]
                        + "," + m_dat.mat[2, 1]
                        + "," + m_dat.mat[2, 2];
                    m_fileAccess.write(ref csv);
                }
                // 保存ファイル形態が通常のとき
                else
                {
                    UInt32 nTotalSecs = uTime / 1000;                           // 経過秒
                    UInt32 nMilliSecs = uTime - nTotalSecs * 1000;              // 1000分の1秒
                    UInt32 nSeconds = nTotalSecs % 60;                          // 秒
                    UInt32 nMinutes = uTime / 60000 % 60;                       // 分
                    UInt32 nHours = (uTime / 60000) / 60;                       // 時
                    CalMag._gio_mag_loc dat = m_dat.mag;
                    string c = ",";
                    string csvMag = "mtb,," + nHours.ToString("00") + nMinutes.ToString("00") + nSeconds.ToString("00") + nMilliSecs.ToString("000") + c +
                        dat.hx + c + dat.hy + c + dat.hz;
                    m_fileAccess.write(ref csvMag);
                }
            }
            // 時間表示を相対時間のままにするとき
            else
            {
                // 保存ファイル形態を変更するとき
                if (m_flgWriteMode == true)
                {
                    string c = ",";
                    int[] bectl = m_dat.bectl;
                    string csv = "mtb,," + uTime + c + (-bectl[0]) + c + bectl[1] + c + bectl[2] + "," + m_dat.mat[0, 1]
                        + "," + m_dat.mat[0, 2]
                        + "," + m_dat.mat[1, 0]
                        + "," + m_dat.mat[1, 1]
                        + "," + m_dat.mat[1, 2]
                        + "," + m_dat.mat[2, 0]
                        + "," + m_dat.mat[2, 1]
                        + "," + m_dat.mat[2, 2];
                    m_fileAccess.write(ref csv);
                }
                // 保存ファイル形態が通常のとき
                else
                {
                    CalMag._gio_mag_loc dat = m_dat.mag;
                    string c = ",";
                    string csvMag = "mtb,," + uTime + c +
                        dat.hx + c + dat.hy + c + dat.hz;
                    m_fileAccess.write(ref csvMag);
                }
            }
        }
    }
    /// <summary>
    /// 受信された完全な[cal]データを処理する
    /// </summary>
    /// <param name="RxBin">受信バイナリ</param>
    public void
    OnCalRecord(List<byte> RxBin)
    {
        // Bytes 5 to 10 are combined into a 48-bit big-endian value, with byte 5 most significant
        // and byte 10 least significant.
        UInt64 cal = 0;
        Union2 Buf = new Union2();
        // The last three data bytes are taken whole, without unpacking.
        m_dat.cal.dy2 = RxBin[13];
        m_dat.cal.dy1 = RxBin[12];
        m_dat.cal.dx = RxBin[11];
        cal = RxBin[10];
        cal = cal + (UInt64)RxBin[9] * 0x100;
        cal = cal + (UInt64)RxBin[8] * 0x10000;
        cal = cal + (UInt64)RxBin[7] * 0x1000000;
        cal = cal + (UInt64)RxBin[6] * 0x100000000;
        cal = cal + (UInt64)RxBin[5] * 0x10000000000;
        // Fields are cut from the low end upward. Bit 0 is skipped, d9 takes bits 1 to 7, d8
        // through d4 take six bits each starting at bit 8, d3 takes four bits from bit 38, and d2
        // takes bits 42 to 47. For example, byte 10 = 0xFE gives d9 = 0x7F.
        m_dat.cal.d9 = (cal >> 1) & 0x7F;
        m_dat.cal.d8 = (cal >> 8) & 0x03F;
        m_dat.cal.d7 = (cal >> 14) & 0x03F;
        m_dat.cal.d6 = (cal >> 20) & 0x03F;
        m_dat.cal.d5 = (cal >> 26) & 0x03F;
        m_dat.cal.d4 = (cal >> 32) & 0x03F;
        m_dat.cal.d3 = (cal >> 38) & 0x0F;
        m_dat.cal.d2 = (cal >> 42) & 0x03F;
        // 地磁気補正行列を作る
        m_CalMag.calMagCaL(ref m_dat);
    }

    /// <summary>
    /// Stores one listing line, trimmed and with each tab turned into two spaces, in slot iMemNo-1
    /// of arrMemlrData. Numbers outside 1 to 8 store nothing.
    /// </summary>
    public void
    OnMemlrRecord(int iMemNo, string strMemlrDat)
    {
        switch (iMemNo)
        {
            case 1:
                m_rspMemlrDat.arrMemlrData[0] = strMemlrDat.Trim().Replace("\t", "  ");
                break;
            case 2:
                m_rspMemlrDat.arrMemlrData[1] = strMemlrDat.Trim().Replace("\t", "  ");
                break;
            case 3:
                m_rspMemlrDat.arrMemlrData[2] = strMemlrDat.Trim().Replace("\t", "  ");
                break;
            case 4:
                m_rspMemlrDat.arrMemlrData[3] = strMemlrDat.Trim().Replace("\t", "  ");
                break;
            case 5:
                m_rspMemlrDat.arrMemlrData[4] = strMemlrDat.Trim().Replace("\t", "  ");
                break;
            case 6:
                m_rspMemlrDat.arrMemlrData[5] = strMemlrDat.Trim().Replace("\t", "  ");
                break;
            case 7:
                m_rspMemlrDat.arrMemlrData[6] = strMemlrDat.Trim().Replace("\t", "  ");
                break;
            case 8:
                m_rspMemlrDat.arrMemlrData[7] = strMemlrDat.Trim().Replace("\t", "  ");
                break;
            default:
                break;
        }
        // Cleared in every case, so only the first line after a header is kept, and RespLine needs
        // a new header before it stores again.
        m_flgMemlrNo = 0;
    }
    /// <summary>
    /// メモリ測定スタートコマンドセット
    /// </summary>
    /// <param name="bAbsolute">コマンドタイプ：true 絶対時刻、false 相対時刻</param>
    /// <param name="nStartTime">開始時刻</param>
    /// <param name="nSampling">サンプリング間隔[ms]</param>
    /// <param name="nCount">ログ保持数</param>
    /// <param name="nTimes">間隔発行数</param>
    public void SetMbCmd(bool bAbsolute, uint nStartTime, int nSampling, int nCount, int nTimes)
    {
        // Every Set* method stamps the time and marks the result pending before it stores the
        // command, so GetRetCmd starts from a fresh point; the Send* methods skip this step.
        m_CommandRsp.dtSendDt = DateTime.Now;   // コマンド送信時刻
        m_CommandRsp.iResult = -1;              // 完了なし
        m_strCmd = GetMbCmd(bAbsolute, nStartTime, nSampling, nCount, nTimes);
    }

    /// <summary>
    /// メモリ測定スタートコマンド発行
    /// </summary>
    public void SendMbCmd(bool bAbsolute, uint nStartTime, int nSampling, int nCount, int nTimes)
    {
        // mb and mtb are written with false as the first argument, while the stop, msetc, mic, mrb
        // and mcalb senders pass true. The result slot is not reset here.
        raise_OnWriteCmd(false, GetMbCmd(bAbsolute, nStartTime, nSampling, nCount, nTimes));
    }

    /// <summary>
    /// ライブ測定スタートコマンドセット
    /// </summary>
    /// <param name="bAbsolute">コマンドタイプ：true 絶対時刻、false 相対時刻</param>
    /// <param name="nStartTime">開始時刻</param>
    /// <param name="nSampling">サンプリング間隔[ms]</param>
    /// <param name="nCount">ログ保持数</param>
    /// <param name="nTimes">間隔発行数</param>
    public void SetMtbCmd (bool bAbsolute, uint nStartTime, int nSampling, int nCount, int nTimes)
    {
        m_CommandRsp.dtSendDt = DateTime.Now;   // コマンド送信時刻
        m_CommandRsp.iResult = -1;              // 完了なし
        m_strCmd = GetMtbCmd(bAbsolute, nStartTime, nSampling, nCount, nTimes);

    }

    /// <summary>
    /// ライブ測定スタートコマンド発行
    /// </summary>
    public void SendMtbCmd(bool bAbsolute, uint nStartTime, int nSampling, int nCount, int nTimes)
    {
        raise_OnWriteCmd(false, GetMtbCmd(bAbsolute, nStartTime, nSampling, nCount, nTimes));
    }

    /// <summary>
    /// 全測定停止コマンドセット
    /// </summary>
    public void SetStopAllCmd()
    {
        m_CommandRsp.dtSendDt = DateTime.Now;   // コマンド送信時刻
        m_CommandRsp.iResult = -1;              // 完了なし
        // Stored as a fixed string; SendStopAllCmd writes the same text directly.
        m_strCmd = "stop all";
    }

    /// <summary>
    /// デバイス停止コマンド発行
    /// </summary>
    public void SendStopAllCmd()
    {
        raise_OnWriteCmd(true, "stop all");
    }

    /// <summary>
    /// ライブ測定停止コマンド発行
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool StopTxtrg()
    {
        // Returns whatever raise_OnWriteCmd reports for this write.
        return raise_OnWriteCmd(true, "stop txtrg");
    }

    /// <summary>
    /// 校正用変数初期化
    /// </summary>
    public void CalbInit()
    {
        // Puts the sentinels back so that the next calibration sample becomes both min and max of
        // each axis. For example, a first hx of 12.5 sets the X max, the X min and the X offset
        // all to 12.5.
        m_iXCalMax = -999999999.0;    // X軸の校正用最大値
        m_iXCalMin = 999999999.0;     // X軸の校正用最小値
        m_iXOffset = 0.0;             // X軸のオフセット値

        m_iYCalMax = -999999999.0;    // Y軸の校正用最大値
        m_iYCalMin = 999999999.0;     // Y軸の校正用最小値
        m_iYOffset = 0.0;             // Y軸のオフセット値

        m_iZCalMax = -999999999.0;    // Z軸の校正用最大値
        m_iZCalMin = 999999999.0;     // Z軸の校正用最小値
        m_iZOffset = 0.0;             // Z軸のオフセット値
    }


    /// <summary>
    /// コマンドセット msetc
    /// </summary>
    /// <param name="bOn">インタラクティブモードの設定値</param>
    public void SetMsetcCmd(bool bOn)
    {
        // Builds the same string as GetMsetcCmd, chosen by bOn, and also arms the result slot.
        m_CommandRsp.dtSendDt = DateTime.Now;   // コマンド送信時刻
        m_CommandRsp.iResult = -1;              // 完了なし

        string strCmd;

        if (bOn == true)
        {
            strCmd = "on";
        }
        else
        {
            strCmd = "off";
        }

        strCmd = "msetc " + strCmd;

        m_strCmd = strCmd;
    }


    /// <summary>
    /// コマンド発行 msetc
    /// </summary>
    /// <param name="bOn">インタラクティブモードの設定値</param>
    public void SendMsetcCmd(bool bOn)
    {
        string strCmd;

        if (bOn == true)
        {
            strCmd = "on";
        }
        else
        {
            strCmd = "off";
        }

        raise_OnWriteCmd(true, "msetc " + strCmd);

    }

    /// <summary>
    /// コマンドセット mic
    /// </summary>
    public void SetMicCmd()
    {
        m_CommandRsp.dtSendDt = DateTime.Now;   // コマンド送信時刻
        m_CommandRsp.iResult = -1;              // 完了なし

        m_strCmd = "mic";
    }

    /// <summary>
    /// コマンド発行 mic
    /// </summary>
    public void SendMicCmd()
    {
        raise_OnWriteCmd(true, "mic");
    }

    /// <summary>
    /// コマンドセット mrb
    /// </summary>
    public void SetMrbCmd()
    {
        m_CommandRsp.dtSendDt = DateTime.Now;   // コマンド送信時刻
        m_CommandRsp.iResult = -1;              // 完了なし

        m_strCmd = "mrb";
    }

    /// <summary>
    /// コマンド発行 mrb
    /// </summary>
    public void SendMrbCmd()
    {
        raise_OnWriteCmd(true, "mrb");
    }


    /// <summary>
    /// コマンドセット mcalb
    /// </summary>
    public void SetMcalbCmd()
    {
        m_CommandRsp.dtSendDt = DateTime.Now;   // コマンド送信時刻
        m_CommandRsp.iResult = -1;              // 完了なし

        m_strCmd = "mcalb";
    }

    /// <summary>
    /// コマンド発行 mcalb
    /// </summary>
    public void SendMcalbCmd()
    {
        raise_OnWriteCmd(true, "mcalb");
    }
    /// <summary>
    /// コマンドセット sniff
    /// </summary>
    /// <param name="bAbsolute">コマンドタイプ：true 絶対時刻、false 相対時刻</param>
    /// <param name="flgOff">自動ON-OFFのフラグ</param>
    public void SetSniffCmd(bool bAbsolute, bool flgOff)
    {
        m_CommandRsp.dtSendDt = DateTime.Now;   // コマンド送信時刻
        m_CommandRsp.iResult = -1;              // 完了なし

        string strCmd;

        if (flgOff == true)
        {
            // sniffデータ解析を終了するコマンド(true)
            strCmd = "sniff off\r\n";
        }
        else
        {
            // sniffデータ解析を行うコマンド(false)
            strCmd = "sniff 5\r\n";
        }
        // Stores the same strings as GetSniffCmd, CR LF included.
        m_strCmd = strCmd;
    }


    /// <summary>
    /// コマンドセット sett UTC
    /// </summary>
    /// <param name="bAbsolute">コマンドの表記</param>
    /// <param name="dt">設定するUTC時刻</param>
    public void SetSettCmd(bool bAbsolute, System.ValueType dt)
    {
        m_CommandRsp.dtSendDt = DateTime.Now;   // コマンド送信時刻
        m_CommandRsp.iResult = -1;              // 完了なし

        m_strCmd = GetSettCmd(bAbsolute, dt);
    }

    /// <summary>
    /// コマンド実行結果の取得(タイプアウトつき)
    /// </summary>
    /// <returns>0: OK、1: NG、2: タイプアウト、99: 例外発生</returns>
    public int GetRetCmd()
    {
        // Polls without sleeping, so the calling thread stays busy until RespLine or RespBin
        // writes a result or the limit passes.
        while (true)
        {
            DateTime dtNow = DateTime.Now;                  // nowの取得時刻の保存
            DateTime dtLimit = dtNow;  // 送信時刻の5秒後

            try
            {
                DateTime dt = DateTime.Now;             // nowの取得
                dtNow = dt;                             // nowの取得時刻の保存
                _command_resp CommandRspTmp = m_CommandRsp;     // リーク対策
                // Read once per pass, so the check and the returned value are the same number even
                // if a reply lands meanwhile.
                short iresult = CommandRspTmp.iResult;          // iResult取得
                if (iresult != -1)
                {
                    // Returns the stored RETRES value as is. After a Send* call with no Set*
                    // before it, this is whatever an earlier reply left.
                    return iresult;                     // 戻り値取得 & return
                }

                // 送信時刻 + 5秒
                dtLimit = CommandRspTmp.dtSendDt.AddMilliseconds(5 * 1000.0);

                // タイムアウトチェック
                if (DateTime.Compare(dtNow, dtLimit) > 0) return (int)CmdResp.RETRES.RETRES_TIMEOUT;            // compare now:sendtime

            }
            catch (Exception)
            {
                // Any exception during a poll ends the loop, and the method returns 99.
                break;
            }
            

        }
        return 99;
    }

    /// <summary>
    /// battery値を取得
    /// </summary>
    /// <returns>battery値</returns>
    public float getBattDat()
    {
        // Last value parsed by IsBatt in RespBin; it is not refreshed by this call.
        return m_fVolt;
    }

    /// <summary>
    /// リアルタイムデータ測定値を取得
    /// </summary>
    /// <param name="listData">保存するためのリスト引数</param>
    public void getRspBinDat(ref dataReceiveMbCmd listData)
    {
        listData = m_rspBinDat;
    }

    /// <summary>
    /// メモリデータ一覧取得結果を取得
    /// </summary>
    /// <param name="memlrData">保存するためのリスト引数</param>
    public void getRspMemlrDat(ref dataReceiveMemlrCmd memlrData)
    {
        memlrData = m_rspMemlrDat;
    }

    /// <summary>
    /// リアルタイムデータ測定値を指定した数だけ削除
    /// </summary>
    /// <param name="iSize">削除するデータ数</param>
    public void delLstRspBinDat(int iSize)
    {
        // Removes the oldest iSize entries from each list. List.RemoveRange throws if iSize is
        // negative or larger than the count; because the lists grow together, a size that fits one
        // list fits all four.
        m_rspBinDat.time.RemoveRange(0, iSize);
        m_rspBinDat.X.RemoveRange(0, iSize);
        m_rspBinDat.Y.RemoveRange(0, iSize);
        m_rspBinDat.Z.RemoveRange(0, iSize);
    }

    /// <summary>
    /// CSVファイルが開いているかの判断
    /// </summary>
    /// <returns>Open状態のときTrue、Close状態のときFalse</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsOpen()
    {
        // Open is judged only by whether the file access object holds a writer; m_flgWrite is
        // tracked separately.
        if (m_fileAccess.m_swSaveCsvFile != null)
        {
            // Openのとき
            return true;
        }
        else
        {
            // Closeのとき
            return false;
        }
    }


    /// <summary>
    /// mbコマンドを用いたリアルタイムデータを書き込むCSVファイルを開くメソッド
    /// </summary>
    /// <param name="strFilePath">保存するファイルのパス</param>
    /// <param name="strFileName">保存するファイル名</param>
    /// <param name="flg">ファイルを開くときのフラグ</param>
    /// <returns>失敗したときTrue、成功したときFalse</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool openCsvFile(string strFilePath, string strFileName, bool flg)
    {
        // ファイルのOpen
        if (m_fileAccess.open(strFilePath + "\\" + strFileName, flg) == true)
        {
            // 失敗
            // 書き込みフラグを変更しない
            return true;
        }
        else
        {
            // 成功
            // 書き込みフラグをtrueにして終了
            m_flgWrite = true;
            // false means success here, the reverse of IsOpen. The path and name are joined with a
            // backslash, and only a successful open sets m_flgWrite.
            return false;
        }
    }
    /// <summary>
    /// Closes the writer only when one exists, and does not change m_flgWrite.
    /// </summary>
    public void closeCsvFile()
    {
        if (m_fileAccess.m_swSaveCsvFile != null)
        {
            // StreamWriterの終了処理
            m_fileAccess.close();
        }
    }

    /// <summary>
    /// Empties the four sample lists, then lets m_rspBinDat reset its own state. Calibration
    /// extrema are left alone; CalbInit resets those.
    /// </summary>
    public void init()
    {
        m_rspBinDat.time.RemoveRange(0, m_rspBinDat.time.Count);
        m_rspBinDat.X.RemoveRange(0, m_rspBinDat.X.Count);
        m_rspBinDat.Y.RemoveRange(0, m_rspBinDat.Y.Count);
        m_rspBinDat.Z.RemoveRange(0, m_rspBinDat.Z.Count);
        m_rspBinDat.init();
    }

    /// <summary>
    /// Read by the record decoders for every following CSV line; true selects the HHMMSSmmm time
    /// field.
    /// </summary>
    public void setWriteTimeFormat(bool flg)
    {
        m_flgWriteTimeFormat = flg;
    }

    /// <summary>
    /// Read by the record decoders for every following CSV line; true selects the raw values plus
    /// matrix layout.
    /// </summary>
    public void setWriteMode(bool flg)
    {
        m_flgWriteMode = flg;
    }
    /// <summary>
    /// コマンドセット mem
    /// </summary>
    /// <param name="bAbsolute">コマンドタイプ：true 絶対時刻、false 相対時刻</param>
    /// <param name="iMode">測定開始のモード</param>
    public void SetMemCmd(bool bAbsolute, int iMode)
    {
        // Arms the result slot, then stores "mem" followed by the mode, for example "mem 2".
        m_CommandRsp.dtSendDt = DateTime.Now;   // コマンド送信時刻
        m_CommandRsp.iResult = -1;              // 完了なし

        // mem モード
        m_strCmd = string.Format("{0}{1}", "mem", " " + iMode);
    }


    /// <summary>
    /// コマンドセット memlr
    /// </summary>
    /// <param name="bAbsolute">コマンドタイプ：true 絶対時刻、false 相対時刻</param>
    public void SetMemlrCmd(bool bAbsolute)
    {
        m_CommandRsp.dtSendDt = DateTime.Now;   // コマンド送信時刻
        m_CommandRsp.iResult = -1;              // 完了なし

        m_strCmd = "memlr";
    }


    /// <summary>
    /// コマンドセット memr
    /// </summary>
    /// <param name="bAbsolute">コマンドタイプ：true 絶対時刻、false 相対時刻</param>
    /// <param name="iLst">選択するメモリ番号</param>
    public void SetMemrCmd(bool bAbsolute, int iLst)
    {
        m_CommandRsp.dtSendDt = DateTime.Now;   // コマンド送信時刻
        m_CommandRsp.iResult = -1;              // 完了なし

        // memr メモリ番号
        m_strCmd = string.Format("{0}{1}", "memr", " " + iLst);
    }


    /// <summary>
    /// コマンドセット memers
    /// </summary>
    /// <param name="bAbsolute">コマンドタイプ：true 絶対時刻、false 相対時刻</param>
    public void SetMemersCmd(bool bAbsolute)
    {
        m_CommandRsp.dtSendDt = DateTime.Now;   // コマンド送信時刻
        m_CommandRsp.iResult = -1;              // 完了なし

        m_strCmd = "memers";
    }

    /// <summary>
    /// メモリデータ測定開始コマンド送信
    /// </summary>
    /// <param name="bCmdTrace">コマンドト列を有効にするときは true</param>
    /// <param name="iMemMode">メモリ測定開始モード</param>
    /// <returns>コマンド送信できたとき、true</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool SetMemMode(bool bCmdTrace, int iMemMode)
    {
        // コマンドの作成
        string sendCommnd = string.Format("{0}{1}", "mem", " "+ iMemMode);

        // Sends without touching m_CommandRsp, so GetRetCmd called right after it sees the
        // previous result unless a Set* method ran first.
        return raise_OnWriteCmd(bCmdTrace, sendCommnd);
    }

    /// <summary>
    /// メモリ一覧取得コマンド送信
    /// </summary>
    /// <param name="bCmdTrace">コマンドt列を有効にするときは true</param>
    /// <returns>コマンド送信できたとき、true</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool GetMemList(bool bCmdTrace)
    {
        // コマンドの作成
        string sendCommnd = string.Format("{0}", "memlr");

        // RespLine fills arrMemlrData from the listing that follows only while strCmdToken[0] is
        // memlr.
        return raise_OnWriteCmd(bCmdTrace, sendCommnd);
    }

    /// <summary>
    /// メモリデータ取得コマンド送信
    /// </summary>
    /// <param name="bCmdTrace">コマンドt列を有効にするときは true</param>
    /// <param name="iMemNo">メモリデータ番号</param>
    /// <returns>コマンド送信できたとき、true</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool GetMemData(bool bCmdTrace, int iMemNo)
    {
        // コマンドの作成
        string sendCommnd = string.Format("{0}{1}", "memr", " " + iMemNo);

        // Builds "memr" followed by the number, for example "memr 3", and reports whether
        // raise_OnWriteCmd accepted it.
        return raise_OnWriteCmd(bCmdTrace, sendCommnd);
    }

    /// <summary>
    /// メモリデータ削除コマンド送信
    /// </summary>
    /// <param name="bCmdTrace">コマンドt列を有効にするときは true</param>
    /// <returns>コマンド送信できたとき、true</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool DelMemData(bool bCmdTrace)
    {
        // コマンドの作成
        string sendCommnd = string.Format("{0}", "memers");

        // Sends a bare "memers" and, like the other wrappers here, leaves the result slot as it
        // was.
        return raise_OnWriteCmd(bCmdTrace, sendCommnd);
    }

    public void SetCalFlg(bool bFlg)
    {
        // Turning this on widens the extrema starting from their current values, so calling
        // CalbInit first gives a fresh calibration.
        m_flgCalibration = bFlg;
    }
}
