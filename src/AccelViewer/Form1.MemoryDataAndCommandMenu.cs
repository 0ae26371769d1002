/*
 * Lets the user pick a recording stored in a sensor's memory, optionally erase that memory, and
 * replay the chosen recording on the graphs; it also switches the form between command display
 * modes. The memory handler finds the serial port named in the settings and sends a list command
 * through the command object for the current m_iCmdMode. It passes the reply to a dialog and
 * repeats while the dialog's choice asks for another pass. Once a slot is chosen, the recording's
 * command name picks the display mode through the menu handlers below. The read command, an
 * optional CSV file and a draw timer then follow. The steps share form fields such as m_iPort,
 * m_iCmdMode, m_receiveMemlrCmd and m_settingData.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace AccelViewer
{
    public partial class Form1 : Form
    {

        //-----
        // メモリ記録データの表示
        private void memDispToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Each device exchange below follows the same order. It clears the receive buffer,
            // gives the port the command object that takes the reply, turns on command mode and
            // sends the command. After a 100 ms wait it collects the reply and reads its status
            // with GetRetCmd. Status 0 passes without a message. Status 1 is an NG reply that is
            // reported but not fatal. Status 2 (timeout) and any other value show a message,
            // restore the cursor and return.
            int iRet = 0;
            bool bCsvError = false;
            // Set when the list dialog closes with Yes; a CSV file is opened only if this is set.
            bool bCsvWrite = false;
            string strMsg;

            dlgMemDisp dlg = new dlgMemDisp();
            // m_iInitType is read after each dialog to decide what the loop does next, so it is
            // reset to 0 before the first dialog is shown.
            m_settingData.m_iInitType = 0;
            // setData receives m_settingData by reference, so it can change the settings that the
            // rest of this method reads.
            dlg.setData(ref m_settingData);
            // Cancel on the first dialog leaves before any port is touched.
            if (dlg.ShowDialog() == DialogResult.Cancel)
            {
                this.Cursor = Cursors.Default;
                return;
            }

            // Each pass saves the settings, fetches the memory list, shows the list dialog and may
            // erase memory. The loop ends at its bottom only when m_iInitType is above 1 and not
            // 3. So 1 or below, and 3 (erase), fetch a fresh list and show the dialog again.
            // Example: after an erase with type 3, the next pass shows the list as the device now
            // reports it.
            while (true)
            {
                this.Cursor = Cursors.WaitCursor;
                m_settingData.m_flgChangePort = false;
                // Saves the settings as they stand after the dialog, before the port is looked up.
                m_settingData.writeAllSettingData();

                // 指定ポートの検索
                m_iPort = 99;
                // Only the first seven entries of m_arrPort are searched, and the first match
                // wins. m_iPort was set to 99 to mean "not found", because the loop never reaches
                // that index.
                for (int i = 0; i < 7; i++)
                {
                    // string.Equals here is an exact, case-sensitive comparison of the port name.
                    if (m_arrPort[i].m_Port.PortName.Equals(m_settingData.m_strMemCmdPort))
                    {
                        m_iPort = i;
                        break;
                    }
                }
                // A name that matches none of the seven ports ends the handler with a warning,
                // before any command is sent.
                if (m_iPort == 99)
                {
                    strMsg = m_settingData.m_strMemCmdPort + "で指定したポートは未使用です。直前にメモリ記録実行されたポート番号を指定して下さい。";
                    MessageBox.Show(strMsg, "コマンド応答判定", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    this.Cursor = Cursors.Default;
                    return;
                }

                // A closed port is opened using the name from the settings. An open failure is
                // only written to the debug output, so the commands below are still attempted.
                if (!m_arrPort[m_iPort].IsOpen)
                {
                    if (m_arrPort[m_iPort].Open(m_settingData.m_strMemCmdPort))
                    {
                        Debug.WriteLine("mem open OK");
                    }
                    else
                    {
                        Debug.WriteLine("mem open NG");
                    }
                    // Waits 500 ms after opening, before the receive buffer is cleared and the
                    // first command goes out.
                    Thread.Sleep(500);
                }
                // Drops any bytes left from earlier traffic, so they are not read as part of the
                // list reply.
                m_arrPort[m_iPort].ClearRxBuff();

                // メモリリスト取得コマンド送信
                switch (m_iCmdMode)
                {
                    // Cases 1 to 6 differ only in which per-port command object and graph array
                    // they use. Any other mode sends nothing and leaves iRet at its earlier value,
                    // which is 0 on the first pass.
                    case 1:
                        // The port hands received data to the object set here, so this happens
                        // before command mode is turned on and the command is sent.
                        m_arrPort[m_iPort].SetCmdResp(m_arrAgebCmd[m_iPort]);
                        m_arrPort[m_iPort].SetCmdMode(true);
                        Debug.WriteLine("memlr command send for ageb");
                        m_arrAgebCmd[m_iPort].SetMemlrCmd(false);
                        // The 100 ms pause sits between sending the list command and collecting
                        // its reply.
                        Thread.Sleep(100);
                        m_arrAgebCmd[m_iPort].GetMemList(false);
                        // iRet keeps the status of this exchange for the checks after the switch.
                        iRet = m_arrAgebCmd[m_iPort].GetRetCmd();
                        break;
                    case 2:
                        m_arrPort[m_iPort].SetCmdResp(m_arrAgbCmd[m_iPort]);
                        m_arrPort[m_iPort].SetCmdMode(true);
                        Debug.WriteLine("memlr command send for agb");
                        m_arrAgbCmd[m_iPort].SetMemlrCmd(false);
                        Thread.Sleep(100);
                        m_arrAgbCmd[m_iPort].GetMemList(false);
                        iRet = m_arrAgbCmd[m_iPort].GetRetCmd();
                        break;
                    case 3:
                        m_arrPort[m_iPort].SetCmdResp(m_arrSenbCmd[m_iPort]);
                        m_arrPort[m_iPort].SetCmdMode(true);
                        Debug.WriteLine("memlr command send for senb");
                        m_arrSenbCmd[m_iPort].SetMemlrCmd(false);
                        Thread.Sleep(100);
                        m_arrSenbCmd[m_iPort].GetMemList(false);
                        iRet = m_arrSenbCmd[m_iPort].GetRetCmd();
                        break;
                    case 4:
                        m_arrPort[m_iPort].SetCmdResp(m_arrGybCmd[m_iPort]);
                        m_arrPort[m_iPort].SetCmdMode(true);
                        Debug.WriteLine("memlr command send for gyb");
                        m_arrGybCmd[m_iPort].SetMemlrCmd(false);
                        Thread.Sleep(100);
                        m_arrGybCmd[m_iPort].GetMemList(false);
                        iRet = m_arrGybCmd[m_iPort].GetRetCmd();
                        break;
                    case 5:
                        m_arrPort[m_iPort].SetCmdResp(m_arrAgmbCmd[m_iPort]);
                        m_arrPort[m_iPort].SetCmdMode(true);
                        Debug.WriteLine("memlr command send for agmctb");
                        m_arrAgmbCmd[m_iPort].SetMemlrCmd(false);
                        Thread.Sleep(100);
                        m_arrAgmbCmd[m_iPort].GetMemList(false);
                        iRet = m_arrAgmbCmd[m_iPort].GetRetCmd();
                        break;
                    case 6:
                        m_arrPort[m_iPort].SetCmdResp(m_arrMcbCmd[m_iPort]);
                        m_arrPort[m_iPort].SetCmdMode(true);
                        Debug.WriteLine("memlr command send for mctb");
                        m_arrMcbCmd[m_iPort].SetMemlrCmd(false);
                        Thread.Sleep(100);
                        m_arrMcbCmd[m_iPort].GetMemList(false);
                        iRet = m_arrMcbCmd[m_iPort].GetRetCmd();
                        break;
                }

                // Status 1 only shows a message; the handler still reads the list and shows the
                // dialog.
                if (iRet == 1)
                {
                    strMsg = m_settingData.m_arrPortBattDat[m_iPort].strPortLabel + "のメモリリスト取得コマンドの応答が“ＮＧ”です。";
                    MessageBox.Show(strMsg, "コマンド応答判定", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                else if (iRet == 2)
                {
                    strMsg = m_settingData.m_arrPortBattDat[m_iPort].strPortLabel + "のメモリリスト取得コマンドの設定でタイムアウトが発生しました。\nセンサーがメモリコマンドに対応しているか、または電源が入っているか確認してください。";
                    MessageBox.Show(strMsg, "コマンド応答判定", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    this.Cursor = Cursors.Default;
                    return;
                }
                else if (iRet != 0)
                {
                    // Any status other than 0, 1 or 2 aborts the whole handler.
                    strMsg = m_settingData.m_arrPortBattDat[m_iPort].strPortLabel + "のメモリリスト取得コマンドの設定で異常が発生しました。\n処理を中断します。";
                    MessageBox.Show(strMsg, "コマンド応答判定", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    this.Cursor = Cursors.Default;
                    return;
                }
                // Another 100 ms pause before the reply is taken from the command object.
                Thread.Sleep(100);

                // メモリリストの取得
                switch (m_iCmdMode)
                {
                    // The reply is copied into m_receiveMemlrCmd, which the code after the loop
                    // reads again. This port's graph gets the label from the settings before the
                    // list goes to the dialog.
                    case 1:
                        m_arrPort[m_iPort].SetCmdResp(m_arrAgebCmd[m_iPort]);
                        m_arrAgebCmd[m_iPort].getRspMemlrDat(ref m_receiveMemlrCmd);
                        m_arrGraphAgeb[m_iPort].SetLabel(m_settingData.m_strMemCmdLabel);
                        dlg.setListData(m_receiveMemlrCmd);
                        break;
                    case 2:
                        m_arrPort[m_iPort].SetCmdResp(m_arrAgbCmd[m_iPort]);
                        m_arrAgbCmd[m_iPort].getRspMemlrDat(ref m_receiveMemlrCmd);
                        m_arrGraphAgb[m_iPort].SetLabel(m_settingData.m_strMemCmdLabel);
                        dlg.setListData(m_receiveMemlrCmd);
                        break;
                    case 3:
                        m_arrPort[m_iPort].SetCmdResp(m_arrSenbCmd[m_iPort]);
                        m_arrSenbCmd[m_iPort].getRspMemlrDat(ref m_receiveMemlrCmd);
                        // Mode 3 uses the m_arrGraph array, matching ArrangeGraph further down.
                        m_arrGraph[m_iPort].SetLabel(m_settingData.m_strMemCmdLabel);
                        dlg.setListData(m_receiveMemlrCmd);
                        break;
                    case 4:
                        m_arrPort[m_iPort].SetCmdResp(m_arrGybCmd[m_iPort]);
                        m_arrGybCmd[m_iPort].getRspMemlrDat(ref m_receiveMemlrCmd);
                        m_arrGraphGyb[m_iPort].SetLabel(m_settingData.m_strMemCmdLabel);
                        dlg.setListData(m_receiveMemlrCmd);
                        break;
                    case 5:
                        m_arrPort[m_iPort].SetCmdResp(m_arrAgmbCmd[m_iPort]);
                        m_arrAgmbCmd[m_iPort].getRspMemlrDat(ref m_receiveMemlrCmd);
                        m_arrGraphAgmb[m_iPort].SetLabel(m_settingData.m_strMemCmdLabel);
                        dlg.setListData(m_receiveMemlrCmd);
                        break;
                    case 6:
                        m_arrPort[m_iPort].SetCmdResp(m_arrMcbCmd[m_iPort]);
                        m_arrMcbCmd[m_iPort].getRspMemlrDat(ref m_receiveMemlrCmd);
                        m_arrGraphMcb[m_iPort].SetLabel(m_settingData.m_strMemCmdLabel);
                        dlg.setListData(m_receiveMemlrCmd);
                        break;
                }

                // The same dialog object is shown again, now holding the list. Cancel stops, Yes
                // turns on CSV output, and any other result carries on.
                DialogResult result = dlg.ShowDialog();
                if (result == DialogResult.Cancel)
                {
                    // Cancel returns the buttons to the idle state, clears the chosen slot and
                    // runs the stop handler before leaving.
                    button_run.Enabled = true;
                    button_memoryRun.Enabled = true;
                    button_stop.Enabled = false;
                    m_settingData.m_iMemDataNo = 0;
                    button_stop_Click(sender, e);
                    this.Cursor = Cursors.Default;
                    return;
                }
                // bCsvWrite is never cleared inside the loop, so a Yes on any pass keeps CSV
                // output on.
                if (result == DialogResult.Yes)
                {
                    bCsvWrite = true;
                }

                // メモリクリア
                if (m_settingData.m_iInitType == 3)
                {
                    // The erase runs only when m_iInitType is 3. On a closed port it warns and
                    // continues with the loop instead of returning.
                    if (!m_arrPort[m_iPort].IsOpen)
                    {
                        MessageBox.Show("ＣＯＭポートがオープンされていません。\n対象のＣＯＭポートをオープンしてから行ってください。", "Worning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                    else
                    {
                        // The erase uses the same exchange order as the list command, with
                        // SetMemersCmd and DelMemData in place of the list calls.
                        m_arrPort[m_iPort].ClearRxBuff();
                        switch (m_iCmdMode)
                        {
                            case 1:
                                m_arrPort[m_iPort].SetCmdResp(m_arrAgebCmd[m_iPort]);
                                m_arrPort[m_iPort].SetCmdMode(true);
                                Debug.WriteLine("memers command send for ageb");
                                m_arrAgebCmd[m_iPort].SetMemersCmd(false);
                                Thread.Sleep(100);
                                m_arrAgebCmd[m_iPort].DelMemData(false);
                                iRet = m_arrAgebCmd[m_iPort].GetRetCmd();
                                break;
                            case 2:
                                m_arrPort[m_iPort].SetCmdResp(m_arrAgbCmd[m_iPort]);
                                m_arrPort[m_iPort].SetCmdMode(true);
                                Debug.WriteLine("memers command send for agb");
                                m_arrAgbCmd[m_iPort].SetMemersCmd(false);
                                Thread.Sleep(100);
                                m_arrAgbCmd[m_iPort].DelMemData(false);
                                iRet = m_arrAgbCmd[m_iPort].GetRetCmd();
                                break;
                            case 3:
                                m_arrPort[m_iPort].SetCmdResp(m_arrSenbCmd[m_iPort]);
                                m_arrPort[m_iPort].SetCmdMode(true);
                                Debug.WriteLine("memers command send");
                                m_arrSenbCmd[m_iPort].SetMemersCmd(false);
                                Thread.Sleep(100);
                                m_arrSenbCmd[m_iPort].DelMemData(false);
                                iRet = m_arrSenbCmd[m_iPort].GetRetCmd();
                                break;
                            case 4:
                                m_arrPort[m_iPort].SetCmdResp(m_arrGybCmd[m_iPort]);
                                m_arrPort[m_iPort].SetCmdMode(true);
                                Debug.WriteLine("memers command send for gyb");
                                m_arrGybCmd[m_iPort].SetMemersCmd(false);
                                Thread.Sleep(100);
                                m_arrGybCmd[m_iPort].DelMemData(false);
                                iRet = m_arrGybCmd[m_iPort].GetRetCmd();
                                break;
                            case 5:
                                m_arrPort[m_iPort].SetCmdResp(m_arrAgmbCmd[m_iPort]);
                                m_arrPort[m_iPort].SetCmdMode(true);
                                Debug.WriteLine("memers command send for agmctb");
                                m_arrAgmbCmd[m_iPort].SetMemersCmd(false);
                                Thread.Sleep(100);
                                m_arrAgmbCmd[m_iPort].DelMemData(false);
                                iRet = m_arrAgmbCmd[m_iPort].GetRetCmd();
                                break;
                            case 6:
                                m_arrPort[m_iPort].SetCmdResp(m_arrMcbCmd[m_iPort]);
                                m_arrPort[m_iPort].SetCmdMode(true);
                                Debug.WriteLine("memers command send for mcb");
                                m_arrMcbCmd[m_iPort].SetMemersCmd(false);
                                Thread.Sleep(100);
                                m_arrMcbCmd[m_iPort].DelMemData(false);
                                iRet = m_arrMcbCmd[m_iPort].GetRetCmd();
                                break;
                        }

                        // An NG reply to the erase is reported and the loop continues, so the list
                        // is fetched again.
                        if (iRet == 1)
                        {
                            strMsg = m_settingData.m_arrPortBattDat[m_iPort].strPortLabel + "のメモリクリアコマンドの応答が“ＮＧ”です。";
                            MessageBox.Show(strMsg, "コマンド応答判定", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                        else if (iRet == 2)
                        {
                            // Like the list timeout, an erase timeout ends the handler.
                            strMsg = m_settingData.m_arrPortBattDat[m_iPort].strPortLabel + "のメモリクリアコマンドの設定でタイムアウトが発生しました。\nセンサーの電源が入っているか確認してください。";
                            MessageBox.Show(strMsg, "コマンド応答判定", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            this.Cursor = Cursors.Default;
                            return;
                        }
                        else if (iRet != 0)
                        {
                            strMsg = m_settingData.m_arrPortBattDat[m_iPort].strPortLabel + "のメモリクリアコマンドの設定で異常が発生しました。\n処理を中断します。";
                            MessageBox.Show(strMsg, "コマンド応答判定", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            this.Cursor = Cursors.Default;
                            return;
                        }
                        Thread.Sleep(100);
                    }
                }

                // Example: m_iInitType 2 leaves the loop to replay the chosen slot, while 3 erases
                // and then comes back round.
                if (m_settingData.m_iInitType > 1 && m_settingData.m_iInitType != 3)
                {
                    break;
                }
            }

            // With no recording chosen, or an empty slot chosen, there is nothing to replay: stop
            // as Cancel does.
            if (m_settingData.m_iMemDataNo == 0 || string.IsNullOrEmpty(m_receiveMemlrCmd.arrMemlrData[m_settingData.m_iMemDataNo - 1]))
            {
                // Unlike Cancel above, this path runs the stop handler without resetting the
                // buttons or m_iMemDataNo.
                button_stop_Click(sender, e);
                return;
            }

            // From here the form is in replay state: run buttons off, stop on, and m_flgMemDisp
            // set.
            button_run.Enabled = false;
            button_memoryRun.Enabled = false;
            button_stop.Enabled = true;
            m_flgMemDisp = true;

            // 記録されたコマンド名から表示モードを切り替える
            string strMemlr = m_receiveMemlrCmd.arrMemlrData[m_settingData.m_iMemDataNo - 1];
            // The chosen slot's entry is split at each "[" with empty pieces dropped. The second
            // piece, lower-cased, is compared with each command name. The matching menu handler
            // also sets m_iCmdMode, so the read below can use a different command object from the
            // one that fetched the list.
            string[] arrItem = strMemlr.Split(new string[] { "[" }, StringSplitOptions.RemoveEmptyEntries);
            // Each test compares only the given number of leading characters, for example 4 for
            // "ageb". "ageb" and "agb" differ at their third character, so their order in this
            // chain does not matter.
            if (string.CompareOrdinal(arrItem[1].ToLower(), 0, "ageb", 0, 4) == 0)
            {
                agebToolStripMenuItem_Click(sender, e);
            }
            else if (string.CompareOrdinal(arrItem[1].ToLower(), 0, "agb", 0, 3) == 0)
            {
                agbToolStripMenuItem_Click(sender, e);
            }
            else if (string.CompareOrdinal(arrItem[1].ToLower(), 0, "senb", 0, 4) == 0)
            {
                senbToolStripMenuItem_Click(sender, e);
            }
            else if (string.CompareOrdinal(arrItem[1].ToLower(), 0, "gyb", 0, 3) == 0)
            {
                gybToolStripMenuItem_Click(sender, e);
            }
            else if (string.CompareOrdinal(arrItem[1].ToLower(), 0, "agmctb", 0, 6) == 0)
            {
                agmbToolStripMenuItem_Click(sender, e);
            }
            else if (string.CompareOrdinal(arrItem[1].ToLower(), 0, "mctb", 0, 3) == 0)
            {
                // This test compares three characters, so any piece starting with "mct" selects
                // mode 6.
                mcbToolStripMenuItem_Click(sender, e);
            }
            else
            {
                // An unknown name ends the handler with an error message, and no read command is
                // sent.
                MessageBox.Show("記録されたコマンド名が異常です。", "error!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                this.Cursor = Cursors.Default;
                return;
            }

            // m_iCmdMode is 1 to 6 here, set by the handler just called, and the graphs are laid
            // out for that mode.
            switch (m_iCmdMode)
            {
                case 1:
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
            }
            // Invalidate(true) also repaints the child controls.
            this.Invalidate(true);
            this.Cursor = Cursors.Default;

            // A slot number of 0 has already left the handler above.
            if (m_settingData.m_iMemDataNo > 0)
            {
                // ＣＳＶファイルの準備
                if (bCsvWrite)
                {
                    // The empty-name check uses this port's CSV name from m_arrPortBattDat. The
                    // file opened below is named by m_strMemCmdCsvFileName inside m_strFolderName.
                    dataPortBattery portDat = m_settingData.m_arrPortBattDat[m_iPort];
                    // When the port is not marked as used, no CSV file is opened and the replay
                    // still goes ahead.
                    if (portDat.bUsePort)
                    {
                        if (portDat.strCsvFileName.Length <= 0)
                        {
                            MessageBox.Show("ＣＳＶファイル名が設定されていません。記録するＣＳＶファイル名を入力してください。", "error!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            return;
                        }
                        // A CSV file already open on the command object is closed and then
                        // reopened. m_flgMemCmdOverWrite is passed to openCsvFile along with the
                        // name.
                        switch (m_iCmdMode)
                        {
                            case 1:
                                if (m_arrAgebCmd[m_iPort].IsOpen())
                                {
                                    m_arrAgebCmd[m_iPort].closeCsvFile();
                                }
                                bCsvError = m_arrAgebCmd[m_iPort].openCsvFile(m_settingData.m_strFolderName, m_settingData.m_strMemCmdCsvFileName, m_settingData.m_flgMemCmdOverWrite);
                                break;
                            case 2:
                                if (m_arrAgbCmd[m_iPort].IsOpen())
                                {
                                    m_arrAgbCmd[m_iPort].closeCsvFile();
                                }
                                bCsvError = m_arrAgbCmd[m_iPort].openCsvFile(m_settingData.m_strFolderName, m_settingData.m_strMemCmdCsvFileName, m_settingData.m_flgMemCmdOverWrite);
                                break;
                            case 3:
                                if (m_arrSenbCmd[m_iPort].IsOpen())
                                {
                                    m_arrSenbCmd[m_iPort].closeCsvFile();
                                }
                                bCsvError = m_arrSenbCmd[m_iPort].openCsvFile(m_settingData.m_strFolderName, m_settingData.m_strMemCmdCsvFileName, m_settingData.m_flgMemCmdOverWrite);
                                break;
                            case 4:
                                if (m_arrGybCmd[m_iPort].IsOpen())
                                {
                                    m_arrGybCmd[m_iPort].closeCsvFile();
                                }
                                bCsvError = m_arrGybCmd[m_iPort].openCsvFile(m_settingData.m_strFolderName, m_settingData.m_strMemCmdCsvFileName, m_settingData.m_flgMemCmdOverWrite);
                                break;
                            case 5:
                                if (m_arrAgmbCmd[m_iPort].IsOpen())
                                {
                                    m_arrAgmbCmd[m_iPort].closeCsvFile();
                                }
                                bCsvError = m_arrAgmbCmd[m_iPort].openCsvFile(m_settingData.m_strFolderName, m_settingData.m_strMemCmdCsvFileName, m_settingData.m_flgMemCmdOverWrite);
                                break;
                            case 6:
                                if (m_arrMcbCmd[m_iPort].IsOpen())
                                {
                                    m_arrMcbCmd[m_iPort].closeCsvFile();
                                }
                                bCsvError = m_arrMcbCmd[m_iPort].openCsvFile(m_settingData.m_strFolderName, m_settingData.m_strMemCmdCsvFileName, m_settingData.m_flgMemCmdOverWrite);
                                break;
                        }
                        // openCsvFile returns true on failure. The user is warned and, as for a
                        // missing file name, no read is started.
                        if (bCsvError)
                        {
                            MessageBox.Show("書き込みファイルを確認して、再度実行してください。", "error!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            return;
                        }
                    }
                }

                // The replay clock is set again from the new recording's first sample by the first
                // draw tick that has data (fncDrawBaseTime).
                m_tsMem = new TimeSpan(0L);
                // The start flag is set together with the cleared replay clock, before the read
                // command is sent.
                m_flgMemDspStart = true;

                // メモリデータ読み出しコマンド送信
                switch (m_iCmdMode)
                {
                    // Each case resets the command object with init, clears the buffer and waits
                    // 500 ms. It then sends the read command with the slot number and waits 100
                    // ms. GetMemData is passed true here, where the list and erase calls pass
                    // false. No status is checked after the read, and the graphs are laid out
                    // again.
                    case 1:
                        m_arrAgebCmd[m_iPort].init();
                        m_arrPort[m_iPort].ClearRxBuff();
                        Thread.Sleep(500);
                        m_arrPort[m_iPort].SetCmdResp(m_arrAgebCmd[m_iPort]);
                        m_arrPort[m_iPort].SetCmdMode(true);
                        Debug.WriteLine("memr command send for ageb");
                        m_arrAgebCmd[m_iPort].SetMemrCmd(false, m_settingData.m_iMemDataNo);
                        Thread.Sleep(100);
                        m_arrAgebCmd[m_iPort].GetMemData(true, m_settingData.m_iMemDataNo);
                        ArrangeGraphAgeb();
                        break;
                    case 2:
                        m_arrAgbCmd[m_iPort].init();
                        m_arrPort[m_iPort].ClearRxBuff();
                        Thread.Sleep(500);
                        m_arrPort[m_iPort].SetCmdResp(m_arrAgbCmd[m_iPort]);
                        m_arrPort[m_iPort].SetCmdMode(true);
                        Debug.WriteLine("memr command send for agb");
                        m_arrAgbCmd[m_iPort].SetMemrCmd(false, m_settingData.m_iMemDataNo);
                        Thread.Sleep(100);
                        m_arrAgbCmd[m_iPort].GetMemData(true, m_settingData.m_iMemDataNo);
                        ArrangeGraphAgb();
                        break;
                    case 3:
                        m_arrSenbCmd[m_iPort].init();
                        m_arrPort[m_iPort].ClearRxBuff();
                        Thread.Sleep(500);
                        m_arrPort[m_iPort].SetCmdResp(m_arrSenbCmd[m_iPort]);
                        m_arrPort[m_iPort].SetCmdMode(true);
                        Debug.WriteLine("memr command send");
                        m_arrSenbCmd[m_iPort].SetMemrCmd(false, m_settingData.m_iMemDataNo);
                        Thread.Sleep(100);
                        m_arrSenbCmd[m_iPort].GetMemData(true, m_settingData.m_iMemDataNo);
                        ArrangeGraph();
                        break;
                    case 4:
                        m_arrGybCmd[m_iPort].init();
                        m_arrPort[m_iPort].ClearRxBuff();
                        Thread.Sleep(500);
                        m_arrPort[m_iPort].SetCmdResp(m_arrGybCmd[m_iPort]);
                        m_arrPort[m_iPort].SetCmdMode(true);
                        Debug.WriteLine("memr command send for gyb");
                        m_arrGybCmd[m_iPort].SetMemrCmd(false, m_settingData.m_iMemDataNo);
                        Thread.Sleep(100);
                        m_arrGybCmd[m_iPort].GetMemData(true, m_settingData.m_iMemDataNo);
                        ArrangeGraphGyb();
                        break;
                    case 5:
                        m_arrAgmbCmd[m_iPort].init();
                        m_arrPort[m_iPort].ClearRxBuff();
                        Thread.Sleep(500);
                        m_arrPort[m_iPort].SetCmdResp(m_arrAgmbCmd[m_iPort]);
                        m_arrPort[m_iPort].SetCmdMode(true);
                        Debug.WriteLine("memr command send for agmctb");
                        m_arrAgmbCmd[m_iPort].SetMemrCmd(false, m_settingData.m_iMemDataNo);
                        Thread.Sleep(100);
                        m_arrAgmbCmd[m_iPort].GetMemData(true, m_settingData.m_iMemDataNo);
                        ArrangeGraphAgmb();
                        break;
                    case 6:
                        m_arrMcbCmd[m_iPort].init();
                        m_arrPort[m_iPort].ClearRxBuff();
                        Thread.Sleep(500);
                        m_arrPort[m_iPort].SetCmdResp(m_arrMcbCmd[m_iPort]);
                        m_arrPort[m_iPort].SetCmdMode(true);
                        Debug.WriteLine("memr command send for mcb");
                        m_arrMcbCmd[m_iPort].SetMemrCmd(false, m_settingData.m_iMemDataNo);
                        Thread.Sleep(100);
                        m_arrMcbCmd[m_iPort].GetMemData(true, m_settingData.m_iMemDataNo);
                        ArrangeGraphMcb();
                        break;
                }
                // dispMaxMag runs once, after the read command for whichever mode was used.
                dispMaxMag();   // 表示フラグをグラフへ
                // The replay timer ticks at the sampling draw interval from the settings. It is
                // enabled only after the read command has gone out, and m_flgRunning then marks
                // the run as active.
                timer_memoryDrawTiming.Interval = m_settingData.m_Sampling.iDrawInterval;
                timer_memoryDrawTiming.Enabled = true;
                m_flgRunning = true;
            }
            // Also reached when no CSV output was requested.
            this.Invalidate(true);
        }

        //-----
        // 表示コマンドの切り替え
        private void agebToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Selects mode 1. Unlike the other handlers it checks no menu item, so none of the
            // items that toolStripMenuItem_init clears stays checked. fncToolEnableCtrl and
            // fncDspCommandDspChange are called only after m_iCmdMode holds the new value.
            toolStripMenuItem_init();
            m_iCmdMode = 1;
            fncToolEnableCtrl();
            fncDspCommandDspChange();
        }

        /// <summary>
        /// Selects mode 2. Each handler calls toolStripMenuItem_init first and only then sets its
        /// mode and check, because the reset sets m_iCmdMode to 0. The handlers for modes 1 to 6
        /// name their own item, so the memory handler can call them with its own sender.
        /// </summary>
        private void agbToolStripMenuItem_Click(object sender, EventArgs e)
        {
            toolStripMenuItem_init();
            m_iCmdMode = 2;
            agbToolStripMenuItem.Checked = true;
            fncToolEnableCtrl();
            fncDspCommandDspChange();
        }

        /// <summary>
        /// Selects mode 3 and checks its own menu item.
        /// </summary>
        private void senbToolStripMenuItem_Click(object sender, EventArgs e)
        {
            toolStripMenuItem_init();
            m_iCmdMode = 3;
            senbToolStripMenuItem.Checked = true;
            fncToolEnableCtrl();
            fncDspCommandDspChange();
        }

        /// <summary>
        /// Selects mode 4 and checks its own menu item.
        /// </summary>
        private void gybToolStripMenuItem_Click(object sender, EventArgs e)
        {
            toolStripMenuItem_init();
            m_iCmdMode = 4;
            gybToolStripMenuItem.Checked = true;
            fncToolEnableCtrl();
            fncDspCommandDspChange();
        }

        /// <summary>
        /// Selects mode 5 and checks its own menu item.
        /// </summary>
        private void agmbToolStripMenuItem_Click(object sender, EventArgs e)
        {
            toolStripMenuItem_init();
            m_iCmdMode = 5;
            agmbToolStripMenuItem.Checked = true;
            fncToolEnableCtrl();
            fncDspCommandDspChange();
        }

        /// <summary>
        /// Selects mode 6 by checking mbToolStripMenuItem, one of the items the reset clears.
        /// </summary>
        private void mcbToolStripMenuItem_Click(object sender, EventArgs e)
        {
            toolStripMenuItem_init();
            m_iCmdMode = 6;
            mbToolStripMenuItem.Checked = true;
            fncToolEnableCtrl();
            fncDspCommandDspChange();
        }

        /// <summary>
        /// Modes 7 to 11 check the item that raised the event, cast from sender, so they rely on
        /// being called from their own menu item. The memory handler above never calls them.
        /// </summary>
        private void AgmibToolStripMenuItem_Click(object sender, EventArgs e)
        {
            toolStripMenuItem_init();
            m_iCmdMode = 7;
            ((ToolStripMenuItem)sender).Checked = true;
            fncToolEnableCtrl();
            fncDspCommandDspChange();
        }

        /// <summary>
        /// Selects mode 8 and checks the item that raised the event.
        /// </summary>
        private void MibToolStripMenuItem_Click(object sender, EventArgs e)
        {
            toolStripMenuItem_init();
            m_iCmdMode = 8;
            ((ToolStripMenuItem)sender).Checked = true;
            fncToolEnableCtrl();
            fncDspCommandDspChange();
        }

        /// <summary>
        /// Selects mode 9 and checks the item that raised the event.
        /// </summary>
        private void AgibToolStripMenuItem_Click(object sender, EventArgs e)
        {
            toolStripMenuItem_init();
            m_iCmdMode = 9;
            ((ToolStripMenuItem)sender).Checked = true;
            fncToolEnableCtrl();
            fncDspCommandDspChange();
        }

        /// <summary>
        /// Selects mode 10 and checks the item that raised the event.
        /// </summary>
        private void SebeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            toolStripMenuItem_init();
            m_iCmdMode = 10;
            ((ToolStripMenuItem)sender).Checked = true;
            fncToolEnableCtrl();
            fncDspCommandDspChange();
        }

        /// <summary>
        /// Selects mode 11 and checks the item that raised the event.
        /// </summary>
        private void GyibToolStripMenuItem_Click(object sender, EventArgs e)
        {
            toolStripMenuItem_init();
            m_iCmdMode = 11;
            ((ToolStripMenuItem)sender).Checked = true;
            fncToolEnableCtrl();
            fncDspCommandDspChange();
        }

        /// <summary>
        /// Sets the mode to 0 and clears the check on ten menu items. It changes nothing else, so
        /// callers set the new mode and check afterwards.
        /// </summary>
        private void toolStripMenuItem_init()
        {
            // Mode 0 matches no case in the memory handler's switches.
            m_iCmdMode = 0;
            agbToolStripMenuItem.Checked = false;
            senbToolStripMenuItem.Checked = false;
            gybToolStripMenuItem.Checked = false;
            mbToolStripMenuItem.Checked = false;
            agmbToolStripMenuItem.Checked = false;
            AgmibToolStripMenuItem.Checked = false;
            MibToolStripMenuItem.Checked = false;
            AgibToolStripMenuItem.Checked = false;
            SebeToolStripMenuItem.Checked = false;
            GyibToolStripMenuItem.Checked = false;
        }
    }
}
