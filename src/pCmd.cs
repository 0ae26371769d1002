/*
 * Builds the p command text and decodes binary replies into a dataReceivePCmd. RespLine chains
 * text replies: an ok to sett calls GetBatt, an ok to batt sends the command saved by Set_pCmd,
 * and an ok to p returns false. RespBin appends incoming bytes to m_RxBin and cuts out each
 * 52-byte record that starts with 'p'; OnOneRecord then adds one entry to every list. Stop_p
 * clears the collected lists and sends "stop p", and delLstRspBinDat trims consumed entries from
 * the front.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

public class pCmd : CmdResp
{
	/// <summary>
	/// m_RxBin carries incomplete data from one RespBin call to the next; while m_bSnoop is set,
	/// the front of the buffer is out of step, so bytes are dropped until a 'p' arrives.
	/// </summary>
	protected List<byte>	m_RxBin;
	protected string	m_strCmd;
	protected bool	m_bSnoop;
	protected dataReceivePCmd   m_rspBinDat;

	protected string Get_pCmd(
		bool bAbsolute,
		UInt32	nStartTime,
		Int32 	nSampling,
		Int32 	nCount,
		Int32 	nTimes)
	{
		string	prefix;
		if (bAbsolute)
			prefix = "";
		else	
			prefix = "+";
		
		// The start time is zero-padded to nine digits; relative mode with 1234, 10, 5 and 3 gives
		// "p +000001234 10 5 3".
		return "p " + prefix + nStartTime.ToString("000000000") + " " + nSampling.ToString() + " " + nCount.ToString() + " " + nTimes.ToString();
	}

	public override bool RespLine(string[] strCmdToken, string strLine)
	{


		string str = null;
		if (strCmdToken != null && strCmdToken.Length > 0)
			str = strCmdToken[0];
		Debug.WriteLine("pCmd::RespLine() [" + str + "][" + strLine + "]");
		
		// Both the token and the reply line are compared in lower case, so "OK" and "ok" match
		// alike.
		if (strCmdToken != null && strCmdToken.Length > 0){
			if (strCmdToken[0].ToLower() == "sett"){
				if (strLine.ToLower() == "ok"){
					GetBatt(false);
				}
			} else if (strCmdToken[0].ToLower() == "batt"){
				if (strLine.ToLower() == "ok"){
					raise_OnWriteCmd(false, m_strCmd);
				}
			} else if (strCmdToken[0].ToLower() == "p"){
				if (strLine.ToLower() == "ok") 
					return false;
			}
			
			return true;
		}
		return true;
	}

	public override void	RespBin(string[] strCmdToken, List<byte> RxBuf)
	{
		// Appending before parsing lets a record that is split across calls be completed on a
		// later call.
		m_RxBin.AddRange(RxBuf);
		float fBatt=0;

		while (m_RxBin.Count > 0)
		{
			if (m_bSnoop)
			{
				if (m_RxBin.Count > 0)
				{
					if (m_RxBin[0] == (byte)'p')
						m_bSnoop = false;
					else
						m_RxBin.RemoveRange(0, 1);
				}
			}
			//
			// remove volt 
				if (IsBatt(ref m_RxBin, ref fBatt)) {
					Debug.WriteLine("pCmd::RespBin() volt "+fBatt.ToString());
				}
			//
			// remove "OK"
			if (IsStr(ref m_RxBin, "ok" )||IsStr(ref m_RxBin, "OK" ))
				Debug.WriteLine("pCmd::RespBin() OK found");
			
			if (IsStr(ref m_RxBin, "stop p" )){	// if your PC send "stop p" command, you receive "stop p" 
				Debug.WriteLine("pCmd::RespBin() stop p found");
			}
			// The marker byte is only logged here; it is not removed.
			if (m_RxBin.Count >= 1){	// repeat end marker
				if (m_RxBin[0]== 0xc1){
					Debug.WriteLine("pCmd::RespBin() repeat end!");
				}
			}			
			// Fewer than 52 bytes cannot hold a whole record, so the loop stops and the rest waits
			// for the next call.
			if (m_RxBin.Count < 52)
				break;
			if (m_RxBin[0] == 'p')
			{
				OnOneRecord(m_RxBin);
				m_RxBin.RemoveRange(0, 52);
			}
			else
			{
				// A front byte other than 'p' turns on snoop mode, which drops one byte per pass,
				// so the loop still makes progress.
				m_bSnoop = true;
			}
		}
	}

    //
    // receive parse and convert
    //
    public void OnOneRecord(  List<byte> RxBin)
    {
    	// A record after its two leading bytes holds a big-endian 2-byte repeat, then six 8-byte
    	// groups in the order maxX, minX, maxY, minY, maxZ, minZ. Each group has a big-endian
    	// 4-byte time, two bytes that are not read and a 2-byte value; 2 + 2 + 6*8 = 52. RxBin
    	// must start at the 'p'.
    	UInt32 m0,m1,m2,m3;      

        	byte[] arry = RxBin.ToArray();
	      int i;
	      
	      	Union1 bb = new Union1();
	      // skip 'p' and the following byte
	      i = 2; int ii = arry[i+0] * 256 ; 
	      // Takes the high byte times 256 plus the low byte; 0x01 0x2C gives 300.
	      Int16 rtRepeat = (Int16) (ii + arry[i+1]);
	      m_rspBinDat.repeat.Add(rtRepeat);
	      
	      // Shift-and-add builds a big-endian 32-bit time: bytes 00 01 86 A0 give 256, then 99840,
	      // then 100000.
	      m0 = (UInt32)arry[i+2]* 256U;	    m1 = (m0 + arry[i+3]) * 256U;        m2 = (m1 + arry[i+4]) * 256U;        m3 = m2 + arry[i+5];
	      UInt32 maxXT = m3;
	      m_rspBinDat.timeMaxX.Add((int)maxXT);
	       bb.b1 = arry[i+8];	       bb.b0 = arry[i+9];
	       m_rspBinDat.maxX.Add(bb.a);

	      m0 = (UInt32) arry[i+10]* 256U;	    m1 = (m0 + arry[i+11]) * 256U;        m2 = (m1 + arry[i+12]) * 256U;        m3 = m2 + arry[i+13];
	      UInt32 minXT = m3;
	      m_rspBinDat.timeMinX.Add((int)minXT);
	       bb.b1 = arry[i+16];	       bb.b0 = arry[i+17];
	       m_rspBinDat.minX.Add(bb.a);	 

	      m0 = (UInt32)arry[i+18]* 256U;	    m1 = (m0 + arry[i+19]) * 256U;        m2 = (m1 + arry[i+20]) * 256U;        m3 = m2 + arry[i+21];
	      UInt32 maxYT = m3;
	      m_rspBinDat.timeMaxY.Add((int)maxYT);
	       bb.b1 = arry[i+24];	       bb.b0 = arry[i+25];
	       m_rspBinDat.maxY.Add(bb.a);	 

	      m0 = (UInt32)arry[i+26]* 256U;	    m1 = (m0 + arry[i+27]) * 256U;        m2 = (m1 + arry[i+28]) * 256U;        m3 = m2 + arry[i+29];
	      UInt32 minYT = m3;
	      m_rspBinDat.timeMinY.Add((int)minYT);
	       bb.b1 = arry[i+32];	       bb.b0 = arry[i+33];
	       m_rspBinDat.minY.Add(bb.a);	 

	      m0 = (UInt32)arry[i+34]* 256U;	    m1 = (m0 + arry[i+35]) * 256U;        m2 = (m1 + arry[i+36]) * 256U;        m3 = m2 + arry[i+37];
	      UInt32 maxZT = m3;
	      m_rspBinDat.timeMaxZ.Add((int)maxZT);
	       bb.b1 = arry[i+40];	       bb.b0 = arry[i+41];
	       m_rspBinDat.maxZ.Add(bb.a);

	      m0 = (UInt32)arry[i+42]* 256U;	    m1 = (m0 + arry[i+43]) * 256U;        m2 = (m1 + arry[i+44]) * 256U;        m3 = m2 + arry[i+45];
	      UInt32 minZT = m3;
	      m_rspBinDat.timeMinZ.Add((int)minZT);
	       bb.b1 = arry[i+48];	       bb.b0 = arry[i+49];
	       m_rspBinDat.minZ.Add((Int32)bb.a);

    }

/// <summary>
/// Stores the text without sending it; RespLine sends it after a batt command is answered ok.
/// </summary>
public void Set_pCmd (bool bAbsolute,uint nStartTime, int nSampling, int nCount , int nTimes)
    {
	m_strCmd = Get_pCmd (bAbsolute, nStartTime, nSampling, nCount, nTimes);

   } 

    public bool Send_pCmd(bool bAbsolute,uint nStartTime, int nSampling, int nCount , int nTimes)
    {
	string Sendstring = Get_pCmd (bAbsolute, nStartTime, nSampling, nCount, nTimes);
	return raise_OnWriteCmd(false, Sendstring);
	
   } 

	/// <summary>
	/// Clears the lists before sending, so entries not yet read are dropped; because init replaces
	/// the lists, any list taken earlier keeps its old entries.
	/// </summary>
	public bool Stop_p()
	{
		m_rspBinDat.init();
		return raise_OnWriteCmd(true, "stop p");
	}

/// <summary>
/// Hands back the same object, not a copy, so the caller sees later additions and trims.
/// </summary>
public void getRspBinDat(ref dataReceivePCmd listData)
    {
    	listData = m_rspBinDat ;
    }
    
/// <summary>
/// Removes the first iSize entries from all thirteen lists together, keeping them aligned by index;
/// iSize larger than any list's count makes RemoveRange throw.
/// </summary>
public void delLstRspBinDat(int iSize)
{
	 m_rspBinDat.repeat.RemoveRange(0, iSize);	
	 m_rspBinDat.timeMaxX.RemoveRange(0, iSize);
	 m_rspBinDat.maxX.RemoveRange(0, iSize);
	 m_rspBinDat.timeMinX.RemoveRange(0, iSize);
	 m_rspBinDat.minX.RemoveRange(0, iSize);
	 m_rspBinDat.timeMaxY.RemoveRange(0, iSize);
	 m_rspBinDat.maxY.RemoveRange(0, iSize);
	 m_rspBinDat.timeMinY.RemoveRange(0, iSize);
	 m_rspBinDat.minY.RemoveRange(0, iSize);
	 m_rspBinDat.timeMaxZ.RemoveRange(0, iSize);
	 m_rspBinDat.maxZ.RemoveRange(0, iSize);
	 m_rspBinDat.timeMinZ.RemoveRange(0, iSize);
	 m_rspBinDat.minZ.RemoveRange(0, iSize);
}
}
