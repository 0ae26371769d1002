/*
 * Builds device command strings and parses the device's replies. Each Set method stores the
 * command text in m_strCmd and resets m_CommandRsp to pending, while the Send and mem methods pass
 * the text straight to raise_OnWriteCmd. Text replies arrive in RespLine and binary replies in
 * RespBin, and both set m_CommandRsp.iResult, which GetRetCmd polls. RespBin frames 15-byte senb
 * records, stores each sample in m_rspBinDat, and writes a CSV line while a file is open. memlr
 * reply lines fill the eight slots of m_rspMemlrDat.
 */
using System;
using System.Collections.Generic;

public class SenbCmd : CmdResp
{
    /// <summary>
    /// dtSendDt starts the 5000 ms timeout window in GetRetCmd; iResult is -1 while a reply is
    /// pending.
    /// </summary>
    public class _command_resp
    {
        public DateTime dtSendDt;
        public Int16 iResult;
    }

    /// <summary>
    /// Keeps unparsed bytes across RespBin calls, so a record split over two reads is finished on
    /// the next call.
    /// </summary>
    protected List<byte> m_RxBin;
    protected string m_strCmd;
    /// <summary>
    /// True while RespBin is discarding bytes to resynchronise on a 0xC1 record end.
    /// </summary>
    protected bool m_bSnoop;
    protected float m_fVolt;
    protected dataReceiveSenbCmd m_rspBinDat;        //SenbCmdのOnWriteCmd発生メソッド内で
    protected dataReceiveMemlrCmd m_rspMemlrDat;     //MemlrCmdのOnWriteCmd発生メソッド内で
    /// <summary>
    /// 0 means no memlr slot is pending; 1..8 names the slot that receives the next reply line.
    /// </summary>
    protected int m_flgMemlrNo;
    /// <summary>
    /// Set by openCsvFile on success; OnOneRecord writes CSV lines only while it is true.
    /// </summary>
    protected bool m_flgWrite;
    protected MyFileAccess m_fileAccess;
    protected bool m_flgWriteTimeFormat;   //データファイル出力時に時間を時間形式で表示にするかどうか

    /// <summary>
    /// Readonly and updated field by field, so the reference GetRetCmd copies always sees new
    /// results.
    /// </summary>
    protected readonly _command_resp m_CommandRsp;

    public SenbCmd()
    {
        m_RxBin = new List<byte>();
        m_rspBinDat = new dataReceiveSenbCmd();
        m_rspBinDat.init();
        m_rspMemlrDat = new dataReceiveMemlrCmd();
        m_fileAccess = new MyFileAccess();
        m_CommandRsp = new _command_resp();
    }

    /// <summary>
    /// senbコマンド文字列用文法を生成
    /// </summary>
    /// <param name="bAbsolute">開始時間を絶対指定するか</param>
    /// <param name="nStartTime">開始時間</param>
    /// <param name="nSampling">サンプリング</param>
    /// <param name="nCount">サンプル数</param>
    /// <param name="nTimes">測定回数</param>
    /// <returns>コマンド文字列</returns>
    protected string GetSenbCmd(bool bAbsolute, uint nStartTime, int nSampling, int nCount, int nTimes)
    {
        string strStartTimeHead = bAbsolute ? "" : "+";

        // For example, relative 10000 with 20, 1 and 0 gives "senb +000010000 20 1 0".
        return "senb " + strStartTimeHead + nStartTime.ToString("000000000") + " " + nSampling + " " + nCount + " " + nTimes;
    }

    /// <summary>
    /// txtrgコマンド文字列用文法を生成（txtrg BD [+]StartTime ThrX ThrY ThrZ）
    /// </summary>
    protected string GetTrgCmd(string strBDadd, bool bAbsolute, string nStartTime, string nTrgX, string nTrgY, string nTrgZ)
    {
        // Unlike GetSenbCmd, the start time and thresholds are inserted as given, with no zero
        // padding.
        string strStartTimeHead = bAbsolute ? "" : "+";
        return "txtrg " + strBDadd + " " + strStartTimeHead + nStartTime + " " + nTrgX + " " + nTrgY + " " + nTrgZ;
    }

    /// <summary>
    /// Returns false when a terminating line (end, ok or ng) has been seen and true to keep
    /// reading; null or empty tokens also return true. In the memlr branch it always returns true,
    /// even after "ok".
    /// </summary>
    public override bool RespLine(string[] strCmdToken, string strLine)
    {
        if ((strCmdToken == null) || (strCmdToken.Length == 0))
        {
            return true;
        }
        // For memlr, a "mem entry N" line (N = 1..8) selects slot N and the following line is
        // stored into that slot.
        if (strCmdToken[0].ToLower() == "memlr")
        {   // memlr のとき （行コールバック）
            if ((strLine.Length >= 11) && (strLine.Substring(0, 10).ToLower() == "mem entry ") && (strLine[10] >= '1') && (strLine[10] <= '8'))
            {
                // Character arithmetic: '3' minus '0' gives slot 3.
                m_flgMemlrNo = strLine[10] - '0';
            }
            else if ((strLine.Length >= 2) && (strLine.Substring(0, 2).ToLower() == "ok"))
            {
                // Only the first two characters are compared here, so any line starting with "ok"
                // ends the memlr list, unlike the whole-line match used for other commands.
                m_CommandRsp.iResult = (short)CmdResp.RETRES.RETRES_OK;
                System.Diagnostics.Debug.WriteLine("memlr command ret OK");
            }
            else if (m_flgMemlrNo != 0)
            {
                // A line arriving with no pending slot is ignored.
                OnMemlrRecord(m_flgMemlrNo, strLine);
            }
        }
        else
        {
            // Other commands compare the whole line case-insensitively; any unmatched line keeps
            // the exchange open.
            if (strLine.ToLower() == "end")
            {
                m_CommandRsp.iResult = 3;       // 3:END
                System.Diagnostics.Debug.WriteLine("SenbCmd::RespLine : command ret END");
                return false;   // もう終了してよろし。
            }
            else if (strLine.ToLower() == "ok")
            {
                m_CommandRsp.iResult = (short)CmdResp.RETRES.RETRES_OK;
                System.Diagnostics.Debug.WriteLine("SenbCmd::RespLine : command ret OK");
                return false;   // もう終了してよろし。
            }
            else if (strLine.ToLower() == "ng")
            {
                m_CommandRsp.iResult = (short)CmdResp.RETRES.RETRES_NG;       // 1:NG
                System.Diagnostics.Debug.WriteLine("SenbCmd::RespLine : command ret NG");
                return false;   // もう終了してよろし。
            }
        }

        return true;
    }

    public override void RespBin(string[] strCmdToken, List<byte> RxBuf)
    {
        // New bytes go after any leftover partial record from earlier calls.
        m_RxBin.AddRange(RxBuf);

        if (m_RxBin.Count == 0)
        {
            return;
        }

        // Filled through ref by IsSett and used only for the log line.
        DateTime dtBaseTime = default(DateTime);

        do
        {
            // 同期を失ったら、レコード終端の 0xC1 まで読み捨てる
            if (m_bSnoop)
            {
                // Discards bytes up to and including the first 0xC1. If the buffer empties first,
                // m_bSnoop stays true and the next call keeps discarding.
                while (m_RxBin.Count > 0)
                {
                    byte b = m_RxBin[0];
                    m_RxBin.RemoveRange(0, 1);
                    if (b == 0xc1)
                    {
                        m_bSnoop = false;
                        break;
                    }
                }
            }

            // 1レコードを認識したか？
            if (m_RxBin.Count >= 15
                && m_RxBin[0] == 's' && m_RxBin[1] == 'e' && m_RxBin[2] == 'n' && m_RxBin[3] == 'b'
                && m_RxBin[14] == 0xc1)
            {
                // A record is 15 bytes: "senb", four time bytes, three 16-bit axes, then the 0xC1
                // terminator.
                OnOneRecord(m_RxBin);
                m_RxBin.RemoveRange(0, 15);
            }
            else if (IsBatt(ref m_RxBin, ref m_fVolt) == true)
            {
                System.Diagnostics.Debug.WriteLine("SenbCmd::RespBin() volt " + m_fVolt);
            }
            else if (IsSett(ref m_RxBin, ref dtBaseTime) == true)
            {
                DateTime dtPC = DateTime.Now;
                // PC time of day minus device time of day, truncated to whole milliseconds. For
                // example, PC 12:00:00.250 and device 12:00:00.100 give 150 ms. It is only logged.
                TimeSpan diff = TimeSpan.FromMilliseconds((int)(dtPC.TimeOfDay - dtBaseTime.TimeOfDay).TotalMilliseconds);  // 絶対時より - 受信時間
                System.Diagnostics.Debug.WriteLine("SenbCmd::RespBin() sett found " + dtBaseTime.ToString("HH:mm:ss.fff") + " PC=" + dtPC.ToString("HH:mm:ss.fff")
                    + " diff=" + diff.TotalMilliseconds + " ms");
            }
            else if (IsOk(ref m_RxBin) == true)
            {
                m_CommandRsp.iResult = (short)CmdResp.RETRES.RETRES_OK;
                System.Diagnostics.Debug.WriteLine("SenbCmd::RespBin() OK found");
            }
            else if (IsNg(ref m_RxBin) == true)
            {
                m_CommandRsp.iResult = (short)CmdResp.RETRES.RETRES_NG;
                System.Diagnostics.Debug.WriteLine("SenbCmd::RespBin() NG found");
            }
            else if (IsEnd(ref m_RxBin) == true)
            {
                m_CommandRsp.iResult = 3;       // 3:END
                System.Diagnostics.Debug.WriteLine("SenbCmd::RespBin() END found");
            }
            else if (m_RxBin.Count >= 20)
            {
                // A whole record or "sett: " reply (20 bytes) would have matched above, so these
                // bytes are unknown: resync on the next pass.
                m_bSnoop = true;
            }
            else
            {
                // 続きは次にコマンド受信があったときに続行
                break;
            }

        } while (m_RxBin.Count != 0);
    }

    /// <summary>
    /// senbコマンド応答が得られたとき（1レコード単位）
    /// </summary>
    public void OnOneRecord(List<byte> RxBin)
    {
        // Big-endian: time in bytes 4..7, then X, Y and Z as 16-bit pairs, high byte (b1) first.
        UInt32 uiTime = (UInt32)RxBin[7] | ((UInt32)RxBin[6] * 0x100) | ((UInt32)RxBin[5] * 0x10000) | ((UInt32)RxBin[4] * 0x1000000);
        // With time bytes 00 00 27 10, uiTime above is 10000.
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

        m_rspBinDat.addData(uiTime, x, y, z);

        // Every record goes into m_rspBinDat, but the CSV gets a line only while a file is open
        // for writing.
        if (m_flgWrite == true)
        {
            string strSep = ",";
            string strStr;
            if (m_flgWriteTimeFormat == true)       //データ出力フォーマットが時間形式の場合
            {
                // 3723456 ms is written as "010203456"; hours are not wrapped.
                UInt32 uiTime_Sub_S = uiTime / 1000;
                UInt32 uiTime_Sub_MS_S = uiTime - (uiTime_Sub_S * 1000);
                uiTime_Sub_S = uiTime_Sub_S % 60;
                UInt32 uiTime_Sub_M = (uiTime / (1000 * 60)) % 60;
                UInt32 uiTime_Sub_H = uiTime / (1000 * 60 * 60);

                // Gives an empty second column, for example "senb,,010203456,12,-3,980".
                strStr = "senb" + strSep + strSep + uiTime_Sub_H.ToString("00") + uiTime_Sub_M.ToString("00") + uiTime_Sub_S.ToString("00") +
                         uiTime_Sub_MS_S.ToString("000") + strSep + x + strSep + y + strSep + z;
            }
            else      //データ出力フォーマットが数値形式の場合
            {
                // For example, time 10000 gives "senb,,10000,12,-3,980".
                strStr = "senb" + strSep + strSep + uiTime + strSep + x + strSep + y + strSep + z;
            }
            m_fileAccess.write(ref strStr);
        }
    }

    public void OnMemlrRecord(int iMemNo, string strMemlrDat)
    {
        // Slot 1 is stored at index 0; tabs become two spaces so the list box shows the line
        // evenly.
        m_rspMemlrDat.arrMemlrData[iMemNo - 1] = strMemlrDat.Trim().Replace("\t", "  ");
        // Only one line is stored per entry header.
        m_flgMemlrNo = 0;
    }
    #region コマンド送信
    /// <summary>
    /// senbコマンドを発行
    /// </summary>
    public void SetSenbCmd(bool bAbsolute, uint nStartTime, int nSampling, int nCount, int nTimes)
    {
        // Every Set method resets the result to -1 and stamps the send time for GetRetCmd.
        m_CommandRsp.dtSendDt = DateTime.Now;
        // -1 marks the reply as pending, so GetRetCmd waits until a parser sets iResult.
        m_CommandRsp.iResult = -1;
        m_strCmd = GetSenbCmd(bAbsolute, nStartTime, nSampling, nCount, nTimes);
    }
    public void SendSenbCmd(bool bAbsolute, uint nStartTime, int nSampling, int nCount, int nTimes)
    {
        // Send methods leave m_CommandRsp unchanged, so GetRetCmd waits on this reply only if the
        // matching Set method ran first.
        raise_OnWriteCmd(false, GetSenbCmd(bAbsolute, nStartTime, nSampling, nCount, nTimes));
    }

    public void SetStopAllCmd()
    {
        m_CommandRsp.dtSendDt = DateTime.Now;
        m_CommandRsp.iResult = -1;
        m_strCmd = "stop all";
    }
    public void SendStopAllCmd()
    {
        // The first argument is the value the mem methods name bCmdTrace; only stop all passes
        // true among the fixed commands.
        raise_OnWriteCmd(true, "stop all");
    }

    /// <summary>
    /// txtrgコマンドを発行
    /// </summary>
    public void SetTrgCmd(string strBDadd, bool bAbsolute, string nStartTime, string nTrgX, string nTrgY, string nTrgZ)
    {
        m_CommandRsp.dtSendDt = DateTime.Now;
        m_CommandRsp.iResult = -1;
        m_strCmd = GetTrgCmd(strBDadd, bAbsolute, nStartTime, nTrgX, nTrgY, nTrgZ);
    }
    public bool SendTrgCmd(string strBDadd, bool bAbsolute, string nStartTime, string nTrgX, string nTrgY, string nTrgZ)
    {
        // Returns raise_OnWriteCmd's result, unlike SendSenbCmd and SendGsensorCmd.
        return raise_OnWriteCmd(false, GetTrgCmd(strBDadd, bAbsolute, nStartTime, nTrgX, nTrgY, nTrgZ));
    }

    /// <summary>
    /// gsensorコマンドを発行
    /// </summary>
    public void SetGsensorCmd(int iNo)
    {
        m_CommandRsp.dtSendDt = DateTime.Now;
        m_CommandRsp.iResult = -1;
        m_strCmd = "gsensor " + iNo;
    }
    public void SendGsensorCmd(int iNo)
    {
        raise_OnWriteCmd(false, "gsensor " + iNo);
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
    /// Polls in a loop with no sleep, so the calling thread stays busy until a result arrives.
    /// dtSendDt is read again on each pass, so a new Set call restarts the window. For example, a
    /// send at 10:00:00.000 with no reply returns the timeout code once the clock passes
    /// 10:00:05.000.
    /// </summary>
    public int GetRetCmd()
    {
        try
        {
            // Busy-waits until iResult leaves -1, or 5000 ms after dtSendDt. Results are 0 OK,
            // 1 NG, 2 timeout, 3 END and 99 on an exception.
            for (; ; )
            {
                DateTime now = DateTime.Now;

                _command_resp cr = m_CommandRsp;
                short iRet = cr.iResult;
                if (iRet != -1)       // 応答を確認した
                {
                    return iRet;
                }
                DateTime Limit = cr.dtSendDt.AddMilliseconds(5000);
                // Compare returning above 0 means now is strictly later than the limit.
                if (DateTime.Compare(now, Limit) > 0)
                {       // 送信時間から、５０００ｍｓ経過した
                    return (int)CmdResp.RETRES.RETRES_TIMEOUT;           // = timeout
                }
            }
        }
        catch (Exception)
        {
        }
        // Reached only through the catch, since the loop otherwise leaves only by return.
        return 99;
    }

    /// <summary>
    /// バッテリー値を取得
    /// </summary>
    public float getBattDat()
    {
        // The last voltage IsBatt parsed in RespBin; 0 until one arrives.
        return m_fVolt;
    }

    /// <summary>
    /// データバイナリ受信値を取得
    /// </summary>
    public void getRspBinDat(ref dataReceiveSenbCmd listData)
    {
        listData = m_rspBinDat;
    }

    /// <summary>
    /// MemlrCmdから取得値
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
        // Removes the first iSize samples under the list object's lock.
        m_rspBinDat.delList(iSize);
    }

    public bool IsOpen()
    {
        // True while the CSV stream object exists.
        return (m_fileAccess.m_swSaveCsvFile != null);
    }

    /// <summary>
    /// CSVファイルを開いて、ストリームを登録
    /// </summary>
    /// <param name="strFilePath">保存するファイルパス</param>
    /// <param name="strFileName">保存するファイル名</param>
    /// <param name="flg">出力モード（[true]:Create / [false]:Append)</param>
    public bool openCsvFile(string strFilePath, string strFileName, bool flg)
    {
        // open returns false when the file opened, and only then is m_flgWrite set.
        if (m_fileAccess.open(strFilePath + "\\" + strFileName, flg) == false)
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
        // Skips close when no stream was ever opened.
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
        m_rspBinDat.clrList();
        m_rspBinDat.init();
    }

    /// <summary>
    /// データファイル出力時に時間を時間形式で表示にするかどうか（false:数値形式、true:時間形式(時,分,秒,ミリ秒)）
    /// </summary>
    public void setWriteTimeFormat(bool flg)
    {
        m_flgWriteTimeFormat = flg;
    }

    /// <summary>
    /// memコマンドを発行
    /// </summary>
    public void SetMemCmd(bool bAbsolute, int iMode)
    {
        m_CommandRsp.dtSendDt = DateTime.Now;
        m_CommandRsp.iResult = -1;
        // For example, iMode 1 gives "mem 1".
        m_strCmd = "mem" + " " + iMode;
    }

    public void SetMemlrCmd(bool bAbsolute)
    {
        m_CommandRsp.dtSendDt = DateTime.Now;
        m_CommandRsp.iResult = -1;
        // Resets the memlr slots before the list arrives, so OnMemlrRecord fills them from this
        // exchange.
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
        // Like the other mem methods, returns raise_OnWriteCmd's result and leaves m_CommandRsp
        // unchanged.
        return raise_OnWriteCmd(bCmdTrace, "mem" + " " + iMemMode);
    }

    public bool GetMemList(bool bCmdTrace)
    {
        return raise_OnWriteCmd(bCmdTrace, "memlr");
    }

    public bool GetMemData(bool bCmdTrace, int iMemNo)
    {
        // For example, iMemNo 3 sends "memr 3".
        return raise_OnWriteCmd(bCmdTrace, "memr" + " " + iMemNo);
    }

    public bool DelMemData(bool bCmdTrace)
    {
        return raise_OnWriteCmd(bCmdTrace, "memers");
    }
    #endregion
}
