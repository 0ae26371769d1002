/*
 * Builds Form1 and the Accept dialog as the program does and exercises the command-mode menu,
 * saving settings on close, and a wrong first-start password. The tests delete or write the one
 * settings file, so keeping them in one class stops them from running at the same time.
 */
using System.Windows.Forms;
using AccelViewer;
using Xunit;
using static TestStream;

/// <summary>
/// The main window as Program.Main builds it: the command-mode menu, the close path and the
/// password gate before the first start. These share the settings file, so they run in one class.
/// </summary>
public class MainWindowTests
{
    [Fact]
    public void CommandMenuSwitchesModeAndVisibleGraphs()
    {
        using (Form1 f = new Form1())
        {
            f.m_settingData.m_arrPortBattDat[0].bUsePort = true;
            // This keeps closing this form from writing the settings file.
            f.m_bSkipConfigWriteWhileClose = true;
            f.Show();
            ToolStripMenuItem senb = Field<ToolStripMenuItem>(f, "senbToolStripMenuItem");
            senb.PerformClick();
            // The senb menu item sets mode 3 and shows the plain graph for the port in use.
            Assert.Equal(3, f.m_iCmdMode);
            Assert.True(senb.Checked);
            Assert.True(f.m_arrGraph[0].Visible);
            Field<ToolStripMenuItem>(f, "mbToolStripMenuItem").PerformClick();
            // The mb item sets mode 6, clears senb's check mark and swaps in the mcb graph.
            Assert.Equal(6, f.m_iCmdMode);
            Assert.False(senb.Checked);
            Assert.False(f.m_arrGraph[0].Visible);
            Assert.True(f.m_arrGraphMcb[0].Visible);
        }
    }

    [Fact]
    public void ClosingTheWindowSavesTheSettings()
    {
        // The file is deleted first, so the read that succeeds below proves the close wrote it.
        new settingData().DeleteSettingDataFile();
        Form1 f = new Form1();
        f.Show();
        Field<ListBox>(f, "listBox_MaxRange").SelectedIndex = 1;
        f.Close();
        settingData s = new settingData();
        Assert.True(s.readAllSettingData());
        // List index 1 is saved as m_iGsensorNo 2.
        Assert.Equal(2, s.m_iGsensorNo);
    }

    [Fact]
    public void FirstStartWrongPasswordGivesCancel()
    {
        new settingData().DeleteSettingDataFile();
        using (Accept a = new Accept())
        {
            // With no settings file, AcceptCheck returns true and the password dialog is needed.
            Assert.True(a.AcceptCheck());
            a.Shown += (s, e) =>
            {
                Field<TextBox>(a, "textBox_password").Text = "wrong";
                Field<Button>(a, "button_OK").PerformClick();
            };
            // A wrong password closes the dialog with Cancel.
            Assert.Equal(DialogResult.Cancel, a.ShowDialog());
        }
    }
}
