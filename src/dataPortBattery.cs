/*
 * Holds one port's settings; settingData keeps seven of these and saves each under a "[Port No.n]"
 * header, with flags written as "1" or "0".
 */
using System.Drawing.Imaging;
using System.Windows.Forms;

using System.IO.Ports;
using DetectComPort;

public class dataPortBattery
{
		public bool bUsePort ;
		public string strPortNo ;
		public string strPortLabel ;
		public bool bSniff ;
		public string strCsvFileName ;
		public bool bOverWrite ;

	public dataPortBattery() : base()
	{
	}
}
