using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AccelViewer;
using Xunit;

/// <summary>
/// The three settings dialogs as Form1 uses them: setData, ShowDialog, edit, a button, and the
/// values read back from settingData. Needs an X display (xvfb-run).
/// </summary>
public class DialogTests
{
    static T F<T>(object o, string name)
    {
        return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }

    // Runs act from a timer inside the modal loop; a dialog that stays open is closed (Cancel).
    static DialogResult ShowAndDo(Form f, Action act)
    {
        Timer t = new Timer();
        t.Interval = 50;
        t.Tick += (o, e) => { t.Stop(); act(); if (f.Visible) f.Close(); };
        t.Start();
        return f.ShowDialog();
    }

    [Fact]
    public void PortAndBattery_OkWritesRowsBatteryMemoryAndTrigger()
    {
        settingData s = new settingData();
        s.m_strBatteryHigh = "3.9";
        s.m_arrPortBattDat[2].bSniff = true;
        DlgPortAndBattery dlg = new DlgPortAndBattery();
        dlg.setData(ref s);
        DialogResult r = ShowAndDo(dlg, () =>
        {
            F<CheckBox[]>(dlg, "checkBox_usePort")[2].Checked = true;
            F<ComboBox[]>(dlg, "comboBox_portNo")[2].Text = "/dev/ttyUSB3";
            F<TextBox[]>(dlg, "textBox_portLabel")[2].Text = "右手";
            F<TextBox[]>(dlg, "textBox_csvFileName")[2].Text = "r.csv";
            F<CheckBox[]>(dlg, "checkBox_overWrite")[2].Checked = true;
            F<TextBox>(dlg, "textBox_folder").Text = "/tmp/csv";
            F<NumericUpDown>(dlg, "numericUpDown_batteryHigh").Value = 4.1m;
            F<CheckBox>(dlg, "checkBox_memMode").Checked = true;
            F<CheckBox>(dlg, "checkBox_trgMode").Checked = true;
            F<NumericUpDown>(dlg, "numericUpDown_trgTimeMM").Value = 5;
            F<TextBox[]>(dlg, "textBox_trg")[6].Text = "300";
            F<ComboBox>(dlg, "comboBox_trgSndPort").Text = "/dev/ttyUSB0";
            F<Button>(dlg, "button_OK").PerformClick();
        });
        Assert.Equal(DialogResult.OK, r);
        dataPortBattery p = s.m_arrPortBattDat[2];
        Assert.True(p.bUsePort && p.bOverWrite && p.bSniff);
        Assert.Equal(new[] { "/dev/ttyUSB3", "右手", "r.csv" }, new[] { p.strPortNo, p.strPortLabel, p.strCsvFileName });
        Assert.False(s.m_arrPortBattDat[0].bUsePort);
        Assert.Equal("/tmp/csv", s.m_strFolderName);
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
            F<NumericUpDown>(dlg, "numericUpDown_samplingTime").Value = 10;
            F<NumericUpDown>(dlg, "numericUpDown_averageCount").Value = 4;
            F<NumericUpDown>(dlg, "numericUpDown_drawInterval").Value = 50;
            F<NumericUpDown>(dlg, "numericUpDown_startTimeMargin").Value = 7;
            F<CheckBox>(dlg, "checkBox_magCalCsvOut").Checked = true;
            F<Button>(dlg, "button_OK").PerformClick();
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
        s.m_flgRunning = true;
        DlgPortAndBattery pb = new DlgPortAndBattery();
        pb.setData(ref s);
        DlgSampling sm = new DlgSampling();
        sm.setData(ref s);
        foreach (Form f in new Form[] { pb, sm })
        {
            Assert.False(F<Panel>(f, "panel_values").Enabled);
            Assert.False(F<Button>(f, "button_OK").Enabled);
        }
    }

    [Fact]
    public void MemDisp_EachShowTakesNewListAndStoresEntryAndAction()
    {
        settingData s = new settingData();
        s.m_arrPortBattDat[1].bUsePort = true;
        s.m_arrPortBattDat[1].strPortNo = "/dev/ttyS1";
        s.m_arrPortBattDat[3].strPortNo = "/dev/ttyS3";
        dlgMemDisp dlg = new dlgMemDisp();
        dlg.setData(ref s);
        ComboBox port = F<ComboBox>(dlg, "comboBox_port");
        ListBox list = F<ListBox>(dlg, "listBox_memData");
        Assert.Equal(new object[] { "/dev/ttyS1" }, port.Items.Cast<object>());

        // 1回目: ポートを選んでリスト取得
        Assert.Equal(DialogResult.OK, ShowAndDo(dlg, () =>
        {
            port.Text = "/dev/ttyS1";
            F<TextBox>(dlg, "textBox_csvFileName").Text = "m.csv";
            F<Button>(dlg, "button_OK").PerformClick();
        }));
        Assert.Equal("/dev/ttyS1", s.m_strMemCmdPort);
        Assert.Equal("m.csv", s.m_strMemCmdCsvFileName);
        Assert.Equal(1, s.m_iInitType);

        // 2回目: 記録5を消去
        dataReceiveMemlrCmd d = new dataReceiveMemlrCmd();
        d.init();
        d.arrMemlrData[4] = "0001 [agb 20 1";
        dlg.setListData(d);
        Assert.Equal(DialogResult.OK, ShowAndDo(dlg, () =>
        {
            list.SelectedIndex = 4;
            F<RadioButton>(dlg, "radioButton_erase").Checked = true;
            F<Button>(dlg, "button_OK").PerformClick();
        }));
        Assert.Equal(new[] { 5, 3 }, new[] { s.m_iMemDataNo, s.m_iInitType });

        // 3回目: 新しい一覧の記録3を再生してCSV保存
        d = new dataReceiveMemlrCmd();
        d.init();
        d.arrMemlrData[2] = "0002 [senb 10 1";
        dlg.setListData(d);
        Assert.Equal("3: 0002 [senb 10 1", list.Items[2]);
        Assert.Equal("5: ", list.Items[4]);
        Assert.Equal(DialogResult.Yes, ShowAndDo(dlg, () =>
        {
            list.SelectedIndex = 2;
            F<Button>(dlg, "button_csvPlay").PerformClick();
        }));
        Assert.Equal(new[] { 3, 2 }, new[] { s.m_iMemDataNo, s.m_iInitType });
    }
}
