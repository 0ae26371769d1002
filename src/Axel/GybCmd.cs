/*
 * Builds text commands for a device (gyb, txtrg, sniff, stop and the mem family) and parses its
 * replies, which arrive as text lines through RespLine and as raw bytes through RespBin. A Set
 * method prepares a command: it stamps the send time, marks the result pending with -1 and stores
 * the text. Other methods send through raise_OnWriteCmd at once. GetRetCmd then polls m_CommandRsp
 * until a parser stores OK or NG, or until five seconds pass. Fourteen-byte binary records are
 * decoded into m_rspBinDat and, once a CSV file is open, written out. memlr text lines fill eight
 * slots of m_rspMemlrDat.
 */
using System;
using System.Collections.Generic;

namespace Axel
{
    public partial class GybCmd : global::CmdResp
    {

        /// <summary>
        /// Result of the latest prepared command: iResult is -1 while pending and becomes a RETRES
        /// value when RespLine or RespBin sees OK or NG. dtSendDt is the start of the five-second
        /// timeout in GetRetCmd.
        /// </summary>
        public class _command_resp{
            public string strCmdName;
            public DateTime dtSendDt; // 送信日時
            public Int16 iResult;
        };

        /// <summary>
        /// Bytes stay here between RespBin calls until a full record, a battery frame, or an OK or
        /// NG frame can be taken off the front.
        /// </summary>
        protected List<byte>    m_RxBin;	// 受信したデータ(バイナリ)
        protected String        m_strCmd;  // 保存したcommand
        protected bool          m_bSnoop;   // GYBを探しているか (行をまたがって数回RespXここに来る可能性があるため)
        protected float         m_fVolt;    // 電池の電圧
        protected dataReceiveGybCmd m_rspBinDat; // gyb コマンドで返ってきた値を保存
        protected bool          m_flgWrite; // csv 出力しているかどうか
        protected MyFileAccess  m_fileAccess;   // csv 出力
        protected bool          m_flgWriteTimeFormat;

        protected readonly _command_resp m_CommandRsp; // 制御コマンドの実行より返ってきた情報

        protected dataReceiveMemlrCmd   m_rspMemlrDat; // memlr コマンドで返ってきた値を保存
        /// <summary>
        /// 0 when no memlr entry header is pending; 1 to 8 after a "mem entry N" line, so the next
        /// data line is stored in slot N-1 and the value drops back to 0.
        /// </summary>
        protected int           m_flgMemlrNo;

        protected List<String>      m_lstMemList;  // memory mode で、memlr で取得した値。

        public GybCmd()
        {
            m_RxBin = new List<byte>();
            m_rspBinDat = new dataReceiveGybCmd();
            m_rspBinDat.init();
            m_fileAccess = new MyFileAccess();
            m_CommandRsp = new _command_resp();
            m_rspMemlrDat = new dataReceiveMemlrCmd();
        }

		protected String GetGybCmd(bool bAbsolute, 	UInt32 nStartTime, Int32 nSampling, Int32 nCount, Int32 nTimes ) {
			String prefix, ret;

			if (bAbsolute == true) {
				prefix = "";
			} else {
				prefix = "+";
			}

			// The start time is zero-padded to nine digits, e.g. relative, 1500, 10, 100, 1 gives
			// "gyb +000001500 10 100 1".
			ret = "gyb " + prefix + nStartTime.ToString("000000000") + " " + nSampling.ToString() + " " + nCount.ToString() + " " + nTimes.ToString();

			return ret;
		}

		protected String GetTrgCmd(String BDadd, bool bAbsolute, 	String nStartTime, String nTrgGX, String nTrgGY, String nTrgGZ ) {
			String prefix, ret;
			String spc;
			
			spc = " ";

            if (bAbsolute == true) {
                prefix = "";
            } else {
                prefix = "+";
            }
            // Gives "txtrg <addr> [+]<start> n n n <gx> <gy> <gz>", with three fixed n fields
            // before the three trigger values; the strings are inserted as given.
            ret = "txtrg " + BDadd + spc + prefix + nStartTime + spc + "n" + spc + "n" + spc + "n" + spc + nTrgGX + spc + nTrgGY + spc + nTrgGZ;
			return ret;
		}

		protected String GetSniffCmd(bool bAbsolute, bool flgOff) {
			if (flgOff == true) {
				// Unlike the other builders, the sniff strings carry their own CRLF ending.
				return "sniff off\r\n";
			} else {
				return "sniff 5\r\n";
			}
		}

		protected String GetMemCmd(bool bAbsolute, int iMode) {
			return "mem" + " " + iMode.ToString();
		}

		protected String GetMemlrCmd(bool bAbsolute) {
			return "memlr";
		}

		protected String GetMemrCmd(bool bAbsolute, int iLst) {
			return "memr" + " " + iLst.ToString();
		}

		protected String GetMemersCmd(bool bAbsolute) {
			return "memers";
		}

		public override bool RespLine( String[] strCmdToken, String strLine ) {
            // With no command token the line is passed through with true.
            if (strCmdToken == null || strCmdToken.Length == 0)
            {
                return true;
            }

            // During memlr a header line selects the slot and the following line is its data.
            // Header tests run before the ok test, and a line shorter than 11 characters can only
            // be ok or data.
            if (strCmdToken[0].ToLower() == "memlr")
            {
                if (strLine.Length >= 11 && strLine.Substring(0, 11).ToLower() == "mem entry 1")
                {
                    m_flgMemlrNo = 1;
                }
                else if (strLine.Length >= 11 && strLine.Substring(0, 11).ToLower() == "mem entry 2")
                {
                    m_flgMemlrNo = 2;
                }
                else if (strLine.Length >= 11 && strLine.Substring(0, 11).ToLower() == "mem entry 3")
                {
                    m_flgMemlrNo = 3;
                }
                else if (strLine.Length >= 11 && strLine.Substring(0, 11).ToLower() == "mem entry 4")
                {
                    m_flgMemlrNo = 4;
                }
                else if (strLine.Length >= 11 && strLine.Substring(0, 11).ToLower() == "mem entry 5")
                {
                    m_flgMemlrNo = 5;
                }
                else if (strLine.Length >= 11 && strLine.Substring(0, 11).ToLower() == "mem entry 6")
                {
                    m_flgMemlrNo = 6;
                }
                else if (strLine.Length >= 11 && strLine.Substring(0, 11).ToLower() == "mem entry 7")
                {
				    m_flgMemlrNo = 7;
				}
				else if (strLine.Length >= 11 && strLine.Substring(0, 11).ToLower() == "mem entry 8")
				{
					m_flgMemlrNo = 8;
				}
				else if (strLine.Length >= 2 && strLine.Substring(0, 2).ToLower() == "ok")
                {
                    m_CommandRsp.iResult = (short)CmdResp.RETRES.RETRES_OK;
                    System.Diagnostics.Debug.WriteLine("memlr command ret OK");
                }
                else
                {
                    // Data lines that arrive with no header pending (m_flgMemlrNo 0) are dropped.
                    switch (m_flgMemlrNo)
                    {
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                        case 5:
                        case 6:
                        case 7:
						case 8:
							OnMemlrRecord(m_flgMemlrNo, strLine);
                            break;
						default:
							break;
                    }
                }
                return true;
            }

            if (strLine.ToLower() == "ok")
            {
                m_CommandRsp.iResult = (short)CmdResp.RETRES.RETRES_OK;
                System.Diagnostics.Debug.WriteLine("command ret OK");
                return false; // bin データは後続の可能性があるので、Lineでは ret OKは抑止。
            }
            if (strLine.ToLower() == "ng")
            {
                m_CommandRsp.iResult = (short)CmdResp.RETRES.RETRES_NG;
                System.Diagnostics.Debug.WriteLine("command ret NG");
                return false; // bin データは後続の可能性があるので、Lineでは ret NGは抑止。
            }

			return true;
		}


		// gyb??? を受信したときの bin データ14バイト固定
		public void OnOneRecord( List<byte> RxBin) {
			UInt32 tim;
			String txtName, txtSep, txtValues;
			Int16 x, y, z;
			UInt32 min, sec, msec;
			UInt32 t1, t2, t3, t4;
			Union1 uni1;
			uni1 = new Union1();

            // Record layout used here: bytes 0-2 are the header, bytes 3-6 hold the time as a
            // big-endian unsigned 32-bit value, bytes 7-12 hold three axis values read through
            // Union1, and byte 13 is 0xC1. E.g. time bytes 00 00 01 02 give tim = 258.
            t1 =  RxBin[3];			//byte
			t2 = t1<<8;			//int
			t3 =( RxBin[4]+t2)<<8;
            t4 = (RxBin[5] + t3) << 8;
            tim = RxBin[6] + t4;


            uni1.b1 = RxBin[7];
            uni1.b0 = RxBin[8];
            x = uni1.a;
            uni1.b1 = RxBin[9];
            uni1.b0 = RxBin[10];
            y = uni1.a;

            uni1.b1 = RxBin[11];
            uni1.b0 = RxBin[12];
            z = uni1.a;

            // Every record is kept in m_rspBinDat whether or not a CSV file is open.
            m_rspBinDat.addData(tim, x, y, z);

			if( m_flgWrite == true ) {
				if( m_flgWriteTimeFormat == true ) {
					// Example: tim = 3723456 gives hour 1, min 2, sec 3, msec 456 and the text
					// 010203456 with no separators. Hours are not wrapped, so 100 hours or more
					// prints three digits.
					sec = tim / 1000;
					msec = tim - (sec * 1000);
					sec = (sec % 60);
					min = (tim / 60000) % 60;
					UInt32 hour = (tim / 3600000);

					txtName = "gyb";
					txtSep = ",";
					txtValues = "," + hour.ToString("00") + min.ToString("00") + sec.ToString("00") + msec.ToString("000") + "," + x + "," + y + "," + z;
					
				} else {
					txtName = "gyb";
					txtSep = ",";
					txtValues = "," + tim + "," + x + "," + y + "," + z;
				}

				// The comma at the start of txtValues plus txtSep gives lines such as
				// "gyb,,258,1,2,3" in both formats.
				String txtLine = txtName + txtSep + txtValues;
				m_fileAccess.write(ref txtLine);
            }
		}


		// memlr コマンドの実行より、memlr line and coutを受信したとき。 
		public void OnMemlrRecord( int iMemNo, String strMemlrDat ) {
			// The slot index is iMemNo - 1, and the line is trimmed with each tab turned into two
			// spaces. Other numbers store nothing, but the pending number is still cleared, so
			// each header accepts one data line.
			switch(iMemNo) {
			case 1:
				m_rspMemlrDat.arrMemlrData[0] = strMemlrDat.Trim().Replace("\t", "  ");
                break;
			case 2:
				m_rspMemlrDat.arrMemlrData[1] = strMemlrDat.Trim().Replace("\t", "  ");
                break;
			case 3:
				m_rspMemlrDat.arrMemlrData[2] = strMemlrDat.Trim().Replace("\t", "  ");
                break;
			case 4:
				m_rspMemlrDat.arrMemlrData[3] = strMemlrDat.Trim().Replace("\t", "  ");
                break;
			case 5:
				m_rspMemlrDat.arrMemlrData[4] = strMemlrDat.Trim().Replace("\t", "  ");
                break;
			case 6:
				m_rspMemlrDat.arrMemlrData[5] = strMemlrDat.Trim().Replace("\t", "  ");
                break;
			case 7:
				m_rspMemlrDat.arrMemlrData[6] = strMemlrDat.Trim().Replace("\t", "  ");
				break;
			case 8:
				m_rspMemlrDat.arrMemlrData[7] = strMemlrDat.Trim().Replace("\t", "  ");
				break;
			}

			m_flgMemlrNo = 0;
        }



        // GybCmd の実行より取得した YGBCMD データを受信したとき。
        public override void RespBin( String[] strCmdToken, List<byte> RxBuf) {
            
            // Incoming bytes are appended, so a record split across calls is completed on a later
            // call.
            m_RxBin.AddRange(RxBuf);

            if (m_RxBin.Count == 0)
            {
                return;
            }

            // Each pass tries, in order: resync, battery frame, 14-byte record, OK, then NG. When
            // none applies, the remaining bytes wait for more input.
            while (m_RxBin.Count > 0)
            {

                if (m_bSnoop == true && m_RxBin.Count > 0)
                {

                    // Resync drops bytes up to the next 0xC1 end byte and then that byte too, so
                    // parsing restarts just after a record boundary. If no 0xC1 is found, the
                    // buffer empties and snoop stays on for the next call.
                    while (m_RxBin.Count > 0)
                    {
                        if (m_RxBin[0] == 0xC1)
                        {
                            break;
                        }
                        m_RxBin.RemoveRange(0, 1);
                    }

                    // CMOSが正常でなかったときは値取れず・・・
                    if (m_RxBin.Count > 0)
                    {
                        m_bSnoop = false;
                        m_RxBin.RemoveRange(0, 1);
                    }
                }

                if (IsBatt(ref m_RxBin, ref m_fVolt))
                {

                    System.Diagnostics.Debug.WriteLine("GybCmd::RespBin() volt " + m_fVolt + "");
                }
                else if (m_RxBin.Count >= 14)
                {
                    // A record needs the three header bytes at offsets 0-2 and 0xC1 at offset 13.
                    // A mismatch consumes nothing here; it switches on resync, so the next pass
                    // discards up to the next 0xC1.
                    if ((m_RxBin[0] == 0x67) && (m_RxBin[1] == 0x79) && (m_RxBin[2] == 0x62) && (m_RxBin[13] == 0xC1))
                    {
                        OnOneRecord(m_RxBin);
                        m_RxBin.RemoveRange(0, 14);
                    } else {
                        m_bSnoop = true;
                    }

                }
                else if (IsOk(ref m_RxBin))
                {
                    m_CommandRsp.iResult = (short)CmdResp.RETRES.RETRES_OK;
                    System.Diagnostics.Debug.WriteLine("GybCmd::RespBin() OK found");

                }
                else if (IsNg(ref m_RxBin))
                {
                    m_CommandRsp.iResult = (short)global::CmdResp.RETRES.RETRES_NG;
                    System.Diagnostics.Debug.WriteLine("GybCmd::RespBin() NG found");
                }
                else
                {
                    // Nothing matched, e.g. only the first 10 bytes of a record have arrived, so
                    // the bytes are kept until more data comes.
                    break;
                }

            }



        } // RespBin

        /// <summary>
        /// Prepares but does not send. A following GetRetCmd waits for the result of this command,
        /// and the text is only stored in m_strCmd.
        /// </summary>
        public void SetGybCmd(bool bAbsolute, UInt32 nStartTime, Int32 nSampling, Int32 nCount, Int32 nTimes)
        {
            m_CommandRsp.dtSendDt = DateTime.Now; // 送信時刻の設定
            m_CommandRsp.iResult = -1;        // -1の間は未結果

            m_strCmd = GetGybCmd( bAbsolute, nStartTime, nSampling, nCount, nTimes );
        }



        /// <summary>
        /// Sends at once without touching m_CommandRsp, so a GetRetCmd afterwards sees whatever
        /// result and send time the last Set method left.
        /// </summary>
        public void SendGybCmd(bool bAbsolute, UInt32 nStartTime, Int32 nSampling, Int32 nCount, Int32 nTimes)
        {
            raise_OnWriteCmd(false, GetGybCmd( bAbsolute, nStartTime, nSampling, nCount, nTimes ));
        }

        public void SetStopAllCmd()
        {
            m_CommandRsp.dtSendDt = DateTime.Now; // 送信時刻の設定
            m_CommandRsp.iResult = -1;        // -1の間は未結果

            m_strCmd = "stop all";
        }

        public void SendStopAllCmd()
        {
            // Same direct path as SendGybCmd with the fixed text, but with true as the first
            // argument.
            raise_OnWriteCmd(true, "stop all");
        }


		public bool StopTxtrg()
		{
			// Returns the result of raise_OnWriteCmd; like the other direct senders, it leaves the
			// pending result unchanged.
			return raise_OnWriteCmd(true, "stop txtrg");
		}




		public void SetTrgCmd(String strBDadd, bool bAbsolute, String nStartTime,  String nTrgGX,  String nTrgGY,  String nTrgGZ )
		{
			m_CommandRsp.dtSendDt = DateTime.Now; // 送信時刻の設定
			m_CommandRsp.iResult = -1;        // -1の間は未結果

			m_strCmd = GetTrgCmd( strBDadd, bAbsolute, nStartTime, nTrgGX, nTrgGY, nTrgGZ );
		}

		public bool SendTrgCmd(String strBDadd, bool bAbsolute, String nStartTime, String nTrgGX, String nTrgGY, String nTrgGZ )
		{
			return raise_OnWriteCmd(false, GetTrgCmd( strBDadd, bAbsolute, nStartTime, nTrgGX, nTrgGY, nTrgGZ ));
		}



		public void SetSniffCmd(bool bAbsolute, bool flgOff) {
            m_CommandRsp.dtSendDt = DateTime.Now; // 送信時刻の設定
            m_CommandRsp.iResult = -1;        // -1の間は未結果

            // Stores the same strings GetSniffCmd builds, CRLF included.
            if (flgOff == true)
            {
            	m_strCmd = "sniff off\r\n";
            }
            else
            {
                m_strCmd = "sniff 5\r\n";
            }

        }

		public void SetSettCmd(bool bAbsolute, ValueType dt ) {
			m_CommandRsp.dtSendDt = DateTime.Now; // 送信時刻の設定
			m_CommandRsp.iResult = -1;        // -1の間は未結果

			// Same pending-result setup as the other Set methods; the command text comes from
			// GetSettCmd.
			m_strCmd = GetSettCmd( bAbsolute, dt );

		}




		// コマンドの結果を待つ (5秒でタイムアウト)
		public int GetRetCmd() {
			_command_resp  cmd_rsp;
			DateTime  now_dt, to_dt;
			Int16     iResult;

            try {
    			// Checks again without pausing until iResult leaves -1, returning that value, or
    			// until the time passes dtSendDt plus 5000 ms, returning RETRES_TIMEOUT. E.g. for
    			// a command stamped at t with no reply, the first check after t + 5 s returns the
    			// timeout. A Set method must run first, or an older result returns at once.
    			while (true) {
    			    now_dt = DateTime.Now;
    			    cmd_rsp = m_CommandRsp;

    			    iResult = cmd_rsp.iResult;

    			    if (iResult != -1) {
    			        return iResult;
    			    }

    			    to_dt = cmd_rsp.dtSendDt.AddMilliseconds(5000.0);

    			    if (DateTime.Compare(now_dt, to_dt) > 0) {
    			        return (int)(RETRES.RETRES_TIMEOUT);
    			    }
    			}
            }catch( Exception ){
            }

			// Reached only when the loop throws; 99 is then returned as a separate code.
			return 99;
		}


		public float getBattDat() {
			return m_fVolt;
		}

		public void getRspBinDat(ref dataReceiveGybCmd listData)
		{
            // The caller's variable is replaced with m_rspBinDat; its previous value is discarded.
            listData = m_rspBinDat;
        }


		public void getRspMemlrDat(ref dataReceiveMemlrCmd memlrData)
		{
			memlrData = m_rspMemlrDat;
		}


		public void  delLstRspBinDat( Int32 iSize ) {
			m_rspBinDat.delList(iSize);
        }


		// 行毎に割り込みなら出力するファイルがオープンしてるかどうか
		public bool IsOpen() {
			// The open state is judged only by the writer field inside MyFileAccess.
			if( m_fileAccess.m_swSaveCsvFile != null ) {
				return true;
			}
			return false;
		}


		// 空のファイル作成
		public bool openCsvFile(String strFilePath, String strFileName, bool flg) {
			
			// open returns false when the file opened, and only then is m_flgWrite set.
			if( m_fileAccess.open(strFilePath + "\\" +strFileName, flg) ) {
				// The return mirrors open, so true means the file did not open and false means
				// success.
				return true;
			} else {
				m_flgWrite = true;
				return false;
			}
		}

		// 閉じる
		public void closeCsvFile() {
			
			// With no writer present, this does nothing, so it may be called when no file is open.
			if( m_fileAccess.m_swSaveCsvFile != null ) {
				m_fileAccess.close();
			}
		}

		public void init() {
			// clrList runs before init on the stored records, so samples from earlier commands are
			// not kept.
			m_rspBinDat.clrList();
            m_rspBinDat.init();
        }

        // Gyb の結果を time,x,y,z で出力する場合は false
        // Gyb の結果を 12:34:56.123,x,y,z で出力する場合は true
		public void setWriteTimeFormat(bool flg) {
			m_flgWriteTimeFormat = flg;
        }







		public void SetMemCmd(bool bAbsolute, int iMode) {
			m_CommandRsp.dtSendDt = DateTime.Now; // 送信時刻の設定
			m_CommandRsp.iResult = -1;        // -1の間は未結果

			m_strCmd = GetMemCmd( bAbsolute, iMode );
		}

		public void SetMemlrCmd(bool bAbsolute) {
			m_CommandRsp.dtSendDt = DateTime.Now; // 送信時刻の設定
			m_CommandRsp.iResult = -1;        // -1の間は未結果
			// m_rspMemlrDat is also reset through init before new entry lines arrive.
			m_rspMemlrDat.init();

			m_strCmd = GetMemlrCmd( bAbsolute );
		}

		public void SetMemrCmd(bool bAbsolute, int iLst) {
			m_CommandRsp.dtSendDt = DateTime.Now; // 送信時刻の設定
			m_CommandRsp.iResult = -1;        // -1の間は未結果

			m_strCmd = GetMemrCmd( bAbsolute, iLst );
		}

		public void SetMemersCmd(bool bAbsolute) {
			m_CommandRsp.dtSendDt = DateTime.Now; // 送信時刻の設定
			m_CommandRsp.iResult = -1;        // -1の間は未結果

			m_strCmd = GetMemersCmd( bAbsolute );
		}







		public bool SetMemMode(bool bCmdTrace, int iMemMode) {
			// The mem-family direct senders pass bCmdTrace both to raise_OnWriteCmd and to the
			// builder, and they do not reset m_CommandRsp.
			return raise_OnWriteCmd(bCmdTrace, GetMemCmd( bCmdTrace, iMemMode ));
		}



		public bool GetMemList(bool bCmdTrace) {
			return raise_OnWriteCmd(bCmdTrace, GetMemlrCmd( bCmdTrace));
		}


		public bool GetMemData(bool bCmdTrace, int iMemNo) {
			return raise_OnWriteCmd(bCmdTrace, GetMemrCmd( bCmdTrace, iMemNo ));
		}

		public bool DelMemData(bool bCmdTrace) {
			return raise_OnWriteCmd(bCmdTrace, GetMemersCmd( bCmdTrace));
		}



	}; // class GybCmd : CmdResp
}; // namespace Axel
