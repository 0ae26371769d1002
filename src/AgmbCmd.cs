/*
 * Builds text commands for a sensor device and interprets its text and binary replies. Each Set…
 * method stamps m_CommandRsp with the current time, marks the result pending (-1) and stores the
 * command text in m_strCmd. Send… and GUI methods instead pass the text straight to
 * raise_OnWriteCmd. Replies come in through RespLine for text lines and RespBin for byte chunks;
 * both write the outcome into m_CommandRsp.iResult, which GetRetCmd polls with a 5000 ms limit.
 * RespBin also turns 29-byte agmctb frames into samples in m_rspBinDat and optional CSV rows,
 * while memlr listing lines fill the eight slots of m_rspMemlrDat.
 */
using System;
using Axel;
using System.Collections.Generic;
using System.Diagnostics;

using System.Runtime.InteropServices;
 
public class AgmbCmd : CmdResp
{

    /// <summary>
    /// Written only by SetCalFlg; public so callers can read it back.
    /// </summary>
    public bool m_flgCalibration;

    // response data
	protected List<byte> m_RxBin;
	/// <summary>
	/// Shared result slot: Set… methods reset iResult to -1 and stamp dtSendDt, RespLine/RespBin
	/// overwrite iResult, and GetRetCmd polls it. The reference is readonly, so every writer and
	/// the poller work on the same object.
	/// </summary>
	protected readonly _command_resp m_CommandRsp = new _command_resp();
	public class _command_resp
	{
		public string strCmdName;
		public DateTime dtSendDt;
		/// <summary>
		/// -1 means pending; besides the RETRES values, 3 is written when an END reply arrives.
		/// </summary>
		public Int16 iResult;
	}
	/// <summary>
	/// Holds the text built by the latest Set… call; no method here sends it.
	/// </summary>
	protected string m_strCmd;
	
	/// <summary>
	/// When true, RespBin throws away bytes up to and including the next 0xC1 terminator to regain
	/// frame alignment.
	/// </summary>
	protected bool m_bSnoop;
	/// <summary>
	/// Filled through the ref argument of IsBatt and returned by getBattDat.
	/// </summary>
	protected float m_fVolt;
	/// <summary>
	/// Parsed agmctb samples accumulate here; getRspBinDat hands it out and delLstRspBinDat trims
	/// it.
	/// </summary>
	protected dataReceiveAgmbCmd m_rspBinDat;
	
	/// <summary>
	/// Gates CSV row output in OnOneRecordAgmctb; openCsvFile is the only place that sets it.
	/// </summary>
	protected bool m_flgWrite;
	protected MyFileAccess m_fileAccess ;

    /// <summary>
    /// true writes time as HHmmssfff, false as the raw millisecond count.
    /// </summary>
    protected bool m_flgWriteTimeFormat;
	protected bool m_flgWriteMode;

	// for msetc 
	protected CalMag m_CalMag;
	/// <summary>
	/// Set up in the constructor to hold the same array objects as m_bectl and m_mat, so element
	/// writes through either are seen through the other as long as neither array is replaced.
	/// </summary>
	protected CalMag._cal_ret m_dat ;

	protected int[] m_bectl ;
	protected double[,] m_mat;
	/// <summary>
	/// CalbInit starts each max at -999999999 and each min at 999999999, so the first real sample
	/// replaces both. Within this class only m_iZCalMax is read, as the divisor in
	/// OnOneRecordAgmctb.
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

	// for memlr
	protected dataReceiveMemlrCmd m_rspMemlrDat;
	/// <summary>
	/// 0 means no listing header is pending. RespLine sets 1–8 on a "mem entry N" header, and
	/// OnMemlrRecord stores the next line and sets it back to 0, so only the first line after each
	/// header is kept.
	/// </summary>
	protected int m_flgMemlrNo;

	// for memlr mamager
	protected List<string> m_lstMemList;

	public AgmbCmd()
	{
		m_RxBin = new List<byte>();
		m_rspBinDat = new dataReceiveAgmbCmd();
		m_rspBinDat.init();
		m_fileAccess = new MyFileAccess();
		m_CalMag = new CalMag();
		m_bectl = new int[5];
		// Identity matrix as the starting calibration matrix.
		m_mat = new double[3, 3] { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
		m_dat = new CalMag._cal_ret { bectl = m_bectl, mat = m_mat };
		m_rspMemlrDat = new dataReceiveMemlrCmd();
		// Puts the calibration extremes into their sentinel state before any data arrives.
		CalbInit();
	}

	/// <summary>
	/// Example: bAbsolute false, nStartTime 1234, sampling 10, count 1000, times 5 gives "agmctb
	/// +000001234 10 1000 5". The ranges in the comment below are not enforced; a start time above
	/// 999999999 prints with ten digits.
	/// </summary>
	protected string GetAgmtbCmd(
		bool bAbsolute, uint nStartTime, int nSampling, int nCount, int nTimes)
	{
		String prefix;
		if(bAbsolute)	prefix = "";
		else				prefix = "+";

		// command string
		// agmctb abStartTime Sampling Count Times
		//    abStartTime:   sensor start time 000000000 - 999999999
		//    Sampling:  sensor sub-sampling count  1 - 100
		//    Count:     buffering count 1000 - 6000
		//    Times:     send count  1 - 30
		String cmd_agmctb =
			"agmctb " + prefix+nStartTime.ToString("000000000") 
		                   + " " + nSampling  + " " + nCount  + " " + nTimes;
		return cmd_agmctb;
	}
	
	/// <summary>
	/// All thresholds and the start time are inserted verbatim as strings, separated by single
	/// spaces; only the start time gets the "+" prefix when bAbsolute is false.
	/// </summary>
	protected string GetTrgCmd(
		string BDadd, bool bAbsolute, String nStartTime,
		String nTrgX, String nTrgY, String nTrgZ,
		String nTrgGX, String nTrgGY, String nTrgGZ,
		String nTrgAD1, String nTrgAD2
		)
	{
		String prefix;
		if(bAbsolute)	prefix = "";
		else			prefix = "+";

		string delimi = " ";
		// command string
		// txtrg BD_add [+]StartTime ThrX ThrY ThrZ ThrGX ThrGY ThrGZ ThrAD1 ThrAD2
		String cmd = "txtrg " + BDadd + delimi + prefix + nStartTime +delimi+ nTrgX +delimi
						 +nTrgY +delimi+ nTrgZ +delimi+ nTrgGX +delimi+ nTrgGY +delimi+ nTrgGZ+ delimi 
						 +nTrgAD1+ delimi +nTrgAD2;
		return cmd;
	}

	protected string GetGsensorCmd(int iNo)
	{
		String cmd_gsensor = "gsensor "+iNo;

		return cmd_gsensor;
	}
	
	/// <summary>
	/// bAbsolute is not used, and the sampling value is fixed at 5. Unlike the other builders, the
	/// returned text ends in CR LF.
	/// </summary>
	protected string GetSniffCmd( bool bAbsolute, bool flgOff)
	{	
		String cmd_sniff;
		if(flgOff){
			cmd_sniff = "sniff off\r\n";
		}else{
			cmd_sniff = "sniff 5\r\n";
		}

		return cmd_sniff;
	}

	// for memory

	protected string GetMemCmd(
		bool bAbsolute, int iMode)
	{
		// command string
		// mem mode
		//    mode	0: disable write memory.
		//														1: enable write memory.
		//														2: disable write memory. and all memory data is deleted.
		string cmd_mode = "mem" + " " +iMode;
		// bAbsolute is not used, and iMode is sent as given without a range check.
		return cmd_mode;
	}

	/// <summary>
	/// The reply to this command is handled line by line in the memlr branch of RespLine.
	/// </summary>
	protected string GetMemlrCmd(
		bool bAbsolute)
	{
		// command string
		// memlr
		string cmd_memlr =
			"memlr" ;

		return cmd_memlr;
	}

	protected string GetMemrCmd(
		bool bAbsolute,int iLst)
	{
		// command string
		// memr  [1-7]
		string cmd_memr =
			"memr" + " " +iLst ;
			
		// iLst goes out unchecked; the bracketed range above is not enforced.
		return cmd_memr;
	}

	protected string GetMemersCmd(
		bool bAbsolute)
	{
		// command string
		// memers
		string cmd_memers =
			"memers" ;

		return cmd_memers;
	}
	
	// for msetc
	protected string GetMsetcCmd(
		bool bAbsolute)
	{
		// bAbsolute acts as the on/off switch here: true gives "msetc on", false "msetc off".
		string state;
		// command string
		// msetc [on|off]
		if(bAbsolute)	state = "on";
		else				state = "off";
		
		string cmd_msetc =
			"msetc " + state;
		return cmd_msetc;
	}

    // One resp line, text
	// txtrg at the moment
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool RespLine(string[] strCmdToken, string strLine)
    {
        // Return value tells the caller whether to keep waiting: true means more lines are
        // expected, false means the reply is complete.
        bool bWait = true;

        // With no command token there is nothing to route, so the line is ignored and waiting
        // continues.
        if (strCmdToken == null || strCmdToken.Length == 0)
            return true ;

        // Only the first token decides the branch, compared case-insensitively.
        if (strCmdToken[0].ToLower() == "memlr")
        {
            // The length check keeps Substring from throwing on short lines. A line such as "MEM
            // ENTRY 3 ..." selects slot 3.
            if ((strLine.Length >= 11 ) && strLine.Substring(0, 11).ToLower() == "mem entry 1")
            {
                m_flgMemlrNo = 1;
            }
            else if ((strLine.Length >= 11 ) && strLine.Substring(0, 11).ToLower() == "mem entry 2")
            {
                m_flgMemlrNo = 2;
            }
            else if ((strLine.Length >= 11 ) && strLine.Substring(0, 11).ToLower() == "mem entry 3")
            {
                m_flgMemlrNo = 3;
            }
            else if ((strLine.Length >= 11 ) && strLine.Substring(0, 11).ToLower() == "mem entry 4")
            {
                m_flgMemlrNo = 4;
            }
            else if ((strLine.Length >= 11 ) && strLine.Substring(0, 11).ToLower() == "mem entry 5")
            {
                m_flgMemlrNo = 5;
            }
            else if ((strLine.Length >= 11 ) && strLine.Substring(0, 11).ToLower() == "mem entry 6")
            {
                m_flgMemlrNo = 6;
            }
            else if ((strLine.Length >= 11 ) && strLine.Substring(0, 11).ToLower() == "mem entry 7")
            {
                m_flgMemlrNo = 7;
            }
            else if ((strLine.Length >= 11 ) && strLine.Substring(0, 11).ToLower() == "mem entry 8")
            {
                m_flgMemlrNo = 8;
            }
            else if ((strLine.Length >= 2) && strLine.Substring(0, 2).ToLower() == "ok")
            {
                // In the memlr branch an ok line records the result but still returns true.
                m_CommandRsp.iResult = (short)CmdResp.RETRES.RETRES_OK;
                Debug.WriteLine("memlr command ret OK");
            }
            else
            {
                // Any other line goes to OnMemlrRecord only while a header is pending; lines
                // before the first header are dropped.
                int flg = m_flgMemlrNo;

                if (flg != 0)
                {
                    OnMemlrRecord(flg, strLine);
                }
            }
        }
        else
        {
            // Whole-line, case-insensitive comparisons; each of end, ok and ng finishes the reply
            // by returning false.
            if (strLine.ToLower() == "end")
            {
                m_CommandRsp.iResult = 3;
                Debug.WriteLine("AgmbCmd::RespLine : command ret END");
                return false;
            }
            else if (strLine.ToLower() == "ok")
            {
                m_CommandRsp.iResult = (short)CmdResp.RETRES.RETRES_OK;
                Debug.WriteLine("AgmbCmd::RespLine : command ret OK");
                return false;
            }
            else if (strLine.ToLower() == "ng")
            {
                m_CommandRsp.iResult = (short)CmdResp.RETRES.RETRES_NG;
                Debug.WriteLine("AgmbCmd::RespLine : command ret NG");
                return false;
            }
        }
        // Unrecognised lines leave the result untouched and keep waiting.
        return bWait;
    }
    // response binary
    public override void RespBin(string[] strCmdToken, List<byte> RxBuf)
    {
        // Default value, overwritten through the ref argument when IsSett matches.
        DateTime sstart = new DateTime();

        // New bytes are appended after any leftover from earlier calls, so a frame split across
        // chunks is completed here.
        m_RxBin.AddRange(RxBuf);

        if (m_RxBin.Count == 0)
            return;

		// Each pass: resynchronise if needed, try one 29-byte frame, try battery and time
		// messages, then OK/NG/END. The loop ends when no reply is matched or the buffer is empty.
		do{
			if(m_bSnoop){
				// If no 0xC1 is found the buffer is emptied and m_bSnoop stays true, so skipping
				// resumes on the next chunk.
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
			
			// Frame layout: bytes 0–5 are the ASCII text "agmctb", bytes 6–27 the payload, byte 28
			// the 0xC1 terminator. With fewer than 29 bytes the frame check is skipped and the
			// rest waits for more data.
			if( m_RxBin.Count >=29){
				if(	 (m_RxBin[0] == 'a')
					&& (m_RxBin[1] == 'g')
					&& (m_RxBin[2] == 'm')
					&& (m_RxBin[3] == 'c')
					&& (m_RxBin[4] == 't')
					&& (m_RxBin[5] == 'b')
					&& (m_RxBin[28] == 0xC1)																		)
				{
					// One record available, parse the data
					OnOneRecordAgmctb(m_RxBin);
					// delete the data.
					m_RxBin.RemoveRange(0, 29);
					// Goes straight to the while test, so another frame behind this one is parsed
					// in the same call.
					continue;	
				}else{
					// Checks below still run on the same bytes this pass; skipping starts only at
					// the top of the next pass or next call.
					m_bSnoop = true;
				}
			}
			// A battery or time match clears m_bSnoop so the bytes that follow are not thrown
			// away.
			if(IsBatt( ref m_RxBin, ref m_fVolt ) ){
				m_bSnoop = false;
				Debug.WriteLine("AgmctbCmd::RespBin() volt "+ m_fVolt );
			}else if(IsSett(ref m_RxBin, ref sstart ) ){
				m_bSnoop = false;
				DateTime now = DateTime.Now;
				// Only the time-of-day parts are compared, truncated to whole ms. Example: device
				// 12:00:00.000, PC 12:00:00.250 gives 250 ms.
				TimeSpan diffTime = TimeSpan.FromMilliseconds((int)(now.TimeOfDay - sstart.TimeOfDay).TotalMilliseconds);

				Debug.WriteLine("AgebCmd::RespBin() sett found "
					+ sstart.ToString("HH:mm:ss.fff")+ " PC="
					+ now.ToString("HH:mm:ss.fff") + " diff=" + diffTime.TotalMilliseconds +" ms");
			}
			
			// "OK"
			if(IsOk(ref m_RxBin)){
				m_CommandRsp.iResult = (short)CmdResp.RETRES.RETRES_OK;
				Debug.WriteLine("AgmctbCmd::RespBin() OK found");
			}else if (IsNg(ref m_RxBin)){
				m_CommandRsp.iResult = (short)CmdResp.RETRES.RETRES_NG;
				Debug.WriteLine("AgmctbCmd::RespBin() NG found");
			}else if(IsEnd(ref m_RxBin)){
				m_CommandRsp.iResult = 3;
				Debug.WriteLine("AgmctbCmd::RespBin() END found");
			}else{
				// No reply matched, so any remaining bytes, such as a partial frame, stay in
				// m_RxBin for the next call.
				break;
			}
			// A reply was consumed, so the frame after it is kept.
			m_bSnoop = false;

		}while(m_RxBin.Count!=0);
    }

    /// <summary>
    /// Empty body; RespBin calls OnOneRecordAgmctb instead.
    /// </summary>
    public void OnOneRecord(List<byte> RxBin)
    {
    }
    /// <summary>
    /// Expects a frame already checked by RespBin to start at index 0 of RxBin.
    /// </summary>
    public void OnOneRecordAgmctb(List<byte> RxBin)
    {
		UInt32 ui32Time ;
		Int16	iAcclZ, iAcclY, iAcclX;
		Int16 iMagX, iMagY, iMagZ;	
		Int16 iAD1, iAD2, iAD3;

		string series;

		// time
		ui32Time = (uint)RxBin[6]*256;
		// Bytes 6–9 form a big-endian count. Example: 00 01 E2 40 gives ((0·256+1)·256+226)·256+64
		// = 123456.
		ui32Time = ((uint)RxBin[7]+ ui32Time) * 256;
		ui32Time = ((uint)RxBin[8]+ ui32Time) * 256;
		ui32Time = (uint)RxBin[9]+ ui32Time;
		// acclz
		Union1 uni1 = new Union1();
		// Each channel's first byte goes to b1 and the second to b0. Channels come in the order Z,
		// Y, X for both accelerometer and magnetometer, then AD1–AD3.
		uni1.b1 = RxBin[10]; uni1.b0 = RxBin[11];	iAcclZ = uni1.a;
		// accly
		uni1.b1 = RxBin[12]; uni1.b0 = RxBin[13];	iAcclY = uni1.a;
		// acclx
		uni1.b1 = RxBin[14]; uni1.b0 = RxBin[15];	iAcclX = uni1.a;
		// magz
		uni1.b1 = RxBin[16]; uni1.b0 = RxBin[17];	iMagZ = uni1.a;
		// magy
		uni1.b1 = RxBin[18]; uni1.b0 = RxBin[19];	iMagY = uni1.a;
		// magx
		uni1.b1 = RxBin[20]; uni1.b0 = RxBin[21];	iMagX = uni1.a;
		// ad1
		uni1.b1 = RxBin[22]; uni1.b0 = RxBin[23];	iAD1 = uni1.a;
		// ad2
		uni1.b1 = RxBin[24]; uni1.b0 = RxBin[25];	iAD2 = uni1.a;
		// ad3
		uni1.b1 = RxBin[26]; uni1.b0 = RxBin[27];	iAD3 = uni1.a;
		
		dataReceiveAgmbCmd data = this.m_rspBinDat;
		
		// Uses the calibration result m_dat.mag.hz, not this frame's magnetometer values. Example:
		// hz 500 with m_iZCalMax 1000 gives 500/1000·90 = 45.0.
		data.m_dFukukaku = 
			((double)m_dat.mag.hz / m_iZCalMax *90.0d);

		data.addData(ui32Time, iAcclZ, iAcclY, iAcclX, iMagZ, iMagY, iMagX, iAD1, iAD2, iAD3);
		
		// Rows are written only after openCsvFile has set m_flgWrite.
		if(m_flgWrite ){
			UInt32 ui32TotalSec, ui32Hour;
			
			UInt32 ui32MSec, ui32Sec, ui32Min;

			if(m_flgWriteTimeFormat){
				// Example: 3723456 ms gives total 3723 s, ms 456, s 3, min 62 % 60 = 2, hour 1, so
				// the field reads 010203456. Hours do not wrap at 24.
				ui32TotalSec = ui32Time/1000;  
				ui32MSec = ui32Time - ui32TotalSec*1000;
				ui32Sec = ui32TotalSec % 60;
				ui32Min = (ui32Time /60000 ) %60;
				ui32Hour = ui32Time/3600000;

				// The row starts with "agmctb" and an empty second column, followed by time and
				// the nine channel values.
				series = "agmctb,,"+ui32Hour.ToString("00") +ui32Min.ToString("00")  + ui32Sec.ToString("00")+ui32MSec.ToString("000")+ ","
				+ iAcclZ +","
				+ iAcclY +","
				+ iAcclX +","
				+ iMagZ +","
				+ iMagY +","
				+ iMagX +","
				+ iAD1 +","+ iAD2 +","+ iAD3;

				m_fileAccess.write(ref series);

			}else{
				// Raw millisecond count, e.g. 123456, instead of the HHmmssfff form.
				series = "agmctb,,"+ui32Time+","
					+ iAcclZ +","
					+ iAcclY +","
					+ iAcclX +","
					+ iMagZ +","
					+ iMagY +","
					+ iMagX +","
					+ iAD1 +","+ iAD2 +","+ iAD3;
			
				m_fileAccess.write(ref series);
			}
		}

    }
	// mcalbCmd
    public void OnCalRecord(List<byte> RxBin)
    {
        // Builds a 48-bit big-endian value from bytes 5–10 (byte 10 lowest) and cuts it into bit
        // fields. Example: byte 10 = 0x80 and byte 9 = 0x01 give 0x180, so d9 = (0x180>>1)&0x7F =
        // 64 and d8 = (0x180>>8)&0x3F = 1.
        UInt64 ul64;

        m_dat.cal.dy2 = (uint)RxBin[13];    //cal_ad2
        m_dat.cal.dy1 = (uint)RxBin[12];    //cal_ad1
        m_dat.cal.dx = (uint)RxBin[11];    //cal_tmp
        
        ul64 = (uint)RxBin[10];
        ul64 += (ulong)RxBin[9] * 256; //cal_dat[6]
        ul64 += (ulong)RxBin[8] * 256 * 256; //cal_dat[5]
        ul64 += (ulong)RxBin[7] * 256 * 256 * 256;  //cal_dat[4]
        ul64 += (ulong)RxBin[6] * 256 * 256 * 256 * 256; //cal_dat[3]
        ul64 += (ulong)RxBin[5] * 256 * 256 * 256 * 256 * 256;  //cal_dat[2]

        m_dat.cal.d9 = (ul64 >> 1) & 0x7F;    //cal_bectl[9]=cal_dat[6][7-1]
        m_dat.cal.d8 = (ul64 >> 8) & 0x3F;    //cal_bectl[8]=cal_dat[6][6-8]
        m_dat.cal.d7 = (ul64 >> 14) & 0x3F;    //cal_bectl[7]=cal_dat[5][4-8]
        m_dat.cal.d6 = (ul64 >> 20) & 0x3F;    //cal_bectl[6]=cal_dat[4][1-8]
        m_dat.cal.d5 = (ul64 >> 26) & 0x3F;    //cal_bectl[5]=cal_dat[4][8]+cal_dat[3][1-5]
        m_dat.cal.d4 = (ul64 >> 32) & 0x3F;    //cal_bectl[4]=cal_dat[3][6-8]+cal_dat[2][1-3]
        m_dat.cal.d3 = (ul64 >> 38) & 0x0F;    //cal_bectl[3]=cal_dat[2][4-7]
        m_dat.cal.d2 = (ul64 >> 42) & 0x3F;    //cal_bectl[2]=cal_dat[1][2-8]

		// m_dat is passed by ref, so calMagCaL works on the shared calibration state read by
		// OnOneRecordAgmctb.
		m_CalMag.calMagCaL( ref m_dat);
    }
    /// <summary>
    /// Trims the line, turns each tab into two spaces and stores it in slot iMemNo-1. Numbers
    /// outside 1–8 store nothing but still clear the pending header.
    /// </summary>
    public void OnMemlrRecord(int iMemNo, string strMemlrDat)
    {
        // command string
        // mem listNo
        //    listNo    1-8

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
        }

        // Clearing here means later lines under the same header are ignored by RespLine.
        m_flgMemlrNo = 0;
    }

	/// <summary>
	/// Set… methods do not send anything. Calling one before the matching Send… lets GetRetCmd wait
	/// for a fresh result instead of returning a stale one at once.
	/// </summary>
	public void SetMfsensorCmd(  )
	{
		m_CommandRsp.dtSendDt = DateTime.Now;
		m_CommandRsp.iResult = -1;
		
		m_strCmd = "mfsensor cal s";
	}
	
	public void SendMfsensorCmd( )
	{
		// Sends immediately without touching m_CommandRsp.
		raise_OnWriteCmd(false, "mfsensor cal s" );
	}
	
	public void SetAgmtbCmd(
		bool bAbsolute,uint nStartTime, int nSampling, int nCount, int nTimes
		)
	{
		m_CommandRsp.dtSendDt = DateTime.Now;
		m_CommandRsp.iResult = -1;
		
		m_strCmd = GetAgmtbCmd(bAbsolute, nStartTime, nSampling, nCount, nTimes);
	}
	
    public void SendAgmtbCmd(
		bool bAbsolute, uint nStartTime, int nSampling, int nCount, int nTimes)
    {
		raise_OnWriteCmd(false, GetAgmtbCmd( bAbsolute, nStartTime, nSampling, nCount, nTimes));
    }
	
	public void SetStopAllCmd()
	{
		
		m_CommandRsp.dtSendDt = DateTime.Now;
		m_CommandRsp.iResult = -1;
		
		m_strCmd = "stop all";
	}
	
    public void SendStopAllCmd(  )
    {
		raise_OnWriteCmd(true, "stop all");
    }

    /// <summary>
    /// Has no Set… partner; returns whatever raise_OnWriteCmd reports.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool StopTxtrg(  )
    {
		return raise_OnWriteCmd(true, "stop txtrg");
    }
	
	/// <summary>
	/// Sentinels let the first real sample replace both max and min; offsets start at zero.
	/// </summary>
	public void CalbInit(){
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
	/// Same on/off mapping as GetMsetcCmd, repeated inline.
	/// </summary>
	public void SetMsetcCmd( bool bOn)
	{
		m_CommandRsp.dtSendDt = DateTime.Now;
		m_CommandRsp.iResult = -1;
		
		// command string
		// msetc [on|off]
		String state;
		if(bOn)		state = "on";
		else		state = "off";

		m_strCmd = "msetc " + state;

	}

    public void SendMsetcCmd(bool bOn)
    {
		String state;
		if(bOn)		state = "on";
		else		state = "off";
		
		raise_OnWriteCmd(true, "msetc " + state);
    }

    public void SetMicCmd()
    {
		m_CommandRsp.dtSendDt = DateTime.Now;
		m_CommandRsp.iResult = -1;
		
		m_strCmd = "mic";
    }

    public void SendMicCmd()
    {
		raise_OnWriteCmd(true, "mic");
    }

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
				nTrgAD1, nTrgAD2							  ));
    }

	public void SetGsensorCmd(int iNo)
	{
		m_CommandRsp.dtSendDt = DateTime.Now;
		m_CommandRsp.iResult = -1;
		
		m_strCmd = GetGsensorCmd(iNo);
	}
	
	public void SendGsensorCmd(int iNo)
	{
		raise_OnWriteCmd(false, GetGsensorCmd(iNo) );
	}

	public void SetSniffCmd(
		bool bAbsolute, bool flgOff)
	{
		m_CommandRsp.dtSendDt = DateTime.Now;
		m_CommandRsp.iResult = -1;
		
		m_strCmd = GetSniffCmd( bAbsolute, flgOff);
	}

	/// <summary>
	/// dt is passed to GetSettCmd unchanged as a ValueType.
	/// </summary>
	public void SetSettCmd(
		bool bAbsolute, ValueType dt)
	{
		m_CommandRsp.dtSendDt = DateTime.Now;
		m_CommandRsp.iResult = -1;
		
		m_strCmd = GetSettCmd( bAbsolute, dt);
	}

	/// <summary>
	/// Loops without sleeping until iResult is no longer -1 or 5000 ms after dtSendDt have passed.
	/// Example: stamped at 10:00:00.000 with no reply, it returns RETRES_TIMEOUT once the clock
	/// passes 10:00:05.000.
	/// </summary>
	public int GetRetCmd( )
	{
		while(true){
			try{
				// variable
				DateTime now;
				DateTime dtlimit;
				now = DateTime.Now;

				_command_resp response = m_CommandRsp;

				if(response.iResult != -1)
				{
					return response.iResult;
				}

				dtlimit = response.dtSendDt.AddMilliseconds(5000);

				if (DateTime.Compare(now, dtlimit) > 0)
					return (int)CmdResp.RETRES.RETRES_TIMEOUT;
			}catch(Exception){
				break;
			}
		}
		
		// Reached only when the loop body throws.
		return 99;
	}

	public float getBattDat(  )
	{
		return m_fVolt;
	}

    /// <summary>
    /// Returns m_rspBinDat through the ref parameter.
    /// </summary>
    public void getRspBinDat(ref dataReceiveAgmbCmd listData)
    {
		listData = m_rspBinDat;
    }
    public void getRspMemlrDat(ref dataReceiveMemlrCmd memlrData)
    {
		memlrData = m_rspMemlrDat ;
    }
	public void delLstRspBinDat(int iSize)
	{
		m_rspBinDat.delList( iSize );
	}
	// csv file ----------------------
    [return: MarshalAs(UnmanagedType.U1)]   //COM BOOL 受け渡し用
	public bool IsOpen() { return ( (m_fileAccess.m_swSaveCsvFile!=null) ? true : false);}
 
    /// <summary>
    /// Joins folder and name with a backslash and passes flg on to MyFileAccess.open.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
	public bool openCsvFile(String strFilePath, String strFileName, bool flg)
    {
		if(m_fileAccess.open(strFilePath+"\\"+strFileName, flg))
		{ 
			return true;
		}
        m_flgWrite = true;

		return false;
    }
	public void closeCsvFile(  )
	{
		// Closes only when a stream is present, so repeated calls do nothing.
		if( m_fileAccess.m_swSaveCsvFile!=null){
			m_fileAccess.close();
		}
	}
	public void init()
	{
		// Clears the stored samples, then re-initialises the holder.
		m_rspBinDat.clrList();
		m_rspBinDat.init();
	}

    public void setWriteTimeFormat([MarshalAs(UnmanagedType.U1)] bool flg)
	{
		m_flgWriteTimeFormat = flg;
	}
    public void setWriteMode([MarshalAs(UnmanagedType.U1)] bool flg)
	{
		m_flgWriteMode = flg;
	}
	public void SetMemCmd(
		bool bAbsolute, int iMode)
	{
		m_CommandRsp.dtSendDt = DateTime.Now;
		m_CommandRsp.iResult = -1;

		m_strCmd = GetMemCmd(bAbsolute, iMode);
	}

	public void SetMemlrCmd(
		bool bAbsolute )
	{
		m_CommandRsp.dtSendDt = DateTime.Now;
		m_CommandRsp.iResult = -1;
		// Resets the listing holder before a new memlr reply fills its slots.
		m_rspMemlrDat.init();

		m_strCmd = GetMemlrCmd(bAbsolute);
	}

	public void SetMemrCmd(
		bool bAbsolute, int iLst)
	{
		m_CommandRsp.dtSendDt = DateTime.Now;
		m_CommandRsp.iResult = -1;

		m_strCmd = GetMemrCmd(bAbsolute,iLst);
	}
	public void SetMemersCmd(
		bool bAbsolute)
	{
		m_CommandRsp.dtSendDt = DateTime.Now;
		m_CommandRsp.iResult = -1;

		m_strCmd = GetMemersCmd(bAbsolute);
	}

	// for GUI

    // command : memory mode
    [return: MarshalAs(UnmanagedType.U1)]
	public bool SetMemMode( bool bCmdTrace, int iMemMode )
	{
		// The GUI methods send at once with bAbsolute true, which the mem builders ignore. They
		// leave m_CommandRsp untouched.
		string strCmd= GetMemCmd(true, iMemMode);
		return raise_OnWriteCmd(bCmdTrace, strCmd  );
	}
	
	// Command : memory data list management
	//    Get list
    [return: MarshalAs(UnmanagedType.U1)]
	public bool GetMemList(bool bCmdTrace  )
	{
		// Reply lines are collected by RespLine into m_rspMemlrDat.
		string strCmd= GetMemlrCmd(true);
		
		return raise_OnWriteCmd(bCmdTrace, strCmd  );
	}
	//    Get one data
    [return: MarshalAs(UnmanagedType.U1)]
	public bool GetMemData(bool bCmdTrace, int iMemNo )
	{
		// iMemNo goes into the memr command without a range check.
		string strCmd= GetMemrCmd(true, iMemNo);
		
		return raise_OnWriteCmd(bCmdTrace, strCmd  );
	}
	//    Delete all memory data
    [return: MarshalAs(UnmanagedType.U1)]
	public bool DelMemData(bool bCmdTrace)
	{
		// Sends memers with no confirmation step.
		string strCmd = GetMemersCmd(true);
		return raise_OnWriteCmd(bCmdTrace, strCmd  );
	}
	public void SetCalFlg( bool bFlg)
	{

		// Only stored here; no method in this class branches on it.
		m_flgCalibration = bFlg;

	}
}
