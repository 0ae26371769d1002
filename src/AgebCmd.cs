/*
 * Builds text commands for an "ageb" sensor session and parses its replies. Set*Cmd methods store
 * the command text in m_strCmd and mark m_CommandRsp pending, Send*Cmd and the GUI methods hand a
 * command string straight to raise_OnWriteCmd, and GetRetCmd polls m_CommandRsp until RespLine or
 * RespBin writes a result. Text replies go through RespLine, where a memlr "mem entry N" header
 * and the line after it fill slot N via m_flgMemlrNo. Binary replies go through RespBin, which
 * keeps unused bytes in m_RxBin across calls, decodes 25-byte sample frames into m_rspBinDat and,
 * once openCsvFile has succeeded, appends each sample as a CSV line.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using System.Runtime.InteropServices;

public class AgebCmd : CmdResp
{
    // response data
    protected List<byte> m_RxBin;
    /// <summary>
    /// The reference never changes; only its two fields are written, so GetRetCmd reading this
    /// object sees results written by RespLine and RespBin. Before any Set*Cmd runs, iResult is 0,
    /// so GetRetCmd returns 0 at once.
    /// </summary>
    protected readonly _command_resp m_CommandRsp = new _command_resp();
    public class _command_resp
    {
        public DateTime dtSendDt;
        public Int16 iResult;
    }
    /// <summary>
    /// Written by every Set*Cmd method; the Send* and GUI methods build their own strings and leave
    /// it alone.
    /// </summary>
    protected string m_strCmd;

    /// <summary>
    /// Set only when at least 25 buffered bytes match neither a frame nor a reply check.
    /// </summary>
    protected bool m_bSnoop;
    /// <summary>
    /// Filled through the ref argument of IsBatt and returned by getBattDat.
    /// </summary>
    protected float m_fVolt;
    /// <summary>
    /// Samples accumulate here until delLstRspBinDat or init; getRspBinDat hands out this same
    /// reference.
    /// </summary>
    protected dataReceiveAgebCmd m_rspBinDat;

    /// <summary>
    /// Set only by a successful openCsvFile; while true, every decoded frame is written through
    /// m_fileAccess.
    /// </summary>
    protected bool m_flgWrite;
    protected MyFileAccess m_fileAccess;

    /// <summary>
    /// true writes the time as hhmmssfff, false as the raw millisecond count.
    /// </summary>
    protected bool m_flgWriteTimeFormat;

    // for memlr
    protected dataReceiveMemlrCmd m_rspMemlrDat;
    /// <summary>
    /// 0 means no slot is selected; a header sets 1 to 8, and OnMemlrRecord puts it back to 0 after
    /// storing one line.
    /// </summary>
    protected int m_flgMemlrNo;

    /// <summary>
    /// m_CommandRsp is created at its declaration, so it already exists when this body runs.
    /// </summary>
    public AgebCmd()
    {
        m_RxBin = new List<byte>();
        m_rspBinDat = new dataReceiveAgebCmd();
        m_rspBinDat.init();
        m_fileAccess = new MyFileAccess();
        m_rspMemlrDat = new dataReceiveMemlrCmd();
    }

    /// <summary>
    /// A leading "+" marks the start time as relative and no prefix as absolute. The time is
    /// zero-padded to 9 digits, e.g. 42 becomes "000000042".
    /// </summary>
    protected string GetAgebCmd(
        bool bAbsolute, uint nStartTime, int nSampling, int nCount, int nTimes)
    {
        // For example, bAbsolute false, start 42, sampling 20, count 1 and times 0 give "ageb
        // +000000042 20 1 0".
        String prefix;
        if(bAbsolute)   prefix = "";
        else            prefix = "+";

        // command string
        // ageb abStartTime Sampling Count Times
        return "ageb " + prefix + nStartTime.ToString("000000000")
                       + " " + nSampling + " " + nCount + " " + nTimes;
    }

    /// <summary>
    /// Threshold strings are inserted exactly as passed, with no checks, so an empty argument
    /// leaves two spaces in a row.
    /// </summary>
    protected string GetTrgCmd(
        string BDadd, bool bAbsolute, String nStartTime,
        String nTrgX, String nTrgY, String nTrgZ,
        String nTrgGX, String nTrgGY, String nTrgGZ,
        String nTrgAD1, String nTrgAD2
        )
    {
        String prefix;
        if(bAbsolute)   prefix = "";
        else            prefix = "+";

        string delimi = " ";
        // command string
        // txtrg BD_add [+]StartTime ThrX ThrY ThrZ ThrGX ThrGY ThrGZ ThrAD1 ThrAD2
        return "txtrg " + BDadd + delimi + prefix + nStartTime + delimi + nTrgX + delimi
                 + nTrgY + delimi + nTrgZ + delimi + nTrgGX + delimi + nTrgGY + delimi + nTrgGZ + delimi
                 + nTrgAD1 + delimi + nTrgAD2;
    }

    // One resp line, text
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool RespLine(string[] strCmdToken, string strLine)
    {
        // Returning true keeps waiting for more lines. Returning false ends the wait for this
        // command.
        if (strCmdToken == null || strCmdToken.Length == 0)
            return true;

        // The memlr branch never returns false, so even an "ok" line here only records the result
        // and falls through to return true.
        if (strCmdToken[0].ToLower() == "memlr")
        {
            // A "mem entry N" header (N = 1..8) picks the slot for the next line.
            if ((strLine.Length >= 11) && strLine.Substring(0, 10).ToLower() == "mem entry " && strLine[10] >= '1' && strLine[10] <= '8')
            {
                // A header ending in '3' gives 3, which OnMemlrRecord stores in arrMemlrData[2].
                m_flgMemlrNo = strLine[10] - '0';
            }
            else if ((strLine.Length >= 2) && strLine.Substring(0, 2).ToLower() == "ok")
            {
                // Only the first two characters are compared here, so "OK done" matches, unlike
                // the whole-line check for other commands.
                m_CommandRsp.iResult = (short)CmdResp.RETRES.RETRES_OK;
                Debug.WriteLine("memlr command ret OK");
            }
            else if (m_flgMemlrNo != 0)
            {
                // Only the single line after a header is stored; lines arriving with no header
                // pending are ignored.
                OnMemlrRecord(m_flgMemlrNo, strLine);
            }
        }
        else
        {
            // Whole-line, case-insensitive comparisons: "OK " with a trailing space matches none
            // of them and keeps the wait going.
            if (strLine.ToLower() == "end")
            {
                m_CommandRsp.iResult = 3;
                Debug.WriteLine("AgebCmd::RespLine : command ret END");
                return false;
            }
            else if (strLine.ToLower() == "ok")
            {
                m_CommandRsp.iResult = (short)CmdResp.RETRES.RETRES_OK;
                Debug.WriteLine("AgebCmd::RespLine : command ret OK");
                return false;
            }
            else if (strLine.ToLower() == "ng")
            {
                m_CommandRsp.iResult = (short)CmdResp.RETRES.RETRES_NG;
                Debug.WriteLine("AgebCmd::RespLine : command ret NG");
                return false;
            }
        }
        return true;
    }
    // response binary
    public override void RespBin(string[] strCmdToken, List<byte> RxBuf)
    {
        // Only receives the time from IsSett for the debug message.
        DateTime sstart = new DateTime();

        // Bytes left over from the previous call come first, so a frame split across reads is
        // rejoined here.
        m_RxBin.AddRange(RxBuf);

        // The do-while below would otherwise run its body once on an empty buffer.
        if (m_RxBin.Count == 0)
            return;

        do{
            // Snoop mode throws bytes away up to and including the next 0xC1, so parsing restarts
            // right after a frame end.
            if(m_bSnoop){
                // If no 0xC1 arrives, the whole buffer is discarded and the checks below see an
                // empty list.
                while( m_RxBin.Count>0){
                    if( m_RxBin[0] == 0xC1){
                        m_bSnoop = false;
                        m_RxBin.RemoveRange(0, 1);
                        break;
                    }else{
                        m_RxBin.RemoveRange(0, 1);
                    }
                }
            }

            // A sample frame is 25 bytes: "ageb" in bytes 0-3, a payload in bytes 4-23 and 0xC1.
            if(     (m_RxBin.Count >= 25)
                && (m_RxBin[0] == 'a')
                && (m_RxBin[1] == 'g')
                && (m_RxBin[2] == 'e')
                && (m_RxBin[3] == 'b')
                && (m_RxBin[24] == 0xC1)    )
            {
                // The frame is decoded from index 0 of the buffer, so it must be removed only
                // after decoding.
                OnOneRecordAgeb(m_RxBin);
                m_RxBin.RemoveRange(0, 25);
            }else if(IsBatt( ref m_RxBin, ref m_fVolt ) ){
                Debug.WriteLine("AgebCmd::RespBin() volt "+ m_fVolt );
            }else if(IsSett(ref m_RxBin, ref sstart ) ){
                Debug.WriteLine("AgebCmd::RespBin() sett found " + sstart.ToString("HH:mm:ss.fff"));
            }else if(IsOk(ref m_RxBin)){
                m_CommandRsp.iResult = (short)CmdResp.RETRES.RETRES_OK;
                Debug.WriteLine("AgebCmd::RespBin() OK found");
            }else if (IsNg(ref m_RxBin)){
                m_CommandRsp.iResult = (short)CmdResp.RETRES.RETRES_NG;
                Debug.WriteLine("AgebCmd::RespBin() NG found");
            }else if(IsEnd(ref m_RxBin)){
                m_CommandRsp.iResult = 3;
                Debug.WriteLine("AgebCmd::RespBin() END found");
            }else if(m_RxBin.Count >= 25){
                // Neither a frame nor a reply: resync on the next pass.
                m_bSnoop = true;
            }else{
                // Keep the remaining bytes buffered for the next call.
                break;
            }

        }while(m_RxBin.Count!=0);
    }

    /// <summary>
    /// Expects a buffer that starts with a complete frame; RespBin guarantees at least 25 bytes
    /// with the markers in place.
    /// </summary>
    public void OnOneRecordAgeb(List<byte> RxBin)
    {
        UInt32 ui32Time;
        Int16 iAcclX, iAcclY, iAcclZ;
        Int16 iGyroX, iGyroY, iGyroZ;
        Int16 iAD1, iAD2;

        string series;

        // time
        ui32Time = (uint)RxBin[4]*256;
        ui32Time = ((uint)RxBin[5]+ ui32Time) * 256;
        ui32Time = ((uint)RxBin[6]+ ui32Time) * 256;
        ui32Time = (uint)RxBin[7]+ ui32Time;
        // Each channel is two bytes with the earlier byte in b1, read back as a signed 16-bit value.
        Union1 uni1 = new Union1();
        uni1.b1 = RxBin[8];  uni1.b0 = RxBin[9];  iAcclX = uni1.a;
        uni1.b1 = RxBin[10]; uni1.b0 = RxBin[11]; iAcclY = uni1.a;
        uni1.b1 = RxBin[12]; uni1.b0 = RxBin[13]; iAcclZ = uni1.a;
        uni1.b1 = RxBin[14]; uni1.b0 = RxBin[15]; iGyroX = uni1.a;
        uni1.b1 = RxBin[16]; uni1.b0 = RxBin[17]; iGyroY = uni1.a;
        uni1.b1 = RxBin[18]; uni1.b0 = RxBin[19]; iGyroZ = uni1.a;
        uni1.b1 = RxBin[20]; uni1.b0 = RxBin[21]; iAD1 = uni1.a;
        uni1.b1 = RxBin[22]; uni1.b0 = RxBin[23]; iAD2 = uni1.a;

        // The sample is stored whether or not a CSV file is open.
        m_rspBinDat.addData(ui32Time, iAcclX, iAcclY, iAcclZ, iGyroX, iGyroY, iGyroZ, iAD1, iAD2);

        if(m_flgWrite){
            if(m_flgWriteTimeFormat){
                // 3723456 ms is written as "010203456"; hours are not wrapped at 24.
                UInt32 ui32TotalSec = ui32Time/1000;
                // With 3723456 ms: total seconds 3723, milliseconds 456, seconds 3723 % 60 = 3,
                // minutes 62 % 60 = 2, hours 1.
                UInt32 ui32MSec = ui32Time - ui32TotalSec*1000;
                UInt32 ui32Sec = ui32TotalSec % 60;
                UInt32 ui32Min = (ui32Time /60000 ) %60;
                // "00" is only a minimum width, so 360000000 ms prints its hour as "100".
                UInt32 ui32Hour = ui32Time/3600000;

                series = "ageb,,"+ui32Hour.ToString("00") +ui32Min.ToString("00") + ui32Sec.ToString("00")+ui32MSec.ToString("000");
            }else{
                // The raw time is written as an unformatted millisecond count.
                series = "ageb,,"+ui32Time;
            }
            // Each line reads "ageb", an empty field, the time, then the eight channel values.
            series += ","
                + iAcclX +","
                + iAcclY +","
                + iAcclZ +","
                + iGyroX +","
                + iGyroY +","
                + iGyroZ +","
                + iAD1 +","+ iAD2;

            m_fileAccess.write(ref series);
        }
    }
    /// <summary>
    /// iMemNo must be 1 to 8, as RespLine guarantees, to index arrMemlrData.
    /// </summary>
    public void OnMemlrRecord(int iMemNo, string strMemlrDat)
    {
        // Surrounding whitespace is trimmed and each tab becomes two spaces.
        m_rspMemlrDat.arrMemlrData[iMemNo - 1] = strMemlrDat.Trim().Replace("\t", "  ");

        m_flgMemlrNo = 0;
    }

    public void SetAgebCmd(
        bool bAbsolute,uint nStartTime, int nSampling, int nCount, int nTimes
        )
    {
        // Marks the reply as pending and stamps the start time, which GetRetCmd uses to wait for
        // the result and time it out. Every Set*Cmd does the same.
        m_CommandRsp.dtSendDt = DateTime.Now;
        m_CommandRsp.iResult = -1;

        m_strCmd = GetAgebCmd(bAbsolute, nStartTime, nSampling, nCount, nTimes);
    }

    /// <summary>
    /// Leaves m_CommandRsp untouched, so GetRetCmd reports the earlier result unless a Set*Cmd ran
    /// before.
    /// </summary>
    public void SendAgebCmd(
        bool bAbsolute, uint nStartTime, int nSampling, int nCount, int nTimes)
    {
        // The result of raise_OnWriteCmd is discarded here, whereas SendTrgCmd returns it.
        raise_OnWriteCmd(false, GetAgebCmd( bAbsolute, nStartTime, nSampling, nCount, nTimes));
    }

    public void SetStopAllCmd()
    {
        m_CommandRsp.dtSendDt = DateTime.Now;
        m_CommandRsp.iResult = -1;

        m_strCmd = "stop all";
    }

    public void SendStopAllCmd(  )
    {
        // Passes true for the flag that the GUI methods call bCmdTrace, while the other Send
        // methods pass false.
        raise_OnWriteCmd(true, "stop all");
    }

    public void SetTrgCmd(
        string strBDadd, bool bAbsolute, String nStartTime,
        String nTrgX, String nTrgY, String nTrgZ,
        String nTrgGX, String nTrgGY, String nTrgGZ,
        String nTrgAD1, String nTrgAD2
        )
    {
        m_CommandRsp.dtSendDt = DateTime.Now;
        m_CommandRsp.iResult = -1;

        m_strCmd = GetTrgCmd(strBDadd, bAbsolute, nStartTime,
                nTrgX, nTrgY, nTrgZ, nTrgGX, nTrgGY, nTrgGZ,
                nTrgAD1, nTrgAD2
                );
    }

    /// <summary>
    /// The bool return is marshalled as one byte for unmanaged callers, like the other U1
    /// attributes here.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool SendTrgCmd(
        string strBDadd, bool bAbsolute, String nStartTime,
        String nTrgX, String nTrgY, String nTrgZ,
        String nTrgGX, String nTrgGY, String nTrgGZ,
        String nTrgAD1, String nTrgAD2 )
    {
        return raise_OnWriteCmd(false, GetTrgCmd(
                strBDadd, bAbsolute, nStartTime,
                nTrgX, nTrgY, nTrgZ, nTrgGX, nTrgGY, nTrgGZ,
                nTrgAD1, nTrgAD2 ));
    }

    public void SetGsensorCmd(int iNo)
    {
        m_CommandRsp.dtSendDt = DateTime.Now;
        m_CommandRsp.iResult = -1;

        // For example, iNo 3 gives "gsensor 3".
        m_strCmd = "gsensor "+iNo;
    }

    public void SendGsensorCmd(int iNo)
    {
        raise_OnWriteCmd(false, "gsensor "+iNo );
    }

    public void SetSettCmd(
        bool bAbsolute, ValueType dt)
    {
        m_CommandRsp.dtSendDt = DateTime.Now;
        m_CommandRsp.iResult = -1;

        // The command text comes from GetSettCmd in CmdResp.
        m_strCmd = GetSettCmd( bAbsolute, dt);
    }

    /// <summary>
    /// Result codes: 0 OK, 1 NG, 3 END and -1 still pending. A reply still pending 5000 ms after
    /// dtSendDt returns 2, and an exception returns 99. The loop holds the calling thread.
    /// </summary>
    public int GetRetCmd( )
    {
        // There is no sleep between checks, so the calling thread spins until a result or the
        // deadline.
        while(true){
            try{
                DateTime now = DateTime.Now;

                _command_resp response = m_CommandRsp;

                if(response.iResult != -1)
                {
                    return response.iResult;
                }

                // The deadline is read again on each pass, so a Set*Cmd made meanwhile pushes it
                // back.
                if (DateTime.Compare(now, response.dtSendDt.AddMilliseconds(5000)) > 0)
                    return (int)CmdResp.RETRES.RETRES_TIMEOUT;
            }catch(Exception){
                // Leaving the loop here is the only path to 99.
                break;
            }
        }

        return 99;
    }

    public float getBattDat(  )
    {
        return m_fVolt;
    }

    public void getRspBinDat(ref dataReceiveAgebCmd listData)
    {
        listData = m_rspBinDat;
    }
    public void getRspMemlrDat(ref dataReceiveMemlrCmd memlrData)
    {
        memlrData = m_rspMemlrDat ;
    }
    public void delLstRspBinDat(int iSize)
    {
        // delList is passed iSize unchanged.
        m_rspBinDat.delList( iSize );
    }
    // csv file ----------------------
    [return: MarshalAs(UnmanagedType.U1)]   //COM BOOL 受け渡し用
    public bool IsOpen() { return ( (m_fileAccess.m_swSaveCsvFile!=null) ? true : false);}

    [return: MarshalAs(UnmanagedType.U1)]
    public bool openCsvFile(String strFilePath, String strFileName, bool flg)
    {
        // true: the file could not be opened.
        if(m_fileAccess.open(strFilePath+"\\"+strFileName, flg))
        {
            return true;
        }
        // Writing is switched on only after the file opened.
        m_flgWrite = true;

        return false;
    }
    public void closeCsvFile(  )
    {
        // m_flgWrite is left as it is when the file closes.
        if( m_fileAccess.m_swSaveCsvFile!=null){
            m_fileAccess.close();
        }
    }
    /// <summary>
    /// Clears only the decoded samples; m_RxBin and m_CommandRsp keep their contents.
    /// </summary>
    public void init()
    {
        m_rspBinDat.clrList();
        m_rspBinDat.init();
    }

    public void setWriteTimeFormat([MarshalAs(UnmanagedType.U1)] bool flg)
    {
        m_flgWriteTimeFormat = flg;
    }
    public void SetMemCmd(
        bool bAbsolute, int iMode)
    {
        m_CommandRsp.dtSendDt = DateTime.Now;
        m_CommandRsp.iResult = -1;

        m_strCmd = "mem" + " " +iMode;
    }

    public void SetMemlrCmd(
        bool bAbsolute )
    {
        m_CommandRsp.dtSendDt = DateTime.Now;
        m_CommandRsp.iResult = -1;
        // Clears the memlr slots before listing, so slots with no "mem entry" line keep whatever
        // init leaves.
        m_rspMemlrDat.init();

        m_strCmd = "memlr";
    }

    public void SetMemrCmd(
        bool bAbsolute, int iLst)
    {
        m_CommandRsp.dtSendDt = DateTime.Now;
        m_CommandRsp.iResult = -1;

        m_strCmd = "memr" + " " +iLst;
    }
    public void SetMemersCmd(
        bool bAbsolute)
    {
        m_CommandRsp.dtSendDt = DateTime.Now;
        m_CommandRsp.iResult = -1;

        m_strCmd = "memers";
    }

    // for GUI

    // command : memory mode
    [return: MarshalAs(UnmanagedType.U1)]
    public bool SetMemMode( bool bCmdTrace, int iMemMode )
    {
        // The GUI methods send at once and return raise_OnWriteCmd's result without touching
        // m_CommandRsp.
        return raise_OnWriteCmd(bCmdTrace, "mem" + " " +iMemMode );
    }

    // Command : memory data list management
    //    Get list
    [return: MarshalAs(UnmanagedType.U1)]
    public bool GetMemList(bool bCmdTrace  )
    {
        return raise_OnWriteCmd(bCmdTrace, "memlr" );
    }
    //    Get one data
    [return: MarshalAs(UnmanagedType.U1)]
    public bool GetMemData(bool bCmdTrace, int iMemNo )
    {
        return raise_OnWriteCmd(bCmdTrace, "memr" + " " +iMemNo );
    }
    //    Delete all memory data
    [return: MarshalAs(UnmanagedType.U1)]
    public bool DelMemData(bool bCmdTrace)
    {
        return raise_OnWriteCmd(bCmdTrace, "memers" );
    }
}
