/*
 * Calls Form1's private draw timer Tick handlers directly through reflection. The form uses one
 * gyb sensor on port 0, fed through an OkStream and the form's own GybCmd. The tests check which
 * samples are drawn, where they fall in the 10 s window and which samples stay in the data lists.
 * Two more tests cover the run buttons refusing to start and run setting the display flags.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AccelViewer;
using Axel;
using Xunit;
using static TestStream;

/// <summary>
/// The draw timers' Tick handlers, run on a Form1 built as Main builds it, with a gyb
/// sensor on port 0 fed through the program's own stream and command object.
/// </summary>
public class DrawTimerTests
{
    /// <summary>
    /// The handlers are private instance methods, so NonPublic is needed to find them.
    /// </summary>
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    // Answers every command with "ok", as the sensor does.
    class OkStream : TestStream
    {
        /// <summary>
        /// Every written command gets an "ok" back at once, so command waits finish without a
        /// sensor.
        /// </summary>
        public override void Write(string text) { base.Write(text); Feed("ok\r\n"); }
    }

    /// <summary>
    /// The sender is null, and the handlers are called with no real event source.
    /// </summary>
    static void Call(Form1 form, string name) { typeof(Form1).GetMethod(name, Any).Invoke(form, new object[] { null, EventArgs.Empty }); }

    static Form1 GybForm(out TestStream port)
    {
        Form1 form = new Form1();
        // Only port 0 is in use, so the handlers touch only index 0.
        for (int i = 0; i < 7; i++) form.m_settingData.m_arrPortBattDat[i].bUsePort = i == 0;
        form.m_iCmdMode = 4;
        port = new OkStream();
        form.m_arrPort[0] = port;
        port.SetCmdResp(form.m_arrGybCmd[0]);
        // After this "ok", the stream accepts fed records as binary gyb frames.
        form.m_arrGybCmd[0].SendGybCmd(true, 0, 20, 1, 0);   // "ok", then records follow as binary
        // The graph window becomes 10 s wide, which is 10000 on the X axis.
        Field<NumericUpDown>(form, "numericUpDown_WidthTime").Value = 10;
        return form;
    }

    static int[] Kept(Form1 form)
    {
        dataReceiveGybCmd data = null;
        form.m_arrGybCmd[0].getRspBinDat(ref data);
        // Returns a copy of the time stamps that are still held after a tick.
        return data.time.ToArray();
    }

    [Fact]
    public void LiveTickDrawsThePortsSamplesAndDropsThoseOlderThanTheWindow()
    {
        TestStream port;
        using (Form1 form = GybForm(out port))
        {
            // Sample times are milliseconds since midnight, so they are built on the same clock
            // the live tick reads.
            int now = (int)DateTime.Now.TimeOfDay.TotalMilliseconds;
            port.Feed(Rec("gyb", (uint)(now - 20000), 100, 0, 0));
            port.Feed(Rec("gyb", (uint)(now - 1000), 200, 0, 0));

            Call(form, "timer_drawGybTiming_Tick");

            Point[] drawn = form.m_arrGraphGyb[0].arrPointX;
            Assert.Equal(2, drawn.Length);
            Assert.Equal(200, drawn[1].Y);
            // With the right edge at 10000, a sample 1 s old lands near 9000. The range leaves
            // room for time spent before the tick.
            Assert.InRange(drawn[1].X, 8000, 9500);   // 1 s before the right edge of 10 s
            // Both samples are drawn, but the one 20 s old is outside the 10 s window and is
            // removed from the lists.
            Assert.Equal(new[] { now - 1000 }, Kept(form));
        }
    }

    [Fact]
    public void ReplayRunsOnTheRecordingsOwnClockFromItsFirstSample()
    {
        TestStream port;
        using (Form1 form = GybForm(out port))
        {
            // The recording starts at 36,000,000 ms into the day.
            const int t0 = 10 * 3600000;   // recorded at 10:00:00.000
            form.m_iPort = 0;
            form.m_flgMemDisp = true;
            form.m_flgMemDspStart = true;
            // Each replay tick moves the recording clock forward by this interval, 15 s.
            Field<Timer>(form, "timer_memoryDrawTiming").Interval = 15000;
            port.Feed(Rec("gyb", (uint)t0, 100, 0, 0));
            port.Feed(Rec("gyb", (uint)(t0 + 30000), 200, 0, 0));

            Call(form, "timer_memoryDrawTiming_Tick");
            // On the first tick the clock equals the first sample's time, so that sample sits at
            // the right edge, X = 10000.
            Assert.Equal(10000, form.m_arrGraphGyb[0].arrPointX[0].X);   // first sample at the right edge
            Assert.Equal(2, Kept(form).Length);

            Call(form, "timer_memoryDrawTiming_Tick");   // 15 s later in the recording
            // The clock is now at t0 + 15000. A sample at t0 + 30000 lies 15 s ahead of it, so X =
            // 10000 + 15000 = 25000. The first sample is now 15 s old, outside the window, and is
            // dropped.
            Assert.Equal(25000, form.m_arrGraphGyb[0].arrPointX[1].X);
            Assert.Equal(new[] { t0 + 30000 }, Kept(form));
        }
    }

    [Fact]
    public void NoRunStartsWhenItsCsvFileOrTriggerReceivePortCannotBeOpened()
    {
        TestStream port;
        using (Form1 form = GybForm(out port))
        using (Timer ok = new Timer { Interval = 50 })
        {
            // presses OK on each message box the form shows
            ok.Tick += (o, e) => { foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != form).ToArray()) f.Close(); };
            ok.Start();
            form.m_settingData.m_flgTrgMode = false;
            form.m_settingData.m_strFolderName = "/nonexistent";
            form.m_settingData.m_arrPortBattDat[0].strCsvFileName = "p1.csv";
            Call(form, "button_memoryRun_Click");
            // The CSV folder does not exist, so the memory run sets neither the file-save flag nor
            // the running flag.
            Assert.False(form.m_flgFileSave || form.m_flgRunning);

            form.m_settingData.m_flgTrgMode = true;
            form.m_settingData.m_strTrgCmdRcvPort = "/nonexistent/port";
            Call(form, "button_run_Click");
            // The trigger receive port cannot be opened, so the after-trigger state and its draw
            // timer stay off.
            Assert.False(form.m_flgAfterTrg || Field<Timer>(form, "timer_drawTrgTiming").Enabled);
        }
    }

    [Fact]
    public void RunSendsTheDisplayFlagsSoTracesShowWithoutTouchingABox()
    {
        TestStream port;
        using (Form1 form = GybForm(out port))
        {
            form.m_settingData.m_flgTrgMode = false;
            form.m_settingData.m_bBatteryCheck = false;
            Assert.False(form.m_arrGraphGyb[0].m_checkDspGyroX);

            Call(form, "button_run_Click");

            // The run turns on the X and Z gyro traces even though no check box was clicked.
            Assert.True(form.m_arrGraphGyb[0].m_checkDspGyroX && form.m_arrGraphGyb[0].m_checkDspGyroZ);
        }
    }
}
