/*
 * Keeps the program's settings in public fields and saves them to a text file, one value per line,
 * named config in the application base directory. readAllSettingData parses that file by moving
 * one line index through the "[Port&Battery]" and "[Sampling]" sections. When the file is absent,
 * it assigns defaults, saves them through writeAllSettingData and returns false.
 * writeAllSettingData emits the fields in exactly the order the reader consumes them, so the two
 * methods must change together. The seven-slot port array built in the constructor is shared by
 * both methods and by the get and set accessors, which hand out or replace its elements directly.
 */
using System;

using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;

using System.IO;
using System.IO.Ports;
using DetectComPort;

	// ==================================================================================================
	// ========================================================================program setting parameters
	// ==================================================================================================
public class settingData : IDisposable
{
		/// <summary>
		/// Trigger settings, stored in the file's "[TRG_MODE]" block in this order; booleans here
		/// and throughout the file are written as "1" or "0", and on read only an exact "1" gives
		/// true.
		/// </summary>
		public bool m_flgTrgMode ;
		public int m_iTrgTimeHH ;
		public int m_iTrgTimeMM ;
		public int m_iTrgTimeSS ;
		public string m_strTrgX ;
		public string m_strTrgY ;
		public string m_strTrgZ ;
		public string m_strTrgGX ;
		public string m_strTrgGY ;
		public string m_strTrgGZ ;
		public string m_strTrgAD1 ;
		public string m_strTrgAD2 ;
		public string m_strTrgCmdSndPort ;
		public string m_strTrgBDaddress ;
		public string m_strTrgCmdRcvPort ;
		public string m_strTrgCmdLabel ;
		public bool m_flgTrgCmdSniff ;
		public string m_strTrgCmdCsvFileName ;
		public bool m_flgTrgCmdOverWrite ;
		/// <summary>
		/// Per-port settings; the constructor creates seven objects, and both the reader and the
		/// writer loop over slots 0 to 6, labelled "[Port No.1]" to "[Port No.7]" in the file.
		/// </summary>
		public dataPortBattery[] m_arrPortBattDat ;
		public string m_strFolderName ;
		public bool m_bWriteTimeFormat ;
		public bool m_flgMemModeUse ;
		public bool m_flgMemMode ;
		public bool m_flgMemAndBtSend ;
		public string m_strBatteryHigh ;
		public string m_strBatteryMid ;
		public string m_strBatteryLow ;
		public bool m_bBatteryCheck ;
		/// <summary>
		/// Display flags; only Accel, AX, AY, AZ, Gyro, GX, GY, GZ, AD, AD1 and AD2 are saved and
		/// loaded, so the four magnetometer flags keep whatever value they are given in memory.
		/// </summary>
		public bool m_flgDispAccel ;
		public bool m_flgDispAX ;
		public bool m_flgDispAY ;
		public bool m_flgDispAZ ;
		public bool m_flgDispGyro ;
		public bool m_flgDispGX ;
		public bool m_flgDispGY ;
		public bool m_flgDispGZ ;
		public bool m_flgDispMag ;
		public bool m_flgDispMX ;
		public bool m_flgDispMY ;
		public bool m_flgDispMZ ;
		public bool m_flgDispAD ;
		public bool m_flgDispAD1 ;
		public bool m_flgDispAD2 ;
		/// <summary>
		/// Time width and the three scale maxima are ints but are read back with Convert.ToInt16,
		/// so a saved value above 32767 or below -32768 makes the next load throw
		/// OverflowException.
		/// </summary>
		public int m_iTimeWidth ;
		public int m_iMAXMG ;
		public int m_iMAXDPS ;
		public int m_iMAXAD ;
		/// <summary>
		/// Trace colors as 32-bit ARGB values from Color.ToArgb; opaque colors are negative, for
		/// example Color.Blue is -16776961, so these are parsed with Convert.ToInt32.
		/// </summary>
		public int m_iColorAX ;
		public int m_iColorAY ;
		public int m_iColorAZ ;
		public int m_iColorGX ;
		public int m_iColorGY ;
		public int m_iColorGZ ;
		public int m_iColorMX ;
		public int m_iColorMY ;
		public int m_iColorMZ ;
		public dataSampling m_Sampling ;
		/// <summary>
		/// Set to 0 by the constructor and not stored in the settings file.
		/// </summary>
		public int m_iMemDataNo ;
		public string m_strMemCmdPort ;
		public string m_strMemCmdLabel ;
		public string m_strMemCmdCsvFileName ;
		public bool m_flgMemCmdOverWrite ;
		/// <summary>
		/// These three fields are neither read nor written by readAllSettingData or
		/// writeAllSettingData.
		/// </summary>
		public int m_iInitType ;
		public bool m_flgChangePort ;
		public bool m_flgRunning ;
		/// <summary>
		/// Saved on the line right after the trigger block; defaults to 3 when the file is created.
		/// </summary>
		public int m_iGsensorNo ;
	
		/// <summary>
		/// Full path of the settings file, fixed in the constructor as a file named config under
		/// the application base directory; reading, writing and deleting all use it.
		/// </summary>
		private string m_strSettingFilePath ;

	/// <summary>
	/// Every port slot and the sampling object must exist before readAllSettingData runs, because
	/// it assigns their fields directly and does no null checks.
	/// </summary>
	public settingData() : base()
	{
		this.m_strSettingFilePath = System.AppDomain.CurrentDomain.BaseDirectory + "\\"  + "config" ;
		m_arrPortBattDat = new dataPortBattery[7] ;
		int xIndex = 0 ;
		do
		{
			this.m_arrPortBattDat[xIndex] = new dataPortBattery() ;
			xIndex = xIndex + 1 ;
		} while( xIndex < 7 ) ;
		m_iMemDataNo = 0 ;
		m_Sampling = new dataSampling() ;
	}

	private void lt()
	{
	}

	/// <summary>
	/// Puts the caller's object itself, not a copy, into slot iIndex (0 to 6, otherwise
	/// IndexOutOfRangeException) and overwrites the folder, time-format and battery fields in the
	/// same call; nothing is saved until writeAllSettingData runs.
	/// </summary>
	public void setDataPortBattery(int iIndex, dataPortBattery dat, string strFolderName,
	                               bool bWriteTimeFormat, string strBatHigh, string strBatMid, string strBatLow, bool bCheckBAT)
	{
		m_arrPortBattDat[iIndex] = dat ;
		m_strFolderName = strFolderName ;
		m_bWriteTimeFormat = bWriteTimeFormat ;
		m_strBatteryHigh = strBatHigh ;
		m_strBatteryMid = strBatMid ;
		m_strBatteryLow = strBatLow ;
		m_bBatteryCheck = bCheckBAT ;
	}

	/// <summary>
	/// Swaps only the object in slot iIndex; the shared folder and battery fields are left as they
	/// are.
	/// </summary>
	public void setDataPortBattery(int iIndex, dataPortBattery dat)
	{
		m_arrPortBattDat[iIndex] = dat ;
	}

	/// <summary>
	/// Returns a reference to the array slot, so a caller can change the object's fields or assign
	/// a different object into the slot directly.
	/// </summary>
	public ref dataPortBattery getDataPortBattery(int iIndex)
	{
		return ref this.m_arrPortBattDat[iIndex] ;
	}
	
	/// <summary>
	/// Returns true when the file existed and was parsed, and false when it was missing and
	/// defaults were set and saved. A malformed line makes Convert throw FormatException or
	/// OverflowException, and a truncated file makes the list indexer throw
	/// ArgumentOutOfRangeException; neither is caught here.
	/// </summary>
	public bool readAllSettingData()
	{
		int xIndex ;
		int iPort ;
		int i ;
		List<string> fileLines=new List<string>() ;
		if(File.Exists(this.m_strSettingFilePath))
		{
			StreamReader sr = new StreamReader(m_strSettingFilePath);
			// The whole file is buffered into fileLines first so the parser below can move its
			// index freely; ReadLine strips the line terminators.
			if(!sr.EndOfStream)
			{
				do
				{
				fileLines.Add(sr.ReadLine());
				} while(!sr.EndOfStream);
			}
			xIndex = 0 ; // port settings
			// An existing but empty file skips parsing and still returns true, leaving every field
			// at its constructor value.
			if(0 < fileLines.Count)
			{
			// Scans one line per pass; the first line the writer emits is the file path, which
			// matches neither header and is skipped by the increment at the end of the loop.
			do
			{
			if(fileLines[xIndex].Equals("[Port&Battery]"))
			{
			xIndex = xIndex + 1 ; //
			
							// The line after "[Port&Battery]" is always consumed: when it is not
							// "[TRG_MODE]", the trigger fields keep their old values and the
							// increment below moves past it, so the next line is still taken as
							// the G-sensor number.
							if(fileLines[xIndex].Equals("[TRG_MODE]"))
							{
							xIndex=xIndex+1 ; //
							if(fileLines[xIndex].Equals("1"))
							{
								this.m_flgTrgMode=true ;
							}
							else
							{
								this.m_flgTrgMode=false ;
							}
							xIndex=xIndex+1 ; // 
							// Hour, minute and second must be decimal text within Int16 range; an
							// empty line throws FormatException.
							this.m_iTrgTimeHH=Convert.ToInt16(fileLines[xIndex]) ;
							xIndex=xIndex+1 ; // 
							this.m_iTrgTimeMM=Convert.ToInt16(fileLines[xIndex]) ;
							xIndex=xIndex+1 ; // 
							this.m_iTrgTimeSS=Convert.ToInt16(fileLines[xIndex]) ;
							xIndex=xIndex+1 ; // 
							// Trigger strings are kept exactly as read, with no validation.
							this.m_strTrgX=fileLines[xIndex] ;
							xIndex=xIndex+1 ; // 
							this.m_strTrgY=fileLines[xIndex] ;
							xIndex=xIndex+1 ; // 
							this.m_strTrgZ=fileLines[xIndex] ;
							xIndex=xIndex+1 ; // 
							this.m_strTrgGX=fileLines[xIndex] ;
							xIndex=xIndex+1 ; // 
							this.m_strTrgGY=fileLines[xIndex] ;
							xIndex=xIndex+1 ; // 
							this.m_strTrgGZ=fileLines[xIndex] ;
							xIndex=xIndex+1 ; // 
							this.m_strTrgCmdSndPort=fileLines[xIndex] ;
							xIndex=xIndex+1 ; //
							this.m_strTrgBDaddress=fileLines[xIndex] ;
							xIndex=xIndex+1 ; //
							this.m_strTrgCmdRcvPort=fileLines[xIndex] ;
							xIndex=xIndex+1 ; // LABEL
							this.m_strTrgCmdLabel=fileLines[xIndex] ;
							xIndex=xIndex+1 ; // 
							if(fileLines[xIndex].Equals("1"))
							{
								this.m_flgTrgCmdSniff=true ;
							}
							else
							{
								this.m_flgTrgCmdSniff=false ;
							}
							xIndex=xIndex+1 ; // 
							this.m_strTrgCmdCsvFileName=fileLines[xIndex] ;
							xIndex=xIndex+1 ; // 
							if(fileLines[xIndex].Equals("1"))
							{
								this.m_flgTrgCmdOverWrite=true ;
							}
							else
							{
								this.m_flgTrgCmdOverWrite=false ;
							}
							}
							// Moves from the last trigger line, or from the line after the section
							// header, to the G-sensor number.
							xIndex=xIndex+1 ;
							this.m_iGsensorNo=Convert.ToInt16(fileLines[xIndex]) ;
							// iPortNo builds the expected header, "[Port No.1]" through "[Port
							// No.7]"; iPort is the array slot, one less.
							int iPortNo=1 ;
							iPort=0 ;
							// Each pass advances one line and expects the matching header; on a
							// match the next six lines fill the slot. On a mismatch the slot keeps
							// its current values and only that one line is used up, so the next
							// header check starts one line later.
							do
							{
								string sn ;
								i=iPortNo ;
								iPortNo=iPortNo+1 ; // count up
								sn=string.Format("[Port No.{0}]" , i) ;
								xIndex=xIndex+1 ; // cmdrcv port 1
								if(fileLines[xIndex].Equals(sn))
								{
								xIndex=xIndex+1 ; // use usb port
								// Any value other than exactly "1" leaves the port unused.
								if(fileLines[xIndex].Equals("1"))
								{
									this.m_arrPortBattDat[iPort].bUsePort=true ;
								}
								else
								{
									this.m_arrPortBattDat[iPort].bUsePort=false ;
								}
								xIndex=xIndex+1 ; // Port No
								this.m_arrPortBattDat[iPort].strPortNo=fileLines[xIndex] ;
								xIndex=xIndex+1 ; // Port Label
								this.m_arrPortBattDat[iPort].strPortLabel=fileLines[xIndex] ;
								xIndex=xIndex+1 ; // printBD
								if(fileLines[xIndex].Equals("1"))
								{
									this.m_arrPortBattDat[iPort].bSniff=true ;
								}
								else
								{
									this.m_arrPortBattDat[iPort].bSniff=false ;
								}
								xIndex=xIndex+1 ; // csv file name
								this.m_arrPortBattDat[iPort].strCsvFileName=fileLines[xIndex] ;
								xIndex=xIndex+1 ; // over write.
								if(fileLines[xIndex].Equals("1"))
								{
									this.m_arrPortBattDat[iPort].bOverWrite=true ;
								}
								else
								{
									this.m_arrPortBattDat[iPort].bOverWrite=false ;
								}
								}
								iPort=iPort+1 ;
							} while(iPort < 7) ;
							// From here the reader must follow writeAllSettingData line for line:
							// folder, time-format flag, three memory-mode flags, three battery
							// thresholds and the check flag, eleven display flags, four scale
							// limits, nine colors, then the memory-command fields.
							xIndex=xIndex+1 ; 
							this.m_strFolderName=fileLines[xIndex] ;
							xIndex=xIndex+1 ; 
							if(fileLines[xIndex].Equals("1"))
							{
								this.m_bWriteTimeFormat=true ;
							}
							else
							{
								this.m_bWriteTimeFormat=false ;
							}
							xIndex=xIndex+1 ; // mode usage
							if(fileLines[xIndex].Equals("1"))
							{
								this.m_flgMemModeUse=true ;
							}
							else
							{
								this.m_flgMemModeUse=false ;
							}
							xIndex=xIndex+1 ; // memory mode
							if(fileLines[xIndex].Equals("1"))
							{
								this.m_flgMemMode=true ;
							}
							else
							{
								this.m_flgMemMode=false ;
							}
							xIndex=xIndex+1 ; // direct send
							if(fileLines[xIndex].Equals("1"))
							{
								this.m_flgMemAndBtSend=true ;
							}
							else
							{
								this.m_flgMemAndBtSend=false ;
							}
							// Battery thresholds are kept as text; nothing here checks that they
							// parse as numbers or that high exceeds low.
							xIndex=xIndex+1 ; // high
							this.m_strBatteryHigh=fileLines[xIndex] ;
							xIndex=xIndex+1 ; // mid
							this.m_strBatteryMid=fileLines[xIndex] ;
							xIndex=xIndex+1 ; // low
							this.m_strBatteryLow=fileLines[xIndex] ;
							xIndex=xIndex+1 ; // usage
							if(fileLines[xIndex].Equals("1"))
							{
								this.m_bBatteryCheck=true ;
							}
							else
							{
								this.m_bBatteryCheck=false ;
							}
							xIndex=xIndex+1 ; // disp acceleration
							if(fileLines[xIndex].Equals("1"))
							{
								this.m_flgDispAccel=true ;
							}
							else
							{
								this.m_flgDispAccel=false ;
							}
							xIndex=xIndex+1 ; // disp x
							if(fileLines[xIndex].Equals("1"))
							{
								this.m_flgDispAX=true ;
							}
							else
							{
								this.m_flgDispAX=false ;
							}
							xIndex=xIndex+1 ; // disp y
							if(fileLines[xIndex].Equals("1"))
							{
								this.m_flgDispAY=true ;
							}
							else
							{
								this.m_flgDispAY=false ;
							}
							xIndex=xIndex+1 ; // disp z
							if(fileLines[xIndex].Equals("1"))
							{
								this.m_flgDispAZ=true ;
							}
							else
							{
								this.m_flgDispAZ=false ;
							}
							xIndex=xIndex+1 ; // gyro display
							if(fileLines[xIndex].Equals("1"))
							{
								this.m_flgDispGyro=true ;
							}
							else
							{
								this.m_flgDispGyro=false ;
							}
							xIndex=xIndex+1 ; // gyro x
							if(fileLines[xIndex].Equals("1"))
							{
								this.m_flgDispGX=true ;
							}
							else
							{
								this.m_flgDispGX=false ;
							}
							xIndex=xIndex+1 ; // gyro y
							if(fileLines[xIndex].Equals("1"))
							{
								this.m_flgDispGY=true ;
							}
							else
							{
								this.m_flgDispGY=false ;
							}
							xIndex=xIndex+1 ; // gyro Z
							if(fileLines[xIndex].Equals("1"))
							{
								this.m_flgDispGZ=true ;
							}
							else
							{
								this.m_flgDispGZ=false ;
							}
							xIndex=xIndex+1 ; // disp AD
							if(fileLines[xIndex].Equals("1"))
							{
								this.m_flgDispAD=true ;
							}
							else
							{
								this.m_flgDispAD=false ;
							}
							xIndex=xIndex+1 ; // ad1
							if(fileLines[xIndex].Equals("1"))
							{
								this.m_flgDispAD1=true ;
							}
							else
							{
								this.m_flgDispAD1=false ;
							}
							xIndex=xIndex+1 ; // ad2
							if(fileLines[xIndex].Equals("1"))
							{
								this.m_flgDispAD2=true ;
							}
							else
							{
								this.m_flgDispAD2=false ;
							}
							xIndex=xIndex+1 ; // Timewidth sec
							// These four are read with ToInt16 into int fields, so each saved
							// value has to fit -32768..32767; the defaults 10, 5000, 500 and 1024
							// do.
							this.m_iTimeWidth=Convert.ToInt16(fileLines[xIndex]) ;
							xIndex=xIndex+1 ; // mG
							this.m_iMAXMG=Convert.ToInt16(fileLines[xIndex]) ;
							xIndex=xIndex+1 ; // dps
							this.m_iMAXDPS=Convert.ToInt16(fileLines[xIndex]) ;
							xIndex=xIndex+1 ; // mV
							this.m_iMAXAD=Convert.ToInt16(fileLines[xIndex]) ;
							xIndex=xIndex+1 ; // ax color
							// Colors use ToInt32 because an opaque ARGB value such as
							// Color.Red.ToArgb(), which is -65536, lies outside Int16 range.
							this.m_iColorAX=Convert.ToInt32(fileLines[xIndex]) ;
							xIndex=xIndex+1 ; // ay color
							this.m_iColorAY=Convert.ToInt32(fileLines[xIndex]) ;
							xIndex=xIndex+1 ; // az color
							this.m_iColorAZ=Convert.ToInt32(fileLines[xIndex]) ;
							xIndex=xIndex+1 ; // gx color
							this.m_iColorGX=Convert.ToInt32(fileLines[xIndex]) ;
							xIndex=xIndex+1 ; // gy color
							this.m_iColorGY=Convert.ToInt32(fileLines[xIndex]) ;
							xIndex=xIndex+1 ; // gz color
							this.m_iColorGZ=Convert.ToInt32(fileLines[xIndex]) ;
							xIndex=xIndex+1 ; // mx color
							this.m_iColorMX=Convert.ToInt32(fileLines[xIndex]) ;
							xIndex=xIndex+1 ; // my color
							this.m_iColorMY=Convert.ToInt32(fileLines[xIndex]) ;
							xIndex=xIndex+1 ; // mz color
							this.m_iColorMZ=Convert.ToInt32(fileLines[xIndex]) ;
							xIndex=xIndex+1 ; // port 
							// The memory-command port, label, CSV name and overwrite flag are the
							// last four lines of the section.
							this.m_strMemCmdPort=fileLines[xIndex] ;
							xIndex=xIndex+1 ; //
							this.m_strMemCmdLabel=fileLines[xIndex] ;
							xIndex=xIndex+1 ; //
							this.m_strMemCmdCsvFileName=fileLines[xIndex] ;
							xIndex=xIndex+1 ; // 
							if(fileLines[xIndex].Equals("1"))
							{
								this.m_flgMemCmdOverWrite=true ;
							}
							else
							{
								this.m_flgMemCmdOverWrite=false ;
							}
			} // endof if(fileLines[xIndex].Equals("[Port&Battery]"))
			
			// Checked on the same pass, but right after a port section the index sits on that
			// section's final line, so the sampling header is normally matched on the following
			// pass.
			if(fileLines[xIndex].Equals("[Sampling]"))
			{
				++xIndex;
				// Twelve sampling lines follow in dataSampling's declaration order; the integers
				// all use Convert.ToInt32.
				this.m_Sampling.iSamplingMode=Convert.ToInt32(fileLines[xIndex]) ;
				++xIndex;
				this.m_Sampling.iSamplingTime =Convert.ToInt32(fileLines[xIndex]) ;
				++xIndex;
				this.m_Sampling.iAverageCount =Convert.ToInt32(fileLines[xIndex]) ;
				++xIndex;
				this.m_Sampling.iCommandMode=Convert.ToInt32(fileLines[xIndex]) ;
				++xIndex;
				this.m_Sampling.iSamplingCount=Convert.ToInt32(fileLines[xIndex]) ;
				++xIndex;
				this.m_Sampling.iSetCount=Convert.ToInt32(fileLines[xIndex]) ;
				++xIndex;
				this.m_Sampling.iRepeatCount=Convert.ToInt32(fileLines[xIndex]) ;
				++xIndex;
				this.m_Sampling.iDrawInterval=Convert.ToInt32(fileLines[xIndex]) ;
				++xIndex;
				this.m_Sampling.iStartTimeMargin=Convert.ToInt32(fileLines[xIndex]) ;
				++xIndex;
				if(fileLines[xIndex].Equals("1"))
				{
					this.m_Sampling.bMagCalCsvOut=true ;
				}
				else
				{
					this.m_Sampling.bMagCalCsvOut=false ;
				}
				++xIndex ;
				this.m_Sampling.iHenkakuArea=Convert.ToInt32(fileLines[xIndex]) ;
				++xIndex ;
				// Parsed with the current culture, as is the ToString used when saving, so the
				// value round-trips as long as the machine's culture stays the same.
				this.m_Sampling.dHenkaku=Convert.ToDouble(fileLines[xIndex]) ;
			}
			// Shared increment for every pass: it moves past an unrecognised line or past the last
			// line that a section block consumed.
			++xIndex;

			} while( xIndex < fileLines.Count ) ;
			}// is count check.
			// Closed only on this success path, before returning true.
			sr.Close() ;
			return true ;
		}
		// create setting data.
			this.m_flgTrgMode=false ;
						// Reached only when the settings file does not exist: every stored field
						// gets a default, then the result is saved so the next call reads a file.
						this.m_iTrgTimeHH=23 ; //
						this.m_iTrgTimeMM=59 ; // 
						this.m_iTrgTimeSS=59	; // 
						this.m_strTrgX="n" ; // 
						this.m_strTrgY="n" ; // 
						this.m_strTrgZ="n" ; // 
						this.m_strTrgGX="n" ; // 
						this.m_strTrgGY="n" ; // 
						this.m_strTrgGZ="n" ;
						this.m_strTrgCmdSndPort="" ;
						this.m_strTrgBDaddress="" ;
						this.m_strTrgCmdRcvPort="" ;
						this.m_strTrgCmdLabel="" ;
						this.m_flgTrgCmdSniff=false ;
						this.m_strTrgCmdCsvFileName="" ;
						this.m_flgTrgCmdOverWrite=false ;
						this.m_iGsensorNo=3 ;
						
			// The seven port objects already in the array are reset in place rather than replaced,
			// so references that callers already hold see the defaults.
			iPort=0 ;
			do
			{
				this.m_arrPortBattDat[iPort].bUsePort=false ;
				this.m_arrPortBattDat[iPort].strPortNo="" ;
				this.m_arrPortBattDat[iPort].strPortLabel="" ;
				this.m_arrPortBattDat[iPort].bSniff=false ;
				this.m_arrPortBattDat[iPort].strCsvFileName="" ;
				this.m_arrPortBattDat[iPort].bOverWrite=false ;
				iPort=iPort+1 ;
			} while(iPort < 7) ;
			this.m_strFolderName="c:\\" ;
			this.m_bWriteTimeFormat=false ;
			this.m_flgMemModeUse=false ;
			this.m_flgMemMode=false ;
			this.m_flgMemAndBtSend=false ;
			this.m_strBatteryHigh="3.9" ;
			this.m_strBatteryMid="3.5" ;
			this.m_strBatteryLow="3.25" ;
			this.m_bBatteryCheck=false ;
			this.m_flgDispAccel=true ;
			this.m_flgDispAX=true ;
			this.m_flgDispAY=true ;
			this.m_flgDispAZ=true ;
			this.m_flgDispGyro=true ;
			this.m_flgDispGX=true ;
			this.m_flgDispGY=true ;
			this.m_flgDispGZ=true ;
			this.m_flgDispAD=true ;
			this.m_flgDispAD1=true ;
			this.m_flgDispAD2=true ;
			this.m_iTimeWidth=10 ; // Timewidth sec
			this.m_iMAXMG=5000 ;// mG
			this.m_iMAXDPS=500 ; // dps
			this.m_iMAXAD=1024 ;// mV
			// Colors are stored as ARGB integers so writeAllSettingData can save them as plain
			// decimal numbers.
			this.m_iColorAX=Color.Blue.ToArgb() ; // ax color
			this.m_iColorAY=Color.Red.ToArgb() ; // ay color
			this.m_iColorAZ=Color.Lime.ToArgb() ; // az color
			this.m_iColorGX=Color.Aqua.ToArgb() ; // gx color
			this.m_iColorGY=Color.Fuchsia.ToArgb() ; // gy color
			this.m_iColorGZ=Color.Lime.ToArgb() ; // gz color
			// Fully opaque, with red and green at 128 and blue at 255.
			this.m_iColorMX=Color.FromArgb(255, 128, 128, 255).ToArgb() ; // mx color
			this.m_iColorMY=Color.Maroon.ToArgb() ; // my color
			this.m_iColorMZ=Color.DimGray.ToArgb() ; // mz color
			this.m_strMemCmdPort="" ; // port 
			this.m_strMemCmdLabel="" ; // Label
			this.m_strMemCmdCsvFileName="" ; // csv file name
			this.m_flgMemCmdOverWrite=true ; // file over write
			
			this.m_Sampling.iSamplingMode=1 ; // SampMode
			this.m_Sampling.iSamplingTime=20 ; //sampTime
			this.m_Sampling.iAverageCount=1 ; //AveCount
			this.m_Sampling.iCommandMode=0 ; // CmdSend
			this.m_Sampling.iSamplingCount=10 ; // CmdTime
			this.m_Sampling.iSetCount=15 ; //SetCount
			this.m_Sampling.iRepeatCount=1000 ; // RepeatCount
			this.m_Sampling.iDrawInterval=100	; // DrawInterval
			this.m_Sampling.iStartTimeMargin=3 ; // MargStart
			this.m_Sampling.bMagCalCsvOut=false ; // MagCSV
			this.m_Sampling.iHenkakuArea=0 ; //area
			this.m_Sampling.dHenkaku=7.0 ; // hen
			// If saving fails, writeAllSettingData reports it in a message box and this method
			// still returns false.
			writeAllSettingData() ; // write out setting data 
		// False tells the caller that defaults were created rather than loaded.
		return false ;
	}
	
	/// <summary>
	/// Rewrites the whole file from the current fields, because StreamWriter opened on a path
	/// truncates any existing file. Any exception, such as an inaccessible directory, is shown in a
	/// message box and not rethrown, so callers cannot tell success from failure.
	/// </summary>
	public void writeAllSettingData()
	{
		try
		{
			StreamWriter uSw = new StreamWriter(this.m_strSettingFilePath);
			// The first line is the file's own path; readAllSettingData skips it because it
			// matches no section header.
			uSw.WriteLine(this.m_strSettingFilePath) ;
			// The constructor makes the array seven long, so this block is written on every call.
			if(0<this.m_arrPortBattDat.Length)
			{
				int iPort ;
				int i ;
				string uStr ;
				uSw.WriteLine("[Port&Battery]") ;
				// The trigger header is always written, so files produced here always take the
				// reader's trigger branch.
				uSw.WriteLine("[TRG_MODE]") ;
				if(this.m_flgTrgMode)
				{
					uSw.WriteLine("1") ;
				}
				else
				{
					uSw.WriteLine("0") ;
				}
				uSw.WriteLine(this.m_iTrgTimeHH.ToString()) ; //
				uSw.WriteLine(this.m_iTrgTimeMM.ToString()) ; // 
				uSw.WriteLine(this.m_iTrgTimeSS.ToString()) ; // 
				// Strings are written verbatim; a null field becomes an empty line, and a value
				// holding a line break would split into two lines and shift every later field on
				// the next read.
				uSw.WriteLine(this.m_strTrgX) ; // 
				uSw.WriteLine(this.m_strTrgY) ; // 
				uSw.WriteLine(this.m_strTrgZ) ; // 
				uSw.WriteLine(this.m_strTrgGX) ; // 
				uSw.WriteLine(this.m_strTrgGY) ; // 
				uSw.WriteLine(this.m_strTrgGZ) ; // 
				uSw.WriteLine(this.m_strTrgCmdSndPort) ; // 
				uSw.WriteLine(this.m_strTrgBDaddress) ; // 
				uSw.WriteLine(this.m_strTrgCmdRcvPort) ; // 
				uSw.WriteLine(this.m_strTrgCmdLabel) ; // 
				if(this.m_flgTrgCmdSniff)
				{
					uSw.WriteLine("1") ;
				}
				else
				{
					uSw.WriteLine("0") ;
				}
				uSw.WriteLine(this.m_strTrgCmdCsvFileName) ; // 
				if(this.m_flgTrgCmdOverWrite)
				{
					uSw.WriteLine("1") ;
				}
				else
				{
					uSw.WriteLine("0") ;
				}
				uSw.WriteLine(this.m_iGsensorNo.ToString()) ; //
				// Writes headers "[Port No.1]" to "[Port No.7]", the exact strings the reader
				// compares against, each followed by six lines.
				iPort=0 ;
				do
				{
					i=iPort+1 ;
					uStr=string.Format("[Port No.{0}]" , i) ;
					uSw.WriteLine(uStr) ; // port No.1 or No.2 ...
					if(this.m_arrPortBattDat[iPort].bUsePort )
					{
						uSw.WriteLine("1") ;
					}
					else
					{
						uSw.WriteLine("0") ;
					}
					uSw.WriteLine(this.m_arrPortBattDat[iPort].strPortNo) ; // Port No.
					uSw.WriteLine(this.m_arrPortBattDat[iPort].strPortLabel) ; // Port Label
						if(this.m_arrPortBattDat[iPort].bSniff)
						{
							uSw.WriteLine("1") ;
						}
						else
						{
							uSw.WriteLine("0") ;
						}
					uSw.WriteLine(this.m_arrPortBattDat[iPort].strCsvFileName ) ; // csv file name
					if(this.m_arrPortBattDat[iPort].bOverWrite )
					{
						uSw.WriteLine("1") ;
					}
					else
					{
						uSw.WriteLine("0") ;
					}
					// i is already iPort plus one, so this advances to the next port.
					iPort=i ;
				} while(iPort < 7) ;
				// The rest of the section must stay in the order the reader consumes it; adding or
				// moving a line here needs the same change there.
				uSw.WriteLine(this.m_strFolderName) ; // path to data storage
				if(this.m_bWriteTimeFormat)
				{
  					uSw.WriteLine("1") ; 
				}
				else
				{
					uSw.WriteLine("0") ;
				}
				if(this.m_flgMemModeUse) // 
				{
  					uSw.WriteLine("1") ; 
				}
				else
				{
					uSw.WriteLine("0") ;
				}
				if(this.m_flgMemMode)
				{
  					uSw.WriteLine("1") ; 
				}
				else
				{
					uSw.WriteLine("0") ;
				}
				if(this.m_flgMemAndBtSend)
				{
  					uSw.WriteLine("1") ; 
				}
				else
				{
					uSw.WriteLine("0") ;
				}
				uSw.WriteLine(this.m_strBatteryHigh) ; // 
				uSw.WriteLine(this.m_strBatteryMid) ; // 
				uSw.WriteLine(this.m_strBatteryLow) ; // 
				if( this.m_bBatteryCheck )
				{
					uSw.WriteLine("1") ; 
				}
				else
				{
					uSw.WriteLine("0") ; // battery check usage
				}
				if( this.m_flgDispAccel )
				{
					uSw.WriteLine("1") ; 
				}
				else
				{
					uSw.WriteLine("0") ;
				}
				if( this.m_flgDispAX )
				{
					uSw.WriteLine("1") ; 
				}
				else
				{
					uSw.WriteLine("0") ;
				}
				if( this.m_flgDispAY )
				{
					uSw.WriteLine("1") ; 
				}
				else
				{
					uSw.WriteLine("0") ;
				}
				if( this.m_flgDispAZ )
				{
					uSw.WriteLine("1") ; 
				}
				else
				{
					uSw.WriteLine("0") ;
				}
				if( this.m_flgDispGyro )
				{
					uSw.WriteLine("1") ; 
				}
				else
				{
					uSw.WriteLine("0") ;
				}
				if( this.m_flgDispGX )
				{
					uSw.WriteLine("1") ; 
				}
				else
				{
					uSw.WriteLine("0") ;
				}
				if( this.m_flgDispGY )
				{
					uSw.WriteLine("1") ; 
				}
				else
				{
					uSw.WriteLine("0") ;
				}
				if( this.m_flgDispGZ )
				{
					uSw.WriteLine("1") ; 
				}
				else
				{
					uSw.WriteLine("0") ;
				}
				if( this.m_flgDispAD )
				{
					uSw.WriteLine("1") ; 
				}
				else
				{
					uSw.WriteLine("0") ; // Display Analog Acceleration
				}
				if( this.m_flgDispAD1 )
				{
					uSw.WriteLine("1") ; 
				}
				else
				{
					uSw.WriteLine("0") ;
				}
				if( this.m_flgDispAD2 )
				{
					uSw.WriteLine("1") ; 
				}
				else
				{
					uSw.WriteLine("0") ;
				}
				// Written as decimal integers; color values are usually negative, for example
				// Color.Lime.ToArgb() is written as -16711936.
				uSw.WriteLine(this.m_iTimeWidth.ToString()) ; // Timewidth sec
				uSw.WriteLine(this.m_iMAXMG.ToString()) ; // mG
				uSw.WriteLine(this.m_iMAXDPS.ToString()) ; // dps
				uSw.WriteLine(this.m_iMAXAD.ToString()) ; // mV
				uSw.WriteLine(this.m_iColorAX.ToString()) ; // ax color
				uSw.WriteLine(this.m_iColorAY.ToString()) ; // ay color
				uSw.WriteLine(this.m_iColorAZ.ToString()) ; // az color
				uSw.WriteLine(this.m_iColorGX.ToString()) ; // gx color
				uSw.WriteLine(this.m_iColorGY.ToString()) ; // gy color
				uSw.WriteLine(this.m_iColorGZ.ToString()) ; // gz color
				uSw.WriteLine(this.m_iColorMX.ToString()) ; // mx color
				uSw.WriteLine(this.m_iColorMY.ToString()) ; // my color
				uSw.WriteLine(this.m_iColorMZ.ToString()) ; // mz color
				uSw.WriteLine(this.m_strMemCmdPort) ; // port 
				uSw.WriteLine(this.m_strMemCmdLabel) ; // Label
				uSw.WriteLine(this.m_strMemCmdCsvFileName) ; // csv file name
				if(this.m_flgMemCmdOverWrite)
				{
					uSw.WriteLine("1") ; // file over write
				}
				else
				{
					uSw.WriteLine("0") ;
				}
			}

			// The sampling section is written outside the port-array check and always comes last.
			uSw.WriteLine("[Sampling]") ;
			uSw.WriteLine(this.m_Sampling.iSamplingMode.ToString()) ; // SampMode
			uSw.WriteLine(this.m_Sampling.iSamplingTime.ToString()) ; //sampTime
			uSw.WriteLine(this.m_Sampling.iAverageCount.ToString()) ; //AveCount
			uSw.WriteLine(this.m_Sampling.iCommandMode.ToString()) ; // CmdSend
			uSw.WriteLine(this.m_Sampling.iSamplingCount.ToString()) ; // CmdTime
			uSw.WriteLine(this.m_Sampling.iSetCount.ToString()) ; //SetCount
			uSw.WriteLine(this.m_Sampling.iRepeatCount.ToString()) ; // RepeatCount
			uSw.WriteLine(this.m_Sampling.iDrawInterval.ToString()) ; // DrawInterval
			uSw.WriteLine(this.m_Sampling.iStartTimeMargin.ToString()) ; // StartTimeMargin
			if(this.m_Sampling.bMagCalCsvOut) // MagCSV
			{
				uSw.WriteLine("1") ;
			}
			else
			{
				uSw.WriteLine("0") ;
			}
			uSw.WriteLine(this.m_Sampling.iHenkakuArea.ToString()) ; // area
			uSw.WriteLine(this.m_Sampling.dHenkaku.ToString()) ; // hen
			
			// Close flushes buffered text to the file; until it runs, the file on disk may be
			// incomplete.
			uSw.Close() ;
		}
		catch(Exception ex)
		{
			MessageBox.Show(ex.Message) ;
		}
	}
	
	/// <summary>
	/// Compares with string.Equals, an exact ordinal and case-sensitive match, so a null argument
	/// returns false. On a match the current settings are saved before returning true; otherwise
	/// nothing is written.
	/// </summary>
	public bool checkPassword(string strPw)
	{
		if(string.Equals("<SETTINGS_PASSWORD>" , strPw))
		{
			writeAllSettingData() ;
			return true ;
		}
		return false ;
	}

	/// <summary>
	/// File.Delete does not throw when the file is missing, so that case returns true. Other
	/// failures are logged to the debug output and return false. After a successful delete, the
	/// next readAllSettingData finds no file and recreates the defaults.
	/// </summary>
	public bool DeleteSettingDataFile()
	{
		try
		{
			File.Delete(m_strSettingFilePath);
		}
		catch(Exception ex)
		{
			Debug.WriteLine("delete file failed: " + ex.ToString());
			
			return false;
		}
		return true;
	}
	
		/// <summary>
		/// Holds no resources, so there is nothing to release here.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
		}
	
		/// <summary>
		/// Standard dispose pattern: calls the virtual overload, then tells the garbage collector
		/// not to run a finalizer for this object.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
} // end of class.
