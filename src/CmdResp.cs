/*
 * Builds the text commands sent to a serial device and recognises the device's replies at the head
 * of a received byte buffer. Every send goes through the OnWriteCmd event, which SensorStream
 * wires to CmdStream.WriteCmd. The boolean passed along therefore decides whether the command's
 * tokens are kept as binary-reply or text-reply tokens. With no subscriber, a send returns false.
 * Each Is… method tests the buffer head and removes the matched reply only on success, so a false
 * return leaves the buffer as it was and callers can try one method after another.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;


public class CmdResp
{
    public event WriteCmdEvt     OnWriteCmd;

    public enum RETRES { RETRES_OK = 0, RETRES_NG = 1, RETRES_TIMEOUT = 2 }

    public CmdResp()
    {
    }

    [return: MarshalAs(UnmanagedType.U1)]
    protected bool raise_OnWriteCmd( [MarshalAs(UnmanagedType.U1)] bool bCmdTrace, string strTxCmd )
    {
        return (OnWriteCmd!=null) ? OnWriteCmd(bCmdTrace, strTxCmd) : false;
    }

    /// <summary>
    /// Clock command "sett HHmmssfff", the nine-digit time form of the other commands.
    /// </summary>
    protected string GetSettCmd( [MarshalAs(UnmanagedType.U1)] bool bAbsolute, ValueType dt )
    {
        // With dt at 11:38:25.754 this yields "sett 113825754"; the date part is dropped, and dt
        // must box a DateTime or the cast throws InvalidCastException.
        return "sett " + ((DateTime)dt).ToString("HHmmssfff");
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool SetTime( [MarshalAs(UnmanagedType.U1)] bool bCmdTrace, DateTime dt )
    {
        return raise_OnWriteCmd(bCmdTrace, GetSettCmd(true, dt));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    virtual
    public bool RespLine(string[] strCmdToken, string strLine)
    {
        // This default line handler returns true, which keeps CmdStream.AnalyzeRxBuf in line mode;
        // returning false would switch it to binary mode.
        return true;
    }

    virtual
    public void RespBin(string[] strCmdToken, List<Byte> RxBuf)
    {
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsStr(ref List<Byte> m_RxBin, string str)
    {
        int     loptmp;

        // An empty str matches any buffer and removes nothing.
        if (m_RxBin.Count >= (str.Length))
        {
        	loptmp = 0;
        	if(loptmp < str.Length)
        	{
        	    while(true)
        	    {
                    // OR-ing 0x20 folds ASCII capitals to lower case, so 0x45 'E' becomes 0x65
                    // 'e', and str must be written in lower case. Space, ':', '.' and digits
                    // already have that bit and stay unchanged.
                    ushort us = (byte)(m_RxBin[loptmp] | 0x20);

                    if (us != str[ loptmp ])
                    {
                        return false;
                    }
                    loptmp++;
                    if(loptmp >= str.Length)
                    	break;
                }
            }

            // Only the matched characters are consumed, whereas IsEnd, IsOk and IsNg also drop the
            // two bytes after their word.
            m_RxBin.RemoveRange(0, str.Length);
            return true;
        }
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool GetTime( [MarshalAs(UnmanagedType.U1)] bool bCmdTrace )
    {
        string  strTime = "sett";
        // Sends the bare word "sett" as a query, without the nine time digits that SetTime adds.
        return (OnWriteCmd!=null) ? OnWriteCmd(bCmdTrace, strTime) : false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool GetBatt( [MarshalAs(UnmanagedType.U1)] bool bCmdTrace )
    {
        string  strCmd = "batt";
        return (OnWriteCmd!=null) ? OnWriteCmd(bCmdTrace, strCmd) : false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsBatt(ref List<Byte> m_RxBin, ref float fVolt )
    {
        // Expects "volt:" followed by 5 voltage characters and 2 more bytes, 12 in total, such as
        // "volt:3.301\r\n". The voltage is read with a period as decimal point whatever the
        // culture; Convert.ToSingle throws on text it cannot parse.
        if(m_RxBin.Count >= 12)
        {
            if( m_RxBin[0] == 'v' &&
                m_RxBin[1] == 'o' &&
                m_RxBin[2] == 'l' &&
                m_RxBin[3] == 't' &&
                m_RxBin[4] == ':' )


            {
                byte[] byteArr = new byte[5];

                System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();

                // 電圧を取得
                m_RxBin.CopyTo(5, byteArr, 0, 5);
                // The 12 bytes are removed before parsing, so if ToSingle throws, the reply is
                // already consumed and fVolt is left unchanged.
                m_RxBin.RemoveRange(0, 12);

				fVolt = System.Convert.ToSingle( asciiEncoding.GetString( byteArr ), System.Globalization.CultureInfo.InvariantCulture );

                return true;
            }
        }
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsEnd(ref List<Byte> m_RxBin)
    {
    	int     looptmp;
        string  strEnd = "end";

        // Needs five bytes: the three letters of "end" plus two trailing bytes that are removed
        // unchecked, so "END\r\n" is consumed whole.
        if(m_RxBin.Count >= 5)
        {
        	looptmp = 0;
			while(true)
			{
                ushort us = (byte)(m_RxBin[looptmp] | 0x20);
                if (us != strEnd[looptmp])
                {
                    return false;
                }
                looptmp++;
                if(looptmp >= 3)
                	break;
			}

            m_RxBin.RemoveRange(0, 5);
            return true;
        }
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsOk(ref List<Byte> m_RxBin)
    {
    	int     looptmp;
        string  strOk = "ok";

        // Needs four bytes: "ok" plus two trailing bytes removed with it; "OK\r\n" also matches
        // because capitals are folded.
        if(m_RxBin.Count >= 4)
        {
        	looptmp = 0;
			while(true)
			{
                ushort us = (byte)(m_RxBin[looptmp] | 0x20);
                if (us != strOk[looptmp])
                {
                    return false;
                }
                looptmp++;
                if(looptmp >= 2)
                	break;
			}

            m_RxBin.RemoveRange(0, 4);
            return true;
        }
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsNg(ref List<Byte> m_RxBin)
    {
        int     looptmp;
        string  strNg = "ng";

        // Same four-byte layout as IsOk, for "ng".
        if(m_RxBin.Count >= 4)
        {
        	looptmp = 0;
			while(true)
			{
                ushort us = (byte)(m_RxBin[looptmp] | 0x20);
                if (us != strNg[looptmp])
                {
                    return false;
                }
                looptmp++;
                if(looptmp >= 2)
                	break;
			}

            m_RxBin.RemoveRange(0, 4);
            return true;
        }
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsSett(ref List<Byte> m_RxBin, ref DateTime dtRet )
    {

        // sett: 11:38:25.754
        int     looptmp;
        string  strSett = "sett: ";

        // 20 bytes are the six-byte "sett: " prefix, twelve time characters in the form
        // HH:mm:ss.fff and two trailing bytes.
        if(m_RxBin.Count >= 20)
        {
        	looptmp = 0;
            if(looptmp < strSett.Length)
            {
				while(true)
				{
					ushort us = (byte)(m_RxBin[looptmp] | 0x20);

					if (us != strSett[looptmp])
					{
						return false;
					}

					looptmp++;

					if(looptmp >= strSett.Length)
					{
						break;
					}
				}
            }

            byte[] byteArr = new byte[12];

            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();

            m_RxBin.CopyTo(strSett.Length, byteArr, 0, byteArr.Length );

            // The buffer is consumed only when the time parses; otherwise it stays, and dtRet
            // holds DateTime's minimum value.
            if(GetTimeFromStr( asciiEncoding.GetString( byteArr, 0, byteArr.Length  ), ref dtRet ))
            {
	            m_RxBin.RemoveRange(0, 20);
				return true;
         	}

        }
        return false;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public bool SetSniffOff()
    {
        string  strCmd = "sniff off\r\n";
        // Passes false, so WriteCmd stores this command's tokens as text-reply tokens.
        return (OnWriteCmd!=null) ? OnWriteCmd(false, strCmd) : false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool SetSniff()
    {
        string  strCmd = "sniff 5\r\n";
        return (OnWriteCmd!=null) ? OnWriteCmd(false, strCmd) : false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool GetTimeFromStr(string strTime, ref DateTime dtRet)
    {
        int     hour;
        int     min;
        int     sec;
        int     millsec;
        int     days;
        DateTime    dt = new DateTime(1, 1, 1, 0, 0, 0, 0);

        // dtRet is reset first, so every false return leaves the minimum DateTime.
        dtRet = dt;

        strTime.Trim();

        // Digits sit at positions 0-1, 3-4, 6-7 and 9-11; the separator characters between them
        // are not checked.
        if (strTime.Length != 12)
        {
            return false;
        }

        if (!Int32.TryParse(strTime.Substring(0, 2), out hour))
        {
            return false;
        }

        if (!Int32.TryParse(strTime.Substring(3, 2), out min))
        {
            return false;
        }

        if (!Int32.TryParse(strTime.Substring(6, 2), out sec))
        {
            return false;
        }

        if (!Int32.TryParse(strTime.Substring(9, 3), out millsec))
        {
            return false;
        }

        // Hours of 24 or more roll into the day: 25 gives days 1, so 25:00:00.000 becomes day 2,
        // hour 1, and two digits cap this at 99, which is day 5, hour 3. Minutes, seconds and
        // milliseconds reach the constructor as parsed, and it throws if they are out of range.
        days = hour / 24;

        DateTime    dt2 = new DateTime(1, 1, days+1, hour-(days*24), min, sec, millsec);
        dtRet = dt2;

        return true;
    }
}
