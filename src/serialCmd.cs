/*
 * Buffers bytes from a serial port and splits them into CR LF-terminated text lines or binary
 * blocks, and writes text commands ending in CR LF. In CmdStream, DataReceived appends pending
 * bytes to m_RxBuf and runs AnalyzeRxBuf. AnalyzeRxBuf hands each line to RxLine until RxLine
 * returns false or over 80 bytes arrive without a line end, then gives the buffer to RxBin.
 * WriteCmd records each command's tokens for that decision. SerialCmd supplies the SerialPort I/O,
 * guards Open and Close with a mutex and, under Mono, polls the port from its own thread.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.IO.Ports;
using System.Threading;


public class CmdStream
{
    protected string[]      m_strBinCmdToken;
    protected string[]      m_strTextCmdToken;
    protected List<Byte>    m_RxBuf;
    /// <summary>
    /// True while bytes are parsed as text lines; once false, AnalyzeRxBuf hands every new byte to
    /// RxBin until SetCmdMode(true) is called.
    /// </summary>
    protected bool          m_bCmdMode;

    protected byte          m_ChCr;
    protected byte          m_ChLf;
    protected string        m_strCrLf;



    /**
     * @brief CmdStream
     */
    public CmdStream()
    {
        m_RxBuf     = new List<Byte>();
        m_ChCr      = 0x0D;
        m_ChLf      = 0x0A;
        m_strCrLf   = new string('\r', 1) + new string('\n', 1);
        m_bCmdMode  = true;
    }

    virtual
    public int  Read(byte[] buffer, int offset, int count)
    {
        return 0;
    }
    virtual
    public void Write(string text)
    {
    }
    virtual
    public int BytesToRead
    {
        get {return 0;}
    }
    virtual
    public int ReadBufferSize
    {
        get { return 0; }
    }
    [return: MarshalAs(UnmanagedType.U1)]
    virtual
    public bool RxLine(string[] strCmdToken, string strLine)
    {
        return true;
    }
    virtual
    public void RxBin(string[] strCmdToken, List<Byte> RxBuf)
    {
    }
    public void DataReceived(object sender, object e)
    {
        int         datalen;
        byte[]      serBuf = null;

        // Allocates the port's whole read buffer size on each call, 40 KB after Open, and later
        // trims the array to the bytes actually read.
        int size = ReadBufferSize;

        serBuf = new byte[ size ];

        // 受信データ読み込み
        try
        {
            datalen = Read(serBuf, 0, size);
        }
        catch(System.TimeoutException)
        {
            datalen = 0;
        }

        if(datalen > 0)
        {
            System.Array.Resize<byte>(ref serBuf, datalen);
            m_RxBuf.AddRange(serBuf);
            AnalyzeRxBuf();
        }
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public bool WriteCmd([MarshalAs(UnmanagedType.U1)] bool bRespBin, string text)
    {
        if(bRespBin)
        {
        	// bRespBin picks which token slot this command fills; the other slot keeps the
        	// previous command's tokens.
        	m_strBinCmdToken    = tokenizer( text, " " );
        }
        else
        {
        	m_strTextCmdToken   = tokenizer( text, " " );
        }

        // Any write failure, such as hitting the 500 ms write timeout, returns false instead of
        // throwing.
        try{
			Write(text + m_strCrLf);
        }
        catch(System.Exception e)
        {
			return false;
        }
        return true;
    }
    public void SetCmdMode([MarshalAs(UnmanagedType.U1)] bool bCmdMode)
    {
        m_bCmdMode = bCmdMode;
    }

    public void ClearRxBuff()
    {
        m_RxBuf.RemoveRange(0, m_RxBuf.Count);
    }
    /// <summary>
    /// Splits str at any character in strSep and collapses runs, so "sett  113825754" gives
    /// {"sett", "113825754"}. A null or separator-only string yields a one-element array holding
    /// null, so the result is never empty.
    /// </summary>
    protected string[]  tokenizer( string str, string strSep )
    {
        int count;
        int looptmp = -1;
        string[] retstr = new string[1];
        bool    bDelim = false;

        if( str == null )
        {
        	return retstr;
        }

        for( count= 0; count < str.Length; count++ )
        {
            if( !bDelim )
            {
                if( strSep.Contains( new string(str[count], 1) ) )
                {
                    continue;
                }
                //With String
                looptmp = looptmp + 1;
				// looptmp counts tokens from -1, so the first token leaves the initial one-slot
				// array at its size.
				Array.Resize<string>( ref retstr, looptmp + 1);
                bDelim = true;
            }
            if( strSep.Contains( new string(str[count], 1) ) )
            {
                bDelim = false;
            }
            else
            {
                // Appending a char to the slot's initial null yields a one-character string.
                retstr[looptmp] += str[count];
            }
        }
        return retstr;
    }
    protected void AnalyzeRxBuf()
    {
        int         looptmp;

        if(m_bCmdMode)
        {
        	looptmp = 0;
        	for(; looptmp < m_RxBuf.Count; looptmp++)
        	{
        		// A CR is acted on only when its LF is already buffered; otherwise scanning moves
        		// on, and a line split across reads waits for the next call.
        		if(m_RxBuf[looptmp] == m_ChCr)
        		{
		            int index;
		            byte[] byteArr;

		            index = looptmp + 1;

					// CR/LF チェック
		            if(index < m_RxBuf.Count && m_RxBuf[ index ] == m_ChLf)
		            {
		                byteArr = new byte[ looptmp ];
		                System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();

		                m_RxBuf.CopyTo(0, byteArr, 0, byteArr.Length );
						// The line text excludes CR LF, and the line plus both bytes are removed,
						// so "ok\r\n" passes "ok" and drops four bytes.
						m_RxBuf.RemoveRange( 0, looptmp + 2 );
						if(RxLine (m_strTextCmdToken, asciiEncoding.GetString( byteArr )))
						{//１行受信できればＯＫ
                        	m_bCmdMode = true;
						}
						else
						{
                        	m_bCmdMode = false;
                        	break;
						}

                    	// Restarts the scan at index 0, since the loop increment turns -1 into 0,
                    	// because the buffer has just shifted.
                    	looptmp = -1;
					}
				}
				else if (looptmp > 80)
                {
                    // Over 80 bytes with no line end: if no binary command was sent yet, dummy
                    // tokens are set and the scanned bytes are discarded. The next such overflow
                    // finds those tokens and switches to binary mode.
                    if( m_strBinCmdToken == null )
                    {
        				string[]    strWork;

        				strWork = tokenizer( "dummy dummy", " " );
						m_strBinCmdToken = strWork;
						System.Diagnostics.Debug.WriteLine( "CmdStream::AnalyzeRxBuf : Long text error! : m_strBinCmdToken[" + strWork + "]");
                    	m_RxBuf.RemoveRange(0, looptmp+1);
                    	break;
					}

                    if(m_strBinCmdToken.Length > 0)
                    {
                    	m_bCmdMode = false;
                    	break;
                    }
                    else
                    {
                        m_RxBuf.RemoveRange(0, looptmp+1);
                        looptmp = 0;
                    }
                }
            }
        }

        if(!m_bCmdMode)
        {
            // The binary handler gets null tokens and the whole buffer, which is emptied right
            // after, so it must copy anything it keeps.
            RxBin(null, m_RxBuf);
            m_RxBuf.RemoveRange(0, m_RxBuf.Count);
        }
    }
}








public class SerialCmd : CmdStream, IDisposable
{
    public SerialPort     m_Port;
    public Mutex          mut;
    Thread                m_RxThread;



    public SerialCmd()
    {
        m_Port = new SerialPort();

        // シリアルポートイベントハンドラ指定
        m_Port.DataReceived     += new SerialDataReceivedEventHandler(OnDataReceived);

        // Uses RTS/CTS hardware flow control, and a 500 ms write timeout that WriteCmd reports as
        // false.
        m_Port.WriteBufferSize  = 256;
        m_Port.Handshake        = Handshake.RequestToSend;
        m_Port.WriteTimeout     = 500; // ms
        m_Port.ReadTimeout      = 0;

        mut                     = new Mutex();
    }

    void ReleasePort()
    {
        if( m_Port.IsOpen == true )
        {
            Close();

        	IDisposable   idis;

        	idis = m_Port;
        	if(idis != null)
        	    idis.Dispose();

            // The port is set to null after disposal, so this object cannot be opened again.
            m_Port = null;
        }
    }
    public ref SerialPort Port
    {
        // Returns a reference to the field, so a caller can replace the SerialPort itself.
        get { return ref m_Port; }
    }
    public override int Read(byte[] buffer, int offset, int count)
    {
        // 受信データ読み込み
        try
        {
            // A TimeoutException counts as zero bytes read. Other errors show a message box and
            // also return zero, so DataReceived appends nothing.
            return m_Port.Read(buffer, offset, count);
        }
        catch(System.TimeoutException)
        {
            return 0;
        }
        catch(System.Exception e)
        {
			System.Windows.Forms.MessageBox.Show( "SerialCmd::Read Exception! : " + e.Message + "\nセンサーとアプリを再起動してください。", "Error!" );
            return 0;
        }
    }
    public override void Write(string text)
    {
        m_Port.Write( text);
    }
    public override int BytesToRead
    {
        get { return m_Port.BytesToRead; }
    }
    public override int ReadBufferSize
    {
        get { return m_Port.ReadBufferSize; }
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool RxLine(string[] strCmdToken, string strLine)
    {
		string strWork;

		strWork = null;
		if(strCmdToken != null)
		{
			strWork = strCmdToken.ToString();
		}
		// This default handler only logs the line and returns true, staying in line mode.
		System.Diagnostics.Debug.WriteLine("SerialCmd::RxLine() [" + (strWork + "][") + strLine + "]");
        return true;
    }
    public override void RxBin(string[] strCmdToken, List<byte> RxBuf)
    {
		string strWork;
		int looptmp;

		strWork = null;
		if(strCmdToken != null)
		{
			strWork = strCmdToken.ToString();
		}
		System.Diagnostics.Debug.Write("SerialCmd::RxBin() [" + (strWork + "]"));

		looptmp = 0;
		if(looptmp < RxBuf.Count)
		{
			do
			{
				// Hex dump with a line break before every 16 bytes, for example "76 6F 6C ".
				if(looptmp % 16 == 0)
				{
					System.Diagnostics.Debug.WriteLine("");
				}
			    string WorkStr = string.Concat(RxBuf[looptmp].ToString("X2")," ");
				System.Diagnostics.Debug.Write(WorkStr);

				looptmp = looptmp + 1;
			} while(looptmp < RxBuf.Count);
		}

		System.Diagnostics.Debug.WriteLine("");
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public bool Open(string strPortName)
    {
    	bool            bRet;

        mut.WaitOne();

        // Reopening first closes the current port, as an open port takes no new name or buffer
        // size; Close takes the same mutex, which works only because a Mutex can be re-entered by
        // the thread that holds it.
        if(m_Port.IsOpen)
        {
            Close();
        }

        // ポート名設定
        m_Port.PortName         = strPortName;

        m_Port.Handshake        = Handshake.RequestToSend;

        // This size also sets how much DataReceived allocates per read.
        m_Port.ReadBufferSize   = 4 * 1024 * 10; // 40(KByte)
        m_Port.BaudRate         = 115200;


        bRet = true;

        try
        {
            m_Port.Open();
            m_Port.DtrEnable = true;

            // 通信バッファをクリア
            m_Port.DiscardInBuffer();

            // Mono never raises DataReceived, so there a thread polls the port until Close.
            if(Type.GetType("Mono.Runtime") != null)
            {
                m_RxThread = new Thread(RxPoll);
                m_RxThread.IsBackground = true;
                m_RxThread.Start();
            }
        }
        catch(System.Exception)
        {
            bRet = false;
        }
        mut.ReleaseMutex();

        // Returns true on success, the reverse of Close, which returns false on success.
        return bRet;
    }
    public bool IsOpen
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return m_Port.IsOpen; }
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public bool Close()
    {
        mut.WaitOne();
        // Ends the Mono receive thread before the port closes.
        Thread th = m_RxThread;
        // Clearing the field before Join ends RxPoll's loop, which requires m_RxThread to be the
        // polling thread; joining first would wait forever.
        m_RxThread = null;
        if(th != null)
            th.Join();
        try
        {
            m_Port.DiscardInBuffer();
            m_Port.DiscardOutBuffer();
            m_Port.Close();
        }
        catch(System.Exception)
        {
            mut.ReleaseMutex();
            // True means the port failed to close; the mutex is released on this path too.
            return true;
        }
        mut.ReleaseMutex();
        return false;
    }

    private void OnDataReceived(object sender, System.IO.Ports.SerialDataReceivedEventArgs e)
    {
        // Runs on the SerialPort's event thread, so the line and binary handlers run there rather
        // than on the UI thread.
        DataReceived(sender, e);
    }

    private void RxPoll()
    {
        // Polls every 5 ms while idle; under Mono, reads and handler calls happen on this thread.
        while(m_RxThread == Thread.CurrentThread && m_Port.IsOpen)
        {
            if(m_Port.BytesToRead > 0)
                DataReceived(m_Port, null);
            else
                Thread.Sleep(5);
        }
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            ReleasePort();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
