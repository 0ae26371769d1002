/*
 * Connects a CmdResp to the serial command stream: received lines and binary blocks go to the
 * CmdResp, and its commands come back through WriteCmd. Without a CmdResp, lines return true,
 * keeping line mode, and binary data is dropped.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;



public class SensorStream : SerialCmd
{
    protected CmdResp   m_CmdResp;

    public SensorStream() : base()
    {
    }

    [return: MarshalAs(UnmanagedType.U1)]
    override
    public bool RxLine(string[] strCmdToken, string strLine)
    {
        return (m_CmdResp!=null) ? m_CmdResp.RespLine( strCmdToken, strLine) : true;
    }

    override
    public void RxBin(string[] strCmdToken, List<Byte> RxBuf)
    {
        if(m_CmdResp!=null)
            m_CmdResp.RespBin( strCmdToken, RxBuf );
    }
    public void SetCmdResp(CmdResp cmdResp)
    {
        // Unhooking the previous CmdResp stops it writing to this port; cmdResp must not be null,
        // since it is subscribed unconditionally.
        if(m_CmdResp != null)
            m_CmdResp.OnWriteCmd -= new WriteCmdEvt(WriteCmd);

        m_CmdResp = cmdResp;
        m_CmdResp.OnWriteCmd += new WriteCmdEvt(WriteCmd);
    }
}
