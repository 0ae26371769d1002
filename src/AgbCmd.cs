using System;
using System.Collections.Generic;

public class AgbCmd : CmdResp
{

    /// <summary>
    /// Holds the outcome of the last command. The result code stays -1 until a reply replaces it.
    /// </summary>
    public class _command_resp{
        public DateTime dtSendDt; // 送信日時
        public Int16 iResult;
    };

    protected List<byte>    m_RxBin;    // 受信したデータ(バイナリ)
    protected String        m_strCmd;  // 保存したcommand
    protected bool          m_bSnoop;   // AGBを探しているか (0xC1 まで読み捨て)
    protected float         m_fVolt;    // 電池の電圧
    protected dataReceiveAgbCmd m_rspBinDat; // agb コマンドで返ってきた値を保存
    protected bool          m_flgWrite; // csv 出力しているかどうか
    protected MyFileAccess  m_fileAccess;   // csv 出力
    protected bool          m_flgWriteTimeFormat;

    protected readonly _command_resp m_CommandRsp; // 制御コマンドの実行より返ってきた情報

    protected dataReceiveMemlrCmd   m_rspMemlrDat; // memlr コマンドで返ってきた値を保存
    protected int           m_flgMemlrNo;

    public AgbCmd()
    {
        m_RxBin = new List<byte>();
        m_rspBinDat = new dataReceiveAgbCmd();
        m_rspBinDat.init();
        m_fileAccess = new MyFileAccess();
        m_CommandRsp = new _command_resp();
        m_rspMemlrDat = new dataReceiveMemlrCmd();
    }

    /// <summary>
    /// Builds "agb [+]start sampling count times", the start time zero-padded to nine digits,
    /// e.g. "agb +000010000 20 1 0".
    /// </summary>
    protected String GetAgbCmd(bool bAbsolute, UInt32 nStartTime, Int32 nSampling, Int32 nCount, Int32 nTimes ) {
        String prefix = bAbsolute ? "" : "+";
        return "agb " + prefix + nStartTime.ToString("000000000") + " " + nSampling.ToString() + " " + nCount.ToString() + " " + nTimes.ToString();
    }

    // txtrg BD_add [+]StartTime ThrX ThrY ThrZ ThrGX ThrGY ThrGZ
    protected String GetTrgCmd(String BDadd, bool bAbsolute, String nStartTime, String nTrgX, String nTrgY, String nTrgZ, String nTrgGX, String nTrgGY, String nTrgGZ ) {
        String prefix = bAbsolute ? "" : "+";
        String spc = " ";
        return "txtrg " + BDadd + spc + prefix + nStartTime + spc + nTrgX + spc + nTrgY + spc + nTrgZ + spc + nTrgGX + spc + nTrgGY + spc + nTrgGZ;
    }

    /// <summary>
    /// Returns false only when a line is a plain "ok", "ng" or "end"; binary data may follow.
    /// </summary>
    public override bool RespLine( String[] strCmdToken, String strLine ) {
        if (strCmdToken == null || strCmdToken.Length == 0)
        {
            return true;
        }

        // For memlr, a "mem entry N" header (N = 1..8) selects slot N for the next line.
        if (strCmdToken[0].ToLower() == "memlr")
        {
            if (strLine.Length >= 11 && strLine.Substring(0, 10).ToLower() == "mem entry " && strLine[10] >= '1' && strLine[10] <= '8')
            {
                m_flgMemlrNo = strLine[10] - '0';
            }
            else if (strLine.Length >= 2 && strLine.Substring(0, 2).ToLower() == "ok")
            {
                m_CommandRsp.iResult = (short)CmdResp.RETRES.RETRES_OK;
                System.Diagnostics.Debug.WriteLine("memlr command ret OK");
            }
            else if (m_flgMemlrNo != 0)
            {
                OnMemlrRecord(m_flgMemlrNo, strLine);
            }
            return true;
        }

        if (strLine.ToLower() == "end")
        {
            m_CommandRsp.iResult = 3;       // 3:END
            System.Diagnostics.Debug.WriteLine("command ret END");
            return false;
        }
        if (strLine.ToLower() == "ok")
        {
            m_CommandRsp.iResult = (short)CmdResp.RETRES.RETRES_OK;
            System.Diagnostics.Debug.WriteLine("command ret OK");
            return false; // bin データは後続の可能性がある
        }
        if (strLine.ToLower() == "ng")
        {
            m_CommandRsp.iResult = (short)CmdResp.RETRES.RETRES_NG;
            System.Diagnostics.Debug.WriteLine("command ret NG");
            return false;
        }

        return true;
    }


    // agb を受信したときの bin データ20バイト固定
    public void OnOneRecord( List<byte> RxBin) {
        // Bytes 0 to 2 are "agb" and byte 19 is 0xC1. The time is big-endian in bytes 3 to 6, then
        // AX AY AZ GX GY GZ as big-endian 16-bit values.
        UInt32 tim;
        Int16 ax, ay, az, gx, gy, gz;
        UInt32 min, sec, msec;
        String txtLine;
        Union1 uni1 = new Union1();

        tim = ((UInt32)RxBin[3] << 24) | ((UInt32)RxBin[4] << 16) | ((UInt32)RxBin[5] << 8) | RxBin[6];

        uni1.b1 = RxBin[7];  uni1.b0 = RxBin[8];  ax = uni1.a;
        uni1.b1 = RxBin[9];  uni1.b0 = RxBin[10]; ay = uni1.a;
        uni1.b1 = RxBin[11]; uni1.b0 = RxBin[12]; az = uni1.a;
        uni1.b1 = RxBin[13]; uni1.b0 = RxBin[14]; gx = uni1.a;
        uni1.b1 = RxBin[15]; uni1.b0 = RxBin[16]; gy = uni1.a;
        uni1.b1 = RxBin[17]; uni1.b0 = RxBin[18]; gz = uni1.a;

        m_rspBinDat.addData(tim, ax, ay, az, gx, gy, gz);

        if( m_flgWrite == true ) {
            if( m_flgWriteTimeFormat == true ) {
                // 3723456 ms becomes "010203456"; hours do not wrap at 24.
                sec = tim / 1000;
                msec = tim - (sec * 1000);
                sec = (sec % 60);
                min = (tim / 60000) % 60;
                UInt32 hour = (tim / 3600000);

                txtLine = "agb,," + hour.ToString("00") + min.ToString("00") + sec.ToString("00") + msec.ToString("000");
            } else {
                txtLine = "agb,," + tim;
            }
            txtLine += "," + ax + "," + ay + "," + az + "," + gx + "," + gy + "," + gz;
            m_fileAccess.write(ref txtLine);
        }
    }


    // memlr コマンドの実行より、memlr lineを受信したとき。
    public void OnMemlrRecord( int iMemNo, String strMemlrDat ) {
        m_rspMemlrDat.arrMemlrData[iMemNo - 1] = strMemlrDat.Trim().Replace("\t", "  ");

        // Reset so that only one line is stored per "mem entry" header.
        m_flgMemlrNo = 0;
    }


    // AgbCmd の実行より取得した AGB データを受信したとき。
    public override void RespBin( String[] strCmdToken, List<byte> RxBuf) {
        DateTime sstart = new DateTime();

        // Bytes not used last time stay in m_RxBin, so a frame split across reads is put together.
        m_RxBin.AddRange(RxBuf);

        while (m_RxBin.Count > 0)
        {
            if (m_bSnoop == true)
            {
                // While resyncing, bytes are dropped up to and including the next 0xC1.
                while (m_RxBin.Count > 0)
                {
                    byte b = m_RxBin[0];
                    m_RxBin.RemoveRange(0, 1);
                    if (b == 0xC1)
                    {
                        m_bSnoop = false;
                        break;
                    }
                }
            }

            if (m_RxBin.Count >= 20 && (m_RxBin[0] == 0x61) && (m_RxBin[1] == 0x67) && (m_RxBin[2] == 0x62) && (m_RxBin[19] == 0xC1))
            {
                OnOneRecord(m_RxBin);
                m_RxBin.RemoveRange(0, 20);
            }
            else if (IsBatt(ref m_RxBin, ref m_fVolt))
            {
                System.Diagnostics.Debug.WriteLine("AgbCmd::RespBin() volt " + m_fVolt + "");
            }
            else if (IsSett(ref m_RxBin, ref sstart))
            {
                System.Diagnostics.Debug.WriteLine("AgbCmd::RespBin() sett found " + sstart.ToString("HH:mm:ss.fff"));
            }
            else if (IsOk(ref m_RxBin))
            {
                m_CommandRsp.iResult = (short)CmdResp.RETRES.RETRES_OK;
                System.Diagnostics.Debug.WriteLine("AgbCmd::RespBin() OK found");
            }
            else if (IsNg(ref m_RxBin))
            {
                m_CommandRsp.iResult = (short)CmdResp.RETRES.RETRES_NG;
                System.Diagnostics.Debug.WriteLine("AgbCmd::RespBin() NG found");
            }
            else if (IsEnd(ref m_RxBin))
            {
                m_CommandRsp.iResult = 3;       // 3:END
                System.Diagnostics.Debug.WriteLine("AgbCmd::RespBin() END found");
            }
            else if (m_RxBin.Count >= 20)
            {
                // A whole frame or reply would have matched above, so resync on the next pass.
                m_bSnoop = true;
            }
            else
            {
                break;  // 続きは次の受信で
            }
        }
    } // RespBin

    /// <summary>
    /// The Set methods only prepare m_strCmd and start the result timer. The Send methods write
    /// the command at once.
    /// </summary>
    public void SetAgbCmd(bool bAbsolute, UInt32 nStartTime, Int32 nSampling, Int32 nCount, Int32 nTimes)
    {
        m_CommandRsp.dtSendDt = DateTime.Now; // 送信時刻の設定
        m_CommandRsp.iResult = -1;        // -1の間は未結果

        m_strCmd = GetAgbCmd( bAbsolute, nStartTime, nSampling, nCount, nTimes );
    }

    public void SendAgbCmd(bool bAbsolute, UInt32 nStartTime, Int32 nSampling, Int32 nCount, Int32 nTimes)
    {
        raise_OnWriteCmd(false, GetAgbCmd( bAbsolute, nStartTime, nSampling, nCount, nTimes ));
    }

    public void SetStopAllCmd()
    {
        m_CommandRsp.dtSendDt = DateTime.Now; // 送信時刻の設定
        m_CommandRsp.iResult = -1;        // -1の間は未結果

        m_strCmd = "stop all";
    }

    public void SendStopAllCmd()
    {
        raise_OnWriteCmd(true, "stop all");
    }

    public void SetTrgCmd(String strBDadd, bool bAbsolute, String nStartTime, String nTrgX, String nTrgY, String nTrgZ, String nTrgGX, String nTrgGY, String nTrgGZ )
    {
        m_CommandRsp.dtSendDt = DateTime.Now; // 送信時刻の設定
        m_CommandRsp.iResult = -1;        // -1の間は未結果

        m_strCmd = GetTrgCmd( strBDadd, bAbsolute, nStartTime, nTrgX, nTrgY, nTrgZ, nTrgGX, nTrgGY, nTrgGZ );
    }

    public bool SendTrgCmd(String strBDadd, bool bAbsolute, String nStartTime, String nTrgX, String nTrgY, String nTrgZ, String nTrgGX, String nTrgGY, String nTrgGZ )
    {
        return raise_OnWriteCmd(false, GetTrgCmd( strBDadd, bAbsolute, nStartTime, nTrgX, nTrgY, nTrgZ, nTrgGX, nTrgGY, nTrgGZ ));
    }

    public void SetGsensorCmd(int iNo)
    {
        m_CommandRsp.dtSendDt = DateTime.Now; // 送信時刻の設定
        m_CommandRsp.iResult = -1;        // -1の間は未結果

        m_strCmd = "gsensor " + iNo.ToString();
    }

    public void SendGsensorCmd(int iNo)
    {
        raise_OnWriteCmd(false, "gsensor " + iNo.ToString());
    }

    public void SetSettCmd(bool bAbsolute, ValueType dt ) {
        m_CommandRsp.dtSendDt = DateTime.Now; // 送信時刻の設定
        m_CommandRsp.iResult = -1;        // -1の間は未結果

        m_strCmd = GetSettCmd( bAbsolute, dt );
    }


    // コマンドの結果を待つ (5秒でタイムアウト)
    public int GetRetCmd() {
        _command_resp  cmd_rsp;
        DateTime  now_dt, to_dt;
        Int16     iResult;

        try {
            while (true) {
                now_dt = DateTime.Now;
                cmd_rsp = m_CommandRsp;

                iResult = cmd_rsp.iResult;

                if (iResult != -1) {
                    return iResult;
                }

                // The deadline is worked out again on every pass, so a new Set call moves it.
                to_dt = cmd_rsp.dtSendDt.AddMilliseconds(5000.0);

                if (DateTime.Compare(now_dt, to_dt) > 0) {
                    return (int)(RETRES.RETRES_TIMEOUT);
                }
            }
        }catch( Exception ){
        }

        return 99;
    }


    public float getBattDat() {
        return m_fVolt;
    }

    public void getRspBinDat(ref dataReceiveAgbCmd listData)
    {
        listData = m_rspBinDat;
    }


    public void getRspMemlrDat(ref dataReceiveMemlrCmd memlrData)
    {
        memlrData = m_rspMemlrDat;
    }


    public void  delLstRspBinDat( Int32 iSize ) {
        m_rspBinDat.delList(iSize);
    }


    // 出力するファイルがオープンしてるかどうか
    public bool IsOpen() {
        return ( m_fileAccess.m_swSaveCsvFile != null );
    }


    // 空のファイル作成 (true: 失敗)
    public bool openCsvFile(String strFilePath, String strFileName, bool flg) {
        if( m_fileAccess.open(strFilePath + "\\" +strFileName, flg) ) {
            return true;
        } else {
            m_flgWrite = true;
            return false;
        }
    }

    // 閉じる
    public void closeCsvFile() {
        if( m_fileAccess.m_swSaveCsvFile != null ) {
            m_fileAccess.close();
        }
    }

    public void init() {
        m_rspBinDat.clrList();
        m_rspBinDat.init();
    }

    // Agb の結果を time,... で出力する場合は false
    // Agb の結果を hhmmssfff,... で出力する場合は true
    public void setWriteTimeFormat(bool flg) {
        m_flgWriteTimeFormat = flg;
    }


    public void SetMemCmd(bool bAbsolute, int iMode) {
        m_CommandRsp.dtSendDt = DateTime.Now; // 送信時刻の設定
        m_CommandRsp.iResult = -1;        // -1の間は未結果

        m_strCmd = "mem" + " " + iMode.ToString();
    }

    public void SetMemlrCmd(bool bAbsolute) {
        m_CommandRsp.dtSendDt = DateTime.Now; // 送信時刻の設定
        m_CommandRsp.iResult = -1;        // -1の間は未結果
        m_rspMemlrDat.init();

        m_strCmd = "memlr";
    }

    public void SetMemrCmd(bool bAbsolute, int iLst) {
        m_CommandRsp.dtSendDt = DateTime.Now; // 送信時刻の設定
        m_CommandRsp.iResult = -1;        // -1の間は未結果

        m_strCmd = "memr" + " " + iLst.ToString();
    }

    public void SetMemersCmd(bool bAbsolute) {
        m_CommandRsp.dtSendDt = DateTime.Now; // 送信時刻の設定
        m_CommandRsp.iResult = -1;        // -1の間は未結果

        m_strCmd = "memers";
    }


    public bool SetMemMode(bool bCmdTrace, int iMemMode) {
        return raise_OnWriteCmd(bCmdTrace, "mem" + " " + iMemMode.ToString());
    }

    public bool GetMemList(bool bCmdTrace) {
        return raise_OnWriteCmd(bCmdTrace, "memlr");
    }

    public bool GetMemData(bool bCmdTrace, int iMemNo) {
        return raise_OnWriteCmd(bCmdTrace, "memr" + " " + iMemNo.ToString());
    }

    public bool DelMemData(bool bCmdTrace) {
        return raise_OnWriteCmd(bCmdTrace, "memers");
    }

}; // class AgbCmd : CmdResp
