/*
 * Checks the senb, agb and ageb command objects in three steps each: the start and trigger texts
 * they send, one record fed through the stream into their data lists, and the CSV row written for
 * that record. The last test feeds a mix of partial records, whole records and text replies in one
 * read and checks which records and replies are kept.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;
using static TestStream;

/// <summary>
/// senb, agb and ageb: start and trigger texts, one record through SensorStream into the data lists
/// and the CSV file; the binary parsers' resync and status replies (agb, agmctb).
/// </summary>
public class SensorFamilyTests
{
    /// <summary>
    /// The trailing slash is removed because ReadCsv adds its own separator before the name.
    /// </summary>
    static readonly string Dir = Path.GetTempPath().TrimEnd('/');

    static string ReadCsv(string name)
    {
        // The file is read from Dir, a backslash and the name, then deleted so temporary files do
        // not pile up.
        string path = Dir + "\\" + name;
        string text = File.ReadAllText(path);
        File.Delete(path);
        return text;
    }

    [Fact]
    public void Senb_CommandsRecordAndCsv()
    {
        var s = new TestStream(); var c = new SenbCmd(); s.SetCmdResp(c);
        c.SendSenbCmd(false, 10000, 20, 1, 0);
        c.SendTrgCmd("BD1", true, "101010000", "100", "200", "300");
        // Both commands are sent with no reply fed, and Sent keeps them in order.
        Assert.Equal(new[] { "senb +000010000 20 1 0\r\n", "txtrg BD1 101010000 100 200 300\r\n" }, s.Sent);

        string name = Guid.NewGuid() + ".csv";
        // openCsvFile returns false when the file is open, and the record fed below is written to
        // it.
        Assert.False(c.openCsvFile(Dir, name, true));
        c.SetSenbCmd(false, 10000, 20, 1, 0);
        s.Feed(Encoding.ASCII.GetBytes("ok\r\n").Concat(Rec("senb", 3723456, 1, -200, 300)).ToArray());
        c.closeCsvFile();

        Assert.Equal(0, c.GetRetCmd());
        dataReceiveSenbCmd d = null; c.getRspBinDat(ref d);
        Assert.Equal(new[] { 3723456 }, d.time);
        Assert.Equal(new[] { 1, -200, 300 }, new[] { d.X[0], d.Y[0], d.Z[0] });
        Assert.Equal("senb,,3723456,1,-200,300" + Environment.NewLine, ReadCsv(name));
    }

    [Fact]
    public void Agb_CommandsRecordAndCsvInTimeFormat()
    {
        var s = new TestStream(); var c = new AgbCmd(); s.SetCmdResp(c);
        c.SendAgbCmd(true, 123456000, 20, 1, 0);
        c.SendTrgCmd("BD1", true, "101010000", "1", "2", "3", "4", "5", "6");
        Assert.Equal(new[] { "agb 123456000 20 1 0\r\n", "txtrg BD1 101010000 1 2 3 4 5 6\r\n" }, s.Sent);

        string name = Guid.NewGuid() + ".csv";
        c.setWriteTimeFormat(true);
        Assert.False(c.openCsvFile(Dir, name, true));
        c.SetAgbCmd(true, 123456000, 20, 1, 0);
        s.Feed(Encoding.ASCII.GetBytes("ok\r\n").Concat(Rec("agb", 3723456, 1, 2, -3, 4, 5, -6)).ToArray());
        c.closeCsvFile();

        Assert.Equal(0, c.GetRetCmd());
        dataReceiveAgbCmd d = null; c.getRspBinDat(ref d);
        Assert.Equal(new[] { 3723456 }, d.time);
        Assert.Equal(new short[] { 1, 2, -3, 4, 5, -6 }, new[] { d.AX[0], d.AY[0], d.AZ[0], d.GX[0], d.GY[0], d.GZ[0] });
        // With the time format on, the time is written as hhmmssfff: 3723456 = 3600000 + 120000 +
        // 3000 + 456, which is 01:02:03.456 and gives "010203456".
        Assert.Equal("agb,,010203456,1,2,-3,4,5,-6" + Environment.NewLine, ReadCsv(name));
    }

    [Fact]
    public void Ageb_CommandsRecordAndCsv()
    {
        var s = new TestStream(); var c = new AgebCmd(); s.SetCmdResp(c);
        c.SendAgebCmd(false, 10000, 20, 1, 0);
        c.SendTrgCmd("BD1", true, "101010000", "1", "2", "3", "4", "5", "6", "7", "8");
        Assert.Equal(new[] { "ageb +000010000 20 1 0\r\n", "txtrg BD1 101010000 1 2 3 4 5 6 7 8\r\n" }, s.Sent);

        string name = Guid.NewGuid() + ".csv";
        Assert.False(c.openCsvFile(Dir, name, true));
        c.SetAgebCmd(false, 10000, 20, 1, 0);
        s.Feed(Encoding.ASCII.GetBytes("ok\r\n").Concat(Rec("ageb", 5000, 1, 2, 3, -4, 5, 6, 700, -800)).ToArray());
        c.closeCsvFile();

        Assert.Equal(0, c.GetRetCmd());
        dataReceiveAgebCmd d = null; c.getRspBinDat(ref d);
        Assert.Equal(new[] { 5000 }, d.time);
        Assert.Equal(new short[] { 1, 2, 3, -4, 5, 6, 700, -800 },
            new[] { d.AX[0], d.AY[0], d.AZ[0], d.GX[0], d.GY[0], d.GZ[0], d.AD1[0], d.AD2[0] });
        // Without the time format, the time is written as the plain number 5000.
        Assert.Equal("ageb,,5000,1,2,3,-4,5,6,700,-800" + Environment.NewLine, ReadCsv(name));
    }

    [Fact]
    public void Binary_ResyncsAfterRecordTail_AndReadsRepliesBetweenRecords()
    {
        // Data caught mid-record (trigger mode), then batt and stop all replies among records in
        // one read: every whole record is kept and both replies are read.
        var s = new TestStream(); var c = new AgbCmd(); s.SetCmdResp(c);
        s.SetCmdMode(false);
        c.SetStopAllCmd();
        byte[] r1 = Rec("agb", 1, 1, 1, 1, 1, 1, 1), r2 = Rec("agb", 2, 2, 2, 2, 2, 2, 2), r3 = Rec("agb", 3, 3, 3, 3, 3, 3, 3);
        // The first five bytes of r1 are missing, so its tail cannot form a record. The parser
        // skips it, keeps r2 and r3 whole, and still reads the battery and "ok" replies that sit
        // between and after the records.
        s.Feed(r1.Skip(5).Concat(r2).Concat(Encoding.ASCII.GetBytes("volt:3.301\r\n")).Concat(r3)
            .Concat(Encoding.ASCII.GetBytes("ok\r\n")).ToArray());

        dataReceiveAgbCmd d = null; c.getRspBinDat(ref d);
        // Only the two complete records are stored, so the tail of r1 adds nothing.
        Assert.Equal(new[] { 2, 3 }, d.time);
        Assert.Equal(3.301f, c.getBattDat());
        Assert.Equal(0, c.GetRetCmd());

        // An agmctb frame after an ok reply in one read is kept.
        var ags = new TestStream(); var agmb = new AgmbCmd(); ags.SetCmdResp(agmb);
        ags.SetCmdMode(false);
        ags.Feed(Encoding.ASCII.GetBytes("ok\r\n").Concat(Rec("agmctb", 7, 1, 2, 3, 4, 5, 6, 7, 8, 9)).ToArray());
        dataReceiveAgmbCmd da = null; agmb.getRspBinDat(ref da);
        // This holder's time list is unsigned, so the expected array is uint.
        Assert.Equal(new uint[] { 7 }, da.time);
    }
}
