/*
 * Plain holder for one record: a port number, a time value and three integer axis values.
 */
using System.Drawing.Imaging;
using System.Windows.Forms;

using System.IO.Ports;
using DetectComPort;

internal class _Accell_Data
{
		public int iPortNo ;
		public int iTime ;
		public int iX ;
		public int iY ;
		public int iZ ;

	public _Accell_Data() : base()
	{
	}
}
