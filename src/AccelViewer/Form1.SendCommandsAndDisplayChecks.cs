/*
 * Sends per-port configuration and trigger commands to the sensor boards, and keeps the graph
 * panels in step with the display check boxes and scale controls. Each send helper follows the
 * same order: register a command object with the serial port, switch the port to command mode,
 * build and send the command, then read a result code. Codes 0 to 2 and any other value are mapped
 * to a boolean, with a warning box for most non-zero codes. The display handlers share the
 * m_checkDsp* flags and m_iCmdMode, which together pick which graph array for all seven ports is
 * updated and repainted.
 */
using System;
using System.Windows.Forms;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.IO.Compression;	//zipファイル生成ライブラリ

namespace AccelViewer
{
	/// <summary>
	/// Form1 の概要の説明
	/// </summary>
	public partial class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// Sends the mcb command to port iCnt with the sampling time and average count from
		/// m_settingData.m_Sampling, and returns true when the caller should stop. Code 0 returns
		/// false with no message. Code 1 (NG) shows a warning but still returns false, so the
		/// caller goes on. Code 2 (timeout) and any other code show a warning and return true.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool fncSendMcb(Int32 iCnt, UInt32 uiTime, [MarshalAs(UnmanagedType.U1)] bool bAbsolute)
		{
			Int32 iRslt = 0;
			dataSampling objSampling;

			// mcbのresp設定
			m_arrPort[iCnt].SetCmdResp(m_arrMcbCmd[iCnt]);
			// The command object is registered on the port and command mode is switched on before
			// anything is sent, so that GetRetCmd below reads the result from the same object the
			// port was given.
			m_arrPort[iCnt].SetCmdMode(true);

			// mcbコマンド
			objSampling = m_settingData.m_Sampling;
			// SetMcbCmd and SendMcbCmd take the same arguments; the last argument is passed as 0
			// in both calls.
			m_arrMcbCmd[iCnt].SetMcbCmd(bAbsolute, uiTime, objSampling.iSamplingTime, objSampling.iAverageCount, 0);
			objSampling = m_settingData.m_Sampling;
			m_arrMcbCmd[iCnt].SendMcbCmd(bAbsolute, uiTime, objSampling.iSamplingTime, objSampling.iAverageCount, 0);

			// The returned code decides both the message shown and the return value in the switch
			// below.
			iRslt = m_arrMcbCmd[iCnt].GetRetCmd();
			//0:ret=OK）OK	1:ret = NG）終了	2:タイムアウト　3:上記以外の異常（ダミー）
			switch (iRslt)	{
				case	0x00:
					return false;
				// NG is reported to the user but treated like success for the return value: false
				// is returned.
				case	0x01:
					MessageBox.Show(m_settingData.m_arrPortBattDat[iCnt].strPortLabel + "のmcbコマンドの応答が“ＮＧ”です。",
						"コマンド応答判定",
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning);
					return false;
				// Timeout and unknown codes both return true, telling the caller to abort.
				case	0x02:
					MessageBox.Show(m_settingData.m_arrPortBattDat[iCnt].strPortLabel + "のmcbコマンドでタイムアウトが発生しました。\n" +
						 "センサーの電源が入っているか確認してください。",
						"コマンド応答判定",
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning);
					return true;
				default:
					MessageBox.Show(m_settingData.m_arrPortBattDat[iCnt].strPortLabel + "のmcbコマンドで異常が発生しました。\n" +
						 "処理を中断します。",
						"コマンド応答判定",
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning);
					return true;
			}
		}

		/// <summary>
		/// Same flow as fncSendMcb but on the m_arrAgmbCmd object for port iCnt, using the agmtb
		/// set and send calls. The return values match: 0 and 1 return false (1 with a warning),
		/// while 2 and any other code warn and return true.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool fncSendAgmb(Int32 iCnt, UInt32 uiTime, [MarshalAs(UnmanagedType.U1)] bool bAbsolute)
		{
			Int32 iRslt = 0;
			dataSampling objSampling;

			// agmtbのresp設定
			m_arrPort[iCnt].SetCmdResp(m_arrAgmbCmd[iCnt]);
			m_arrPort[iCnt].SetCmdMode(true);

			// agmctbコマンド
			objSampling = m_settingData.m_Sampling;
			// Sampling time and average count come from the shared m_Sampling settings, so both
			// calls use identical values.
			m_arrAgmbCmd[iCnt].SetAgmtbCmd(bAbsolute, uiTime, objSampling.iSamplingTime, objSampling.iAverageCount, 0);
			objSampling = m_settingData.m_Sampling;
			m_arrAgmbCmd[iCnt].SendAgmtbCmd(bAbsolute, uiTime, objSampling.iSamplingTime, objSampling.iAverageCount, 0);

			iRslt = m_arrAgmbCmd[iCnt].GetRetCmd();
			//0:ret=OK）OK	1:ret = NG）終了	2:タイムアウト　3:上記以外の異常（ダミー）
			switch (iRslt)	{
				case	0x00:
					return false;
				// NG shows a warning and returns false, matching fncSendMcb.
				case	0x01:
					MessageBox.Show(m_settingData.m_arrPortBattDat[iCnt].strPortLabel + "のagmctbコマンドの応答が“ＮＧ”です。",
						"コマンド応答判定",
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning);
					return false;
				case	0x02:
					MessageBox.Show(m_settingData.m_arrPortBattDat[iCnt].strPortLabel + "のagmctbコマンドでタイムアウトが発生しました。\n" +
						 "センサーの電源が入っているか確認してください。",
						"コマンド応答判定",
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning);
					return true;
				default:
					MessageBox.Show(m_settingData.m_arrPortBattDat[iCnt].strPortLabel + "のagmctbコマンドで異常が発生しました。\n" +
						 "処理を中断します。",
						"コマンド応答判定",
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning);
					return true;
			}
		}

		/// <summary>
		/// Sends the trigger start command on port 0 only, using the board type chosen by
		/// m_iCmdMode (1 to 4), and returns true when the caller should stop. Unlike the other
		/// helpers, an NG reply (code 1) also returns true here. For any mode outside 1 to 4
		/// nothing is sent, iRslt stays 0, and false is returned.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool fncSendTxtrg(UInt32 uiTime)
		{
			Int32 iRslt = 0;

			// Each case carries a different set of trigger thresholds: mode 1 sends accel, gyro
			// and both AD values, mode 2 sends accel and gyro, mode 3 accel only, and mode 4 gyro
			// only.
			switch(m_iCmdMode)
			{
			// ８軸センサを含む単価のatrg & txtrg
			case	1:
				m_arrPort[0].SetCmdResp(m_arrAgebCmd[0]);
				m_arrPort[0].SetCmdMode(true);

				System.Diagnostics.Debug.WriteLine("txtrg command send for ageb");
				// The start time is formatted with D9, left-padded with zeros to nine digits, for
				// example 1500 becomes "000001500". Values above 999999999 produce ten digits,
				// since D9 sets only a minimum width.
				m_arrAgebCmd[0].SetTrgCmd(m_settingData.m_strTrgBDaddress, true, uiTime.ToString("D9"),
					m_settingData.m_strTrgX, m_settingData.m_strTrgY, m_settingData.m_strTrgZ,
					m_settingData.m_strTrgGX, m_settingData.m_strTrgGY, m_settingData.m_strTrgGZ,
					m_settingData.m_strTrgAD1, m_settingData.m_strTrgAD2);
				// Blocks the calling (UI) thread for 100 ms between building and sending the
				// command. The same pause is used in every case.
				System.Threading.Thread.Sleep(100);
				m_arrAgebCmd[0].SendTrgCmd(m_settingData.m_strTrgBDaddress, true, uiTime.ToString("D9"),
					m_settingData.m_strTrgX, m_settingData.m_strTrgY, m_settingData.m_strTrgZ,
					m_settingData.m_strTrgGX, m_settingData.m_strTrgGY, m_settingData.m_strTrgGZ,
					m_settingData.m_strTrgAD1, m_settingData.m_strTrgAD2);

				iRslt = m_arrAgebCmd[0].GetRetCmd();
				break;
			// Board mode 2 uses the m_arrAgbCmd object and sends the three accel and three gyro
			// thresholds, with no AD values.
			case 2:
				// 加速度計測基板用
				m_arrPort[0].SetCmdResp(m_arrAgbCmd[0]);
				m_arrPort[0].SetCmdMode(true);

				// 指定時間を待って、計測起動
				System.Diagnostics.Debug.WriteLine("txtrg command send for agb");
				m_arrAgbCmd[0].SetTrgCmd(m_settingData.m_strTrgBDaddress, true, uiTime.ToString("D9"),
					m_settingData.m_strTrgX, m_settingData.m_strTrgY, m_settingData.m_strTrgZ,
					m_settingData.m_strTrgGX, m_settingData.m_strTrgGY, m_settingData.m_strTrgGZ);
				System.Threading.Thread.Sleep(100);
				m_arrAgbCmd[0].SendTrgCmd(m_settingData.m_strTrgBDaddress, true, uiTime.ToString("D9"),
					m_settingData.m_strTrgX, m_settingData.m_strTrgY, m_settingData.m_strTrgZ,
					m_settingData.m_strTrgGX, m_settingData.m_strTrgGY, m_settingData.m_strTrgGZ);

				iRslt = m_arrAgbCmd[0].GetRetCmd();
				System.Diagnostics.Debug.WriteLine("txtrg command send for after GetRetCmd()");
				break;
			// Board mode 3 uses the m_arrSenbCmd object and sends only the X, Y and Z accel
			// thresholds.
			case 3:
				// senb用
				m_arrPort[0].SetCmdResp(m_arrSenbCmd[0]);
				m_arrPort[0].SetCmdMode(true);

				System.Diagnostics.Debug.WriteLine("txtrg command send for senb");
				m_arrSenbCmd[0].SetTrgCmd(m_settingData.m_strTrgBDaddress, true, uiTime.ToString("D9"),
					m_settingData.m_strTrgX, m_settingData.m_strTrgY, m_settingData.m_strTrgZ);
				System.Threading.Thread.Sleep(100);
				m_arrSenbCmd[0].SendTrgCmd(m_settingData.m_strTrgBDaddress, true, uiTime.ToString("D9"),
					m_settingData.m_strTrgX, m_settingData.m_strTrgY, m_settingData.m_strTrgZ);

				iRslt = m_arrSenbCmd[0].GetRetCmd();
				break;
			// Board mode 4 uses the m_arrGybCmd object and sends only the three gyro thresholds.
			case 4:
				// 角速度計測基板用
				m_arrPort[0].SetCmdResp(m_arrGybCmd[0]);
				m_arrPort[0].SetCmdMode(true);

				// 指定時間を待って、計測起動
				System.Diagnostics.Debug.WriteLine("txtrg command send for gyb");
				m_arrGybCmd[0].SetTrgCmd(m_settingData.m_strTrgBDaddress, true, uiTime.ToString("D9"),
					m_settingData.m_strTrgGX, m_settingData.m_strTrgGY, m_settingData.m_strTrgGZ);
				System.Threading.Thread.Sleep(100);
				m_arrGybCmd[0].SendTrgCmd(m_settingData.m_strTrgBDaddress, true, uiTime.ToString("D9"),
					m_settingData.m_strTrgGX, m_settingData.m_strTrgGY, m_settingData.m_strTrgGZ);

				iRslt = m_arrGybCmd[0].GetRetCmd();
				break;
			}
			//0:ret=OK）OK	1:ret = NG）終了	2:タイムアウト　3:上記以外の異常（ダミー）
			switch (iRslt)	{
				case	0x00:
					return false;
				// NG aborts here: true is returned, unlike in the mcb, agmtb and gsensor helpers.
				case	0x01:
					MessageBox.Show(m_settingData.m_arrPortBattDat[0].strPortLabel + "のトリガ起動コマンドの応答が“ＮＧ”です。",
						"コマンド応答判定",
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning);
					return true;
				case	0x02:
					MessageBox.Show(m_settingData.m_arrPortBattDat[0].strPortLabel + "のトリガ起動コマンドの設定でタイムアウトが発生しました。\n" +
						 "センサーの電源が入っているか確認してください。",
						"コマンド応答判定",
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning);
					return true;
				default:
					MessageBox.Show(m_settingData.m_arrPortBattDat[0].strPortLabel + "のトリガ起動コマンドの設定で異常が発生しました。\n" +
						 "処理を中断します。",
						"コマンド応答判定",
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning);
					return true;
			}
		}

		// g sensorコマンド
		[return: MarshalAs(UnmanagedType.U1)]
		private bool fncSendGsensor(Int32 iCnt)
		{
			// Sends the gsensor setting m_iGsensorNo to port iCnt using the command object that
			// matches m_iCmdMode, and returns true when the caller should stop.
			Int32 iRslt = 0;
			// Only values 0 to 3 are sent. For example, 4 or -1 returns false at once, so nothing
			// is sent and no message is shown.
			if ((0 > m_settingData.m_iGsensorNo) || (m_settingData.m_iGsensorNo > 3)) return false;

			// Here command mode is set before the response object is registered, the reverse of
			// the other helpers. Both are done before the send.
			m_arrPort[iCnt].SetCmdMode(true);
			switch (m_iCmdMode)
			{
				case 1:
					m_arrPort[iCnt].SetCmdResp(m_arrAgebCmd[iCnt]);
					System.Diagnostics.Debug.WriteLine("gsensor command send for ageb");
					m_arrAgebCmd[iCnt].SetGsensorCmd(m_settingData.m_iGsensorNo);
					m_arrAgebCmd[iCnt].SendGsensorCmd(m_settingData.m_iGsensorNo);
					iRslt = m_arrAgebCmd[iCnt].GetRetCmd();
					break;
				case 2:
					m_arrPort[iCnt].SetCmdResp(m_arrAgbCmd[iCnt]);
					System.Diagnostics.Debug.WriteLine("gsensor command send for agb");
					m_arrAgbCmd[iCnt].SetGsensorCmd(m_settingData.m_iGsensorNo);
					m_arrAgbCmd[iCnt].SendGsensorCmd(m_settingData.m_iGsensorNo);
					iRslt = m_arrAgbCmd[iCnt].GetRetCmd();
					break;
				case 3:
					m_arrPort[iCnt].SetCmdResp(m_arrSenbCmd[iCnt]);
					System.Diagnostics.Debug.WriteLine("gsensor command send for senb");
					m_arrSenbCmd[iCnt].SetGsensorCmd(m_settingData.m_iGsensorNo);
					m_arrSenbCmd[iCnt].SendGsensorCmd(m_settingData.m_iGsensorNo);
					iRslt = m_arrSenbCmd[iCnt].GetRetCmd();
					break;
				// Mode 4 sends nothing, so iRslt stays 0 and the method returns false as if the
				// command succeeded. The same happens for mode 6 or any mode not listed.
				case 4:
					// 角速度計測基板用
					break;
				case 5:
					// 加速度・角速度計測基板用
					m_arrPort[iCnt].SetCmdResp(m_arrAgmbCmd[iCnt]);
					System.Diagnostics.Debug.WriteLine("gsensor command send for agmctb");
					m_arrAgmbCmd[iCnt].SetGsensorCmd(m_settingData.m_iGsensorNo);
					m_arrAgmbCmd[iCnt].SendGsensorCmd(m_settingData.m_iGsensorNo);
					iRslt = m_arrAgmbCmd[iCnt].GetRetCmd();
					break;
			}

			// Codes 0 and 1 return false, with NG only warned about. Code 2 and any other code
			// warn and return true.
			switch (iRslt)	{
				case	0x00:
					System.Diagnostics.Debug.WriteLine("fncSendGsensor : gsensor command ret OK");
					return false;
				case	0x01:
					MessageBox.Show(m_settingData.m_arrPortBattDat[iCnt].strPortLabel + "のgsensorコマンドの応答が“ＮＧ”です。",
						"コマンド応答判定",
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning);
					return false;
				case	0x02:
					MessageBox.Show(m_settingData.m_arrPortBattDat[iCnt].strPortLabel + "のgsensorコマンドでタイムアウトが発生しました。\n" +
						 "センサーの電源が入っているか確認してください。",
						"コマンド応答判定",
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning);
					return true;
				default:
					MessageBox.Show(m_settingData.m_arrPortBattDat[iCnt].strPortLabel + "のgsensorコマンドで異常が発生しました。\n" +
						 "処理を中断します。",
						"コマンド応答判定",
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning);
					return true;
			}
		}
		#region 加速度表示ボタン位置変更イベント
		/// <summary>
		/// The master accel box sets m_checkDspAccel and forces the X, Y and Z boxes to the same
		/// state. The flag is set first because the axis handlers pass it on to the graphs.
		/// </summary>
		private void checkBox_DispAccel_CheckedChanged(System.Object sender, System.EventArgs e)
		{
			if (checkBox_DispAccel.Checked)
			{
				m_checkDspAccel = true;
				checkBox_DspMaxX.Checked = true;
				checkBox_DspMaxY.Checked = true;
				checkBox_DspMaxZ.Checked = true;
			}
			else
			{
				m_checkDspAccel = false;
				checkBox_DspMaxX.Checked = false;
				checkBox_DspMaxY.Checked = false;
				checkBox_DspMaxZ.Checked = false;
			}
			// The axis handlers are called directly because setting Checked to the value it
			// already has does not raise CheckedChanged in WinForms. Without these calls, the
			// graphs would not be refreshed when an axis box was already in the new state.
			this.checkBox_DspMaxX_CheckedChanged(sender, e);
			this.checkBox_DspMaxY_CheckedChanged(sender, e);
			this.checkBox_DspMaxZ_CheckedChanged(sender, e);
		}
		/// <summary>
		/// Stores the X flag, then pushes the full set of flags to the graph for each of the seven
		/// ports, repainting afterwards.
		/// </summary>
		private void checkBox_DspMaxX_CheckedChanged(System.Object sender, System.EventArgs e)
		{
			m_checkDspX = checkBox_DspMaxX.Checked;

			// The count of 7 is fixed, so every graph array used here must hold at least seven
			// elements.
			for (int i = 0; i < 7; i++)
			{
				// Only modes 2 to 5 are updated here. Mode 1 and mode 6 graphs are not touched by
				// this handler, although the repaint still happens.
				switch (m_iCmdMode)
				{
					case 2:		//加速度計測基板
						m_arrGraphAgb[i].SetDspLine(m_checkDspAccel, m_checkDspX, m_checkDspY, m_checkDspZ,
																			m_checkDspGyro, m_checkDspGyroX, m_checkDspGyroY, m_checkDspGyroZ);
						break;
					case 3:		//リニアセンサ
						m_arrGraph[i].SetDspLine(m_checkDspX, m_checkDspY, m_checkDspZ);
						break;
					case 4:		//角速度計測基板
						m_arrGraphGyb[i].SetDspLine(m_checkDspGyro, m_checkDspGyroX, m_checkDspGyroY, m_checkDspGyroZ);
						break;
					case 5:		//加速度・角速度計測基板
						m_arrGraphAgmb[i].SetDspLine(m_checkDspAccel, m_checkDspX, m_checkDspY, m_checkDspZ,
																			m_checkDspGyro, m_checkDspGyroX, m_checkDspGyroY, m_checkDspGyroZ,
																			m_checkDspMag, m_checkDspMagX, m_checkDspMagY, m_checkDspMagZ);
						break;
				}
			}
			this.Invalidate(true);			// 再表示
		}
		/// <summary>
		/// Same as the X handler, but stores the Y flag. The full flag set is sent, so all axes are
		/// applied again.
		/// </summary>
		private void checkBox_DspMaxY_CheckedChanged(System.Object sender, System.EventArgs e)
		{
			m_checkDspY = checkBox_DspMaxY.Checked;

			for (int i = 0; i < 7; i++)
			{
				switch (m_iCmdMode)
				{
					case 2:		//加速度計測基板
						m_arrGraphAgb[i].SetDspLine(m_checkDspAccel, m_checkDspX, m_checkDspY, m_checkDspZ,
																			m_checkDspGyro, m_checkDspGyroX, m_checkDspGyroY, m_checkDspGyroZ);
						break;
					case 3:		//リニアセンサ
						m_arrGraph[i].SetDspLine(m_checkDspX, m_checkDspY, m_checkDspZ);
						break;
					case 4:		//角速度計測基板
						m_arrGraphGyb[i].SetDspLine(m_checkDspGyro, m_checkDspGyroX, m_checkDspGyroY, m_checkDspGyroZ);
						break;
					case 5:		//加速度・角速度計測基板
						m_arrGraphAgmb[i].SetDspLine(m_checkDspAccel, m_checkDspX, m_checkDspY, m_checkDspZ,
																			m_checkDspGyro, m_checkDspGyroX, m_checkDspGyroY, m_checkDspGyroZ,
																			m_checkDspMag, m_checkDspMagX, m_checkDspMagY, m_checkDspMagZ);
						break;
				}
			}
			this.Invalidate(true);			// 再表示
		}
		/// <summary>
		/// Same as the X handler, but stores the Z flag before pushing all flags to the graphs.
		/// </summary>
		private void checkBox_DspMaxZ_CheckedChanged(System.Object sender, System.EventArgs e)
		{
			m_checkDspZ = checkBox_DspMaxZ.Checked;

			for (int i = 0; i < 7; i++)
			{
				switch (m_iCmdMode)
				{
					case 2:		//加速度計測基板
						m_arrGraphAgb[i].SetDspLine(m_checkDspAccel, m_checkDspX, m_checkDspY, m_checkDspZ,
																			m_checkDspGyro, m_checkDspGyroX, m_checkDspGyroY, m_checkDspGyroZ);
						break;
					case 3:		//リニアセンサ
						m_arrGraph[i].SetDspLine(m_checkDspX, m_checkDspY, m_checkDspZ);
						break;
					case 4:		//角速度計測基板
						m_arrGraphGyb[i].SetDspLine(m_checkDspGyro, m_checkDspGyroX, m_checkDspGyroY, m_checkDspGyroZ);
						break;
					case 5:		//加速度・角速度計測基板
						m_arrGraphAgmb[i].SetDspLine(m_checkDspAccel, m_checkDspX, m_checkDspY, m_checkDspZ,
																			m_checkDspGyro, m_checkDspGyroX, m_checkDspGyroY, m_checkDspGyroZ,
																			m_checkDspMag, m_checkDspMagX, m_checkDspMagY, m_checkDspMagZ);
						break;
				}
			}
			this.Invalidate(true);			// 再表示
		}
		/// <summary>
		/// Convert.ToInt32 rounds the decimal value to the nearest integer, with halves going to
		/// the even number. For example, 2.5 becomes 2.
		/// </summary>
		private void numericUpDown_HeightMG_ValueChanged(System.Object sender, System.EventArgs e)
		{
			// 加速度表示高さ変更表示
			m_iMaxMG = Convert.ToInt32(numericUpDown_HeightMG.Value);
			// The accel height goes to the linear, agb and agmb graph arrays whatever the current
			// mode, so a later mode switch already has the scale set.
			for (int i = 0; i < 7; i++)
			{
				m_arrGraph[i].SetMaxMG(m_iMaxMG);
				m_arrGraphAgb[i].SetMaxMG(m_iMaxMG);
				m_arrGraphAgmb[i].SetMaxMG(m_iMaxMG);
			}
			this.Invalidate(true);			// 再表示
		}
		#endregion

		#region 角速度表示ボタン位置変更イベント
		/// <summary>
		/// Works like the accel master box: it sets m_checkDspGyro first, forces the three gyro
		/// axis boxes, then calls their handlers directly so the graphs update even when a box did
		/// not change.
		/// </summary>
		private void checkBox_DispGyro_CheckedChanged(System.Object sender, System.EventArgs e)
		{
			if (checkBox_DispGyro.Checked)
			{
				m_checkDspGyro = true;
				checkBox_DspMaxGyroX.Checked = true;
				checkBox_DspMaxGyroY.Checked = true;
				checkBox_DspMaxGyroZ.Checked = true;
			}
			else
			{
				m_checkDspGyro = false;
				checkBox_DspMaxGyroX.Checked = false;
				checkBox_DspMaxGyroY.Checked = false;
				checkBox_DspMaxGyroZ.Checked = false;
			}
			// Direct calls for the same reason as in the accel master handler: setting an
			// unchanged Checked value raises no event.
			this.checkBox_DspMaxGyroX_CheckedChanged(sender, e);
			this.checkBox_DspMaxGyroY_CheckedChanged(sender, e);
			this.checkBox_DspMaxGyroZ_CheckedChanged(sender, e);
		}
		/// <summary>
		/// Stores the gyro X flag and resends all flags to the graphs for modes 2 to 5, the same as
		/// the accel axis handlers.
		/// </summary>
		private void checkBox_DspMaxGyroX_CheckedChanged(System.Object sender, System.EventArgs e)
		{
			m_checkDspGyroX = checkBox_DspMaxGyroX.Checked;

			for (int i = 0; i < 7; i++)
			{
				switch (m_iCmdMode)
				{
					case 2:		//加速度計測基板
						m_arrGraphAgb[i].SetDspLine(m_checkDspAccel, m_checkDspX, m_checkDspY, m_checkDspZ,
																			m_checkDspGyro, m_checkDspGyroX, m_checkDspGyroY, m_checkDspGyroZ);
						break;
					case 3:		//リニアセンサ
						m_arrGraph[i].SetDspLine(m_checkDspX, m_checkDspY, m_checkDspZ);
						break;
					case 4:		//角速度計測基板
						m_arrGraphGyb[i].SetDspLine(m_checkDspGyro, m_checkDspGyroX, m_checkDspGyroY, m_checkDspGyroZ);
						break;
					case 5:		//加速度・角速度計測基板
						m_arrGraphAgmb[i].SetDspLine(m_checkDspAccel, m_checkDspX, m_checkDspY, m_checkDspZ,
																			m_checkDspGyro, m_checkDspGyroX, m_checkDspGyroY, m_checkDspGyroZ,
																			m_checkDspMag, m_checkDspMagX, m_checkDspMagY, m_checkDspMagZ);
						break;
				}
			}
			this.Invalidate(true);			// 再表示
		}
		/// <summary>
		/// Stores the gyro Y flag, then applies the full flag set to the seven graphs of the
		/// current mode.
		/// </summary>
		private void checkBox_DspMaxGyroY_CheckedChanged(System.Object sender, System.EventArgs e)
		{
			m_checkDspGyroY = checkBox_DspMaxGyroY.Checked;

			for (int i = 0; i < 7; i++)
			{
				switch (m_iCmdMode)
				{
					case 2:		//加速度計測基板
						m_arrGraphAgb[i].SetDspLine(m_checkDspAccel, m_checkDspX, m_checkDspY, m_checkDspZ,
																			m_checkDspGyro, m_checkDspGyroX, m_checkDspGyroY, m_checkDspGyroZ);
						break;
					case 3:		//リニアセンサ
						m_arrGraph[i].SetDspLine(m_checkDspX, m_checkDspY, m_checkDspZ);
						break;
					case 4:		//角速度計測基板
						m_arrGraphGyb[i].SetDspLine(m_checkDspGyro, m_checkDspGyroX, m_checkDspGyroY, m_checkDspGyroZ);
						break;
					case 5:		//加速度・角速度計測基板
						m_arrGraphAgmb[i].SetDspLine(m_checkDspAccel, m_checkDspX, m_checkDspY, m_checkDspZ,
																			m_checkDspGyro, m_checkDspGyroX, m_checkDspGyroY, m_checkDspGyroZ,
																			m_checkDspMag, m_checkDspMagX, m_checkDspMagY, m_checkDspMagZ);
						break;
				}
			}
			this.Invalidate(true);			// 再表示
		}
		/// <summary>
		/// Stores the gyro Z flag, then applies the full flag set to the seven graphs of the
		/// current mode.
		/// </summary>
		private void checkBox_DspMaxGyroZ_CheckedChanged(System.Object sender, System.EventArgs e)
		{
			m_checkDspGyroZ = checkBox_DspMaxGyroZ.Checked;

			for (int i = 0; i < 7; i++)
			{
				switch (m_iCmdMode)
				{
					case 2:		//加速度計測基板
						m_arrGraphAgb[i].SetDspLine(m_checkDspAccel, m_checkDspX, m_checkDspY, m_checkDspZ,
																			m_checkDspGyro, m_checkDspGyroX, m_checkDspGyroY, m_checkDspGyroZ);
						break;
					case 3:		//リニアセンサ
						m_arrGraph[i].SetDspLine(m_checkDspX, m_checkDspY, m_checkDspZ);
						break;
					case 4:		//角速度計測基板
						m_arrGraphGyb[i].SetDspLine(m_checkDspGyro, m_checkDspGyroX, m_checkDspGyroY, m_checkDspGyroZ);
						break;
					case 5:		//加速度・角速度計測基板
						m_arrGraphAgmb[i].SetDspLine(m_checkDspAccel, m_checkDspX, m_checkDspY, m_checkDspZ,
																			m_checkDspGyro, m_checkDspGyroX, m_checkDspGyroY, m_checkDspGyroZ,
																			m_checkDspMag, m_checkDspMagX, m_checkDspMagY, m_checkDspMagZ);
						break;
				}
			}
			this.Invalidate(true);			// 再表示
		}
		/// <summary>
		/// The rounded value is stored in m_iMaxPds and given to the agb, gyb and agmb graphs for
		/// all seven ports, whatever the current mode.
		/// </summary>
		private void numericUpDown_HeightDps_ValueChanged(System.Object sender, System.EventArgs e)
		{
			// 角速度表示高さ変更表示
			m_iMaxPds = Convert.ToInt32(numericUpDown_HeightDps.Value);
			for (int i = 0; i < 7; i++)
			{
				m_arrGraphAgb[i].SetMaxDps(m_iMaxPds);
				m_arrGraphGyb[i].SetMaxDps(m_iMaxPds);
				m_arrGraphAgmb[i].SetMaxDps(m_iMaxPds);
			}
			this.Invalidate(true);			// 再表示
		}
		#endregion

		#region 地磁気表示ボタン位置変更イベント
		/// <summary>
		/// Sets m_checkDspMag and the three magnetic axis boxes, then calls the axis handlers
		/// directly so dispMaxMag runs even when no box changed.
		/// </summary>
		private void checkBox_DispMag_CheckedChanged(System.Object sender, System.EventArgs e)
		{
			if (checkBox_DispMag.Checked)
			{
				m_checkDspMag = true;
				checkBox_DspMaxMagX.Checked = true;
				checkBox_DspMaxMagY.Checked = true;
				checkBox_DspMaxMagZ.Checked = true;
			}
			else
			{
				m_checkDspMag = false;
				checkBox_DspMaxMagX.Checked = false;
				checkBox_DspMaxMagY.Checked = false;
				checkBox_DspMaxMagZ.Checked = false;
			}
			this.checkBox_DspMaxMagX_CheckedChanged(sender, e);
			this.checkBox_DspMaxMagY_CheckedChanged(sender, e);
			this.checkBox_DspMaxMagZ_CheckedChanged(sender, e);
		}
		/// <summary>
		/// The magnetic axis handlers only store their flag and leave the graph update to
		/// dispMaxMag.
		/// </summary>
		private void checkBox_DspMaxMagX_CheckedChanged(System.Object sender, System.EventArgs e)
		{
			m_checkDspMagX = checkBox_DspMaxMagX.Checked;
			dispMaxMag();
		}
		private void checkBox_DspMaxMagY_CheckedChanged(System.Object sender, System.EventArgs e)
		{
			m_checkDspMagY = checkBox_DspMaxMagY.Checked;
			dispMaxMag();
		}
		private void checkBox_DspMaxMagZ_CheckedChanged(System.Object sender, System.EventArgs e)
		{
			m_checkDspMagZ = checkBox_DspMaxMagZ.Checked;
			dispMaxMag();
		}
		/// <summary>
		/// Pushes the current flags to the graph for each of the seven ports of the active mode and
		/// repaints. This is the only display update here that covers mode 1 and mode 6.
		/// </summary>
		private void dispMaxMag()
		{
			for (int i = 0; i < 7; i++)
			{
				switch (m_iCmdMode)
				{
					// Mode 1 passes the AD flags (m_checkDspAD, AD1, AD2) in place of the magnetic
					// ones.
					case 1:
						// ８軸センサ管理用
						m_arrGraphAgeb[i].SetDspLine(m_checkDspAccel, m_checkDspX, m_checkDspY, m_checkDspZ,
									m_checkDspGyro, m_checkDspGyroX, m_checkDspGyroY, m_checkDspGyroZ, m_checkDspAD,
									m_checkDspAD1, m_checkDspAD2);
						break;
					case 2:
						// 加速度計測基板用
						m_arrGraphAgb[i].SetDspLine(m_checkDspAccel, m_checkDspX, m_checkDspY, m_checkDspZ,
																			m_checkDspGyro, m_checkDspGyroX, m_checkDspGyroY, m_checkDspGyroZ);
						break;
					case 3:
						// リニアセンサ用
					m_arrGraph[i].SetDspLine(m_checkDspX, m_checkDspY, m_checkDspZ);
						break;
					case 4:
						// 角速度計測基板用
						m_arrGraphGyb[i].SetDspLine(m_checkDspGyro, m_checkDspGyroX, m_checkDspGyroY, m_checkDspGyroZ);
						break;
					case 5:
						// 加速度・角速度計測基板
						m_arrGraphAgmb[i].SetDspLine(m_checkDspAccel, m_checkDspX, m_checkDspY, m_checkDspZ,
																			m_checkDspGyro, m_checkDspGyroX, m_checkDspGyroY, m_checkDspGyroZ,
																			m_checkDspMag, m_checkDspMagX, m_checkDspMagY, m_checkDspMagZ);
						break;
					// Mode 6 graphs take only the magnetic X, Y and Z flags.
					case 6:
						// linearmcb
						m_arrGraphMcb[i].SetDspLine(m_checkDspMagX, m_checkDspMagY, m_checkDspMagZ);
						break;
				}
			}
			this.Invalidate(true);			// 再表示
		}
		/// <summary>
		/// Starts magnetic calibration when the box is checked. It needs at least one open port,
		/// stops measuring, and asks the user to confirm. For modes 5 and 6 it restarts data
		/// collection on each used port, and then starts the calibration timer for any mode.
		/// Unchecking the box does nothing in this handler.
		/// </summary>
		private void checkBox_MagCalOn_CheckedChanged(System.Object sender, System.EventArgs e)
		{
			if (checkBox_MagCalOn.Checked)
			{
				// センサーと接続	センサーとの接続メッセージ、
				bool flgErr = true;
				// flgErr becomes false if any of the seven ports is open. Only when none is open
				// is the user warned.
				for (int i = 0; i < 7; i++)
				{
					if (m_arrPort[i].IsOpen)
					{
						flgErr = false;
					}
				}
				if (flgErr)
				{
					// すべてのセンサーと接続を行っていない場合は表示のＮＧとして、メッセージを表示
					MessageBox.Show("センサーと接続してください。",
						"注意",
						MessageBoxButtons.OK,
						MessageBoxIcon.Information);
					// Resetting the box to unchecked raises this handler again, and the unchecked
					// path does nothing.
					checkBox_MagCalOn.Checked = false;
				}
				else
				{
					// ドキュメントのplayボタン押下し同様にまずは、計測開始停止する
					this.button_stop_Click(sender, e);

					// The measurement has already been stopped at this point, so cancelling leaves
					// it stopped.
					DialogResult dlgRet = MessageBox.Show(
						"ＯＫ後、本体を８秒間手首を返しながら大きく８の字に振ってください",
						"キャリブレーション",
						MessageBoxButtons.OKCancel,
						MessageBoxIcon.Information,
						MessageBoxDefaultButton.Button1);
					// Any result other than OK unchecks the box and returns before the timer is
					// started.
					if (DialogResult.OK != dlgRet)
					{
						// マグネットキャリブレーション設定
						checkBox_MagCalOn.Checked = false;
						return;
					}
					// 計測測定モードの場合はそのまま起動
					switch (m_iCmdMode )
					{
						// For each port marked bUsePort, the receive buffer is cleared, the
						// command object is reset, and it is registered on the port before
						// fncMfsensorCmdSend starts collection. The timer below starts even in
						// modes other than 5 and 6, where no port is restarted.
						case 5:
							// linearagmctbの場合
							for(int iCnt=0; iCnt<7; iCnt++)
							{
								if(m_settingData.m_arrPortBattDat[iCnt].bUsePort)
								{
									// データ収集開始
									m_arrPort[ iCnt].ClearRxBuff();
									// init is called before SetCmdResp, so the port is given an
									// object that has already been reset.
									m_arrAgmbCmd[iCnt].init();
									m_arrPort[iCnt].SetCmdResp( m_arrAgmbCmd[iCnt]);
									fncMfsensorCmdSend(iCnt);
								}
							}
							break;
						case 6:
							// linearmcbの場合
							for(int iCnt=0; iCnt<7; iCnt++)
							{
								if(m_settingData.m_arrPortBattDat[iCnt].bUsePort)
								{
									// データ収集開始
									m_arrPort[ iCnt].ClearRxBuff();
									m_arrMcbCmd[iCnt].init();
									m_arrPort[iCnt].SetCmdResp( m_arrMcbCmd[iCnt]);
									fncMfsensorCmdSend(iCnt);
								}
							}
							break;
					}
					// 時刻計測開始
					timer_caribrationTime.Enabled = true;
				}
			}
		}

		/// <summary>
		/// The magnetic height is stored in m_iMaxMag but is applied only to the graphs of the
		/// current mode (5 or 6). Graphs of the other mode keep their old scale until this value
		/// changes again while that mode is active.
		/// </summary>
		private void numericUpDown_Height_uT_ValueChanged(System.Object sender, System.EventArgs e)
		{
			// 地磁気表示高さ変更表示
			m_iMaxMag = Convert.ToInt32(numericUpDown_Height_uT.Value);
			for (int i = 0; i < 7; i++)
			{
				switch (m_iCmdMode)
				{
					case 5:
						m_arrGraphAgmb[i].SetMax_uT(m_iMaxMag);
						break;
					case 6:
						m_arrGraphMcb[i].SetMax_uT(m_iMaxMag);
						break;
				}
			}
			this.Invalidate(true);			// 再表示
		}
		#endregion
		/// <summary>
		/// Hides all five graph arrays for every port, then shows and labels only the array that
		/// matches m_iCmdMode. Each pair of mode numbers, such as 2 and 9 or 5 and 7, shares one
		/// array. Any other mode, including 1, leaves every graph hidden.
		/// </summary>
		private void fncDspCommandDspChange()
		{
			for (int i = 0; i < 7; i++)
			{
				m_arrGraphAgb[i].Visible = false;
				m_arrGraph[i].Visible = false;
				m_arrGraphGyb[i].Visible = false;
				m_arrGraphAgmb[i].Visible = false;
				m_arrGraphMcb[i].Visible = false;
			}
			// Labels come from strPortLabel in m_arrPortBattDat, so that array must also hold at
			// least seven entries.
			switch (m_iCmdMode)
			{
				case 2:		//加速度計測基板
				case 9:		//加速度計測基板
					for (int i = 0; i < 7; i++)
					{
						m_arrGraphAgb[i].Visible = true;
						m_arrGraphAgb[i].SetLabel(m_settingData.m_arrPortBattDat[i].strPortLabel);
						// The arrange call sits inside the loop, so the layout is recomputed once
						// for each of the seven ports after that port's graph is made visible.
						this.ArrangeGraphAgb();
					}
					break;
				case 3:		//リニアセンサ
				case 10:	//リニアセンサ
					for (int i = 0; i < 7; i++)
					{
						m_arrGraph[i].Visible = true;
						m_arrGraph[i].SetLabel(m_settingData.m_arrPortBattDat[i].strPortLabel);
						this.ArrangeGraph();
					}
					break;
				case 4:		//角速度計測基板
				case 11:	//角速度計測基板
					for (int i = 0; i < 7; i++)
					{
						m_arrGraphGyb[i].Visible = true;
						m_arrGraphGyb[i].SetLabel(m_settingData.m_arrPortBattDat[i].strPortLabel);
						this.ArrangeGraphGyb();
					}
					break;
				case 5:		//linearagmctb
				case 7:		//linearagmctb
					for (int i = 0; i < 7; i++)
					{
						m_arrGraphAgmb[i].Visible = true;
						m_arrGraphAgmb[i].SetLabel(m_settingData.m_arrPortBattDat[i].strPortLabel);
						this.ArrangeGraphAgmb();
					}
					break;
				case 6:		//linearmcb
				case 8:		//linearmcb
					for (int i = 0; i < 7; i++)
					{
						m_arrGraphMcb[i].Visible = true;
						m_arrGraphMcb[i].SetLabel(m_settingData.m_arrPortBattDat[i].strPortLabel);
						this.ArrangeGraphMcb();
					}
					break;
			}
			this.Invalidate(true);			// 再表示
		}
		#region 表示幅変更イベント
		private void numericUpDown_WidthTime_ValueChanged(System.Object sender, System.EventArgs e)
		{
			// The draw timers read the width at every tick, so a new width shows from the next
			// tick while measuring, and from the next run when stopped.
			if (m_flgRunning)
			{
				// 画面更新
				this.Invalidate(true);			// 再表示
			}
		}
		#endregion
	}
}
