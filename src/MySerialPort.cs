/*
 * Serial port carrying its own 40960-byte read buffer and port number.
 */
using System.IO.Ports;

public class MySerialPort : SerialPort
{
    public byte[] m_readBuf = new byte[40960];
    public int nPortNo = 0;
}
