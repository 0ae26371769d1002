/*
 * Drives the port-and-battery, sampling and memory dialogs as modal forms. Each test loads a
 * settingData with setData and shows the dialog. From inside the modal loop, ShowAndDo edits
 * controls looked up by name and presses a button, then the test checks the DialogResult and the
 * fields written back to settingData.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using AccelViewer;
using Xunit;
using static TestStream;

/// <summary>
/// The three settings dialogs as Form1 uses them: setData, ShowDialog, edit, a button, and the
/// values read back from settingData. Needs an X display (xvfb-run).
/// </summary>
public class DialogTests
{
    // Runs act from a timer inside the modal loop; a dialog that stays open is closed (Cancel).
    static DialogResult ShowAndDo(Form f, Action act)
    {
        // This is the Windows Forms timer, so Tick runs on the UI thread that ShowDialog is
        // pumping, and the controls can be touched there.
        Timer t = new Timer();
        t.Interval = 50;
        // The timer is stopped first so the action runs only once. The dialog is closed only if
        // the button press left it open, which gives Cancel.
        t.Tick += (o, e) => { t.Stop(); act(); if (f.Visible) f.Close(); };
        t.Start();
        return f.ShowDialog();
    }

    [Fact]
    public void PortAndBattery_OkWritesRowsBatteryMemoryAndTrigger()
    {
        settingData s = new settingData();
        s.m_strBatteryHigh = "3.9";
        // bSniff is set before the dialog opens and is still true afterwards, because the dialog
        // keeps that flag.
        s.m_arrPortBattDat[2].bSniff = true;
        DlgPortAndBattery dlg = new DlgPortAndBattery();
        dlg.setData(ref s);
        DialogResult r = ShowAndDo(dlg, () =>
        {
            Field<CheckBox[]>(dlg, "checkBox_usePort")[2].Checked = true;
            Field<ComboBox[]>(dlg, "comboBox_portNo")[2].Text = "/dev/ttyUSB3";
            Field<TextBox[]>(dlg, "textBox_portLabel")[2].Text = "右手";
            Field<TextBox[]>(dlg, "textBox_csvFileName")[2].Text = "r.csv";
            Field<CheckBox[]>(dlg, "checkBox_overWrite")[2].Checked = true;
            Field<TextBox>(dlg, "textBox_folder").Text = "/tmp/csv";
            Field<NumericUpDown>(dlg, "numericUpDown_batteryHigh").Value = 4.1m;
            Field<CheckBox>(dlg, "checkBox_memMode").Checked = true;
            Field<CheckBox>(dlg, "checkBox_trgMode").Checked = true;
            Field<NumericUpDown>(dlg, "numericUpDown_trgTimeMM").Value = 5;
            // Trigger box 6 is written back as m_strTrgAD1.
            Field<TextBox[]>(dlg, "textBox_trg")[6].Text = "300";
            Field<ComboBox>(dlg, "comboBox_trgSndPort").Text = "/dev/ttyUSB0";
            Field<Button>(dlg, "button_OK").PerformClick();
        });
        Assert.Equal(DialogResult.OK, r);
        dataPortBattery p = s.m_arrPortBattDat[2];
        Assert.True(p.bUsePort && p.bOverWrite && p.bSniff);
        Assert.Equal(new[] { "/dev/ttyUSB3", "右手", "r.csv" }, new[] { p.strPortNo, p.strPortLabel, p.strCsvFileName });
        // Row 0 was never checked, so it stays unused.
        Assert.False(s.m_arrPortBattDat[0].bUsePort);
        Assert.Equal("/tmp/csv", s.m_strFolderName);
        // The battery level is stored as text, so it is compared after conversion to double.
        Assert.Equal(4.1, Convert.ToDouble(s.m_strBatteryHigh));
        Assert.True(s.m_flgMemMode && s.m_flgTrgMode);
        Assert.Equal(5, s.m_iTrgTimeMM);
        Assert.Equal("300", s.m_strTrgAD1);
        Assert.Equal("/dev/ttyUSB0", s.m_strTrgCmdSndPort);
    }

    [Fact]
    public void Sampling_OkWritesSamplingValues()
    {
        settingData s = new settingData();
        s.m_Sampling.iDrawInterval = 100;
        DlgSampling dlg = new DlgSampling();
        dlg.setData(ref s);
        DialogResult r = ShowAndDo(dlg, () =>
        {
            Field<NumericUpDown>(dlg, "numericUpDown_samplingTime").Value = 10;
            Field<NumericUpDown>(dlg, "numericUpDown_averageCount").Value = 4;
            Field<NumericUpDown>(dlg, "numericUpDown_drawInterval").Value = 50;
            Field<NumericUpDown>(dlg, "numericUpDown_startTimeMargin").Value = 7;
            Field<CheckBox>(dlg, "checkBox_magCalCsvOut").Checked = true;
            Field<Button>(dlg, "button_OK").PerformClick();
        });
        Assert.Equal(DialogResult.OK, r);
        dataSampling d = s.m_Sampling;
        Assert.Equal(new[] { 10, 4, 50, 7 }, new[] { d.iSamplingTime, d.iAverageCount, d.iDrawInterval, d.iStartTimeMargin });
        Assert.True(d.bMagCalCsvOut);
    }

    [Fact]
    public void SettingsDialogs_WhileRunning_ShowButCannotChange()
    {
        settingData s = new settingData();
        s.m_Sampling.iDrawInterval = 100;
        // While m_flgRunning is true, both dialogs show their values but keep the value panel and
        // OK disabled.
        s.m_flgRunning = true;
        DlgPortAndBattery pb = new DlgPortAndBattery();
        pb.setData(ref s);
        DlgSampling sm = new DlgSampling();
        sm.setData(ref s);
        foreach (Form f in new Form[] { pb, sm })
        {
            Assert.False(Field<Panel>(f, "panel_values").Enabled);
            Assert.False(Field<Button>(f, "button_OK").Enabled);
        }
    }

    [Fact]
    public void MemDisp_EachShowTakesNewListAndStoresEntryAndAction()
    {
        settingData s = new settingData();
        // Only port rows with bUsePort are offered, so port 3's name never appears in the combo
        // box.
        s.m_arrPortBattDat[1].bUsePort = true;
        s.m_arrPortBattDat[1].strPortNo = "/dev/ttyS1";
        s.m_arrPortBattDat[3].strPortNo = "/dev/ttyS3";
        dlgMemDisp dlg = new dlgMemDisp();
        dlg.setData(ref s);
        // The same dialog and controls are reused across all three shows.
        ComboBox port = Field<ComboBox>(dlg, "comboBox_port");
        ListBox list = Field<ListBox>(dlg, "listBox_memData");
        Assert.Equal(new object[] { "/dev/ttyS1" }, port.Items.Cast<object>());

        // 1回目: ポートを選んでリスト取得
        Assert.Equal(DialogResult.OK, ShowAndDo(dlg, () =>
        {
            port.Text = "/dev/ttyS1";
            Field<TextBox>(dlg, "textBox_csvFileName").Text = "m.csv";
            Field<Button>(dlg, "button_OK").PerformClick();
        }));
        Assert.Equal("/dev/ttyS1", s.m_strMemCmdPort);
        Assert.Equal("m.csv", s.m_strMemCmdCsvFileName);
        // Choosing a port and pressing OK stores the port and the CSV file name, with m_iInitType
        // 1.
        Assert.Equal(1, s.m_iInitType);

        // 2回目: 記録5を消去
        dataReceiveMemlrCmd d = new dataReceiveMemlrCmd();
        d.init();
        d.arrMemlrData[4] = "0001 [agb 20 1";
        // setListData loads the holder's entries into the list box before the next show.
        dlg.setListData(d);
        Assert.Equal(DialogResult.OK, ShowAndDo(dlg, () =>
        {
            list.SelectedIndex = 4;
            Field<RadioButton>(dlg, "radioButton_erase").Checked = true;
            Field<Button>(dlg, "button_OK").PerformClick();
        }));
        // Selecting index 4 stores entry number 5, because the list is shown counting from 1, and
        // erase gives m_iInitType 3.
        Assert.Equal(new[] { 5, 3 }, new[] { s.m_iMemDataNo, s.m_iInitType });

        // 3回目: 新しい一覧の記録3を再生してCSV保存
        d = new dataReceiveMemlrCmd();
        d.init();
        d.arrMemlrData[2] = "0002 [senb 10 1";
        dlg.setListData(d);
        // Each row shows its entry number, a colon and the slot text. An empty slot shows only "5:
        // ".
        Assert.Equal("3: 0002 [senb 10 1", list.Items[2]);
        Assert.Equal("5: ", list.Items[4]);
        // The CSV play button closes the dialog with Yes instead of OK and gives m_iInitType 2 for
        // entry 3.
        Assert.Equal(DialogResult.Yes, ShowAndDo(dlg, () =>
        {
            list.SelectedIndex = 2;
            Field<Button>(dlg, "button_csvPlay").PerformClick();
        }));
        Assert.Equal(new[] { 3, 2 }, new[] { s.m_iMemDataNo, s.m_iInitType });
    }
}
