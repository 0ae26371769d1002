//=============================================================
// myFileAccess.cs
// 概　要：ファイルアクセス関数
//=============================================================
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;

//-------------------------------------------------------------
//正常なファイルアクセスの確認クラス
//-------------------------------------------------------------
public class MyFileAccess
{
    public string m_strFilePath;
    public StreamWriter m_swSaveCsvFile;
    public MyFileAccess()
    {
        this.m_strFilePath = "";
        this.m_swSaveCsvFile = null;
    }
    /// <summary>
    /// The writer is closed only when a path is set; with an empty path it stays open.
    /// </summary>
    public void close()
    {
        if (this.m_strFilePath != "")
        {
            if (this.m_swSaveCsvFile != null)
            {
                this.m_swSaveCsvFile.Close();
                this.m_swSaveCsvFile = null;
            }
        }
    }

    /// <summary>
    /// Opens path for writing, anew when bOverWrite is true, else appending. Returns false when
    /// the file is open and true when it could not be opened.
    /// </summary>
    public bool open(string path, bool bOverWrite)
    {
        try
        {
            this.m_swSaveCsvFile = new StreamWriter(path, !bOverWrite);
        }
        catch (System.Exception)
        {
            return true;
        }
        this.m_strFilePath = path;
        return false;
    }

    /// <summary>
    /// Does nothing when no file is open.
    /// </summary>
    public void write(ref string strBuffer)
    {
        if (this.m_swSaveCsvFile != null)
        {
            this.m_swSaveCsvFile.WriteLine(strBuffer);
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsOpen()
    {
        return (m_swSaveCsvFile != null) ? true : false;
    }
}
//end class
