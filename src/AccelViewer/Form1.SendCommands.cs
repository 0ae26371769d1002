/*
 * Sends setup and control commands to the sensor on one indexed port, and turns each command's
 * result code into a return value and a warning dialog. Every method takes a port index iCnt. That
 * index selects the same slot in m_arrPort, in the per-sensor command-object arrays and in
 * m_settingData.m_arrPortBattDat, whose strPortLabel starts every error message. The shared
 * m_iCmdMode picks which command-object array is used. Each method binds that object to the port
 * with SetCmdResp, sets the port's command mode, drives the command through the object and reads
 * the outcome with GetRetCmd. The bool methods return true for the failures they treat as fatal.
 * The Int16 methods return a RET_CMD code or 99.
 */
using System;
using System.Windows.Forms;
using System.IO.Ports;
using System.Diagnostics;

namespace AccelViewer
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Sets the sensor's memory mode, but only when m_settingData.m_flgMemModeUse is true. It
        /// returns true after a warning dialog when the result code is anything but RET_OK. It
        /// returns false when the command succeeded or the feature is off. iCnt must be a valid
        /// index into m_arrPort, the command array for the current mode and m_arrPortBattDat,
        /// because all three are indexed with it.
        /// </summary>
        private bool fncMemModeCheckAndSetting(int iCnt)
        {
            bool bRet = false;
            Int32 iCmdRet = 0;

            // With the feature flag off, nothing is sent and bRet stays false, so a caller reads a
            // disabled feature the same way as success.
            if (true == m_settingData.m_flgMemModeUse)
            {
                Debug.WriteLine("mem command send");
                // Blocks the calling thread for 50 ms before any command object or port state is
                // touched.
                System.Threading.Thread.Sleep(50);

                // Every case has the same shape and differs only in which per-port command array
                // it uses. If m_iCmdMode matches no case, iCmdRet keeps its initial 0 and the
                // result switch below judges that 0 like any returned code.
                switch (m_iCmdMode)
                {
                    case (int)CMD_MODE.AGEB_MODE:
                        {
                            // The order is: reset the command object, put the port in command
                            // mode, clear the receive buffer, then bind the object with
                            // SetCmdResp. The buffer is emptied before the new binding takes
                            // effect. fncTimeSetting skips both the reset and the clear.
                            m_arrAgebCmd[iCnt].init();
                            m_arrPort[iCnt].SetCmdMode(true);
                            m_arrPort[iCnt].ClearRxBuff();
                            m_arrPort[iCnt].SetCmdResp(m_arrAgebCmd[iCnt]);

                            // The mode value comes from two flags. m_flgMemMode false gives 0.
                            // m_flgMemMode true with m_flgMemAndBtSend false gives 1. Both true
                            // gives 2. For example, with both flags set, SetMemCmd and SetMemMode
                            // each receive 2.
                            if (m_settingData.m_flgMemMode)
                            {
                                if (m_settingData.m_flgMemAndBtSend)
                                {
                                    Debug.WriteLine("mem 2 command send for ageb");
                                    // SetMemCmd and SetMemMode always receive the same pair of
                                    // arguments, so a change to the mode value has to be made to
                                    // both calls.
                                    m_arrAgebCmd[iCnt].SetMemCmd(false, 2);
                                    m_arrAgebCmd[iCnt].SetMemMode(false, 2);
                                }
                                else
                                {
                                    Debug.WriteLine("mem 1 command send for ageb");
                                    m_arrAgebCmd[iCnt].SetMemCmd(false, 1);
                                    m_arrAgebCmd[iCnt].SetMemMode(false, 1);
                                }
                            }
                            else
                            {
                                Debug.WriteLine("mem 0 command send for ageb");
                                m_arrAgebCmd[iCnt].SetMemCmd(false, 0);
                                m_arrAgebCmd[iCnt].SetMemMode(false, 0);
                            }
                            // The result code is read only after both mode calls have returned. It
                            // is whatever the command object holds at that point.
                            iCmdRet = m_arrAgebCmd[iCnt].GetRetCmd();

                            break;
                        }
                    // Same sequence as the AGEB case, using the m_arrAgbCmd array.
                    case (int)CMD_MODE.AGB_MODE:
                        {
                            m_arrAgbCmd[iCnt].init();
                            m_arrPort[iCnt].SetCmdMode(true);
                            m_arrPort[iCnt].ClearRxBuff();
                            m_arrPort[iCnt].SetCmdResp(m_arrAgbCmd[iCnt]);

                            if (m_settingData.m_flgMemMode)
                            {
                                if (m_settingData.m_flgMemAndBtSend)
                                {
                                    Debug.WriteLine("mem 2 command send for agb");
                                    m_arrAgbCmd[iCnt].SetMemCmd(false, 2);
                                    m_arrAgbCmd[iCnt].SetMemMode(false, 2);
                                }
                                else
                                {
                                    Debug.WriteLine("mem 1 command send for agb");
                                    m_arrAgbCmd[iCnt].SetMemCmd(false, 1);
                                    m_arrAgbCmd[iCnt].SetMemMode(false, 1);
                                }
                            }
                            else
                            {
                                Debug.WriteLine("mem 0 command send for agb");
                                m_arrAgbCmd[iCnt].SetMemCmd(false, 0);
                                m_arrAgbCmd[iCnt].SetMemMode(false, 0);
                            }
                            iCmdRet = m_arrAgbCmd[iCnt].GetRetCmd();

                            break;
                        }
                    // Same sequence, using the m_arrSenbCmd array.
                    case (int)CMD_MODE.SENB_MODE:
                        {
                            m_arrSenbCmd[iCnt].init();
                            m_arrPort[iCnt].SetCmdMode(true);
                            m_arrPort[iCnt].ClearRxBuff();
                            m_arrPort[iCnt].SetCmdResp(m_arrSenbCmd[iCnt]);

                            if (m_settingData.m_flgMemMode)
                            {
                                if (m_settingData.m_flgMemAndBtSend)
                                {
                                    Debug.WriteLine("mem 2 command send for senb");
                                    m_arrSenbCmd[iCnt].SetMemCmd(false, 2);
                                    m_arrSenbCmd[iCnt].SetMemMode(false, 2);
                                }
                                else
                                {
                                    Debug.WriteLine("mem 1 command send for senb");
                                    m_arrSenbCmd[iCnt].SetMemCmd(false, 1);
                                    m_arrSenbCmd[iCnt].SetMemMode(false, 1);
                                }
                            }
                            else
                            {
                                Debug.WriteLine("mem 0 command send for senb");
                                m_arrSenbCmd[iCnt].SetMemCmd(false, 0);
                                m_arrSenbCmd[iCnt].SetMemMode(false, 0);
                            }
                            iCmdRet = m_arrSenbCmd[iCnt].GetRetCmd();

                            break;
                        }
                    // Same sequence, using the m_arrGybCmd array.
                    case (int)CMD_MODE.GYB_MODE:
                        {
                            m_arrGybCmd[iCnt].init();
                            m_arrPort[iCnt].SetCmdMode(true);
                            m_arrPort[iCnt].ClearRxBuff();
                            m_arrPort[iCnt].SetCmdResp(m_arrGybCmd[iCnt]);

                            if (m_settingData.m_flgMemMode)
                            {
                                if (m_settingData.m_flgMemAndBtSend)
                                {
                                    Debug.WriteLine("mem 2 command send for gyb");
                                    m_arrGybCmd[iCnt].SetMemCmd(false, 2);
                                    m_arrGybCmd[iCnt].SetMemMode(false, 2);
                                }
                                else
                                {
                                    Debug.WriteLine("mem 1 command send for gyb");
                                    m_arrGybCmd[iCnt].SetMemCmd(false, 1);
                                    m_arrGybCmd[iCnt].SetMemMode(false, 1);
                                }
                            }
                            else
                            {
                                Debug.WriteLine("mem 0 command send for gyb");
                                m_arrGybCmd[iCnt].SetMemCmd(false, 0);
                                m_arrGybCmd[iCnt].SetMemMode(false, 0);
                            }
                            iCmdRet = m_arrGybCmd[iCnt].GetRetCmd();

                            break;
                        }
                    // AGMCTB_MODE is served by the m_arrAgmbCmd array; the mode name and the array
                    // name differ. Every method in this file uses the same pairing.
                    case (int)CMD_MODE.AGMCTB_MODE:
                        {
                            m_arrAgmbCmd[iCnt].init();
                            m_arrPort[iCnt].SetCmdMode(true);
                            m_arrPort[iCnt].ClearRxBuff();
                            m_arrPort[iCnt].SetCmdResp(m_arrAgmbCmd[iCnt]);

                            if (m_settingData.m_flgMemMode)
                            {
                                if (m_settingData.m_flgMemAndBtSend)
                                {
                                    Debug.WriteLine("mem 2 command send for agmctb");
                                    m_arrAgmbCmd[iCnt].SetMemCmd(false, 2);
                                    m_arrAgmbCmd[iCnt].SetMemMode(false, 2);
                                }
                                else
                                {
                                    Debug.WriteLine("mem 1 command send for agmctb");
                                    m_arrAgmbCmd[iCnt].SetMemCmd(false, 1);
                                    m_arrAgmbCmd[iCnt].SetMemMode(false, 1);
                                }
                            }
                            else
                            {
                                Debug.WriteLine("mem 0 command send for agmctb");
                                m_arrAgmbCmd[iCnt].SetMemCmd(false, 0);
                                m_arrAgmbCmd[iCnt].SetMemMode(false, 0);
                            }
                            iCmdRet = m_arrAgmbCmd[iCnt].GetRetCmd();

                            break;
                        }
                    // Same sequence, using the m_arrMcbCmd array.
                    case (int)CMD_MODE.MCB_MODE:
                        {
                            m_arrMcbCmd[iCnt].init();
                            m_arrPort[iCnt].SetCmdMode(true);
                            m_arrPort[iCnt].ClearRxBuff();
                            m_arrPort[iCnt].SetCmdResp(m_arrMcbCmd[iCnt]);

                            if (m_settingData.m_flgMemMode)
                            {
                                if (m_settingData.m_flgMemAndBtSend)
                                {
                                    Debug.WriteLine("mem 2 command send for mcb");
                                    m_arrMcbCmd[iCnt].SetMemCmd(false, 2);
                                    m_arrMcbCmd[iCnt].SetMemMode(false, 2);
                                }
                                else
                                {
                                    Debug.WriteLine("mem 1 command send for mcb");
                                    m_arrMcbCmd[iCnt].SetMemCmd(false, 1);
                                    m_arrMcbCmd[iCnt].SetMemMode(false, 1);
                                }
                            }
                            else
                            {
                                Debug.WriteLine("mem 0 command send for mcb");
                                m_arrMcbCmd[iCnt].SetMemCmd(false, 0);
                                m_arrMcbCmd[iCnt].SetMemMode(false, 0);
                            }
                            iCmdRet = m_arrMcbCmd[iCnt].GetRetCmd();

                            break;
                        }
                }

                // RET_OK leaves bRet false. RET_NG, RET_TOUT and any other value each show a
                // warning that begins with the port label, then set bRet to true. MessageBox.Show
                // is modal, so the method does not return until the user closes the dialog.
                switch(iCmdRet)
                {
                    case (int)RET_CMD.RET_OK:
                        {
                            break;
                        }
                    case (int)RET_CMD.RET_NG:
                        {
                            // The NG message tells the user that the memory-write command's
                            // response was NG for this port.
                            string strErrorMsg = m_settingData.m_arrPortBattDat[iCnt].strPortLabel + "のメモリ書き込み機能のコマンド応答が“ＮＧ”です。";
                            MessageBox.Show(strErrorMsg, "コマンド応答判定", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            bRet = true;
                            break;
                        }
                    case (int)RET_CMD.RET_TOUT:
                        {
                            // Unlike the other timeout messages in this file, this one asks the
                            // user to check both that the sensor supports memory commands and that
                            // it is powered on.
                            string strErrorMsg = m_settingData.m_arrPortBattDat[iCnt].strPortLabel + "のメモリ書き込み機能の設定でタイムアウトが発生しました。\n" +
                                "センサーがメモリコマンドに対応しているか、または電源が入っているか確認してください。";
                            MessageBox.Show(strErrorMsg, "コマンド応答判定", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            bRet = true;
                            break;
                        }
                    default:
                        {
                            // Any code that is not OK, NG or timeout is reported as an error that
                            // stops processing. Stopping is left to the caller, which receives
                            // true.
                            string strErrorMsg = m_settingData.m_arrPortBattDat[iCnt].strPortLabel + "のメモリ書き込み機能の設定で異常が発生しました。\n処理を中断します。";
                            MessageBox.Show(strErrorMsg, "コマンド応答判定", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            bRet = true;
                            break;
                        }
                }
            }

            return bRet;
        }

        /// <summary>
        /// Sends the current PC date and time to the sensor. Returns true after a warning when the
        /// result is anything but RET_OK, and false on success. Unlike fncMemModeCheckAndSetting,
        /// it runs without checking any settings flag. It also neither resets the command object
        /// nor clears the receive buffer before sending.
        /// </summary>
        private bool fncTimeSetting(int iCnt)
        {
            bool bRet = false;
            Int32 iCmdRet = 0;

            // Command mode is switched on before the mode switch, so the port ends up in command
            // mode even when m_iCmdMode matches no case.
            m_arrPort[iCnt].SetCmdMode(true);

            switch (m_iCmdMode)
            {
                case (int)CMD_MODE.AGEB_MODE:
                    {
                        Debug.WriteLine("sett command send for ageb");
                        // Here SetCmdResp binds the command object after command mode is already
                        // on, the reverse of the order in fncSendAgeb and the other senders.
                        m_arrPort[iCnt].SetCmdResp(m_arrAgebCmd[iCnt]);
                        // The time is read once into dateTimeData so that SetSettCmd and SetTime
                        // get exactly the same value. Two separate DateTime.Now reads could
                        // differ, for example across a second boundary.
                        DateTime dateTimeData = DateTime.Now;
                        m_arrAgebCmd[iCnt].SetSettCmd(false, dateTimeData);
                        m_arrAgebCmd[iCnt].SetTime(false, dateTimeData);
                        iCmdRet = m_arrAgebCmd[iCnt].GetRetCmd();
                        break;
                    }
                case (int)CMD_MODE.AGB_MODE:
                    {
                        Debug.WriteLine("sett command send for agb");
                        m_arrPort[iCnt].SetCmdResp(m_arrAgbCmd[iCnt]);
                        DateTime dateTimeData = DateTime.Now;
                        m_arrAgbCmd[iCnt].SetSettCmd(false, dateTimeData);
                        m_arrAgbCmd[iCnt].SetTime(false, dateTimeData);
                        iCmdRet = m_arrAgbCmd[iCnt].GetRetCmd();
                        break;
                    }
                case (int)CMD_MODE.SENB_MODE:
                    {
                        Debug.WriteLine("sett command send for senb");
                        m_arrPort[iCnt].SetCmdResp(m_arrSenbCmd[iCnt]);
                        DateTime dateTimeData = DateTime.Now;
                        m_arrSenbCmd[iCnt].SetSettCmd(false, dateTimeData);
                        m_arrSenbCmd[iCnt].SetTime(false, dateTimeData);
                        iCmdRet = m_arrSenbCmd[iCnt].GetRetCmd();
                        break;
                    }
                case (int)CMD_MODE.GYB_MODE:
                    {
                        Debug.WriteLine("sett command send for gyb");
                        m_arrPort[iCnt].SetCmdResp(m_arrGybCmd[iCnt]);
                        DateTime dateTimeData = DateTime.Now;
                        m_arrGybCmd[iCnt].SetSettCmd(false, dateTimeData);
                        m_arrGybCmd[iCnt].SetTime(false, dateTimeData);
                        iCmdRet = m_arrGybCmd[iCnt].GetRetCmd();
                        break;
                    }
                case (int)CMD_MODE.AGMCTB_MODE:
                    {
                        Debug.WriteLine("sett command send for agmctb");
                        m_arrPort[iCnt].SetCmdResp(m_arrAgmbCmd[iCnt]);
                        DateTime dateTimeData = DateTime.Now;
                        m_arrAgmbCmd[iCnt].SetSettCmd(false, dateTimeData);
                        m_arrAgmbCmd[iCnt].SetTime(false, dateTimeData);
                        iCmdRet = m_arrAgmbCmd[iCnt].GetRetCmd();
                        break;
                    }
                case (int)CMD_MODE.MCB_MODE:
                    {
                        Debug.WriteLine("sett command send for mcb");
                        m_arrPort[iCnt].SetCmdResp(m_arrMcbCmd[iCnt]);
                        DateTime dateTimeData = DateTime.Now;
                        m_arrMcbCmd[iCnt].SetSettCmd(false, dateTimeData);
                        m_arrMcbCmd[iCnt].SetTime(false, dateTimeData);
                        iCmdRet = m_arrMcbCmd[iCnt].GetRetCmd();
                        break;
                    }
            }

            // Same mapping as the memory-mode check: RET_OK returns false, and every other code
            // shows a titled warning with the port label and returns true.
            switch(iCmdRet)
            {
                case (int)RET_CMD.RET_OK:
                    {
                        break;
                    }
                case (int)RET_CMD.RET_NG:
                    {
                        string strErrorMsg = m_settingData.m_arrPortBattDat[iCnt].strPortLabel + "の時刻設定コマンドの応答が“ＮＧ”です。";
                        MessageBox.Show(strErrorMsg, "コマンド応答判定", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        bRet = true;
                        break;
                    }
                case (int)RET_CMD.RET_TOUT:
                    {
                        // This timeout text asks only for a power check, unlike the memory-mode
                        // timeout text.
                        string strErrorMsg = m_settingData.m_arrPortBattDat[iCnt].strPortLabel + "の時刻設定コマンドの設定でタイムアウトが発生しました。\n" +
                            "センサーの電源が入っているか確認してください。";
                        MessageBox.Show(strErrorMsg, "コマンド応答判定", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        bRet = true;
                        break;
                    }
                default:
                    {
                        string strErrorMsg = m_settingData.m_arrPortBattDat[iCnt].strPortLabel + "の時刻設定コマンドの設定で異常が発生しました。\n処理を中断します。";
                        MessageBox.Show(strErrorMsg, "コマンド応答判定", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        bRet = true;
                        break;
                    }
            }

            return bRet;
        }

        /// <summary>
        /// Sends the stop-all command and returns an Int16 result. On success it returns RET_OK; on
        /// failure it returns RET_NG or RET_TOUT cast from RET_CMD, or 99 for any other code. Each
        /// failure is written to Debug output and shown in a message box with no caption or icon.
        /// </summary>
        private Int16 fncStopAllSetting(int iCnt)
        {
            // If m_iCmdMode matches no case, nothing is sent and this 0 goes straight into the
            // result switch.
            Int32 iCmdRet = 0;  //0:正常終了, 1:NG応答で終了, 2:Timeout

            switch (m_iCmdMode)
            {
                case (int)CMD_MODE.AGEB_MODE:
                    {
                        // One 10 ms pause comes before the port is rebound and another before the
                        // command is built. Both block the calling thread, so each call costs at
                        // least 20 ms per port before any reply is awaited.
                        System.Threading.Thread.Sleep(10);
                        m_arrPort[iCnt].SetCmdResp(m_arrAgebCmd[iCnt]);
                        // Command mode is switched off here, while every other sender in this file
                        // passes true. This happens after SetCmdResp has bound the command object
                        // and before the command is built.
                        m_arrPort[iCnt].SetCmdMode(false);
                        Debug.WriteLine("fncStopAllSetting : stop all command send for ageb");
                        System.Threading.Thread.Sleep(10);
                        // SetStopAllCmd and SendStopAllCmd take no arguments. The result is read
                        // only after both have returned.
                        m_arrAgebCmd[iCnt].SetStopAllCmd();
                        m_arrAgebCmd[iCnt].SendStopAllCmd();
                        iCmdRet = m_arrAgebCmd[iCnt].GetRetCmd();
                        break;
                    }
                case (int)CMD_MODE.AGB_MODE:
                    {
                        System.Threading.Thread.Sleep(10);
                        m_arrPort[iCnt].SetCmdResp(m_arrAgbCmd[iCnt]);
                        m_arrPort[iCnt].SetCmdMode(false);
                        Debug.WriteLine("fncStopAllSetting : stop all command send for agb");
                        System.Threading.Thread.Sleep(10);
                        m_arrAgbCmd[iCnt].SetStopAllCmd();
                        m_arrAgbCmd[iCnt].SendStopAllCmd();
                        iCmdRet = m_arrAgbCmd[iCnt].GetRetCmd();
                        break;
                    }
                case (int)CMD_MODE.SENB_MODE:
                    {
                        System.Threading.Thread.Sleep(10);
                        m_arrPort[iCnt].SetCmdResp(m_arrSenbCmd[iCnt]);
                        m_arrPort[iCnt].SetCmdMode(false);
                        Debug.WriteLine("fncStopAllSetting : stop all command send for senb");
                        System.Threading.Thread.Sleep(10);
                        m_arrSenbCmd[iCnt].SetStopAllCmd();
                        m_arrSenbCmd[iCnt].SendStopAllCmd();
                        iCmdRet = m_arrSenbCmd[iCnt].GetRetCmd();
                        break;
                    }
                case (int)CMD_MODE.GYB_MODE:
                    {
                        System.Threading.Thread.Sleep(10);
                        m_arrPort[iCnt].SetCmdResp(m_arrGybCmd[iCnt]);
                        m_arrPort[iCnt].SetCmdMode(false);
                        Debug.WriteLine("fncStopAllSetting : stop all command send for gyb");
                        System.Threading.Thread.Sleep(10);
                        m_arrGybCmd[iCnt].SetStopAllCmd();
                        m_arrGybCmd[iCnt].SendStopAllCmd();
                        iCmdRet = m_arrGybCmd[iCnt].GetRetCmd();
                        break;
                    }
                case (int)CMD_MODE.AGMCTB_MODE:
                    {
                        System.Threading.Thread.Sleep(10);
                        m_arrPort[iCnt].SetCmdResp(m_arrAgmbCmd[iCnt]);
                        m_arrPort[iCnt].SetCmdMode(false);
                        Debug.WriteLine("fncStopAllSetting : stop all command send for agmctb");
                        System.Threading.Thread.Sleep(10);
                        m_arrAgmbCmd[iCnt].SetStopAllCmd();
                        m_arrAgmbCmd[iCnt].SendStopAllCmd();
                        iCmdRet = m_arrAgmbCmd[iCnt].GetRetCmd();
                        break;
                    }
                case (int)CMD_MODE.MCB_MODE:
                    {
                        System.Threading.Thread.Sleep(10);
                        m_arrPort[iCnt].SetCmdResp(m_arrMcbCmd[iCnt]);
                        m_arrPort[iCnt].SetCmdMode(false);
                        Debug.WriteLine("fncStopAllSetting : stop all command send for mcb");
                        System.Threading.Thread.Sleep(10);
                        m_arrMcbCmd[iCnt].SetStopAllCmd();
                        m_arrMcbCmd[iCnt].SendStopAllCmd();
                        iCmdRet = m_arrMcbCmd[iCnt].GetRetCmd();
                        break;
                    }
            }

            // Each failure branch returns immediately, so only RET_OK falls through to the final
            // return. A caller that compares the result against RET_CMD values must also handle
            // 99, which has no RET_CMD name here.
            switch (iCmdRet)
            {
                case (int)RET_CMD.RET_OK:
                    {
                        // Success is only logged; no dialog is shown.
                        Debug.WriteLine("fncStopAllSetting : stop all command ret OK");
                        break;
                    }
                case (int)RET_CMD.RET_NG:
                    {
                        string strErrorMsg = m_settingData.m_arrPortBattDat[iCnt].strPortLabel + "のstop allコマンドの応答が“ＮＧ”です。";
                        Debug.WriteLine("fncStopAllSetting : " + strErrorMsg);
                        // This plain MessageBox.Show has no caption, buttons choice or icon,
                        // unlike the titled warnings used by the bool methods.
                        MessageBox.Show(strErrorMsg);
                        return ((Int16)(RET_CMD.RET_NG));
                    }
                case (int)RET_CMD.RET_TOUT:
                    {
                        string strErrorMsg = m_settingData.m_arrPortBattDat[iCnt].strPortLabel + "のstop allコマンドでタイムアウトが発生しました。\n" +
                            "センサーの電源が入っているか確認してください。";
                        Debug.WriteLine("fncStopAllSetting : " + strErrorMsg);
                        MessageBox.Show(strErrorMsg);
                        return ((Int16)(RET_CMD.RET_TOUT));
                    }
                default:
                    {
                        string strErrorMsg = m_settingData.m_arrPortBattDat[iCnt].strPortLabel + "のstop allコマンドで異常が発生しました。\n処理を中断します。";
                        Debug.WriteLine("fncStopAllSetting : " + strErrorMsg);
                        MessageBox.Show(strErrorMsg);
                        // 99 is a method-local code for any result that is not OK, NG or timeout.
                        return 99;
                    }
            }

            return ((Int16)(RET_CMD.RET_OK));
        }

        /// <summary>
        /// Sends the ageb command for the port. It passes uiTime and bAbsolute through, adds the
        /// sampling time and average count from m_settingData.m_Sampling, and appends a trailing 0.
        /// It returns false for RET_OK and also for RET_NG, which still shows a warning. It returns
        /// true, after a warning, only for a timeout or an unrecognised code.
        /// </summary>
        private bool fncSendAgeb(int iCnt, uint uiTime, bool bAbsolute )
        {
            // The command object is bound before command mode is switched on, and the receive
            // buffer is not cleared in this method.
            m_arrPort[iCnt].SetCmdResp(m_arrAgebCmd[iCnt]);
            m_arrPort[iCnt].SetCmdMode(true);
            Debug.WriteLine("ageb command send");

            // SetAgebCmd and SendAgebCmd receive identical arguments. Any change to what is sent
            // has to be made to both calls to keep them in step.
            m_arrAgebCmd[iCnt].SetAgebCmd(bAbsolute, uiTime, m_settingData.m_Sampling.iSamplingTime,
                                         m_settingData.m_Sampling.iAverageCount, 0 );
            m_arrAgebCmd[iCnt].SendAgebCmd(bAbsolute, uiTime, m_settingData.m_Sampling.iSamplingTime,
                                           m_settingData.m_Sampling.iAverageCount, 0 );

            Int32 iCmdRet = m_arrAgebCmd[iCnt].GetRetCmd();

            switch (iCmdRet)
            {
                case (int)RET_CMD.RET_OK:
                    {
                        return false;
                    }
                // An NG reply warns the user but returns false, the same value as success. Only
                // the dialog distinguishes the two outcomes.
                case (int)RET_CMD.RET_NG:
                    {
                        string strErrorMsg = m_settingData.m_arrPortBattDat[iCnt].strPortLabel + "のagebコマンドの応答が“ＮＧ”です。";
                        MessageBox.Show(strErrorMsg, "コマンド応答判定", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }
                // A timeout returns true after the warning.
                case (int)RET_CMD.RET_TOUT:
                    {
                        string strErrorMsg = m_settingData.m_arrPortBattDat[iCnt].strPortLabel + "のagebコマンドでタイムアウトが発生しました。\n" +
                            "センサーの電源が入っているか確認してください。";
                        MessageBox.Show(strErrorMsg, "コマンド応答判定", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return true;
                    }
                // Any other code is reported as an error that stops processing and returns true.
                default:
                    {
                        string strErrorMsg = m_settingData.m_arrPortBattDat[iCnt].strPortLabel + "のagebコマンドで異常が発生しました。\n処理を中断します。";
                        MessageBox.Show(strErrorMsg, "コマンド応答判定", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return true;
                    }
            }
        }

        /// <summary>
        /// Same flow as fncSendAgeb, using the m_arrSenbCmd array and with senb in the messages. It
        /// returns false for OK or NG and true for a timeout or any other code.
        /// </summary>
        private bool fncSendSenb(int iCnt, uint uiTime, bool bAbsolute)
        {
            m_arrPort[iCnt].SetCmdResp(m_arrSenbCmd[iCnt]);
            m_arrPort[iCnt].SetCmdMode(true);
            Debug.WriteLine("senb command send");

            // The sampling time and average count are read from shared settings at call time, so
            // they must already hold the intended values when this runs.
            m_arrSenbCmd[iCnt].SetSenbCmd(bAbsolute, uiTime, m_settingData.m_Sampling.iSamplingTime,
                                          m_settingData.m_Sampling.iAverageCount, 0 );
            m_arrSenbCmd[iCnt].SendSenbCmd(bAbsolute, uiTime, m_settingData.m_Sampling.iSamplingTime,
                                           m_settingData.m_Sampling.iAverageCount, 0 );

            Int32 iCmdRet = m_arrSenbCmd[iCnt].GetRetCmd();

            switch (iCmdRet)
            {
                case (int)RET_CMD.RET_OK:
                    {
                        return false;
                    }
                // As in fncSendAgeb, an NG reply shows a warning yet returns false.
                case (int)RET_CMD.RET_NG:
                    {
                        string strErrorMsg = m_settingData.m_arrPortBattDat[iCnt].strPortLabel + "のsenbコマンドの応答が“ＮＧ”です。";
                        MessageBox.Show(strErrorMsg, "コマンド応答判定", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }
                case (int)RET_CMD.RET_TOUT:
                    {
                        string strErrorMsg = m_settingData.m_arrPortBattDat[iCnt].strPortLabel + "のsenbコマンドでタイムアウトが発生しました。\n" +
                            "センサーの電源が入っているか確認してください。";
                        MessageBox.Show(strErrorMsg, "コマンド応答判定", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return true;
                    }
                default:
                    {
                        string strErrorMsg = m_settingData.m_arrPortBattDat[iCnt].strPortLabel + "のsenbコマンドで異常が発生しました。\n処理を中断します。";
                        MessageBox.Show(strErrorMsg, "コマンド応答判定", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return true;
                    }
            }
        }

        /// <summary>
        /// Same flow as fncSendAgeb, using the m_arrAgbCmd array and with agb in the messages. It
        /// returns true only for a timeout or an unrecognised code.
        /// </summary>
        private bool fncSendAgb(int iCnt, uint uiTime, bool bAbsolute)
        {
            m_arrPort[iCnt].SetCmdResp(m_arrAgbCmd[iCnt]);
            m_arrPort[iCnt].SetCmdMode(true);
            Debug.WriteLine("agb command send");

            // SetAgbCmd and SendAgbCmd take the same five arguments, ending with a fixed 0.
            m_arrAgbCmd[iCnt].SetAgbCmd(bAbsolute, uiTime, m_settingData.m_Sampling.iSamplingTime,
                                       m_settingData.m_Sampling.iAverageCount, 0 );
            m_arrAgbCmd[iCnt].SendAgbCmd(bAbsolute, uiTime, m_settingData.m_Sampling.iSamplingTime,
                                        m_settingData.m_Sampling.iAverageCount, 0 );

            Int32 iCmdRet = m_arrAgbCmd[iCnt].GetRetCmd();

            switch (iCmdRet)
            {
                case (int)RET_CMD.RET_OK:
                    {
                        return false;
                    }
                // An NG reply warns and returns false, matching the other command senders.
                case (int)RET_CMD.RET_NG:
                    {
                        string strErrorMsg = m_settingData.m_arrPortBattDat[iCnt].strPortLabel + "のagbコマンドの応答が“ＮＧ”です。";
                        MessageBox.Show(strErrorMsg, "コマンド応答判定", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }
                case (int)RET_CMD.RET_TOUT:
                    {
                        string strErrorMsg = m_settingData.m_arrPortBattDat[iCnt].strPortLabel + "のagbコマンドでタイムアウトが発生しました。\n" +
                            "センサーの電源が入っているか確認してください。";
                        MessageBox.Show(strErrorMsg, "コマンド応答判定", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return true;
                    }
                default:
                    {
                        string strErrorMsg = m_settingData.m_arrPortBattDat[iCnt].strPortLabel + "のagbコマンドで異常が発生しました。\n処理を中断します。";
                        MessageBox.Show(strErrorMsg, "コマンド応答判定", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return true;
                    }
            }
        }

        /// <summary>
        /// Same flow as fncSendAgeb, using the m_arrGybCmd array and with gyb in the messages. It
        /// returns false for OK or NG and true for a timeout or any other code.
        /// </summary>
        private bool fncSendGyb(int iCnt, uint uiTime, bool bAbsolute)
        {
            m_arrPort[iCnt].SetCmdResp(m_arrGybCmd[iCnt]);
            m_arrPort[iCnt].SetCmdMode(true);
            Debug.WriteLine("gyb command send");

            // uiTime and bAbsolute pass through unchanged. The remaining values come from
            // m_settingData.m_Sampling, followed by a fixed 0.
            m_arrGybCmd[iCnt].SetGybCmd(bAbsolute, uiTime, m_settingData.m_Sampling.iSamplingTime,
                                        m_settingData.m_Sampling.iAverageCount, 0 );
            m_arrGybCmd[iCnt].SendGybCmd(bAbsolute, uiTime, m_settingData.m_Sampling.iSamplingTime,
                                         m_settingData.m_Sampling.iAverageCount, 0 );
            
            Int32 iCmdRet = m_arrGybCmd[iCnt].GetRetCmd();

            switch (iCmdRet)
            {
                case (int)RET_CMD.RET_OK:
                    {
                        return false;
                    }
                case (int)RET_CMD.RET_NG:
                    {
                        string strErrorMsg = m_settingData.m_arrPortBattDat[iCnt].strPortLabel + "のgybコマンドの応答が“ＮＧ”です。";
                        MessageBox.Show(strErrorMsg, "コマンド応答判定", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }
                // A timeout returns true so the caller can stop.
                case (int)RET_CMD.RET_TOUT:
                    {
                        string strErrorMsg = m_settingData.m_arrPortBattDat[iCnt].strPortLabel + "のgybコマンドでタイムアウトが発生しました。\n" +
                            "センサーの電源が入っているか確認してください。";
                        MessageBox.Show(strErrorMsg, "コマンド応答判定", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return true;
                    }
                default:
                    {
                        string strErrorMsg = m_settingData.m_arrPortBattDat[iCnt].strPortLabel + "のgybコマンドで異常が発生しました。\n処理を中断します。";
                        MessageBox.Show(strErrorMsg, "コマンド応答判定", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return true;
                    }
            }
        }



        /// <summary>
        /// Sends the Mfsensor command and returns the same Int16 codes as fncStopAllSetting:
        /// RET_OK, RET_NG, RET_TOUT or 99. Only AGMCTB_MODE and MCB_MODE send anything. In any
        /// other mode, nothing is sent and iCmdRet stays 0, which the result switch then judges.
        /// Unlike fncStopAllSetting, the port is put into command mode here.
        /// </summary>
        private Int16 fncMfsensorCmdSend(int iCnt)
        {
            Int32 iCmdRet = 0;  //0:正常終了, 1:NG応答で終了, 2:Timeout

            // There are no cases for the AGEB, AGB, SENB or GYB arrays, so those modes never reach
            // a command object in this method.
            switch (m_iCmdMode)
            {
                case (int)CMD_MODE.AGMCTB_MODE:
                    {

                        // Here too, a 10 ms pause comes before binding and another before the
                        // command is built, so each call blocks the calling thread for at least 20
                        // ms.
                        System.Threading.Thread.Sleep(10); 
                        m_arrPort[iCnt].SetCmdResp(m_arrAgmbCmd[iCnt]);
                        m_arrPort[iCnt].SetCmdMode(true);
                        // This trace line labels itself fncMcalbCmdSend and mcalb, so a log search
                        // for this path has to use that text.
                        Debug.WriteLine("fncMcalbCmdSend : mcalb command send for (mfsensor cal s)");
                        System.Threading.Thread.Sleep(10);
                        // SetMfsensorCmd and SendMfsensorCmd take no arguments. GetRetCmd is read
                        // after both return.
                        m_arrAgmbCmd[iCnt].SetMfsensorCmd();
                        m_arrAgmbCmd[iCnt].SendMfsensorCmd();
                        iCmdRet = m_arrAgmbCmd[iCnt].GetRetCmd();
                        break;
                    }
                case (int)CMD_MODE.MCB_MODE:
                    {
                        System.Threading.Thread.Sleep(10); 
                        m_arrPort[iCnt].SetCmdResp(m_arrMcbCmd[iCnt]);
                        m_arrPort[iCnt].SetCmdMode(true);
                        // The MCB trace line uses this method's own name, unlike the AGMCTB one
                        // above.
                        Debug.WriteLine("fncMfsensorCmdSend : Mfsensor(cal) command send for (mfsensor cal s)");
                        System.Threading.Thread.Sleep(10);
                        m_arrMcbCmd[iCnt].SetMfsensorCmd();
                        m_arrMcbCmd[iCnt].SendMfsensorCmd();
                        iCmdRet = m_arrMcbCmd[iCnt].GetRetCmd();
                        break;
                    }
            }

            // Each non-OK branch logs to Debug output, shows a message box with no caption and
            // returns at once. Only RET_OK falls through to the final return.
            switch (iCmdRet)
            {
                case (int)RET_CMD.RET_OK:
                    {
                        Debug.WriteLine("fncMfsensorCmdSend : mcalb command ret OK");
                        break;
                    }
                case (int)RET_CMD.RET_NG:
                    {
                        string strErrorMsg = m_settingData.m_arrPortBattDat[iCnt].strPortLabel + "のMfsensor(cal)コマンドの応答が“ＮＧ”です。";
                        Debug.WriteLine("fncMfsensorCmdSend : " + strErrorMsg);
                        MessageBox.Show(strErrorMsg);
                        return ((Int16)(RET_CMD.RET_NG));
                    }
                case (int)RET_CMD.RET_TOUT:
                    {
                        string strErrorMsg = m_settingData.m_arrPortBattDat[iCnt].strPortLabel + "のMfsensor(cal)コマンドでタイムアウトが発生しました。\n" +
                            "センサーの電源が入っているか確認してください。";
                        Debug.WriteLine("fncMfsensorCmdSend : " + strErrorMsg);
                        MessageBox.Show(strErrorMsg);
                        return ((Int16)(RET_CMD.RET_TOUT));
                    }
                default:
                    {
                        string strErrorMsg = m_settingData.m_arrPortBattDat[iCnt].strPortLabel + "のMfsensor(cal)コマンドで異常が発生しました。\n処理を中断します。";
                        Debug.WriteLine("fncMfsensorCmdSend : " + strErrorMsg);
                        MessageBox.Show(strErrorMsg);
                        // As in fncStopAllSetting, 99 stands for any result that is not OK, NG or
                        // timeout.
                        return 99;
                    }
            }

            // Reached only when the result is RET_OK.
            return ((Int16)(RET_CMD.RET_OK));
        }
    }
}
