/*
 * Starts and stops sensor acquisition over up to seven serial ports from the form's Run, Memory
 * Run and Stop buttons. Memory Run opens CSV files on the command objects of the current mode,
 * sets m_flgFileSave and then calls the Run handler. The Run handler either arms one trigger-timed
 * capture on port 0, or queries every used port, sends each one a data command with a shared start
 * time and starts that mode's draw timer. m_iCmdMode picks which command array, graph array and
 * draw timer are used throughout. Stop undoes a run: it sends a stop to open ports, closes CSV
 * files, halts every timer and re-enables the Run controls.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace AccelViewer
{
	public partial class Form1 : Form
	{
		/// <summary>
		/// Every exit leaves Run and Memory Run disabled and Stop enabled, so Stop is the way back
		/// to an idle form after a failure. Only the normal end sets m_flgRunning. The labels share
		/// cleanup: FAILED re-enables the tools and the command menu, and CLOSE does nothing more.
		/// </summary>
		private void button_run_Click(object sender, EventArgs e) {
			uint uiStartTime = 0;
			bool retResp = false;
			DateTime dtStart;
			dataSampling dataSmpl;
			Image imgBatt;
			DateTime dtTarget;
			float battDat;
			uint trgTime;

			// ボタンコントロール
			button_run.Enabled = false;
			button_memoryRun.Enabled = false;
			button_stop.Enabled = true;
			this.listBox_MaxRange.Enabled = false;
			this.使用コマンドToolStripMenuItem.Enabled = false;

			dtTarget = new DateTime();
			// Trigger mode works only on port 0. Modes 5 and 6 have no case in either switch
			// below, so they go straight to the trigger time without preparing a command object.
			if( m_settingData.m_flgTrgMode == true ){
				// トリガ実行後判定
				if( m_flgAfterTrg == true ){
					// トリガ実行後の再度RUN！
					MessageBox.Show("トリガ設定する場合、トリガ情報を再度登録してください。",
						"トリガ実行は終了しました。", MessageBoxButtons.OK, MessageBoxIcon.Information
					);

					// ボタンを停止中にして終了
					button_run.Enabled = false;
					button_memoryRun.Enabled = false;
					button_stop.Enabled = true;
					fncToolEnableCtrl();
					this.使用コマンドToolStripMenuItem.Enabled = true;
					goto CLOSE;
				}

				// ＲＵＮ指定時の処理
				switch( m_iCmdMode ){
				case 1 :	// ＡＧＥＢ取得
					// ＧＳ＿ＶＥＲ取得
					m_arrAgebCmd[0].init();
					// A true return from fncSendGsensor is handled as failure. This branch leaves
					// through CLOSE rather than FAILED but sets the same button states by hand.
					retResp = fncSendGsensor(0);
					if( retResp == true ){
						// ボタンコントロール
						button_run.Enabled = false;
						button_memoryRun.Enabled = false;
						button_stop.Enabled = true;
						fncToolEnableCtrl();
						this.使用コマンドToolStripMenuItem.Enabled = true;
						goto CLOSE;
					}else{
						Thread.Sleep(100);
						m_arrAgebCmd[0].setWriteTimeFormat( m_settingData.m_bWriteTimeFormat );
					}
					break;
				case 2 :	// ＡＧＢ取得
					// ＧＳ＿ＶＥＲ取得
					m_arrAgbCmd[0].init();
					retResp = fncSendGsensor(0);
					if( retResp == true ){
						// ボタンコントロール
						button_run.Enabled = false;
						button_memoryRun.Enabled = false;
						button_stop.Enabled = true;
						fncToolEnableCtrl();
						this.使用コマンドToolStripMenuItem.Enabled = true;
						goto CLOSE;
					}else{
						Thread.Sleep(100);
						m_arrAgbCmd[0].setWriteTimeFormat( m_settingData.m_bWriteTimeFormat );
					}
					break;
				case 3:		// ＳＥＮＢ取得
					// ＧＳ＿ＶＥＲ取得
					m_arrSenbCmd[0].init();
					retResp = fncSendGsensor(0);
					if( retResp == true ){
						// ボタンコントロール
						button_run.Enabled = false;
						button_memoryRun.Enabled = false;
						button_stop.Enabled = true;
						fncToolEnableCtrl();
						this.使用コマンドToolStripMenuItem.Enabled = true;
						goto CLOSE;
					}else{
						Thread.Sleep(100);
						m_arrSenbCmd[0].setWriteTimeFormat( m_settingData.m_bWriteTimeFormat );
					}
					break;
				// GYB mode sends no version query here. It only resets the object, clears the
				// receive buffer and sets the time format.
				case 4:		// ＧＹＢ取得
					// write時間形式変更
					m_arrGybCmd[0].init();
					m_arrPort[0].ClearRxBuff();		// 受信バッファのクリア
					m_arrGybCmd[0].setWriteTimeFormat(m_settingData.m_bWriteTimeFormat);
					break;
				}


				// トリガ時刻設定
				// The trigger time is now plus the set hours, minutes and seconds, so it is a
				// relative offset. If the offset crosses midnight, only the time of day is kept.
				dtTarget = DateTime.Now.AddHours( m_settingData.m_iTrgTimeHH );
				dtTarget = dtTarget.AddMinutes( m_settingData.m_iTrgTimeMM );
				dtTarget = dtTarget.AddSeconds( m_settingData.m_iTrgTimeSS );

				// Packs the time of day as HHMMSSmmm. For example, 13:45:07.250 gives
				// ((13*100+45)*100+7)*1000+250 = 134507250. The largest value is 235959999, which
				// fits in a uint.
				trgTime = (uint)(((dtTarget.Hour * 100 + dtTarget.Minute) * 100 + dtTarget.Second) * 1000 + dtTarget.Millisecond);

				// モード選択でトリガタイミングコマンド発行
				if( fncSendTxtrg( trgTime ) == true ){
					// ボタンコントロール
					MessageBox.Show( "トリガコマンドの発行に失敗しました。\n最初からやり直してください。","トリガ登録失敗",
						MessageBoxButtons.OK, MessageBoxIcon.Information
					);
					goto FAILED;
				}else{
					// Each case resets the command object and empties the receive buffer before
					// sending, so leftover bytes from the version query are dropped. The fixed
					// 10000 and false differ from the direct path below, which passes the computed
					// start time and true.
					switch( m_iCmdMode ){
					case 1 :	// ＡＧＥＢ取得
						// センサーデータ取得コマンド発行
						m_arrAgebCmd[0].init();
						m_arrPort[0].ClearRxBuff();		// 受信バッファのクリア
						Thread.Sleep(10);
						retResp = fncSendAgeb( 0, 10000, false );
						break;
					case 2 :	// ＡＧＢ取得
						// センサーデータ取得コマンド発行
						m_arrAgbCmd[0].init();
						m_arrPort[0].ClearRxBuff();		// 受信バッファのクリア
						Thread.Sleep(10);
						retResp = fncSendAgb( 0, 10000, false );
						break;
					case 3:		// ＳＥＮＢ取得
						// センサーデータ取得コマンド発行
						m_arrSenbCmd[0].init();
						m_arrPort[0].ClearRxBuff();		// 受信バッファのクリア
						Thread.Sleep(10);
						retResp = fncSendSenb( 0, 10000, false );
						break;
					case 4:		// ＧＹＢ取得
						// センサーデータ取得コマンド発行
						m_arrGybCmd[0].init();
						m_arrPort[0].ClearRxBuff();		// 受信バッファのクリア
						Thread.Sleep(10);
						retResp = fncSendGyb( 0, 10000, false );
						break;
					}
					if( retResp == true ){
						// ボタンコントロール
						MessageBox.Show( "トリガ起動時のセンサーデータ取得コマンドが失敗しました。",
								"トリガ起動失敗", MessageBoxButtons.OK, MessageBoxIcon.Information
								);
						goto FAILED;
					}else{

						// ポートを一度閉じる
						Thread.Sleep(10);
	
						// ポートを閉じている場合は閉じる
						if( m_arrPort[0].IsOpen == true ){
							m_arrPort[0].Close();
						}
	
						// 受信ポート再接続まで...
						Thread.Sleep(100);
	
						// ポートをオープン
						if ( m_arrPort[0].Open( m_settingData.m_strTrgCmdRcvPort ) == true  ){
							Debug.WriteLine( "trg receive open OK" );
						}else{
							Debug.WriteLine( "trg receive open NG" );
							MessageBox.Show( "トリガ受信ポートのオープンに失敗しました。\n最初からやり直してください。",
								"トリガ起動失敗", MessageBoxButtons.OK, MessageBoxIcon.Information
							);
							goto FAILED;
						}

						// 取得コマンド再発行処理
						// どうやら取得安定させるためにちょっとまて
						Thread.Sleep(100);
						// The SetXxxCmd calls take the same 10000 and false as the command sent
						// before the reopen. They add the sampling time and average count from the
						// settings.
						switch( m_iCmdMode ){
						case 1 :	// ＡＧＥＢ取得
							dataSmpl = m_settingData.m_Sampling;
							m_arrAgebCmd[0].SetAgebCmd( false, 10000, dataSmpl.iSamplingTime, dataSmpl.iAverageCount, 
								0
							);
							break;
						case 2 :	// ＡＧＢ取得
							dataSmpl = m_settingData.m_Sampling;
							m_arrAgbCmd[0].SetAgbCmd( false, 10000, dataSmpl.iSamplingTime, dataSmpl.iAverageCount, 
								0
							);
							break;
						case 3:		// ＳＥＮＢ取得
							dataSmpl = m_settingData.m_Sampling;
							m_arrSenbCmd[0].SetSenbCmd( false, 10000, dataSmpl.iSamplingTime, dataSmpl.iAverageCount, 
								0
							);
							break;
						case 4:		// ＧＹＢ取得
							dataSmpl = m_settingData.m_Sampling;
							m_arrGybCmd[0].SetGybCmd( false, 10000, dataSmpl.iSamplingTime, dataSmpl.iAverageCount, 
								0
							);
							break;
						}

						// Only the trigger draw timer is started here; the battery timer and the
						// per-mode draw timers are not touched. m_flgAfterTrg records that the
						// trigger has been used.
						timer_drawTrgTiming.Interval = m_settingData.m_Sampling.iDrawInterval;
						timer_drawTrgTiming.Enabled = true;
						m_flgAfterTrg = true;
					}
				}
			}else{
				// 何も設定されていない場合、ＲＵＮ！
				// （起動時刻の判定なし！）
				Thread.Sleep( 10 );
				// First pass over the seven ports, skipping ports not marked in use. For modes
				// with a version query, a failure on any port ends the run through FAILED and
				// leaves later ports unvisited. After the query, the command object is reset and
				// attached with SetCmdResp, and its battery value and image are shown on that
				// port's graph.
				for( int i=0; i<7; i++ ){
					if( m_settingData.m_arrPortBattDat[i].bUsePort == false ) continue;
					m_arrPort[i].ClearRxBuff();		// 受信バッファのクリア
					switch( m_iCmdMode ){
					case 1 :	// ＡＧＥＢ取得
						// ＧＳ＿ＶＥＲ取得
						m_arrAgebCmd[i].init();
						retResp = fncSendGsensor(i);
						if( retResp == true ){
							goto FAILED;
						}else{
							Thread.Sleep(100);
							m_arrAgebCmd[i].init();
							m_arrPort[i].SetCmdResp( m_arrAgebCmd[i] );
							battDat = m_arrAgebCmd[i].getBattDat();
							imgBatt = GetBattImage( battDat );
							m_arrGraphAgeb[i].SetBatt( battDat, imgBatt );
							m_arrAgebCmd[i].setWriteTimeFormat( m_settingData.m_bWriteTimeFormat );


						}
						break;
					case 2 :	// ＡＧＢ取得
						// ＧＳ＿ＶＥＲ取得
						m_arrAgbCmd[i].init();
						retResp = fncSendGsensor(i);
						if( retResp == true ){
							goto FAILED;
						}else{
							Thread.Sleep(100);
							m_arrAgbCmd[i].init();
							m_arrPort[i].SetCmdResp( m_arrAgbCmd[i] );
							battDat = m_arrAgbCmd[i].getBattDat();
							imgBatt = GetBattImage( battDat );
							m_arrGraphAgb[i].SetBatt( battDat, imgBatt );
							m_arrAgbCmd[i].setWriteTimeFormat( m_settingData.m_bWriteTimeFormat );


						}
						break;
					case 3:		// ＳＥＮＢ取得
						// ＧＳ＿ＶＥＲ取得
						m_arrSenbCmd[i].init();
						retResp = fncSendGsensor(i);
						if( retResp == true ){
							goto FAILED;
						}else{
							Thread.Sleep(100);
							m_arrSenbCmd[i].init();
							m_arrPort[i].SetCmdResp( m_arrSenbCmd[i] );
							battDat = m_arrSenbCmd[i].getBattDat();
							imgBatt = GetBattImage( battDat );
							m_arrGraph[i].SetBatt( battDat, imgBatt );
							m_arrSenbCmd[i].setWriteTimeFormat( m_settingData.m_bWriteTimeFormat );


						}
						break;
					// Modes 4 and 6 skip the version query. They go straight to attaching the
					// command object and showing the battery value. Modes 5 and 6 also pass
					// bMagCalCsvOut to setWriteMode.
					case 4:		// ＧＹＢ取得
						m_arrGybCmd[i].init();
						m_arrPort[i].SetCmdResp( m_arrGybCmd[i] );
						battDat = m_arrGybCmd[i].getBattDat();
						imgBatt = GetBattImage( battDat );
						m_arrGraphGyb[i].SetBatt( battDat, imgBatt );
						m_arrGybCmd[i].setWriteTimeFormat( m_settingData.m_bWriteTimeFormat );
						break;
                    case 5:     // センサー生値取得
						// ＧＳ＿ＶＥＲ取得
						retResp = fncSendGsensor(i);
						if( retResp == true ){
							goto FAILED;
						}else{
							Thread.Sleep(100);
							m_arrAgmbCmd[i].init();
							m_arrPort[i].SetCmdResp( m_arrAgmbCmd[i] );
							battDat = m_arrAgmbCmd[i].getBattDat();
							imgBatt = GetBattImage( battDat );
							m_arrGraphAgmb[i].SetBatt( battDat, imgBatt );
							m_arrAgmbCmd[i].setWriteTimeFormat( m_settingData.m_bWriteTimeFormat );
                            m_arrAgmbCmd[i].setWriteMode( m_settingData.m_Sampling.bMagCalCsvOut );
                        }
						break;
					case 6:		// 地磁気補正センサー取得
						m_arrMcbCmd[i].init();
						m_arrPort[i].SetCmdResp( m_arrMcbCmd[i] );
						battDat = m_arrMcbCmd[i].getBattDat();
						imgBatt = GetBattImage( battDat );
						m_arrGraphMcb[i].SetBatt( battDat, imgBatt );
						m_arrMcbCmd[i].setWriteTimeFormat( m_settingData.m_bWriteTimeFormat );
						m_arrMcbCmd[i].setWriteMode( m_settingData.m_Sampling.bMagCalCsvOut );

                        break;
					}
				}

				// コマンド起動時刻を現在から開始マージン秒後に設定する。
				dtStart = DateTime.Now.AddSeconds( m_settingData.m_Sampling.iStartTimeMargin );
				// Uses the same HHMMSSmmm packing as trgTime but with milliseconds left at zero.
				// For example, 09:59:58 plus a 5 s margin gives 10:00:03, packed as
				// ((10*100+0)*100+3)*1000 = 100003000. Every used port gets this one value. The
				// date is dropped, so a margin that crosses midnight wraps to a small value.
				uiStartTime = (uint)(((dtStart.Hour * 100 + dtStart.Minute) * 100 + dtStart.Second) * 1000);

				// Second pass sends the data command with the shared start time and true, and the
				// first failure leaves through FAILED. Modes 3 to 6 attach the object with
				// SetCmdResp again after init; modes 1 and 2 do not repeat it.
				for( int i=0; i<7; i++ ){

					if( m_settingData.m_arrPortBattDat[i].bUsePort == false ) continue;
					m_arrPort[i].ClearRxBuff();		// 受信バッファのクリア
					switch( m_iCmdMode ){
					case 1 :	// ＡＧＥＢ取得
						// センサーデータ取得コマンド発行
						m_arrAgebCmd[i].init();
						retResp = fncSendAgeb( i, uiStartTime, true );
						if( retResp == true ){
							goto FAILED;
						}
						break;
					case 2 :	// ＡＧＢ取得
						// センサーデータ取得コマンド発行
						m_arrAgbCmd[i].init();
						retResp = fncSendAgb( i, uiStartTime, true );
						if( retResp == true ){
							goto FAILED;
						}
						break;
					case 3:		// ＳＥＮＢ取得
						// センサーデータ取得コマンド発行
						m_arrSenbCmd[i].init();
						m_arrPort[i].SetCmdResp( m_arrSenbCmd[i] );
						retResp = fncSendSenb( i, uiStartTime, true );
						if( retResp == true ){
							goto FAILED;
						}
						break;
					case 4:		// ＧＹＢ取得
						// センサーデータ取得コマンド発行
						m_arrGybCmd[i].init();
						m_arrPort[i].SetCmdResp( m_arrGybCmd[i] );
						retResp = fncSendGyb( i, uiStartTime, true );
						if( retResp == true ){
							goto FAILED;
						}
						break;
					case 5 :	// センサー生値取得
						// センサーデータ取得コマンド発行
						m_arrAgmbCmd[i].init();
						m_arrPort[i].SetCmdResp( m_arrAgmbCmd[i] );
						retResp = fncSendAgmb( i, uiStartTime, true );
						if( retResp == true ){
							goto FAILED;
						}
						break;
					case 6:		// 地磁気補正センサー取得
						// センサーデータ取得コマンド発行
						m_arrMcbCmd[i].init();
						m_arrPort[i].SetCmdResp( m_arrMcbCmd[i] );
						retResp = fncSendMcb( i, uiStartTime, true );
						if( retResp == true ){
							goto FAILED;
						}
						break;
					}
				}
				// どうやら取得安定させるためにちょっとまて
				Thread.Sleep( 10 );


				// バッテリチェックを有効化したら、180秒間隔でのチェック開始
				if (m_settingData.m_bBatteryCheck ){
					this.timer_BatteryCheckTmg_Tick( sender, e );
					this.timer_BatteryCheckTmg.Interval = 180000;
					this.timer_BatteryCheckTmg.Enabled = true;
				}else{
					this.timer_BatteryCheckTmg.Enabled = false;
				}

				// Each mode has its own draw timer. All of them use iDrawInterval, which a Windows
				// Forms timer reads as milliseconds.
				switch( m_iCmdMode ){
				case 1 :	// ＡＧＥＢ取得
					timer_drawAgebTiming.Interval = (m_settingData.m_Sampling.iDrawInterval );
					timer_drawAgebTiming.Enabled = true;
					ArrangeGraphAgeb();
					break;
				case 2 :	// ＡＧＢ取得
					timer_drawAgbTiming.Interval = (m_settingData.m_Sampling.iDrawInterval );
					timer_drawAgbTiming.Enabled = true;
					ArrangeGraphAgb();
					break;
				case 3:		// ＳＥＮＢ取得
					timer_drawTiming.Interval = ( m_settingData.m_Sampling.iDrawInterval );
					timer_drawTiming.Enabled = true;
					this.ArrangeGraph();
					break;
				case 4:		// ＧＹＢ取得
					timer_drawGybTiming.Interval = ( m_settingData.m_Sampling.iDrawInterval );
					timer_drawGybTiming.Enabled = true;
					ArrangeGraphGyb();
					break;
				case 5:		// センサー生値取得
					timer_drawAgmbTiming.Interval = ( m_settingData.m_Sampling.iDrawInterval );
					timer_drawAgmbTiming.Enabled = true;
					ArrangeGraphAgmb();
					break;

				case 6:		// 地磁気補正センサー取得
					timer_drawMcbTiming.Interval = ( m_settingData.m_Sampling.iDrawInterval );
					timer_drawMcbTiming.Enabled = true;
					ArrangeGraphMcb();
					break;
				}
			}
			// Both successful paths, trigger and direct, reach this point, and m_flgRunning is set
			// only here.
			fncSetColor();

			//描画の変更処理
			fncToolEnableCtrl();
			dispMaxMag();		// 表示フラグをグラフへ
			this.Invalidate(true);

			m_flgRunning = true;
			return;

		// Failure leaves Run and Memory Run disabled and Stop enabled. listBox_MaxRange stays
		// disabled until Stop is pressed, and m_flgRunning is not set.
		FAILED:
			// ボタンコントロール
			button_run.Enabled = false;
			button_memoryRun.Enabled = false;
			button_stop.Enabled = true;
			fncToolEnableCtrl();
			this.使用コマンドToolStripMenuItem.Enabled = true;
		CLOSE:;
		}


		/// <summary>
		/// Prepares CSV recording and then runs. Without a trigger, each port in use needs a file
		/// name; an empty name on any port, or a file that fails to open, stops before the run. In
		/// trigger mode a file is opened only when m_flgTrgCmdOverWrite is set, and it is opened on
		/// the SENB object of port 0.
		/// </summary>
		private void button_memoryRun_Click(object sender, EventArgs e) {
			bool retResp = false;
			settingData sData = m_settingData;
			dataPortBattery pbData;
			
			if( sData.m_flgTrgMode == false ){
				for( int i=0; i<7; i++ ){
					pbData = m_settingData.m_arrPortBattDat[i];
					if( pbData.bUsePort == false ) continue;

					// An already open file is closed first. After 10 ms the file is opened in
					// m_strFolderName with the port's own overwrite flag, and a true return from
					// openCsvFile is handled as failure.
					if( pbData.strCsvFileName.Length > 0 ) {

						switch( m_iCmdMode ){
						case 1 :	// ＡＧＥＢ取得
							if( m_arrAgebCmd[i].IsOpen() == true ){
								m_arrAgebCmd[i].closeCsvFile();
							}
							Thread.Sleep(10);
							retResp = m_arrAgebCmd[i].openCsvFile(
								sData.m_strFolderName,
								pbData.strCsvFileName,
								pbData.bOverWrite
								);
							break;
						case 2 :	// ＡＧＢ取得
							if( m_arrAgbCmd[i].IsOpen() == true ){
								m_arrAgbCmd[i].closeCsvFile();
							}
							Thread.Sleep(10);
							retResp = m_arrAgbCmd[i].openCsvFile(
								sData.m_strFolderName,
								pbData.strCsvFileName,
								pbData.bOverWrite
								);
							break;
						case 3:		// ＳＥＮＢ取得
							if( m_arrSenbCmd[i].IsOpen() == true ){
								m_arrSenbCmd[i].closeCsvFile();
							}
							Thread.Sleep(10);
							retResp = m_arrSenbCmd[i].openCsvFile(
								sData.m_strFolderName,
								pbData.strCsvFileName,
								pbData.bOverWrite
								);
							break;
						case 4:		// ＧＹＢ取得
							if( m_arrGybCmd[i].IsOpen() == true ){
								m_arrGybCmd[i].closeCsvFile();
							}
							Thread.Sleep(10);
							retResp = m_arrGybCmd[i].openCsvFile(
								sData.m_strFolderName,
								pbData.strCsvFileName,
								pbData.bOverWrite
								);
							break;
						case 5 :	// センサー生値取得
							if( m_arrAgmbCmd[i].IsOpen() == true ){
								m_arrAgmbCmd[i].closeCsvFile();
							}
							Thread.Sleep(10);
							retResp = m_arrAgmbCmd[i].openCsvFile(
								sData.m_strFolderName,
								pbData.strCsvFileName,
								pbData.bOverWrite
								);
							break;
						case 6:		// 地磁気補正センサー取得
							if( m_arrMcbCmd[i].IsOpen() == true ){
								m_arrMcbCmd[i].closeCsvFile();
							}
							Thread.Sleep(10);
							retResp = m_arrMcbCmd[i].openCsvFile(
								sData.m_strFolderName,
								pbData.strCsvFileName,
								pbData.bOverWrite
								);
							break;
						}
						// A failure on one port ends the loop and no run starts. Files opened on
						// earlier ports in this pass stay open.
						if( retResp == true ){
							MessageBox.Show( "書き込みファイルを確認して、再度実行してください。",
								"error!", MessageBoxButtons.OK, MessageBoxIcon.Error
							);
							goto CLOSE;
						}
					}else{
						MessageBox.Show( "ＣＳＶファイル名が設定されていません。記録するＣＳＶファイル名を入力してください。",
							"error!", MessageBoxButtons.OK, MessageBoxIcon.Error
						);
						goto CLOSE;
					}
				}
			}else{
				
				// The flag that guards this branch is also passed as the overwrite argument, so
				// that argument is always true here. When the flag is off, no file is opened and
				// the run still starts with m_flgFileSave set.
				if( sData.m_flgTrgCmdOverWrite == true ){
					if( sData.m_strTrgCmdCsvFileName.Length > 0 ) {

						// ＳＥＮＢ取得
						if( m_arrSenbCmd[0].IsOpen() == true ){
							m_arrSenbCmd[0].closeCsvFile();
						}
						Thread.Sleep(10);
						if( m_arrSenbCmd[0].openCsvFile(
							sData.m_strFolderName, sData.m_strTrgCmdCsvFileName, sData.m_flgTrgCmdOverWrite
							) == true ){
							MessageBox.Show( "書き込みファイルを確認して、再度実行してください。",
								"error!", MessageBoxButtons.OK, MessageBoxIcon.Error
							);
							goto CLOSE;
						}
					}else{
						MessageBox.Show( "ＣＳＶファイル名が設定されていません。記録するＣＳＶファイル名を入力してください。",
							"error!", MessageBoxButtons.OK, MessageBoxIcon.Error
						);
						goto CLOSE;
					}
				}
			}


			// Set before the Run handler is called. The Run handler's failure paths leave it as
			// set here.
			m_flgFileSave = true;
			this.button_run_Click( sender, e );
		CLOSE:;



		}
		/// <summary>
		/// Trigger mode works only on port 0 and the SENB object, and reports stop problems in
		/// dialogs. The direct path visits all seven ports and sends a stop only to open ones. It
		/// logs reply problems to Debug without a dialog and closes the CSV file on the current
		/// mode's object for every port.
		/// </summary>
		private void button_stop_Click(object sender, EventArgs e) {
			this.Cursor = Cursors.WaitCursor;
			string strMsg1;
			int iRet = 0;
			string strMsg2;
			string strMsg3;

			int iRet2 = 0;
			int i;
            
			if( m_settingData.m_flgTrgMode == true ){
				button_stop.Enabled = false;

				if( m_arrPort[0].IsOpen == true ){
					// 停止コマンド発行
					iRet2 = fncStopAllSetting( 0 );
					// A non-zero result from fncStopAllSetting means the stop failed. GetRetCmd on
					// the SENB object of port 0 gives the reason whatever m_iCmdMode is: 1 for an
					// NG reply, 2 for no reply, anything else for another error.
					if( iRet2 != 0 ){
						int iRetCmd = m_arrSenbCmd[0].GetRetCmd();

						switch( iRetCmd ){
						case 1:		// NG応答
							strMsg1 = m_settingData.m_arrPortBattDat[0].strPortLabel + "のstop allコマンドの応答が“ＮＧ”です。";
							Debug.WriteLine( "button_stop_Click : " + strMsg1 );
							MessageBox.Show( strMsg1,
								"コマンド応答判定", MessageBoxButtons.OK, MessageBoxIcon.Exclamation
							);
							MessageBox.Show( "トリガ接続前に停止した場合、以降の接続に問題が発生します。\n一度アプリとセンサーを切断した後初めから再起動してください。" );
							break;
						// A timeout only goes to the Debug output. The NG and other-error cases
						// also show two dialogs.
						case 2:		// 応答無
							strMsg1 = m_settingData.m_arrPortBattDat[0].strPortLabel + "のstop allコマンドでタイムアウトが発生しました。\nセンサーの電源が入っているか確認してください。";
							Debug.WriteLine( "button_stop_Click : " + strMsg1 );
							break;
						default:
							strMsg3 = m_settingData.m_arrPortBattDat[0].strPortLabel + "のstop allコマンドで異常が発生しました。\n処理を中断します。";
							Debug.WriteLine( "button_stop_Click : " + strMsg3 );
							MessageBox.Show( strMsg3,
								"コマンド応答判定", MessageBoxButtons.OK, MessageBoxIcon.Exclamation
							);
							MessageBox.Show( "トリガ接続前に停止した場合、以降の接続に問題が発生します。\n一度アプリとセンサーを切断した後初めから再起動してください。" );
							break;
						}
					}
				}
				// The CSV file and port 0 are closed even when the stop command failed or the port
				// was already closed.
				Thread.Sleep( 100 );
				m_arrSenbCmd[0].closeCsvFile();
				// ポートが開いている場合は閉じる
				if( m_arrPort[0].IsOpen == true ){
					Debug.WriteLine("button_stop_Click : close[0]" );
					m_arrPort[0].Close();
				}
			}else{
				// １ポート毎に停止。
				for( i = 0; i < 7; i++ ){
					// センサーのコマンド終了にデータが必要かどうか判定
					if( m_arrPort[i].IsOpen == true ){
						// 停止コマンド発行
						iRet2 = fncStopAllSetting( i );
						if( iRet2 != 0 ){
							// Reads the reply code from the command object of the current mode on
							// this port. The code uses the same 1 and 2 meanings as in trigger
							// mode.
							switch( m_iCmdMode ){
							case 1 :	// ＡＧＥＢ取得
								iRet = m_arrAgebCmd[i].GetRetCmd();
								break;
							case 2 :	// ＡＧＢ取得
								iRet = m_arrAgbCmd[i].GetRetCmd();
								break;
							case 3:		// ＳＥＮＢ取得
								iRet = m_arrSenbCmd[i].GetRetCmd();
								break;
							case 4:		// ＧＹＢ取得
								iRet = m_arrGybCmd[i].GetRetCmd();
								break;
							case 5:		// センサー生値取得
								iRet = m_arrAgmbCmd[i].GetRetCmd();
								break;
							case 6:		// 地磁気補正センサー取得
								iRet = m_arrMcbCmd[i].GetRetCmd();
								break;
							}
							switch( iRet ){
							case 1:		// NG応答
								strMsg1 = m_settingData.m_arrPortBattDat[i].strPortLabel + "のstop allコマンドの応答が“ＮＧ”です。";
								Debug.WriteLine( "button_stop_Click : " + strMsg1 );
								break;
							case 2:		// 応答無
								strMsg2 = m_settingData.m_arrPortBattDat[i].strPortLabel + "のstop allコマンドでタイムアウトが発生しました。\nセンサーの電源が入っているか確認してください。";
								Debug.WriteLine( "button_stop_Click : " + strMsg2 );
								break;
							default:
								strMsg3 = m_settingData.m_arrPortBattDat[i].strPortLabel + "のstop allコマンドで異常が発生しました。\n処理を中断します。";
								Debug.WriteLine( "button_stop_Click : " + strMsg3 );
								break;
							}
						}
					}

					// Runs for each of the seven ports, open or not and in use or not, on the
					// object of the current mode.
					switch( m_iCmdMode ){
					case 1 :	// ＡＧＥＢ取得
						m_arrAgebCmd[i].closeCsvFile();
						break;
					case 2 :	// ＡＧＢ取得
						m_arrAgbCmd[i].closeCsvFile();
						break;
					case 3:		// ＳＥＮＢ取得
						m_arrSenbCmd[i].closeCsvFile();
						break;
					case 4:		// ＧＹＢ取得
						m_arrGybCmd[i].closeCsvFile();
						break;
					case 5:		// センサー値取得
						m_arrAgmbCmd[i].closeCsvFile();
						break;
					case 6:		// 地磁気補正センサー取得
						m_arrMcbCmd[i].closeCsvFile();
						break;
					}
				}
			}
		
			// All nine timers are turned off whatever mode ran, including the memory draw timer.
			// m_flgMemDisp is cleared along with m_flgRunning.
			this.timer_BatteryCheckTmg.Enabled = false;
			timer_drawTiming.Enabled = false;
			timer_drawAgbTiming.Enabled  = false;
			timer_drawAgebTiming.Enabled= false;
			timer_drawGybTiming.Enabled= false;
			timer_drawMcbTiming.Enabled= false;
			timer_drawAgmbTiming.Enabled= false;
			timer_drawTrgTiming.Enabled= false;
			timer_memoryDrawTiming.Enabled = false;
			
			m_flgRunning = false;
			m_flgMemDisp = false;

			// Unlike the Run handler's exits, this re-enables Run, Memory Run and
			// listBox_MaxRange, and disables Stop.
			button_run.Enabled = true;
			button_memoryRun.Enabled = true;
			button_stop.Enabled = false;
			fncToolEnableCtrl();
			this.listBox_MaxRange.Enabled = true;
			this.使用コマンドToolStripMenuItem.Enabled = true;
			this.Cursor = Cursors.Default;

			// The current mode's graphs are laid out again only after every draw timer has been
			// stopped, and then the whole form is repainted.
			switch( m_iCmdMode ){
			case 1 :	// ＡＧＥＢ取得
				ArrangeGraphAgeb();
				break;
			case 2 :	// ＡＧＢ取得
				ArrangeGraphAgb();
				break;
			case 3:		// ＳＥＮＢ取得
				ArrangeGraph();
				break;
			case 4:		// ＧＹＢ取得
				ArrangeGraphGyb();
				break;
			case 5:		// センサー値取得
				ArrangeGraphAgmb();
				break;
			case 6:		// 地磁気補正センサー取得
				ArrangeGraphMcb();
				break;
			}
			this.Invalidate(true);
		}
	}
}
