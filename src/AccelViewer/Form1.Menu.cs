/*
 * Menu handlers for this form: closing it, showing the about dialog, opening the PDF manual, and
 * two settings dialogs that share m_settingData. The port/battery handler saves the accepted
 * settings, then reopens the serial ports in m_arrPort and sends each port a stop command, the
 * memory-mode setting, the time setting and a graph label, before re-arranging the graphs chosen
 * by m_iCmdMode. In trigger mode only port 0 is used, opened on the trigger-command port. The
 * sampling handler only saves its settings and repaints. Defining DEBUG here keeps the
 * Debug.WriteLine calls below compiled in, even in builds without that symbol.
 */
#define DEBUG
using System;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Threading;

namespace AccelViewer
{
    public partial class Form1 : Form
    {
        private void closeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Closes the form through the normal Form.Close path, so its closing events still run.
            Close();
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DlgAbout f = new DlgAbout();
            f.ShowDialog();
            // A form shown with ShowDialog is not disposed when it closes, so it is disposed here
            // by hand.
            f.Dispose();
        }

        private void manualPDFToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string strMyPath = Application.StartupPath + @"\Manual.pdf";
            // The manual is looked up only beside the executable; when it is missing, an error box
            // is shown and nothing is launched.
            if (false == System.IO.File.Exists(strMyPath))
            {
                MessageBox.Show(
                    "マニュアル\"Manual.pdf\"が実行ディレクトリに存在しません！",
                    "error",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
            else
            {
                // The PDF path is handed to Process.Start.
                System.Diagnostics.Process.Start(strMyPath);
            }
        }

        // ポートバッテリ設定
        private void portBatteryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string strMsg;
            int ret, sts;
            DlgPortAndBattery appPortAndBattery = new DlgPortAndBattery();
            // The wait cursor is set here, and every exit below, including early returns, sets it
            // back to Default.
            this.Cursor = Cursors.WaitCursor;
            // The current running flag is copied into the settings before they are passed by
            // reference, so the dialog sees the live run state.
            m_settingData.m_flgRunning = m_flgRunning;
            appPortAndBattery.setData(ref m_settingData);

            DialogResult dlgPortAndBattery = appPortAndBattery.ShowDialog();
            // The dialog is disposed before its result is checked; the result is already held in
            // dlgPortAndBattery.
            appPortAndBattery.Dispose();
            if (DialogResult.Cancel == dlgPortAndBattery)
            {
                this.Cursor = Cursors.Default;
                return;
            }
            // Settings are written before any port work, so they stay saved even if a later step
            // aborts the handler.
            m_settingData.writeAllSettingData();

            string strMessage, strNG;
            // トリガモードのときはport[0]しか処理しない
            if (true == m_settingData.m_flgTrgMode) // trg mode
            {
                // Port 0's receive buffer is cleared and the after-trigger flag reset before the
                // ports are reopened for trigger use.
                m_arrPort[0].ClearRxBuff();
                m_flgAfterTrg = false;
                // 全部のポートをクローズする
                for (int i = 0; i < 7; i++)
                {
                    // Only ports that are marked in use and currently open are closed; the return
                    // value of Close is ignored in this branch.
                    if ((true == m_settingData.m_arrPortBattDat[i].bUsePort) &&
                        (true == m_arrPort[i].IsOpen))
                    {
                        m_arrPort[i].Close();
                        Thread.Sleep(10);
                    }
                }

                // トリガコマンド送信用の指定されたポートをオープンする
                if (m_arrPort[0].Open(m_settingData.m_strTrgCmdSndPort))
                {
                    System.Diagnostics.Debug.WriteLine("open OK");
                }
                else
                {
                    System.Diagnostics.Debug.WriteLine("open NG");
                }
                // A failed open is only logged, and processing goes on with the pause and the
                // commands that follow.
                Thread.Sleep(100);

                // F/W内の動作中のコマンドを停止
                if (true == m_settingData.m_arrPortBattDat[0].bUsePort)
                {
                    // Stop is sent only when port 0 is marked in use. On a nonzero result,
                    // GetRetCmd tells the cause (1 = NG reply, 2 = timeout, others = other error),
                    // but the message goes only to debug output and the handler continues.
                    ret = fncStopAllSetting(0);
                    if (0 != ret)
                    {
                        sts = m_arrSenbCmd[0].GetRetCmd();
                        switch (sts)
                        {
                            case 1:
                                strNG = "のstop senbコマンドの応答が“ＮＧ”です。";
                                strMessage = m_settingData.m_arrPortBattDat[0].strPortLabel + strNG;
                                System.Diagnostics.Debug.WriteLine("portBatteryToolStripMenuItem_Click : " + strMessage);
                                break;
                            case 2:
                                strMessage = m_settingData.m_arrPortBattDat[0].strPortLabel + "のstop allコマンドでタイムアウトが発生しました。\nセンサーの電源が入っているか確認してください。";
                                System.Diagnostics.Debug.WriteLine("portBatteryToolStripMenuItem_Click : " + strMessage);
                                break;
                            default:
                                strMessage = m_settingData.m_arrPortBattDat[0].strPortLabel + "のstop senbコマンドで異常が発生しました。\n処理を中断します。";
                                System.Diagnostics.Debug.WriteLine("portBatteryToolStripMenuItem_Click : " + strMessage);
                                break;
                        }
                    }
                    System.Diagnostics.Debug.WriteLine("portBatteryToolStripMenuItem_Click(trg) : stop all command : port[0]");
                }

                //--------------------
                // Memory mode

                if (fncMemModeCheckAndSetting(0)) // メモリモード取得＋設定
                {
                    // fncMemModeCheckAndSetting and fncTimeSetting return true on failure; the
                    // handler then returns without re-enabling the run buttons or re-arranging
                    // graphs.
                    this.Cursor = Cursors.Default;
                    return;
                }
                if (fncTimeSetting(0)) // 時間設定
                {
                    this.Cursor = Cursors.Default;
                    return;
                }
                // ラベル
                switch (m_iCmdMode)
                {
                    case 1:
                        // In trigger mode only command modes 1 to 4 get the trigger label; modes 5
                        // and 6 set no label here.
                        m_arrGraphAgeb[0].SetLabel(m_settingData.m_strTrgCmdLabel);
                        break;
                    case 2:
                        m_arrGraphAgb[0].SetLabel(m_settingData.m_strTrgCmdLabel);
                        break;
                    case 3:
                        m_arrGraph[0].SetLabel(m_settingData.m_strTrgCmdLabel);
                        break;
                    case 4:
                        m_arrGraphGyb[0].SetLabel(m_settingData.m_strTrgCmdLabel);
                        break;
                    default:
                        break;
                }
            }
            else 
            { 
                // ポートのクローズ／オープン
                for (int i = 0; i < 7; i++)
                {
                    // Every open port is closed whether or not it is in use, then reopened only if
                    // marked in use, so a port whose use flag was cleared ends up closed. A Close
                    // result of true is treated as failure, and the reopen of that port is
                    // skipped.
                    if (true == m_arrPort[i].IsOpen)
                    {
                        System.Diagnostics.Debug.WriteLine("port [" + i.ToString() + "] close");
                        if (true == m_arrPort[i].Close())
                        {
                            System.Diagnostics.Debug.WriteLine("port [" + i.ToString() + "] close NG!!");
                            continue;
                        }
                        Thread.Sleep(20);
                    }
                    if ((true == m_settingData.m_arrPortBattDat[i].bUsePort) &&
                        (false == m_arrPort[i].IsOpen))
                    {
                        System.Diagnostics.Debug.WriteLine("port[" + i.ToString() + "] open");
                        // A failed open shows an error box for that port, but the loop goes on to
                        // the remaining ports.
                        if (m_arrPort[i].Open(m_settingData.m_arrPortBattDat[i].strPortNo))
                        {
                            Thread.Sleep(20);
                        }
                        else
                        {
                            strMsg = "指定されたＣＯＭポートに接続出来ません。\nＣＯＭポートが正しく設定されているか確認してください";
                            MessageBox.Show(
                                strMsg,
                                "error",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                            System.Diagnostics.Debug.WriteLine("port [" + i.ToString() + "] open NG!!");
                        }
                    }
                }

                // Stop All とメモリモード、時間設定、ラベル設定
                for (int i = 0; i < 7; i++)
                {
                    // For each port in use, a stop-all error is only logged. A memory-mode or
                    // time-setting failure returns at once, so later ports keep their old setup
                    // and labels.
                    if (true == m_settingData.m_arrPortBattDat[i].bUsePort)
                    {
                        System.Diagnostics.Debug.WriteLine("portBatteryToolStripMenuItem_Click : stop all command : port[" + i.ToString() + "]");
                        // stop all
                        ret = fncStopAllSetting(i);
                        if (0 != ret)
                        {
                            System.Diagnostics.Debug.WriteLine("portBatteryToolStripMenuItem_Click : stop all command error!!: port[" + i.ToString() + "]");
                        }

                        // メモリモードのON／OFF
                        if (fncMemModeCheckAndSetting(i))
                        {
                            System.Diagnostics.Debug.WriteLine("portBatteryToolStripMenuItem_Click : mem mode command ERROR!");
                            this.Cursor = Cursors.Default;
                            return;
                        }

                        // 時間設定
                        if (fncTimeSetting(i))
                        {
                            System.Diagnostics.Debug.WriteLine("portBatteryToolStripMenuItem_Click : sett command ERROR!");
                            this.Cursor = Cursors.Default;
                            return;
                        }
                        // ラベル
                        switch (m_iCmdMode)
                        {
                            case 1:
                                m_arrGraphAgeb[i].SetLabel(m_settingData.m_arrPortBattDat[i].strPortLabel);
                                break;
                            case 2:
                                m_arrGraphAgb[i].SetLabel(m_settingData.m_arrPortBattDat[i].strPortLabel);
                                break;
                            case 3:
                                m_arrGraph[i].SetLabel(m_settingData.m_arrPortBattDat[i].strPortLabel);
                                break;
                            case 4:
                                m_arrGraphGyb[i].SetLabel(m_settingData.m_arrPortBattDat[i].strPortLabel);
                                break;
                            case 5:
                                m_arrGraphAgmb[i].SetLabel(m_settingData.m_arrPortBattDat[i].strPortLabel);
                                break;
                            case 6:
                                m_arrGraphMcb[i].SetLabel(m_settingData.m_arrPortBattDat[i].strPortLabel);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            //---------

            button_run.Enabled = true;
            // This point is reached only when the dialog was accepted and no setting step failed:
            // both run buttons are enabled and stop is disabled.
            button_memoryRun.Enabled = true;
            button_stop.Enabled = false;

            // 指定グラフの処理
            switch (m_iCmdMode)
            {
                case 1:
                    // The graph set matching m_iCmdMode is re-arranged; any mode outside 1 to 6
                    // leaves the layout as it is.
                    ArrangeGraphAgeb();
                    break;
                case 2:
                    ArrangeGraphAgb();
                    break;
                case 3:
                    ArrangeGraph();
                    break;
                case 4:
                    ArrangeGraphGyb();
                    break;
                case 5:
                    ArrangeGraphAgmb();
                    break;
                case 6:
                    ArrangeGraphMcb();
                    break;
                default:
                    break;
            }

            this.ResumeLayout(false);
            // Invalidate(true) repaints the form and all its child controls so the new labels and
            // layout show.
            this.Invalidate(true);
            this.Cursor = Cursors.Default;
        }

        private void samplingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            DlgSampling appSampling = new DlgSampling();
            // Same pattern as the port/battery handler: the running flag is passed in, and the
            // dialog is disposed once its result is held.
            m_settingData.m_flgRunning = m_flgRunning;
            appSampling.setData(ref m_settingData);
            DialogResult dlgSamplingState = appSampling.ShowDialog(); // サンプリング設定
            appSampling.Dispose();

            if (DialogResult.Cancel == dlgSamplingState)
            {
                this.Cursor = Cursors.Default;
                return;
            }
            // The settings are only saved and the form repainted; unlike the port/battery handler,
            // no port is reopened or sent any command here.
            m_settingData.writeAllSettingData();
            this.Invalidate(true);
            this.Cursor = Cursors.Default;
        }
    }
}
