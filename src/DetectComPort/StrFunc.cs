/*
 * Measures and truncates strings by Shift_JIS byte count; StrLeftB keeps whole characters,
 * counting two bytes for each multibyte one.
 */
using System.Text;

namespace DetectComPort
{
	public class StrFunc
	{
		public static int StrLenB(string strBuf)
		{
			return Encoding.GetEncoding("Shift_JIS").GetByteCount(strBuf);
		}
		
		public static string StrLeftB(string strSrc, int nByte)
		{
			string strResult = "";
			for (int i = 0; i < strSrc.Length; i++)
			{
				string strChar = new string(strSrc[i], 1);
				if (nByte <= 0)
				{
					break;
				}
				if (Encoding.GetEncoding("Shift_JIS").GetByteCount(strChar) > 1)
				{
					if (nByte >= 2)
					{
						strResult += strChar;
					}
					else
					{
						// A two-byte character that would overrun by one byte becomes a space,
						// e.g. "aあ" with 2 bytes gives "a ".
						strResult += " ";
					}
					nByte -= 2;
				}
				else
				{
					strResult += strChar;
					nByte--;
				}
			}
			return strResult;
		}
	}
}
