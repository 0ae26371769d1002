/*
 * Drives the McbCmd, AgmbCmd and GybCmd command objects through a TestStream. SetCmdResp binds the
 * stream to one command object, Sent records each text it writes, and Feed delivers reply bytes
 * that the object parses at once. Most tests arm a command with its Set method, send it, feed the
 * reply, then read the result with GetRetCmd or getRspBinDat. The last tests cover settingData
 * persistence, StrLeftB and the CalMag matrix.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Axel;
using Xunit;
using static TestStream;

public class CmdLayerTests
{
    /// <summary>
    /// A text reply. A start command's reply leads with it, and the binary records follow in the
    /// same feed.
    /// </summary>
    static readonly byte[] Ok = Encoding.ASCII.GetBytes("ok\r\n");

    [Fact]
    public void StartCommandThenOkAndFirstRecordOfEachSensor()
    {
        var s = new TestStream();
        var mcb = new McbCmd();
        s.SetCmdResp(mcb);
        mcb.SetMcbCmd(false, 500, 20, 1, 0);
        // With false as the first argument, the value is sent as a sign and nine zero-padded
        // digits: 500 becomes "+000000500". With true it goes out as written, as the agmctb case
        // below shows.
        mcb.SendMcbCmd(false, 500, 20, 1, 0);
        s.Feed(Ok.Concat(Rec("mctb", 123456, -200, 300, 700)).ToArray());
        dataReceiveMcbCmd dm = null;
        // getRspBinDat hands back the command object's data holder, so the record parsed during
        // Feed is already at index 0.
        mcb.getRspBinDat(ref dm);
        Assert.Equal("mctb +000000500 20 1 0\r\n", s.Sent.Last());
        Assert.Equal(0, mcb.GetRetCmd());
        Assert.Equal(new[] { 123456, -200, 300, 700 }, new[] { dm.time[0], dm.X[0], dm.Y[0], dm.Z[0] });
        // No reply is fed here, so only the text of the mttb command is checked.
        mcb.SendMtbCmd(false, 500, 20, 1, 0);
        Assert.Equal("mttb +000000500 20 1 0\r\n", s.Sent.Last());

        s = new TestStream();
        var agmb = new AgmbCmd();
        s.SetCmdResp(agmb);
        agmb.SetAgmtbCmd(true, 103000000, 20, 1, 0);
        agmb.SendAgmtbCmd(true, 103000000, 20, 1, 0);
        s.Feed(Ok.Concat(Rec("agmctb", 37800000, -1, 2, -3, 4, -5, 6, -7, 8, -9)).ToArray());
        dataReceiveAgmbCmd da = null;
        agmb.getRspBinDat(ref da);
        Assert.Equal("agmctb 103000000 20 1 0\r\n", s.Sent.Last());
        Assert.Equal(0, agmb.GetRetCmd());
        // This holder keeps time as unsigned values, so the expected value is a uint literal.
        Assert.Equal(37800000u, da.time[0]);
        Assert.Equal(new short[] { -1, 2, -3, 4, -5, 6, -7, 8, -9 },
            new[] { da.AX[0], da.AY[0], da.AZ[0], da.GX[0], da.GY[0], da.GZ[0], da.MX[0], da.MY[0], da.MZ[0] });

        s = new TestStream();
        var gyb = new GybCmd();
        s.SetCmdResp(gyb);
        gyb.SetGybCmd(false, 1500, 10, 100, 1);
        gyb.SendGybCmd(false, 1500, 10, 100, 1);
        s.Feed(Ok.Concat(Rec("gyb", 66051, 1000, -1000, 32767)).ToArray());
        dataReceiveGybCmd dg = null;
        gyb.getRspBinDat(ref dg);
        Assert.Equal("gyb +000001500 10 100 1\r\n", s.Sent.Last());
        Assert.Equal(0, gyb.GetRetCmd());
        // 32767 is the top Int16 value, so the largest gyro reading comes through unchanged.
        Assert.Equal(new[] { 66051, 1000, -1000, 32767 }, new[] { dg.time[0], dg.GX[0], dg.GY[0], dg.GZ[0] });
    }

    [Fact]
    public void MemoryListEntriesLandInTheirSlotsAndAnEmptyListClearsThem()
    {
        var s = new TestStream();
        var agmb = new AgmbCmd();
        s.SetCmdResp(agmb);
        agmb.SetMemlrCmd(false);
        agmb.GetMemList(false);
        // Each entry's row starts with its number and lands in slot number minus one, so entry 7
        // fills slot 6 and entry 8 fills slot 7. The row is stored with each tab turned into two
        // spaces.
        s.Feed("mem entry 7\r\n7\t2026/12/14 10:00:00\t[agmctb 100000000 20 1 0]\r\nmem entry 8\r\n8\t2026/12/14 11:00:00\t[agmctb 110000000 20 1 0]\r\nok\r\n");
        dataReceiveMemlrCmd list = null;
        agmb.getRspMemlrDat(ref list);
        Assert.Equal(0, agmb.GetRetCmd());
        Assert.Equal("7  2026/12/14 10:00:00  [agmctb 100000000 20 1 0]", list.arrMemlrData[6]);
        Assert.Equal("8  2026/12/14 11:00:00  [agmctb 110000000 20 1 0]", list.arrMemlrData[7]);

        // The holder taken by the first call is checked again below. A second list request
        // answered only by "ok" resets that same object in place and leaves every slot an empty
        // string.
        agmb.SetMemlrCmd(false);
        agmb.GetMemList(false);
        s.Feed("ok\r\n");
        Assert.All(list.arrMemlrData, x => Assert.Equal("", x));
    }

    [Fact]
    public void RecordSplitAcrossReadsThenBatteryVolt()
    {
        var s = new TestStream();
        var gyb = new GybCmd();
        s.SetCmdResp(gyb);
        // Records are fed here with no "ok" in front of them, and they are still parsed.
        s.SetCmdMode(false);
        byte[] r = Rec("gyb", 42, 1, -2, 3);
        // Six bytes are less than one record, so nothing is stored until the rest arrives and the
        // buffered head and the tail are joined into one record.
        s.Feed(r.Take(6).ToArray());
        dataReceiveGybCmd dg = null;
        gyb.getRspBinDat(ref dg);
        Assert.Empty(dg.time);
        s.Feed(r.Skip(6).ToArray());
        Assert.Equal(new[] { 42, 1, -2, 3 }, new[] { dg.time[0], dg.GX[0], dg.GY[0], dg.GZ[0] });

        gyb.GetBatt(false);
        var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
        try
        {
            // In this culture the decimal separator is a comma. The reply is parsed during Feed,
            // so a parse that follows the thread culture would not give 3.301. The finally block
            // restores the old culture so later tests are unaffected.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            s.Feed("volt:3.301\r\n");
        }
        finally
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
        }
        Assert.Equal("batt\r\n", s.Sent.Last());
        Assert.Equal(3.301f, gyb.getBattDat());
    }

    [Fact]
    public void ClockCommandOkThenNgThenTimeout()
    {
        var s = new TestStream();
        var gyb = new GybCmd();
        s.SetCmdResp(gyb);
        var dt = new DateTime(2024, 1, 2, 10, 30, 5, 123);
        gyb.SetSettCmd(false, dt);
        gyb.SetTime(false, dt);
        // Only the time of day is sent, as hhmmssfff: 10:30:05.123 becomes "103005123".
        Assert.Equal("sett 103005123\r\n", s.Sent.Last());
        s.Feed("ok\r\n");
        Assert.Equal(0, gyb.GetRetCmd());

        s.SetCmdMode(false);
        gyb.SetStopAllCmd();
        gyb.SendStopAllCmd();
        // An "ng" reply makes GetRetCmd return 1, while "ok" gives 0.
        s.Feed("ng\r\n");
        Assert.Equal(1, gyb.GetRetCmd());

        gyb.SetStopAllCmd();
        gyb.SendStopAllCmd();
        // Nothing is fed after this send, and GetRetCmd then returns 2.
        Assert.Equal(2, gyb.GetRetCmd());
    }

    [Fact]
    public void CsvRowsAfterOpenCsvFileStartAnewOrAppend()
    {
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        string file = Path.Combine(dir, "m.csv");
        Directory.CreateDirectory(dir);
        try
        {
            File.WriteAllText(file, "old\n");
            var s = new TestStream();
            var mcb = new McbCmd();
            s.SetCmdResp(mcb);
            s.SetCmdMode(false);
            // openCsvFile returns true when it fails, here because the folder does not exist, and
            // false when the file is open.
            Assert.True(mcb.openCsvFile(Path.Combine(dir, "none"), "m.csv", true));

            // With true as the third argument, the existing "old" line is discarded and the file
            // starts empty.
            Assert.False(mcb.openCsvFile(dir, "m.csv", true));
            s.Feed(Rec("mctb", 123456, -200, 300, 700));
            mcb.closeCsvFile();
            // The row is the command name, an empty column, then time and X, Y, Z.
            Assert.Equal(new[] { "mctb,,123456,-200,300,700" }, File.ReadAllLines(file));

            // With false, new rows are added after the rows already in the file.
            Assert.False(mcb.openCsvFile(dir, "m.csv", false));
            s.Feed(Rec("mctb", 123457, 1, 2, 3));
            mcb.closeCsvFile();
            Assert.Equal(new[] { "mctb,,123456,-200,300,700", "mctb,,123457,1,2,3" }, File.ReadAllLines(file));
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void SettingDataWrittenAndReadBack()
    {
        // settingData keeps "config" beside the program; keep whatever is there.
        string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config");
        // The existing file is saved so the finally block can put it back, or delete the test's
        // file if there was none.
        byte[] saved = File.Exists(path) ? File.ReadAllBytes(path) : null;
        try
        {
            File.Delete(path);
            var a = new settingData();
            // With no file, readAllSettingData returns false.
            Assert.False(a.readAllSettingData());
            a.m_flgTrgMode = true;
            a.m_iGsensorNo = 2;
            // Index 6 is the last of the seven port rows.
            a.m_arrPortBattDat[6].strPortNo = "/dev/pts/9";
            a.m_arrPortBattDat[6].bOverWrite = true;
            a.m_strFolderName = "/tmp/csv";
            a.m_iMAXMG = 2000;
            a.m_flgMemCmdOverWrite = false;
            a.m_Sampling.dHenkaku = 7.5;
            a.writeAllSettingData();

            var b = new settingData();
            // A fresh object reads back every field written by the first one, including the
            // string, bool, int and double fields.
            Assert.True(b.readAllSettingData());
            Assert.True(b.m_flgTrgMode);
            Assert.Equal(2, b.m_iGsensorNo);
            Assert.Equal("/dev/pts/9", b.m_arrPortBattDat[6].strPortNo);
            Assert.True(b.m_arrPortBattDat[6].bOverWrite);
            Assert.Equal("/tmp/csv", b.m_strFolderName);
            Assert.Equal(2000, b.m_iMAXMG);
            Assert.False(b.m_flgMemCmdOverWrite);
            Assert.Equal(7.5, b.m_Sampling.dHenkaku);
        }
        finally
        {
            if (saved != null) File.WriteAllBytes(path, saved); else File.Delete(path);
        }
    }

    [Fact]
    public void StrLeftBKeepsToTheByteCount()
    {
        Assert.Equal("ab", DetectComPort.StrFunc.StrLeftB("abc", 2));
        // Asking for more bytes than the string holds returns the whole string.
        Assert.Equal("abc", DetectComPort.StrFunc.StrLeftB("abc", 5));
    }

    [Fact]
    public void CalMagMatrixFromRegisters()
    {
        var d = new CalMag._cal_ret { bectl = new[] { 100, -200, 50, 0, 0 }, mat = new double[3, 3] };
        d.cal.d2 = 42; d.cal.d3 = 10; d.cal.d4 = 22; d.cal.d5 = 52;
        d.cal.d6 = 32; d.cal.d7 = 34; d.cal.d8 = 30; d.cal.d9 = 74;
        new CalMag().calMagCaL(ref d);
        double[] want = { 1.0, 0.1, 0.02, -0.1, 0.9, 0.0, 0.02, -0.02, 1.4 };
        // The flat expected list is read in row-major order (i / 3 is the row, i % 3 the column),
        // and each value is compared to 9 decimal places.
        for (int i = 0; i < 9; i++) Assert.Equal(want[i], d.mat[i / 3, i % 3], 9);
    }
}
