/*
 * Holds sampling settings as plain fields; settingData saves and loads them under "[Sampling]" in
 * declaration order, with bMagCalCsvOut stored as "1" or "0".
 */
using System.Drawing.Imaging;
using System.Windows.Forms;

using System.IO.Ports;
using DetectComPort;

public class dataSampling
{
		public int iSamplingMode ;
		public int iSamplingTime ;
		public int iAverageCount ;
		public int iCommandMode ;
		public int iSamplingCount ;
		public int iSetCount ;
		public int iRepeatCount ;
		public int iDrawInterval ;
		public int iStartTimeMargin ;
		public bool bMagCalCsvOut ;
		public int iHenkakuArea ;
		public double dHenkaku ;

	public dataSampling() : base()
	{
	}
}
