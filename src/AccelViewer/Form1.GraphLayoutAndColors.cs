/*
 * Polls battery levels on a timer, ends a timed calibration, lays out the graph controls and keeps
 * the colour and scale controls in step with the active command mode. The integer m_iCmdMode is
 * the switch that ties these together: it picks which command-object array is polled, which graph
 * array is arranged on resize, and which accelerometer, gyro and magnetometer control groups are
 * enabled. The shared m_settingData supplies the trigger-mode flag, the per-port bUsePort flags,
 * the battery thresholds and the stored line colours. In trigger mode only index 0 of each array
 * is used. Otherwise all seven port slots are scanned and only ports marked bUsePort are polled or
 * shown.
 */
namespace AccelViewer
{
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    /// <summary>
    /// フォームクラス
    /// </summary>
    public partial class Form1 : Form
    {
        /// <summary>
        /// Sends one battery request per tick and logs the result. In trigger mode only port 0 is
        /// queried. Otherwise every port whose bUsePort flag is set is queried in index order 0 to
        /// 6. The command mode chooses which command-object array pairs with the port. Modes other
        /// than 1 to 6, such as 7 to 11, match no case and send nothing on either path.
        /// </summary>
        private void timer_BatteryCheckTmg_Tick(object sender, EventArgs e)
        {
            // Trigger mode treats the setup as a single device on port 0, so the per-port bUsePort
            // flags are not consulted on this path.
            if (m_settingData.m_flgTrgMode)
            {
                // Mode to command array: 1 uses m_arrAgebCmd, 2 m_arrAgbCmd, 3 m_arrSenbCmd, 4
                // m_arrGybCmd, 5 m_arrAgmbCmd and 6 m_arrMcbCmd. The same mapping is repeated for
                // the multi-port path below.
                switch (m_iCmdMode)
                {
                    case 1:
                        // SetCmdResp is called on the port with the same command object that
                        // GetBatt is then called on, so the port and the object are paired before
                        // the request is issued.
                        m_arrPort[0].SetCmdResp(m_arrAgebCmd[0]);
                        // GetBatt(false) returns a bool, and the result is used only to choose the
                        // debug message. A false result is not retried here, so the next tick
                        // simply tries again.
                        if (m_arrAgebCmd[0].GetBatt(false))
                        {
                            Debug.WriteLine("batt for ageb OK");
                            // This break leaves the switch, not the method. It stops the fall into
                            // the NG message below.
                            break;
                        }
                        Debug.WriteLine("batt for ageb NG");
                        break;

                    case 2:
                        m_arrPort[0].SetCmdResp(m_arrAgbCmd[0]);
                        if (m_arrAgbCmd[0].GetBatt(false))
                        {
                            Debug.WriteLine("batt for agb OK");
                            break;
                        }
                        Debug.WriteLine("batt for agb NG");
                        break;

                    case 3:
                        m_arrPort[0].SetCmdResp(m_arrSenbCmd[0]);
                        if (m_arrSenbCmd[0].GetBatt(false))
                        {
                            Debug.WriteLine("batt OK");
                            break;
                        }
                        Debug.WriteLine("batt NG");
                        break;

                    case 4:
                        m_arrPort[0].SetCmdResp(m_arrGybCmd[0]);
                        if (m_arrGybCmd[0].GetBatt(false))
                        {
                            Debug.WriteLine("batt for gyb OK");
                            break;
                        }
                        Debug.WriteLine("batt for gyb NG");
                        break;

                    case 5:
                        m_arrPort[0].SetCmdResp(m_arrAgmbCmd[0]);
                        if (m_arrAgmbCmd[0].GetBatt(false))
                        {
                            Debug.WriteLine("batt for agmctb OK");
                            break;
                        }
                        Debug.WriteLine("batt for agmctb NG");
                        break;

                    case 6:
                        m_arrPort[0].SetCmdResp(m_arrMcbCmd[0]);
                        if (m_arrMcbCmd[0].GetBatt(false))
                        {
                            Debug.WriteLine("batt for mcb OK");
                            break;
                        }
                        Debug.WriteLine("batt for mcb NG");
                        break;
                }
            }
            else
            {
                // The bound of 7 is fixed. The bUsePort table and every command and port array
                // indexed here must therefore hold at least seven entries, or an
                // IndexOutOfRangeException is thrown.
                for (int i = 0; i < 7; i++)
                {
                    // Ports without bUsePort are skipped entirely. Their command objects are
                    // neither paired nor asked for a battery reading.
                    if (m_settingData.m_arrPortBattDat[i].bUsePort)
                    {
                        // Same mode-to-array mapping as the trigger path, now indexed by port so
                        // each port uses its own command object.
                        switch (m_iCmdMode)
                        {
                            case 1:
                                // Each port gets its own command object at the same index, so port
                                // i is paired only with m_arrAgebCmd[i].
                                m_arrPort[i].SetCmdResp(m_arrAgebCmd[i]);
                                if (m_arrAgebCmd[i].GetBatt(false))
                                {
                                    Debug.WriteLine("send batt command for ageb OK [" + i.ToString() + "]");
                                    // This break exits only the switch. The for loop keeps going,
                                    // so a success or failure on one port does not stop the
                                    // remaining ports from being polled in the same tick.
                                    break;
                                }
                                Debug.WriteLine("send batt command for ageb NG [" + i.ToString() + "]");
                                // An NG result is logged with the port index. It is not recorded
                                // anywhere else, so the next tick polls the port again as usual.
                                break;

                            case 2:
                                m_arrPort[i].SetCmdResp(m_arrAgbCmd[i]);
                                if (m_arrAgbCmd[i].GetBatt(false))
                                {
                                    Debug.WriteLine("send batt command for agb OK [" + i.ToString() + "]");
                                    break;
                                }
                                Debug.WriteLine("send batt command for agb NG [" + i.ToString() + "]");
                                break;

                            case 3:
                                m_arrPort[i].SetCmdResp(m_arrSenbCmd[i]);
                                if (m_arrSenbCmd[i].GetBatt(false))
                                {
                                    Debug.WriteLine("send batt command OK [" + i.ToString() + "]");
                                    break;
                                }
                                Debug.WriteLine("send batt command NG [" + i.ToString() + "]");
                                break;

                            case 4:
                                m_arrPort[i].SetCmdResp(m_arrGybCmd[i]);
                                if (m_arrGybCmd[i].GetBatt(false))
                                {
                                    Debug.WriteLine("send batt command for gyb OK [" + i.ToString() + "]");
                                    break;
                                }
                                Debug.WriteLine("send batt command for gyb NG [" + i.ToString() + "]");
                                break;

                            case 5:
                                m_arrPort[i].SetCmdResp(m_arrAgmbCmd[i]);
                                if (m_arrAgmbCmd[i].GetBatt(false))
                                {
                                    Debug.WriteLine("send batt command for agmctb OK [" + i.ToString() + "]");
                                    break;
                                }
                                Debug.WriteLine("send batt command for agmctb NG [" + i.ToString() + "]");
                                break;

                            case 6:
                                m_arrPort[i].SetCmdResp(m_arrMcbCmd[i]);
                                // This case uses if/else with a single break instead of a break in
                                // each branch. Control flow is the same as in the other cases.
                                if (m_arrMcbCmd[i].GetBatt(false))
                                {
                                    Debug.WriteLine("send batt command for mcb OK [" + i.ToString() + "]");
                                }
                                else
                                {
                                    Debug.WriteLine("send batt command for mcb NG [" + i.ToString() + "]");
                                }
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs when the calibration period ends. The timer is switched off first, so it fires once
        /// per period rather than repeating while the message box below is open.
        /// </summary>
        private void timer_caribrationTime_Tick(object sender, EventArgs e)
        {
            this.timer_caribrationTime.Enabled = false;
            // The check box is cleared and its CheckedChanged handler is then called explicitly
            // with this tick's sender and args. The calibration-off logic therefore runs from here
            // regardless of how the check box's event is wired.
            this.checkBox_MagCalOn.Checked = false;
            this.checkBox_MagCalOn_CheckedChanged(sender, e);
            // The completion prompt, which asks the user to start sampling, is shown only in modes
            // 5 and 6. In all other modes the calibration is ended silently.
            if ((this.m_iCmdMode == 5) || (this.m_iCmdMode == 6))
            {
                MessageBox.Show("キャリブレーションが終了しました。\nサンプリングを開始して下さい", "キャリブレーション", MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Positions the m_arrGraphAgeb controls to fill the client area below a top strip of 0x36
        /// pixels. In trigger mode graph 0 takes the whole area. Otherwise the used ports share it
        /// as equal-height, full-width rows stacked in ascending port order. The method returns
        /// without doing anything if the array has not been created yet.
        /// </summary>
        private void ArrangeGraphAgeb()
        {
            int i;
            Size size2;
            int iUseCount = 0;
            Rectangle rect = base.ClientRectangle;
            base.RectangleToScreen(rect);
            if (this.m_arrGraphAgeb != null)
            {
                // Layout is suspended while sizes and positions change, so the form does not
                // re-lay out after every single property assignment.
                base.SuspendLayout();
                if (this.m_settingData.m_flgTrgMode)
                {
                    // The graph is hidden while it is resized and moved, then shown again, so it
                    // is not drawn at an intermediate size.
                    this.m_arrGraphAgeb[0].Visible = false;
                    // The top 0x36 pixels are excluded from the graph area. For example, a client
                    // height of 600 gives a graph 546 high that starts at y = 54.
                    int iHeight = base.ClientSize.Height - 0x36;
                    Size size = base.ClientSize;
                    this.m_arrGraphAgeb[0].Width = size.Width;
                    this.m_arrGraphAgeb[0].Height = iHeight;
                    this.m_arrGraphAgeb[0].Left = 0;
                    this.m_arrGraphAgeb[0].Top = 0x36;
                    this.m_arrGraphAgeb[0].Visible = true;
                }
                else
                {
                    // The first pass counts the ports in use and hides all seven graphs. Graphs
                    // for ports that were switched off therefore do not stay visible from an
                    // earlier layout.
                    i = 0;
                    do
                    {
                        if (this.m_settingData.m_arrPortBattDat[i].bUsePort)
                        {
                            iUseCount++;
                        }
                        this.m_arrGraphAgeb[i].Visible = false;
                        i++;
                    }
                    while (i < 7);
                    // With no port in use every graph stays hidden. This check also keeps the
                    // division below from dividing by zero.
                    if (iUseCount != 0)
                    {
                        size2 = base.ClientSize;
                        // Integer division splits the height evenly, and any remainder is left
                        // unused at the bottom. For example, a client height of 655 with 3 ports
                        // gives (655 - 54) / 3 = 200, leaving 1 pixel spare.
                        int iRowHeight = (size2.Height - 0x36) / iUseCount;
                        // The second pass walks from port 6 down to 0, and each used port claims
                        // the row just above the previous one. The highest used index therefore
                        // lands at the bottom and the lowest at the top.
                        i = 6;
                        int iTopStep = -iRowHeight;
                        // With 3 used ports (0, 2 and 5) and a row height of 200, iTop starts at
                        // 654. Port 5 is then placed at 454, port 2 at 254 and port 0 at 54.
                        int iTop = (iRowHeight * iUseCount) + 0x36;
                        do
                        {
                            if (this.m_settingData.m_arrPortBattDat[i].bUsePort)
                            {
                                size2 = base.ClientSize;
                                this.m_arrGraphAgeb[i].Width = size2.Width;
                                this.m_arrGraphAgeb[i].Height = iRowHeight;
                                this.m_arrGraphAgeb[i].Left = 0;
                                // The top is decremented before it is assigned, because iTop
                                // starts one row below the last row.
                                iTop += iTopStep;
                                this.m_arrGraphAgeb[i].Top = iTop;
                                this.m_arrGraphAgeb[i].Visible = true;
                            }
                            i--;
                        }
                        while (i >= 0);
                    }
                }
                // ResumeLayout(false) ends the suspension without forcing an immediate layout
                // pass. The explicit bounds set above still take effect.
                base.ResumeLayout(false);
            }
        }

        /// <summary>
        /// Same layout as ArrangeGraphAgeb, applied to m_arrGraphAgb. Trigger mode gives graph 0
        /// the full area below the 0x36-pixel strip. Otherwise the used ports get equal rows with
        /// the lowest index at the top.
        /// </summary>
        private void ArrangeGraphAgb()
        {
            int i;
            Size size2;
            int iUseCount = 0;
            Rectangle rect = base.ClientRectangle;
            base.RectangleToScreen(rect);
            if (this.m_arrGraphAgb != null)
            {
                base.SuspendLayout();
                if (this.m_settingData.m_flgTrgMode)
                {
                    this.m_arrGraphAgb[0].Visible = false;
                    int iHeight = base.ClientSize.Height - 0x36;
                    Size size = base.ClientSize;
                    this.m_arrGraphAgb[0].Width = size.Width;
                    this.m_arrGraphAgb[0].Height = iHeight;
                    this.m_arrGraphAgb[0].Left = 0;
                    this.m_arrGraphAgb[0].Top = 0x36;
                    this.m_arrGraphAgb[0].Visible = true;
                }
                else
                {
                    // Hides all seven graphs while counting used ports, so only ports still marked
                    // in use reappear in the second pass.
                    i = 0;
                    do
                    {
                        if (this.m_settingData.m_arrPortBattDat[i].bUsePort)
                        {
                            iUseCount++;
                        }
                        this.m_arrGraphAgb[i].Visible = false;
                        i++;
                    }
                    while (i < 7);
                    // A count of zero leaves every graph hidden and avoids dividing by zero.
                    if (iUseCount != 0)
                    {
                        size2 = base.ClientSize;
                        // Example: a client height of 454 with 4 ports gives a row height of 100.
                        // The 4 rows cover y = 54 to 454 exactly.
                        int iRowHeight = (size2.Height - 0x36) / iUseCount;
                        i = 6;
                        int iTopStep = -iRowHeight;
                        // iTop starts one row below the last row. Each used port steps it up by
                        // iRowHeight before taking its position.
                        int iTop = (iRowHeight * iUseCount) + 0x36;
                        do
                        {
                            if (this.m_settingData.m_arrPortBattDat[i].bUsePort)
                            {
                                size2 = base.ClientSize;
                                this.m_arrGraphAgb[i].Width = size2.Width;
                                this.m_arrGraphAgb[i].Height = iRowHeight;
                                this.m_arrGraphAgb[i].Left = 0;
                                iTop += iTopStep;
                                this.m_arrGraphAgb[i].Top = iTop;
                                this.m_arrGraphAgb[i].Visible = true;
                            }
                            i--;
                        }
                        while (i >= 0);
                    }
                }
                // Layout is resumed without an immediate layout pass, matching the suspend at the
                // top of the method.
                base.ResumeLayout(false);
            }
        }

        /// <summary>
        /// Same layout applied to m_arrGraph, the array arranged for modes 3 and 10. It gives a
        /// single full graph in trigger mode, or equal rows for the used ports in ascending index
        /// order.
        /// </summary>
        private void ArrangeGraph()
        {
            int i;
            Size size2;
            int iUseCount = 0;
            Rectangle rect = base.ClientRectangle;
            base.RectangleToScreen(rect);
            if (this.m_arrGraph != null)
            {
                base.SuspendLayout();
                if (this.m_settingData.m_flgTrgMode)
                {
                    this.m_arrGraph[0].Visible = false;
                    int iHeight = base.ClientSize.Height - 0x36;
                    Size size = base.ClientSize;
                    this.m_arrGraph[0].Width = size.Width;
                    this.m_arrGraph[0].Height = iHeight;
                    this.m_arrGraph[0].Left = 0;
                    this.m_arrGraph[0].Top = 0x36;
                    this.m_arrGraph[0].Visible = true;
                }
                else
                {
                    i = 0;
                    do
                    {
                        if (this.m_settingData.m_arrPortBattDat[i].bUsePort)
                        {
                            iUseCount++;
                        }
                        // Every slot is hidden, whether its port is used or not. The second pass
                        // re-shows only the used ones.
                        this.m_arrGraph[i].Visible = false;
                        i++;
                    }
                    while (i < 7);
                    if (iUseCount != 0)
                    {
                        size2 = base.ClientSize;
                        // The row height is the space below the 0x36-pixel strip divided by the
                        // number of used ports, rounded down.
                        int iRowHeight = (size2.Height - 0x36) / iUseCount;
                        i = 6;
                        int iTopStep = -iRowHeight;
                        int iTop = (iRowHeight * iUseCount) + 0x36;
                        do
                        {
                            if (this.m_settingData.m_arrPortBattDat[i].bUsePort)
                            {
                                size2 = base.ClientSize;
                                this.m_arrGraph[i].Width = size2.Width;
                                this.m_arrGraph[i].Height = iRowHeight;
                                this.m_arrGraph[i].Left = 0;
                                iTop += iTopStep;
                                this.m_arrGraph[i].Top = iTop;
                                this.m_arrGraph[i].Visible = true;
                            }
                            i--;
                        }
                        while (i >= 0);
                    }
                }
                base.ResumeLayout(false);
            }
        }

        /// <summary>
        /// Same layout applied to m_arrGraphGyb, the array arranged for modes 4 and 11.
        /// </summary>
        private void ArrangeGraphGyb()
        {
            int i;
            Size size2;
            int iUseCount = 0;
            Rectangle rect = base.ClientRectangle;
            base.RectangleToScreen(rect);
            if (this.m_arrGraphGyb != null)
            {
                base.SuspendLayout();
                if (this.m_settingData.m_flgTrgMode)
                {
                    this.m_arrGraphGyb[0].Visible = false;
                    int iHeight = base.ClientSize.Height - 0x36;
                    Size size = base.ClientSize;
                    this.m_arrGraphGyb[0].Width = size.Width;
                    this.m_arrGraphGyb[0].Height = iHeight;
                    this.m_arrGraphGyb[0].Left = 0;
                    this.m_arrGraphGyb[0].Top = 0x36;
                    this.m_arrGraphGyb[0].Visible = true;
                }
                else
                {
                    i = 0;
                    do
                    {
                        if (this.m_settingData.m_arrPortBattDat[i].bUsePort)
                        {
                            iUseCount++;
                        }
                        // All seven graphs are hidden in the counting pass. The array must
                        // therefore hold seven controls even if fewer ports are in use.
                        this.m_arrGraphGyb[i].Visible = false;
                        i++;
                    }
                    while (i < 7);
                    if (iUseCount != 0)
                    {
                        size2 = base.ClientSize;
                        // Rows are re-derived from the current client size on every call, so each
                        // resize recomputes them from scratch.
                        int iRowHeight = (size2.Height - 0x36) / iUseCount;
                        i = 6;
                        int iTopStep = -iRowHeight;
                        int iTop = (iRowHeight * iUseCount) + 0x36;
                        do
                        {
                            if (this.m_settingData.m_arrPortBattDat[i].bUsePort)
                            {
                                size2 = base.ClientSize;
                                this.m_arrGraphGyb[i].Width = size2.Width;
                                this.m_arrGraphGyb[i].Height = iRowHeight;
                                this.m_arrGraphGyb[i].Left = 0;
                                iTop += iTopStep;
                                this.m_arrGraphGyb[i].Top = iTop;
                                this.m_arrGraphGyb[i].Visible = true;
                            }
                            i--;
                        }
                        while (i >= 0);
                    }
                }
                base.ResumeLayout(false);
            }
        }

        /// <summary>
        /// Arranges m_arrGraphMcb in equal rows for the used ports. Unlike the layouts above it has
        /// no single-graph trigger layout.
        /// </summary>
        private void ArrangeGraphMcb()
        {
            int i;
            Size size2;
            int iUseCount = 0;
            Rectangle rect = base.ClientRectangle;
            base.RectangleToScreen(rect);
            if (this.m_arrGraphMcb != null)
            {
                base.SuspendLayout();
                if (this.m_settingData.m_flgTrgMode)
                {
                    // In trigger mode an error box is shown and no graph is moved or hidden.
                    // Layout is still resumed below. Because this method runs on resize, each
                    // resize in this state shows the box again.
                    MessageBox.Show("トリガコマンド未対応", "error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                else
                {
                    i = 0;
                    do
                    {
                        if (this.m_settingData.m_arrPortBattDat[i].bUsePort)
                        {
                            iUseCount++;
                        }
                        // The graphs are hidden here only on the non-trigger path. In trigger mode
                        // they keep whatever bounds and visibility they had.
                        this.m_arrGraphMcb[i].Visible = false;
                        i++;
                    }
                    while (i < 7);
                    if (iUseCount != 0)
                    {
                        size2 = base.ClientSize;
                        // Example: a client height of 754 with 7 ports gives (754 - 54) / 7 = 100
                        // per row.
                        int iRowHeight = (size2.Height - 0x36) / iUseCount;
                        i = 6;
                        int iTopStep = -iRowHeight;
                        int iTop = (iRowHeight * iUseCount) + 0x36;
                        do
                        {
                            if (this.m_settingData.m_arrPortBattDat[i].bUsePort)
                            {
                                size2 = base.ClientSize;
                                this.m_arrGraphMcb[i].Width = size2.Width;
                                this.m_arrGraphMcb[i].Height = iRowHeight;
                                this.m_arrGraphMcb[i].Left = 0;
                                iTop += iTopStep;
                                this.m_arrGraphMcb[i].Top = iTop;
                                this.m_arrGraphMcb[i].Visible = true;
                            }
                            i--;
                        }
                        while (i >= 0);
                    }
                }
                base.ResumeLayout(false);
            }
        }

        /// <summary>
        /// Arranges m_arrGraphAgmb in equal rows for the used ports. As with the Mcb layout,
        /// trigger mode shows an error box and leaves the graphs untouched.
        /// </summary>
        private void ArrangeGraphAgmb()
        {
            int i;
            Size size2;
            int iUseCount = 0;
            Rectangle rect = base.ClientRectangle;
            base.RectangleToScreen(rect);
            if (this.m_arrGraphAgmb != null)
            {
                base.SuspendLayout();
                if (this.m_settingData.m_flgTrgMode)
                {
                    // No graph is changed on this path. The surrounding SuspendLayout and
                    // ResumeLayout still run.
                    MessageBox.Show("トリガコマンド未対応", "error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                else
                {
                    i = 0;
                    do
                    {
                        if (this.m_settingData.m_arrPortBattDat[i].bUsePort)
                        {
                            iUseCount++;
                        }
                        this.m_arrGraphAgmb[i].Visible = false;
                        i++;
                    }
                    while (i < 7);
                    if (iUseCount != 0)
                    {
                        size2 = base.ClientSize;
                        // Integer division again leaves any leftover pixels below the last row.
                        int iRowHeight = (size2.Height - 0x36) / iUseCount;
                        i = 6;
                        int iTopStep = -iRowHeight;
                        int iTop = (iRowHeight * iUseCount) + 0x36;
                        do
                        {
                            if (this.m_settingData.m_arrPortBattDat[i].bUsePort)
                            {
                                size2 = base.ClientSize;
                                this.m_arrGraphAgmb[i].Width = size2.Width;
                                this.m_arrGraphAgmb[i].Height = iRowHeight;
                                this.m_arrGraphAgmb[i].Left = 0;
                                iTop += iTopStep;
                                this.m_arrGraphAgmb[i].Top = iTop;
                                this.m_arrGraphAgmb[i].Visible = true;
                            }
                            i--;
                        }
                        while (i >= 0);
                    }
                }
                base.ResumeLayout(false);
            }
        }

        /// <summary>
        /// フォームサイズ変更時
        /// </summary>
        /// <param name="sender">イベントモデル(ユーザ未使用)</param>
        /// <param name="e">イベントモデル(ユーザ未使用)</param>
        private void Form1_Resize(object sender, EventArgs e)
        {
            // Re-arranges the graph array that belongs to the current mode. The pairings are 1 and
            // 7 to Ageb, 2 and 9 to Agb, 3 and 10 to the plain graph array, 4 and 11 to Gyb, 5 to
            // Agmb, and 6 and 8 to Mcb. Any other mode value leaves the layout as it is.
            switch (this.m_iCmdMode)
            {
                case 1:
                case 7:
                    this.ArrangeGraphAgeb();
                    return;

                case 2:
                case 9:
                    this.ArrangeGraphAgb();
                    return;

                case 3:
                case 10:
                    this.ArrangeGraph();
                    return;

                case 4:
                case 11:
                    this.ArrangeGraphGyb();
                    return;

                // Mode 5 is the only mode routed to the Agmb layout. It has no second mode value
                // sharing it.
                case 5:
                    this.ArrangeGraphAgmb();
                    return;

                case 6:
                case 8:
                    this.ArrangeGraphMcb();
                    return;
            }
        }

        /// <summary>
        /// Maps a battery value to one of four level images by comparing it with the high, middle
        /// and low thresholds in that order. The first threshold the value reaches or exceeds wins,
        /// and a value equal to a threshold counts as that level. With thresholds of 3.9, 3.6 and
        /// 3.3, for example, 3.6 returns m_bmBatteryMd and 3.2 returns m_bmBatteryNo.
        /// </summary>
        private Image GetBattImage(float fBatt)
        {
            if (fBatt >= Convert.ToDouble(this.m_settingData.m_strBatteryHigh))
            {
                return this.m_bmBatteryHi;
            }
            if (fBatt >= Convert.ToDouble(this.m_settingData.m_strBatteryMid))
            {
                return this.m_bmBatteryMd;
            }
            if (fBatt >= Convert.ToDouble(this.m_settingData.m_strBatteryLow))
            {
                return this.m_bmBatteryLo;
            }
            // Only values below the low threshold reach this line. This also includes NaN, because
            // every comparison with NaN is false.
            return this.m_bmBatteryNo;
        }

        /// <summary>
        /// Enables the accelerometer, gyro and magnetometer control groups that apply to the
        /// current mode and paints their colour swatches. It first disables every group, greys its
        /// swatches and clears its display flag. The switch then re-enables only what the mode
        /// uses, filling the swatches from the stored ARGB colours.
        /// </summary>
        private void fncToolEnableCtrl()
        {
            // The reset comes first so that groups left enabled by a previous mode are turned off
            // when the mode changes.
            this.panel_Accel.Enabled = false;
            this.pictureBox_LineColorMaxX.BackColor = Color.LightGray;
            this.pictureBox_LineColorMaxY.BackColor = Color.LightGray;
            this.pictureBox_LineColorMaxZ.BackColor = Color.LightGray;
            this.numericUpDown_HeightMG.Enabled = false;
            this.m_checkDspAccel = false;
            this.panel_Gyro.Enabled = false;
            this.pictureBox_LineColorMaxGyroX.BackColor = Color.LightGray;
            this.pictureBox_LineColorMaxGyroY.BackColor = Color.LightGray;
            this.pictureBox_LineColorMaxGyroZ.BackColor = Color.LightGray;
            this.numericUpDown_HeightDps.Enabled = false;
            this.m_checkDspGyro = false;
            this.panel_Mag.Enabled = false;
            this.pictureBox_LineColorMaxMagX.BackColor = Color.LightGray;
            this.pictureBox_LineColorMaxMagY.BackColor = Color.LightGray;
            this.pictureBox_LineColorMaxMagZ.BackColor = Color.LightGray;
            this.m_checkDspMag = false;
            // The time-width control is enabled by default. Every case returns early and keeps it
            // enabled, so only a mode outside 1 to 11 reaches the line at the end that disables
            // it.
            this.numericUpDown_WidthTime.Enabled = true;
            // Mode to groups: 1, 2 and 9 enable accelerometer and gyro; 3 and 10 accelerometer
            // only; 4 and 11 gyro only; 5 and 7 all three; 6 and 8 magnetometer only.
            switch (this.m_iCmdMode)
            {
                case 1:
                    this.panel_Accel.Enabled = true;
                    // Color.FromArgb(int) restores the full colour, alpha included, from the value
                    // written by ToArgb in the double-click handlers.
                    this.pictureBox_LineColorMaxX.BackColor = Color.FromArgb(this.m_settingData.m_iColorAX);
                    this.pictureBox_LineColorMaxY.BackColor = Color.FromArgb(this.m_settingData.m_iColorAY);
                    this.pictureBox_LineColorMaxZ.BackColor = Color.FromArgb(this.m_settingData.m_iColorAZ);
                    this.numericUpDown_HeightMG.Enabled = true;
                    this.m_checkDspAccel = true;
                    this.panel_Gyro.Enabled = true;
                    this.pictureBox_LineColorMaxGyroX.BackColor = Color.FromArgb(this.m_settingData.m_iColorGX);
                    this.pictureBox_LineColorMaxGyroY.BackColor = Color.FromArgb(this.m_settingData.m_iColorGY);
                    this.pictureBox_LineColorMaxGyroZ.BackColor = Color.FromArgb(this.m_settingData.m_iColorGZ);
                    this.numericUpDown_HeightDps.Enabled = true;
                    this.m_checkDspGyro = true;
                    return;

                // Modes 2 and 9 enable exactly the same controls and flags as mode 1.
                case 2:
                case 9:
                    this.panel_Accel.Enabled = true;
                    this.pictureBox_LineColorMaxX.BackColor = Color.FromArgb(this.m_settingData.m_iColorAX);
                    this.pictureBox_LineColorMaxY.BackColor = Color.FromArgb(this.m_settingData.m_iColorAY);
                    this.pictureBox_LineColorMaxZ.BackColor = Color.FromArgb(this.m_settingData.m_iColorAZ);
                    this.numericUpDown_HeightMG.Enabled = true;
                    this.m_checkDspAccel = true;
                    this.panel_Gyro.Enabled = true;
                    this.pictureBox_LineColorMaxGyroX.BackColor = Color.FromArgb(this.m_settingData.m_iColorGX);
                    this.pictureBox_LineColorMaxGyroY.BackColor = Color.FromArgb(this.m_settingData.m_iColorGY);
                    this.pictureBox_LineColorMaxGyroZ.BackColor = Color.FromArgb(this.m_settingData.m_iColorGZ);
                    this.numericUpDown_HeightDps.Enabled = true;
                    this.m_checkDspGyro = true;
                    return;

                case 3:
                case 10:
                    this.panel_Accel.Enabled = true;
                    this.pictureBox_LineColorMaxX.BackColor = Color.FromArgb(this.m_settingData.m_iColorAX);
                    this.pictureBox_LineColorMaxY.BackColor = Color.FromArgb(this.m_settingData.m_iColorAY);
                    this.pictureBox_LineColorMaxZ.BackColor = Color.FromArgb(this.m_settingData.m_iColorAZ);
                    this.numericUpDown_HeightMG.Enabled = true;
                    this.m_checkDspAccel = true;
                    return;

                case 4:
                case 11:
                    this.panel_Gyro.Enabled = true;
                    this.pictureBox_LineColorMaxGyroX.BackColor = Color.FromArgb(this.m_settingData.m_iColorGX);
                    this.pictureBox_LineColorMaxGyroY.BackColor = Color.FromArgb(this.m_settingData.m_iColorGY);
                    this.pictureBox_LineColorMaxGyroZ.BackColor = Color.FromArgb(this.m_settingData.m_iColorGZ);
                    this.numericUpDown_HeightDps.Enabled = true;
                    this.m_checkDspGyro = true;
                    return;

                // Modes 5 and 7 enable all three groups, including the magnetometer swatches and
                // m_checkDspMag.
                case 5:
                case 7:
                    this.panel_Accel.Enabled = true;
                    this.pictureBox_LineColorMaxX.BackColor = Color.FromArgb(this.m_settingData.m_iColorAX);
                    this.pictureBox_LineColorMaxY.BackColor = Color.FromArgb(this.m_settingData.m_iColorAY);
                    this.pictureBox_LineColorMaxZ.BackColor = Color.FromArgb(this.m_settingData.m_iColorAZ);
                    this.numericUpDown_HeightMG.Enabled = true;
                    this.m_checkDspAccel = true;
                    this.panel_Gyro.Enabled = true;
                    this.pictureBox_LineColorMaxGyroX.BackColor = Color.FromArgb(this.m_settingData.m_iColorGX);
                    this.pictureBox_LineColorMaxGyroY.BackColor = Color.FromArgb(this.m_settingData.m_iColorGY);
                    this.pictureBox_LineColorMaxGyroZ.BackColor = Color.FromArgb(this.m_settingData.m_iColorGZ);
                    this.numericUpDown_HeightDps.Enabled = true;
                    this.m_checkDspGyro = true;
                    this.panel_Mag.Enabled = true;
                    this.pictureBox_LineColorMaxMagX.BackColor = Color.FromArgb(this.m_settingData.m_iColorMX);
                    this.pictureBox_LineColorMaxMagY.BackColor = Color.FromArgb(this.m_settingData.m_iColorMY);
                    this.pictureBox_LineColorMaxMagZ.BackColor = Color.FromArgb(this.m_settingData.m_iColorMZ);
                    this.m_checkDspMag = true;
                    return;

                // The magnetometer group has no height control to enable, so only its panel,
                // swatches and display flag are set.
                case 6:
                case 8:
                    this.panel_Mag.Enabled = true;
                    this.pictureBox_LineColorMaxMagX.BackColor = Color.FromArgb(this.m_settingData.m_iColorMX);
                    this.pictureBox_LineColorMaxMagY.BackColor = Color.FromArgb(this.m_settingData.m_iColorMY);
                    this.pictureBox_LineColorMaxMagZ.BackColor = Color.FromArgb(this.m_settingData.m_iColorMZ);
                    this.m_checkDspMag = true;
                    return;
            }
            // Reached only for a mode value that matches no case. All three groups then stay
            // disabled and the time width is locked too.
            this.numericUpDown_WidthTime.Enabled = false;
        }

        /// <summary>
        /// Lets the user pick the accelerometer X line colour. The dialog opens with the stored
        /// colour. Only on OK are the swatch and the stored ARGB value updated and fncSetColor
        /// called, so a cancel changes nothing.
        /// </summary>
        private void pictureBox_LineColorMaxX_DoubleClick(object sender, EventArgs e)
        {
            // The dialog is seeded from the stored setting rather than from the swatch. It
            // therefore opens on the saved colour even while the swatch is greyed out by
            // fncToolEnableCtrl.
            ColorDialog dialog = new ColorDialog
            {
                Color = Color.FromArgb(this.m_settingData.m_iColorAX)
            };
            Color color = Color.Black;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                color = dialog.Color;
                this.pictureBox_LineColorMaxX.BackColor = color;
                // The colour is saved as an ARGB int. Color.FromArgb reads it back in this form
                // when the swatches are repainted.
                this.m_settingData.m_iColorAX = color.ToArgb();
                // fncSetColor runs only after the new value is stored, so it sees the updated
                // colour.
                this.fncSetColor();
            }
        }

        /// <summary>
        /// Same flow as the X handler, for the accelerometer Y colour stored in m_iColorAY.
        /// </summary>
        private void pictureBox_LineColorMaxY_DoubleClick(object sender, EventArgs e)
        {
            ColorDialog dialog = new ColorDialog
            {
                Color = Color.FromArgb(this.m_settingData.m_iColorAY)
            };
            Color color = Color.Black;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                color = dialog.Color;
                this.pictureBox_LineColorMaxY.BackColor = color;
                this.m_settingData.m_iColorAY = color.ToArgb();
                this.fncSetColor();
            }
        }

        /// <summary>
        /// Same flow, for the accelerometer Z colour stored in m_iColorAZ.
        /// </summary>
        private void pictureBox_LineColorMaxZ_DoubleClick(object sender, EventArgs e)
        {
            ColorDialog dialog = new ColorDialog
            {
                Color = Color.FromArgb(this.m_settingData.m_iColorAZ)
            };
            Color color = Color.Black;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                color = dialog.Color;
                this.pictureBox_LineColorMaxZ.BackColor = color;
                this.m_settingData.m_iColorAZ = color.ToArgb();
                this.fncSetColor();
            }
        }

        /// <summary>
        /// Same flow, for the gyro X colour stored in m_iColorGX.
        /// </summary>
        private void pictureBox_LineColorMaxGyroX_DoubleClick(object sender, EventArgs e)
        {
            ColorDialog dialog = new ColorDialog
            {
                Color = Color.FromArgb(this.m_settingData.m_iColorGX)
            };
            Color color = Color.Black;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                color = dialog.Color;
                this.pictureBox_LineColorMaxGyroX.BackColor = color;
                this.m_settingData.m_iColorGX = color.ToArgb();
                this.fncSetColor();
            }
        }

        /// <summary>
        /// Same flow, for the gyro Y colour stored in m_iColorGY.
        /// </summary>
        private void pictureBox_LineColorMaxGyroY_DoubleClick(object sender, EventArgs e)
        {
            ColorDialog dialog = new ColorDialog
            {
                Color = Color.FromArgb(this.m_settingData.m_iColorGY)
            };
            Color color = Color.Black;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                color = dialog.Color;
                this.pictureBox_LineColorMaxGyroY.BackColor = color;
                this.m_settingData.m_iColorGY = color.ToArgb();
                this.fncSetColor();
            }
        }

        /// <summary>
        /// Same flow, for the gyro Z colour stored in m_iColorGZ.
        /// </summary>
        private void pictureBox_LineColorMaxGyroZ_DoubleClick(object sender, EventArgs e)
        {
            ColorDialog dialog = new ColorDialog
            {
                Color = Color.FromArgb(this.m_settingData.m_iColorGZ)
            };
            Color color = Color.Black;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                color = dialog.Color;
                this.pictureBox_LineColorMaxGyroZ.BackColor = color;
                this.m_settingData.m_iColorGZ = color.ToArgb();
                this.fncSetColor();
            }
        }

        /// <summary>
        /// Same flow, for the magnetometer X colour stored in m_iColorMX.
        /// </summary>
        private void pictureBox_LineColorMaxMagX_DoubleClick(object sender, EventArgs e)
        {
            ColorDialog dialog = new ColorDialog
            {
                Color = Color.FromArgb(this.m_settingData.m_iColorMX)
            };
            Color color = Color.Black;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                color = dialog.Color;
                this.pictureBox_LineColorMaxMagX.BackColor = color;
                this.m_settingData.m_iColorMX = color.ToArgb();
                this.fncSetColor();
            }
        }

        /// <summary>
        /// Same flow, for the magnetometer Y colour stored in m_iColorMY.
        /// </summary>
        private void pictureBox_LineColorMaxMagY_DoubleClick(object sender, EventArgs e)
        {
            ColorDialog dialog = new ColorDialog
            {
                Color = Color.FromArgb(this.m_settingData.m_iColorMY)
            };
            Color color = Color.Black;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                color = dialog.Color;
                this.pictureBox_LineColorMaxMagY.BackColor = color;
                this.m_settingData.m_iColorMY = color.ToArgb();
                this.fncSetColor();
            }
        }

        /// <summary>
        /// Same flow, for the magnetometer Z colour stored in m_iColorMZ.
        /// </summary>
        private void pictureBox_LineColorMaxMagZ_DoubleClick(object sender, EventArgs e)
        {
            ColorDialog dialog = new ColorDialog
            {
                Color = Color.FromArgb(this.m_settingData.m_iColorMZ)
            };
            Color color = Color.Black;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                color = dialog.Color;
                this.pictureBox_LineColorMaxMagZ.BackColor = color;
                this.m_settingData.m_iColorMZ = color.ToArgb();
                this.fncSetColor();
            }
        }
    }
}
