/*
 * Builds a "p" sampling command and processes the text and binary replies to it. Text replies
 * drive a sequence: "ok" to "sett" asks for the battery, "ok" to "batt" writes the command stored
 * by Set_qCmd, and "ok" to "p" makes RespLine return false. Binary replies collect in m_RxBin,
 * where battery, ok and stop markers are checked and 52-byte records starting with 'p' are
 * consumed. When the buffer does not start with 'p', the parser drops bytes until it finds one.
 */
using System;
using System.Runtime.InteropServices;		// MarshalAs
using System.Diagnostics;			// Debug
using System.Collections.Generic;
using System.Media;

public class qCmd : CmdResp
{
  /// <summary>
  /// Kept across RespBin calls, so a record split over several reads is finished on a later call.
  /// </summary>
  protected List<Byte> m_RxBin ;
  protected string     m_strCmd ;
  /// <summary>
  /// When set, each loop pass drops one leading byte until a 'p' is at the front.
  /// </summary>
  protected bool       m_bSnoop ;

  protected dataReceiveQCmd m_rspBinDat;

  //qCmd fn
  protected string Get_qCmd(bool bAbsolute    ///< [in] Absolute or Relative
                          , uint nStartTime   ///< [in] Start Time
                          , int  nSampling    ///< [in] Sampling
                          , int  nCount       ///< [in] Count
                          , int  nTimes       ///< [in] Times
                          )
  {
    string strAbs ;
    if( bAbsolute )
    {
      strAbs = "";
    }
    else
    {
      strAbs = "+";
    }

    // Example: relative, start 1234, sampling 10, count 5, times 2 gives "p +000001234 10 5 2";
    // the start time is zero-padded to nine digits.
    string strParam =   strAbs + nStartTime.ToString("000000000")
                      + " "
                      + nSampling.ToString()
                      + " "
                      + nCount.ToString()
                      + " "
                      + nTimes.ToString()
                      ;
    return "p " + strParam ;
  }

  [return: MarshalAs( UnmanagedType.U1 )]
  public override bool RespLine( string[] strCmdToken
                               , string strLine )
  {
    String s1;

    if( strCmdToken != null && strCmdToken.Length>=1 )
    {
      s1 = strCmdToken[0];
    }
    else
    {
      s1 = null;
    }

    Debug.WriteLine("qCmd::RespLine() [" + s1 + "][" + strLine + "]");

    if( strCmdToken != null && strCmdToken.Length >= 1 )
    {
      if( strCmdToken[0].ToLower() == "sett" )
      {
        if( strLine.ToLower() == "ok" )
        {
          GetBatt(false);
        }
        else if( strLine.ToLower() == "ng" )
        {
          Debug.WriteLine("qCmd::RespLine() NG - stop the command");
        }
      }
      else if( strCmdToken[0].ToLower() == "batt" )
      {
        if( strLine.ToLower() == "ok" )
        {
          raise_OnWriteCmd(false, m_strCmd);
        }
      }
      else if( strCmdToken[0].ToLower() == "p" )
      {
        if( strLine.ToLower() == "ok" )
        {
          return false;//this stops infinite loop by not sending p again
        }
      }
    }

    return true;
  }

  struct Union1
  {
    public byte b1;
    public byte b0;

    /// <summary>
    /// Masks b1 to its low 6 bits and uses it as the high byte, giving a 14-bit value: b1=0xC5,
    /// b0=0x10 gives 0x0510 = 1296.
    /// </summary>
    public uint dwVal
    {
      get
      {
        uint u = ( uint ) ( ( ( b1 & 0x3f ) << 8 )//mask upper 2 of 6
                          | ( ( b0 ) )
                          ) ;
        return u ;
      }
    }
  };
  public override void RespBin( string[] strCmdToken, List<byte> RxBuf )
  {
    m_RxBin.AddRange( RxBuf ) ;

    float fVoltage = 0.0f;

    // Each pass handles at most one record. When fewer than 52 bytes are left, the loop exits and
    // keeps them for the next call.
    if( m_RxBin.Count >= 1 )
    do
    {
      if( m_bSnoop && m_RxBin.Count > 0 )
      {
        if( m_RxBin[ 0 ] == 0x70/*'p'*/ )
        {
          m_bSnoop = false ;
        }
        else
        {
          m_RxBin.RemoveRange( 0, 1 );
        }
      }

      // Check if batt confirmation string "batt volt:3.000 OK"
      if( IsBatt( ref m_RxBin, ref fVoltage ) )
      {
        Debug.WriteLine("qCmd::RespBin() volt "+fVoltage);
      }

      if( IsStr(ref m_RxBin,"ok")
       || IsStr(ref m_RxBin,"OK") 
       )
      {
        Debug.WriteLine("qCmd::RespBin() OK found");
      }

      if( IsStr(ref m_RxBin,"stop p") )
      {
        Debug.WriteLine("qCmd::RespBin() stop p found");
      }

      if( m_RxBin.Count >= 1 && m_RxBin[ 0 ] == 0xC1 )
      {
        Debug.WriteLine( "qCmd::RespBin() repeat end!" );
      }

      const int CONST_RECORD_SIZE = 52 ;
      if( m_RxBin.Count < CONST_RECORD_SIZE  ) break ;

      // If the front byte is not 'p', snoop mode is set, so the next pass drops one byte. Each
      // pass therefore removes at least one byte.
      if( m_RxBin[ 0 ] == 0x70/*'p'*/ )
      {
        OnOneRecord( m_RxBin );

        m_RxBin.RemoveRange( 0, CONST_RECORD_SIZE ) ;
      }
      else
      {
        //sync to the next 'p'
        m_bSnoop = true ;
      }
    }
    while( m_RxBin.Count != 0 ) ;
  }

  public void OnOneRecord( List<byte> RxBin )
  {
    Union1 pTime; pTime = new Union1();

    // The record's last two bytes load Union1, with byte 50 as the high part.
    pTime.b1 = RxBin[ 50 ] ;
    pTime.b0 = RxBin[ 51 ] ;
  }

  public void Set_qCmd( bool bAbsolute, uint nStartTime, int nSampling, int nCount, int nTimes )
  {
    // Only stores the command; it is written when the "batt" reply "ok" arrives in RespLine.
    m_strCmd = Get_qCmd( bAbsolute, nStartTime, nSampling, nCount, nTimes );
  }

  [return: MarshalAs( UnmanagedType.U1 )]
  public bool Send_qCmd( bool bAbsolute, uint nStartTime, int nSampling, int nCount, int nTimes )
  {
    return raise_OnWriteCmd( false, Get_qCmd( bAbsolute, nStartTime, nSampling, nCount, nTimes ) ) ;
  }

  [return: MarshalAs( UnmanagedType.U1 )]
  public bool Stop_p()
  {
    // Clears the binary result data, then writes "stop p" twice, first with false and then with
    // true. It returns the result of the second write.
    m_rspBinDat.init();
    raise_OnWriteCmd(false, "stop p" );
    return raise_OnWriteCmd(true, "stop p" );
  }

  public void getRspBinDat( ref dataReceiveQCmd listData )
  {
    // Hands m_rspBinDat out through the ref parameter.
    listData = m_rspBinDat;
  }

  public void delLstRspBinDat( int iSize )
  {
  }
}
