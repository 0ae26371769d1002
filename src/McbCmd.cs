/*
 * Builds text commands for a magnetic sensor device and parses its replies, which arrive both as
 * text lines and as binary frames. Set methods stamp m_CommandRsp with the send time and a pending
 * result of -1, and keep the command text in m_strCmd. Send methods pass the text straight to
 * raise_OnWriteCmd. RespLine and RespBin write the outcome into m_CommandRsp, and GetRetCmd polls
 * it. RespBin buffers bytes across calls in m_RxBin and turns each 15-byte mctb frame into a
 * time/X/Y/Z sample through OnOneRecord, which appends to the shared dataReceiveMcbCmd and writes
 * a CSV line once writing is enabled.
 */
using System;
using Axel;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Holds received samples as four parallel lists, one index per sample, plus two angle values that
/// init resets to fixed defaults.
/// </summary>
public class dataReceiveMcbCmd
{
    public List<int> time;
    public List<Int16> X;
    public List<Int16> Y;
    public List<Int16> Z;
    public double m_dFukukaku;
    public double m_dHenkaku;

    public dataReceiveMcbCmd()
    {
    }

    /// <summary>
    /// Replaces the lists with new empty ones rather than clearing them, so lists already handed
    /// out keep their contents; McbCmd.init empties the old lists before calling this.
    /// </summary>
    public void init()
    {
        this.time = new List<int>();
        this.X = new List<Int16>();
        this.Y = new List<Int16>();
        this.Z = new List<Int16>();
        m_dFukukaku = 49;
        m_dHenkaku = 7;     //偏角（0.25ｱﾝﾍﾟｱ/m固定値) 名古屋の場合(1198/dHeading-90.0)
    }
}

public class McbCmd : CmdResp
{   
    /// <summary>
    /// Response state for the command in flight: iResult is -1 while pending, 3 after END, and
    /// otherwise a CmdResp.RETRES value; dtSendDt starts the 5000 ms window in GetRetCmd.
    /// </summary>
    public class _command_resp
    {
        public string strCmdName;
        public DateTime dtSendDt;
        public Int16 iResult;

        public _command_resp()
        {
        }
    }

    public  bool m_flgCalibration;
    /// <summary>
    /// Keeps unparsed bytes between RespBin calls, so a frame split across two reads is completed
    /// on the next one.
    /// </summary>
    protected List<byte> m_RxBin;
    protected string m_strCmd;
    /// <summary>
    /// When true, RespBin first drops bytes up to and including the next 0xC1 before looking for
    /// frames.
    /// </summary>
    protected bool m_bSnoop;
    protected float m_fVolt;
    protected dataReceiveMcbCmd m_rspBinDat;         //McbCmdのOnWriteCmd発生メソッド内で
    protected dataReceiveMemlrCmd m_rspMemlrDat;     //MemlrCmdのOnWriteCmd発生メソッド内で
    /// <summary>
    /// Entry number 1 to 8 from the last memlr header line, or 0 once OnMemlrRecord has stored that
    /// entry's line.
    /// </summary>
    protected int m_flgMemlrNo;
    /// <summary>
    /// Set by openCsvFile; OnOneRecord writes a CSV line per sample only while this is true.
    /// </summary>
    protected bool m_flgWrite; 
    protected MyFileAccess m_fileAccess;
    protected bool m_flgWriteTimeFormat;   //データファイル出力時に時間を時間形式で表示にするかどうか
    protected bool m_flgWriteMode;         //データファイル出力モード（true:上書き / false:追加）
    protected List<string> m_lstMemList;      

    /// <summary>
    /// Shared by every Set method, RespLine, RespBin and GetRetCmd; being readonly, all of them see
    /// the same object for the life of this instance.
    /// </summary>
    protected readonly _command_resp m_CommandRsp;
    protected CalMag m_CalMag;
    protected CalMag._cal_ret m_dat;
    protected int[] m_bectl;
    protected double[,] m_mat;

    public McbCmd()
    {
        m_RxBin = new List<byte>();
        m_rspBinDat = new dataReceiveMcbCmd();
        m_rspBinDat.init();
        m_rspMemlrDat = new dataReceiveMemlrCmd();
        m_fileAccess = new MyFileAccess();
        m_CommandRsp = new _command_resp();
        m_CalMag = new CalMag();
        m_bectl = new int[5];
        m_mat = new double[3, 3] { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
        // m_dat is built from m_bectl and the identity matrix in m_mat, then CalbInit resets the
        // per-axis calibration bounds.
        m_dat = new CalMag._cal_ret { bectl = m_bectl, mat = m_mat };
        CalbInit();
    }

    /// <summary>
    /// Per-axis calibration bounds and offsets reset by CalbInit; OnOneRecord divides Z by
    /// m_iZCalMax.
    /// </summary>
    protected double m_iXCalMax;
    protected double m_iXCalMin;
    protected double m_iXOffset;
    protected double m_iYCalMax;
    protected double m_iYCalMin;
    protected double m_iYOffset;
    protected double m_iZCalMax;
    protected double m_iZCalMin;
    protected double m_iZOffset;
    /// <summary>
    /// mcbコマンド文字列用文法を生成
    /// </summary>
    /// <param name="bAbsolute">開始時間を絶対指定するか</param>
    /// <param name="nStartTime">開始時間（trtb @UFF, trtbLFF, mctb, mttb)</param>
    /// <param name="nSampling">サンプリング（trtb @UFF, trtb L@FF, mctb, mttb）</param>
    /// <param name="nCount">サンプル数(trtb @UFF, trtbLFF, mctb, mttb)</param>
    /// <param name="nTimes">測定回数(mctb, mttb)</param>
    /// <returns>コマンド文字列</returns>
    protected string GetMcbCmd( bool bAbsolute, uint nStartTime, int nSampling, int nCount, int nTimes )
    {
        // An empty prefix sends the start time as absolute, a plus sign as relative. Example:
        // bAbsolute false, nStartTime 1500, nSampling 10, nCount 100 and nTimes 1 give "mctb
        // +000001500 10 100 1", with the start time padded to at least nine digits.
        string strStartTimeHead = bAbsolute ? "" : "+";

        return "mctb " + strStartTimeHead + nStartTime.ToString( "000000000" ) + " " + nSampling + " " + nCount + " " + nTimes;
    }

    protected string GetMtbCmd( bool bAbsolute, uint nStartTime, int nSampling, int nCount, int nTimes )
    {
        string strStartTimeHead = bAbsolute ? "" : "+";

        // The same layout as GetMcbCmd, with the "mttb" command.
        return "mttb " + strStartTimeHead + nStartTime.ToString( "000000000" ) + " " + nSampling + " " + nCount + " " + nTimes;
    }

    /// <summary>
    /// Snifferモードのコマンドを発行
    /// </summary>
    protected string GetSniffCmd(bool bAbsolute, bool flgOff)
    {
        // Unlike the other builders, both strings here end in CR LF.
        if (flgOff)
        {   //sniffコマンド停止
            return "sniff off\r\n";
        }
        else
        {   //5秒ごとにsnifferのオン・オフを行う
            return "sniff 5\r\n";
        }
    }

    protected string GetMemCmd(bool bAbsolute, int iMode)
    {
        return "mem" + " " + iMode;
    }

    protected string GetMemlrCmd(bool bAbsolute)
    {
        return "memlr";
    }

    protected string GetMemrCmd(bool bAbsolute, int iLst)
    {
        return "memr" + " " + iLst;
    }

    protected string GetMemersCmd(bool bAbsolute)
    {
        return "memers";
    }

    protected string GetMsetcCmd(bool bAbsolute)
    {
        // true gives "msetc on", false gives "msetc off".
        string strState = bAbsolute ? "on" : "off";
        return "msetc " + strState;
    }

    /// <summary>
    /// Called for each received text line; returns true to keep reading and false when the command
    /// is finished. A null or empty token array just asks for more lines.
    /// </summary>
    public override bool RespLine(string[] strCmdToken, string strLine)
    {
        if ((strCmdToken == null) || (strCmdToken.Length == 0))
        {
            return true;
        }
        // For memlr, a line starting "mem entry N" (N from 1 to 8, any case) arms m_flgMemlrNo,
        // and the next unmatched line goes to OnMemlrRecord as that entry's data. This branch
        // always returns true, even after "ok".
        if (strCmdToken[0].ToLower() == "memlr")      
        {   // memlr のとき （行コールバック）
            if ((strLine.Length >= 11) && (strLine.Substring(0, 11).ToLower() == "mem entry 1"))
            {
                m_flgMemlrNo = 1;
            }
            else if ((strLine.Length >= 11) && (strLine.Substring(0, 11).ToLower() == "mem entry 2"))
            {
                m_flgMemlrNo = 2;
            }
            else if ((strLine.Length >= 11) && (strLine.Substring(0, 11).ToLower() == "mem entry 3"))
            {
                m_flgMemlrNo = 3;
            }
            else if ((strLine.Length >= 11) && (strLine.Substring(0, 11).ToLower() == "mem entry 4"))
            {
                m_flgMemlrNo = 4;
            }
            else if ((strLine.Length >= 11) && (strLine.Substring(0, 11).ToLower() == "mem entry 5"))
            {
                m_flgMemlrNo = 5;
            }
            else if ((strLine.Length >= 11) && (strLine.Substring(0, 11).ToLower() == "mem entry 6"))
            {
                m_flgMemlrNo = 6;
            }
            else if ((strLine.Length >= 11) && (strLine.Substring(0, 11).ToLower() == "mem entry 7"))
            {
                m_flgMemlrNo = 7;
            }
            else if ((strLine.Length >= 11) && (strLine.Substring(0, 11).ToLower() == "mem entry 8"))
            {
                m_flgMemlrNo = 8;
            }
            else if ( (strLine.Length >= 2) && (strLine.Substring( 0, 2 ).ToLower() == "ok") )
            {
                m_CommandRsp.iResult = (short)CmdResp.RETRES.RETRES_OK;
                System.Diagnostics.Debug.WriteLine("memlr command ret OK");
            }
            else
            {
                // Lines with no armed entry number are dropped; OnMemlrRecord resets the number to
                // 0, so only one line per header is stored.
                int iNo = m_flgMemlrNo;
                if (iNo != 0)
                {
                    OnMemlrRecord(iNo, strLine);
                }
            }
        }
        else
        {
            // Other commands finish only on a line that is exactly end, ok or ng in any case; any
            // other line, including one with trailing spaces, keeps reading.
            if ( strLine.ToLower() == "end" )
            {
                m_CommandRsp.iResult = 3;       // 3:END
                System.Diagnostics.Debug.WriteLine("McbCmd::RespLine : command ret END");
                return false;   // もう終了してよろし。
            }
            else if ( strLine.ToLower() == "ok" )
            {
                m_CommandRsp.iResult = (short)CmdResp.RETRES.RETRES_OK;
                System.Diagnostics.Debug.WriteLine("McbCmd::RespLine : command ret OK");
                return false;   // もう終了してよろし。
            }
            else if ( strLine.ToLower() == "ng" )
            {
                m_CommandRsp.iResult = (short)CmdResp.RETRES.RETRES_NG;       // 1:NG
                System.Diagnostics.Debug.WriteLine("McbCmd::RespLine : command ret NG");
                return false;   // もう終了してよろし。
            }
        }

        return true;
    }

    /// <summary>
    /// Appends the new bytes to m_RxBin and parses as many items as it can. The loop continues only
    /// while a mctb frame, OK, NG or END is recognized. A battery or sett match alone, or
    /// unrecognized leading bytes, ends this call and leaves the rest in m_RxBin for the next one.
    /// </summary>
    public override void RespBin(string[] strCmdToken, List<byte> RxBuf)
    {
        m_RxBin.AddRange(RxBuf);

        if (m_RxBin.Count == 0)
        {
            return;
        }

        DateTime dtBaseTime = default(DateTime);

        do
        {
            // sniffer に対するレコードを読み出し中か？
            if (m_bSnoop)
            {
                if (m_RxBin.Count > 0)
                {
                    // Skips bytes up to the 0xC1 terminator; if the buffer runs out first, snoop
                    // mode stays on and the search resumes on the next call.
                    while (m_RxBin[0] != 0xc1)
                    {
                        m_RxBin.RemoveRange(0, 1);
                        if (m_RxBin.Count == 0)
                        {
                            break;      // sniffer レコードの終端はc1なので、次の読み出しを待つ
                        }
                    }
                    if (m_RxBin.Count > 0)
                    {
                        // Terminator found: leave snoop mode and drop the 0xC1 itself.
                        m_bSnoop = false;
                        m_RxBin.RemoveRange(0, 1);
                    }
                }
            }

            // 1レコードを認識したか？
            if (m_RxBin.Count >= 15
                && m_RxBin[0] == 'm' && m_RxBin[1] == 'c' && m_RxBin[2] == 't' && m_RxBin[3] == 'b'
                && m_RxBin[14] == 0xc1)
            {
                // Frame layout: "mctb" in bytes 0 to 3, a big-endian time in 4 to 7, X, Y and Z in
                // 8 to 13, and 0xC1 in byte 14. The frame is parsed before its 15 bytes are
                // removed, because OnOneRecord reads from the start of the buffer.
                OnOneRecord(m_RxBin);
                m_RxBin.RemoveRange(0, 15);
            }
            else
            {
                if (IsBatt(ref m_RxBin, ref m_fVolt) == true)
                {
                    System.Diagnostics.Debug.WriteLine("McbCmd::RespBin() volt " + m_fVolt);
                }
                else if (IsSett(ref m_RxBin, ref dtBaseTime) == true)
                {
                    DateTime dtPC = DateTime.Now;
                    // Difference between the PC clock and the device base time, both taken as time
                    // of day and cut to whole milliseconds; for example, base 12:00:00.100 and PC
                    // 12:00:00.350 give 250 ms. It is only logged.
                    TimeSpan diff = TimeSpan.FromMilliseconds((int)(dtPC.TimeOfDay - dtBaseTime.TimeOfDay).TotalMilliseconds);  // 絶対時より - 受信時間
                    System.Diagnostics.Debug.WriteLine("AgebCmd::RespBin() sett found " + dtBaseTime.ToString("HH:mm:ss.fff") + " PC=" + dtPC.ToString("HH:mm:ss.fff")
                        + " diff=" + diff.TotalMilliseconds + " ms");
                }
                // Checked whether or not a battery or sett item matched just above.
                if (IsOk(ref m_RxBin) == true)
                {
                    m_CommandRsp.iResult = (short)CmdResp.RETRES.RETRES_OK;
                    System.Diagnostics.Debug.WriteLine("McbCmd::RespBin() OK found");
                }
                else if (IsNg(ref m_RxBin) == true)
                {
                    m_CommandRsp.iResult = (short)CmdResp.RETRES.RETRES_NG;
                    System.Diagnostics.Debug.WriteLine("McbCmd::RespBin() NG found");
                }
                else if (IsEnd(ref m_RxBin) == true)
                {
                    m_CommandRsp.iResult = 3;       // 3:END
                    System.Diagnostics.Debug.WriteLine("McbCmd::RespBin() END found");
                }
                else
                {
                    // 読み出したが認識できなられないレコードがあったら、いったん中止して、次にコマンド受信があったときに続行
                    break;
                }
            }

        } while (m_RxBin.Count != 0);
    }   

    /// <summary>
    ///mcbコマンド応答が得られたとき（1行単位）
    /// </summary>
    /// <param name="RxBin"></param>
    public void OnOneRecord(List<byte> RxBin)
    {
        // Time is big-endian in bytes 4 to 7; for example, 00 01 E2 40 gives 0x0001E240 = 123456.
        UInt32 uiTime = (UInt32)RxBin[7] | ((UInt32)RxBin[6] * 0x100) | ((UInt32)RxBin[5] * 0x10000) | ((UInt32)RxBin[4] * 0x1000000);
        // X, Y and Z come from byte pairs 8–9, 10–11 and 12–13 through Union1, with byte 8, 10 or
        // 12 going to b1 and the following byte to b0.
        Union1 u = default(Union1);
        u.b1 = RxBin[8];
        u.b0 = RxBin[9];
        Int16 x = u.si;

        u.b1 = RxBin[10];
        u.b0 = RxBin[11];
        Int16 y = u.si;

        u.b1 = RxBin[12];
        u.b0 = RxBin[13];
        Int16 z = u.si;

        // Overwrites the single m_dFukukaku value on each sample with Z as a share of m_iZCalMax
        // times 90; for example, z 350 with m_iZCalMax 700 gives 45. The division is done in
        // double.
        m_rspBinDat.m_dFukukaku = (z / m_iZCalMax) * 90.0;
        // The four lists grow together, so index i in each belongs to the same sample;
        // delLstRspBinDat removes from all four to keep them aligned.
        this.m_rspBinDat.time.Add((int)uiTime);
        this.m_rspBinDat.X.Add(x);
        this.m_rspBinDat.Y.Add(y);
        this.m_rspBinDat.Z.Add(z);

		if(m_flgWrite == true)
        {
            if (m_flgWriteTimeFormat == true)       //データ出力フォーマットが時間形式の場合
            {
                UInt32 uiTime_Sub_H;
                UInt32 uiTime_Sub_M;
                UInt32 uiTime_Sub_S;
                UInt32 uiTime_Sub_MS_S    = 0; 

                // Splits the millisecond count into hours, minutes, seconds and milliseconds. For
                // 123456 this gives seconds 123, milliseconds 456, seconds mod 60 = 3, minutes 2
                // and hours 0, written as 000203456 with no separators. Hours are not wrapped, so
                // they can exceed two digits.
                uiTime_Sub_S    = uiTime / 1000;
                uiTime_Sub_MS_S = (uiTime - (uiTime_Sub_S * 1000));

                uiTime_Sub_S    = (UInt32)(uiTime_Sub_S % 60);
                uiTime_Sub_M    = (UInt32)((uiTime / (1000 * 60)) % 60);
                uiTime_Sub_H    = (UInt32)(uiTime / (1000 * 60 * 60));
            
                string strStr;
                string strSep  = ",";

                // The doubled separator leaves an empty second column: mctb,,time,x,y,z.
                strStr = "mctb" + strSep + strSep + uiTime_Sub_H.ToString("00") + uiTime_Sub_M.ToString("00") + uiTime_Sub_S.ToString("00") +
                         uiTime_Sub_MS_S.ToString("000") + strSep + x + strSep + y + strSep + z;

                m_fileAccess.write( ref strStr );
            }
            else      //データ出力フォーマットが数値形式の場合
            {
                string strSep = ",";
                // The numeric format writes the raw millisecond count, for example
                // mctb,,123456,x,y,z.
                string strStr = "mctb" + strSep + strSep + uiTime + strSep + x + strSep + y + strSep + z;
                m_fileAccess.write( ref strStr );
            }
        }
    }

    public void OnOneRecordMtb(List<byte> RxBin)
    {
    }

    /// <summary>
    /// Magcal のコールバック
    /// </summary>
    /// <param name="RxBin"></param>
    public void OnCalRecord(List<byte> RxBin)
    {
        // Magcal用のデータ抽出を行う
        // 256桁の16進数データのうちの下位42桁に検出データが格納されていることが判明しているので、42桁をU64型に変換して取り出し、
        // ビット区切りでデータを抽出する
        UInt64 uiTmp = RxBin[10];
        // Bytes 5 to 10 form a 48-bit big-endian value, with byte 5 highest and byte 10 as the
        // lowest 8 bits.
        uiTmp = uiTmp + (UInt64)RxBin[9] * (UInt64)256;
        uiTmp = uiTmp + (UInt64)RxBin[8] * (UInt64)256 * 256;
        uiTmp = uiTmp + (UInt64)RxBin[7] * (UInt64)256 * 256 * 256;
        uiTmp = uiTmp + (UInt64)RxBin[6] * (UInt64)256 * 256 * 256 * 256;
        uiTmp = uiTmp + (UInt64)RxBin[5] * (UInt64)256 * 256 * 256 * 256 * 256;

        // Bytes 11 to 13 are copied into m_dat.cal as they are, outside the 48-bit value.
        m_dat.cal.dy2 = RxBin[13];      //ビット数合わせのための抽出
        m_dat.cal.dy1 = RxBin[12];      //ビット数合わせのための抽出
        m_dat.cal.dx = RxBin[11];       //ビット数合わせのための抽出

        CalMag._cal_reg cal = m_dat.cal;
        // Bit fields of the 48-bit value: d9 is bits 1 to 7; d8 to d4 are six bits each from bit 8
        // upward; d3 is four bits from bit 38; d2 is six bits from bit 42. Bit 0 belongs to no
        // field.
        cal.d9 = ((uiTmp >> 1) & 0x7F);
        cal.d8 = ((uiTmp >> 8) & 0x3F);
        cal.d7 = ((uiTmp >> 14) & 0x3F);
        cal.d6 = ((uiTmp >> 20) & 0x3F);
        cal.d5 = ((uiTmp >> 26) & 0x3F);
        cal.d4 = ((uiTmp >> 32) & 0x3F);
        cal.d3 = ((uiTmp >> 38) & 0x0F);
        cal.d2 = ((uiTmp >> 42) & 0x3F);

        // m_dat goes by ref, carrying the bectl array and the matrix set up in the constructor.
        m_CalMag.calMagCaL(ref m_dat);   //Magcalフィルタ処理を行う
    }

    /// <summary>
    /// Stores one memlr entry line in slot iMemNo - 1 of arrMemlrData, trimmed and with each tab
    /// turned into two spaces; numbers outside 1 to 8 store nothing. m_flgMemlrNo is reset in every
    /// case, so RespLine drops further lines until the next header.
    /// </summary>
    public void OnMemlrRecord(int iMemNo, string strMemlrDat)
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
        m_flgMemlrNo = 0;
    }
    #region コマンド送信
    /// <summary>
    /// mfsensor cal sコマンドを発行
    /// </summary>
    public void SetMfsensorCmd()
    {
        // Each Set method follows this pattern: record the send time, mark the result pending with
        // -1 so GetRetCmd waits, and keep the text in m_strCmd.
        m_CommandRsp.dtSendDt = DateTime.Now;
        m_CommandRsp.iResult = -1;
        m_strCmd = "mfsensor cal s";
    }
    public void SendMfsensorCmd()
    {
        // Send methods write at once through raise_OnWriteCmd and leave m_CommandRsp as it is, so
        // GetRetCmd after a Send alone reports on the last command armed by a Set.
        raise_OnWriteCmd(false, "mfsensor cal s");
    }
    /// <summary>
    /// mcbコマンドを発行
    /// </summary>
    public void SetMcbCmd(bool bAbsolute, uint nStartTime, int nSampling, int nCount, int nTimes)
    {
        m_CommandRsp.dtSendDt = DateTime.Now;
        m_CommandRsp.iResult = -1;
        m_strCmd = GetMcbCmd(bAbsolute, nStartTime, nSampling, nCount, nTimes);
    }
    public void SendMcbCmd(bool bAbsolute, uint nStartTime, int nSampling, int nCount, int nTimes)
    {
        raise_OnWriteCmd(false, GetMcbCmd(bAbsolute, nStartTime, nSampling, nCount, nTimes));
    }

    public void SetMtbCmd(bool bAbsolute, uint nStartTime, int nSampling, int nCount, int nTimes)
    {
        m_CommandRsp.dtSendDt = DateTime.Now;
        m_CommandRsp.iResult = -1;
        m_strCmd = GetMtbCmd(bAbsolute, nStartTime, nSampling, nCount, nTimes);
    }
    public void SendMtbCmd(bool bAbsolute, uint nStartTime, int nSampling, int nCount, int nTimes)
    {
        raise_OnWriteCmd(false, GetMtbCmd(bAbsolute, nStartTime, nSampling, nCount, nTimes));
    }

    public void SetStopAllCmd()
    {
        m_CommandRsp.dtSendDt = DateTime.Now;
        m_CommandRsp.iResult = -1;
        m_strCmd = "stop all";
    }
    public void SendStopAllCmd()
    {
        raise_OnWriteCmd(true, "stop all");
    }

    public bool StopTxtrg()
    {
        return raise_OnWriteCmd(true, "stop txtrg");
    }

    /// <summary>
    /// Maximums start at -999999999, minimums at 999999999 and all offsets at 0. Called from the
    /// constructor.
    /// </summary>
    public void CalbInit()
    {
        m_iXCalMax = -999999999;
        m_iXCalMin = 999999999;
        m_iXOffset = 0;
        m_iYCalMax = -999999999;
        m_iYCalMin = 999999999;
        m_iYOffset = 0;
        m_iZCalMax = -999999999;
        m_iZCalMin = 999999999;
        m_iZOffset = 0;
    }

    /// <summary>
    /// Snifferのオン・オフを切り替えるコマンドを送信
    /// </summary>
    public void SetMsetcCmd(bool bOn)
    {
        string strState = bOn ? "on" : "off";
        m_CommandRsp.dtSendDt = DateTime.Now;
        m_CommandRsp.iResult = -1;
        m_strCmd = "msetc " + strState;
    }
    public void SendMsetcCmd(bool bOn)
    {
        string strState = bOn ? "on" : "off";
        raise_OnWriteCmd(true, "msetc " + strState);
    }

    /// <summary>
    /// micコマンドを送信
    /// </summary>
    public void SetMicCmd()
    {
        m_CommandRsp.dtSendDt = DateTime.Now;
        m_CommandRsp.iResult = -1;
        m_strCmd = "mic";
    }
    public void SendMicCmd()
    {
        raise_OnWriteCmd(true, "mic");              // 絶対モード mic は禁止
    }

    /// <summary>
    /// mrbコマンドを送信
    /// </summary>
    public void SetMrbCmd()
    {
        m_CommandRsp.dtSendDt = DateTime.Now;
        m_CommandRsp.iResult = -1;
        m_strCmd = "mrb";
    }
    public void SendMrbCmd()
    {
        raise_OnWriteCmd(true, "mrb");
    }

    /// <summary>
    /// mcalbコマンドを送信
    /// </summary>
    public void SetMcalbCmd()
    {
        m_CommandRsp.dtSendDt = DateTime.Now;
        m_CommandRsp.iResult = -1;
        m_strCmd = "mcalb";
    }
    public void SendMcalbCmd()
    {
        raise_OnWriteCmd(true, "mcalb");
    }

    /// <summary>
    /// Snifferモードのコマンド（マグベ用）を発行
    /// </summary>
    public void SetSniffCmd(bool bAbsolute, bool flgOff)
    {
        m_CommandRsp.dtSendDt = DateTime.Now;
        m_CommandRsp.iResult = -1;
        if (flgOff)
        {   //sniffコマンド停止
            m_strCmd = "sniff off\r\n";
        }
        else
        {   //5秒ごとにsnifferのオン・オフを行う
            m_strCmd = "sniff 5\r\n";
        }
    }

    /// <summary>
    /// settコマンドを発行
    /// </summary>
    public void SetSettCmd(bool bAbsolute, ValueType dt)
    {
        m_CommandRsp.dtSendDt = DateTime.Now;
        m_CommandRsp.iResult = -1;
        m_strCmd = GetSettCmd(bAbsolute, dt);
    }

    /// <summary>
    /// Polls m_CommandRsp in a loop without sleeping until RespLine or RespBin replaces the -1
    /// pending value, then returns that value. Once 5000 ms have passed since dtSendDt it returns
    /// RETRES_TIMEOUT; an exception ends in 99.
    /// </summary>
    public int GetRetCmd()
    {
        try
        {
            for (; ; )
            {
                DateTime now = DateTime.Now;

                _command_resp cr = m_CommandRsp;
                // Read again on every pass, because the receive path writes iResult while this
                // loop runs.
                short iRet = cr.iResult;
                if (iRet != -1)       // 応答を確認した
                {
                    return iRet;
                }
                DateTime Limit = cr.dtSendDt.AddMilliseconds(5000);
                if (DateTime.Compare(now, Limit) > 0)
                {       // 送信時間から、５０００ｍｓ経過した
                    return (int)CmdResp.RETRES.RETRES_TIMEOUT;           // = timeout
                }
            }
        }
        catch (Exception)
        {
        }
        return 99;
    }

    /// <summary>
    /// バッテリー値を取得
    /// </summary>
    public float getBattDat()
    {
        return m_fVolt;
    }

    /// <summary>
    /// データバイナリ受信値を取得
    /// </summary>
    public void getRspBinDat(ref dataReceiveMcbCmd listData)
    {
        // Hands out the live m_rspBinDat rather than a copy, so the caller sees samples
        // OnOneRecord adds later and removals made by delLstRspBinDat or init.
        listData = m_rspBinDat;
    }

    /// <summary>
    /// MemlrCmdから取得値（MOD0時のみ対応）
    /// </summary>
    public void getRspMemlrDat(ref dataReceiveMemlrCmd memlrData)
    {
        memlrData = m_rspMemlrDat;
    }

    /// <summary>
    /// m_rspBinDatの指定サイズの要素を削除
    /// </summary>
    public void delLstRspBinDat(int iSize)
    {
        // Removes the oldest iSize samples from all four lists; an iSize larger than the list
        // count makes List.RemoveRange throw.
        this.m_rspBinDat.time.RemoveRange(0, iSize);
        this.m_rspBinDat.X.RemoveRange(0, iSize);
        this.m_rspBinDat.Y.RemoveRange(0, iSize);
        this.m_rspBinDat.Z.RemoveRange(0, iSize);
    }

    public bool IsOpen()
    {
        if (m_fileAccess.m_swSaveCsvFile != null)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// CSVファイルを開いて、ストリームを登録
    /// </summary>
    /// <param name="strFilePath">保存するファイルパス</param>
    /// <param name="strFileName">保存するファイル名</param>
    /// <param name="flg">出力モード（[true]:Create / [false]:Append)</param>
    public bool openCsvFile(string strFilePath, string strFileName, bool flg)
    {
        // Path and name are joined with a backslash; flg goes to MyFileAccess.open unchanged and
        // is separate from m_flgWriteMode.
        string strFileFullPath = strFilePath + "\\" + strFileName;

        // open returns false when the file opened, and only then is m_flgWrite set.
        if (m_fileAccess.open(strFileFullPath, flg) == false)
        {
            m_flgWrite = true;
            return false;
        }
        return true;
    }

    /// <summary>
    /// CSVファイルを閉じる
    /// </summary>
    public void closeCsvFile()
    {
        if (m_fileAccess.m_swSaveCsvFile != null)
        {
            m_fileAccess.close();
        }
    }

    /// <summary>
    /// 変数初期化
    /// </summary>
    public void init()
    {
        // Empties the current lists before m_rspBinDat.init swaps in new ones, so lists already
        // taken from the shared object are emptied too; m_dFukukaku and m_dHenkaku return to 49
        // and 7.
        this.m_rspBinDat.time.RemoveRange(0, m_rspBinDat.time.Count);
        this.m_rspBinDat.X.RemoveRange(0, m_rspBinDat.X.Count);
        this.m_rspBinDat.Y.RemoveRange(0, m_rspBinDat.Y.Count);
        this.m_rspBinDat.Z.RemoveRange(0, m_rspBinDat.Z.Count);
        this.m_rspBinDat.init();
    }

    /// <summary>
    /// データファイル出力時に時間を時間形式で表示にするかどうか（false:数値形式、true:時間形式(時,分,秒,ミリ秒)）
    /// </summary>
    public void setWriteTimeFormat(bool flg)
    {
        m_flgWriteTimeFormat = flg;
    }

    /// <summary>
    /// データファイル出力フォーマットを設定（false:追加、true:上書）
    /// </summary>
    public void setWriteMode (bool flg)
    {
        m_flgWriteMode = flg;
    }

    /// <summary>
    /// memコマンドを発行
    /// </summary>
    public void SetMemCmd(bool bAbsolute, int iMode)
    {
        m_CommandRsp.dtSendDt = DateTime.Now;
        m_CommandRsp.iResult = -1;
        m_strCmd = "mem" + " " + iMode;
    }

    public void SetMemlrCmd(bool bAbsolute)
    {
        m_CommandRsp.dtSendDt = DateTime.Now;
        m_CommandRsp.iResult = -1;
        // m_rspMemlrDat.init runs before memlr is armed; RespLine then fills it entry by entry.
        m_rspMemlrDat.init();
        m_strCmd = "memlr";
    }

    public void SetMemrCmd(bool bAbsolute, int iLst)
    {
        m_CommandRsp.dtSendDt = DateTime.Now;
        m_CommandRsp.iResult = -1;
        m_strCmd = "memr" + " " + iLst;
    }

    public void SetMemersCmd(bool bAbsolute)
    {
        m_CommandRsp.dtSendDt = DateTime.Now;
        m_CommandRsp.iResult = -1;
        m_strCmd = "memers";
    }

    public bool SetMemMode(bool bCmdTrace, int iMemMode)
    {
        // These four methods write the mem commands straight away and return raise_OnWriteCmd's
        // result, with bCmdTrace as its first argument.
        string strMemCmd = "mem" + " " + iMemMode;
        return raise_OnWriteCmd(bCmdTrace, strMemCmd);
    }

    public bool GetMemList(bool bCmdTrace)
    {
        return raise_OnWriteCmd(bCmdTrace, "memlr");
    }

    public bool GetMemData(bool bCmdTrace, int iMemNo)
    {
        string strMemCmd = "memr" + " " + iMemNo;
        return raise_OnWriteCmd(bCmdTrace, strMemCmd);
    }

    public bool DelMemData(bool bCmdTrace)
    {
        return raise_OnWriteCmd(bCmdTrace, "memers");
    }
    #endregion

    /// <summary>
    /// キャリブレーション実行有無設定
    /// </summary>
    /// <param name="bFlg">キャリブレーションを行うかどうか（true:あり、false:なし）</param>
    public void SetCalFlg(bool bFlg)
    {
        m_flgCalibration = bFlg;
    }
}
