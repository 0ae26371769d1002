using System;
using System.Drawing;
using System.Windows.Forms;
using AccelViewer;
using Xunit;

// SetData places each sample at (ms after the base time, value) and returns the sample count.
// Samples before the base time are outside the window: the newest of them is pinned to the
// left edge (X = 0) and older ones are left at (0,0) without their values.
public class GraphControlTests
{
    static readonly DateTime Base = new DateTime(2026, 1, 1, 12, 0, 0);
    const uint T0 = 12 * 3600 * 1000;
    static readonly Point[] Expected = { new Point(0, 0), new Point(0, 2), new Point(100, 3), new Point(300, 4) };

    [Fact]
    public void SenbSamplesLaidOutFromBaseTime()
    {
        var d = new dataReceiveSenbCmd();
        d.init();
        d.addData(T0 - 900, 0, 0, 1);
        d.addData(T0 - 500, 0, 0, 2);
        d.addData(T0 + 100, 0, 0, 3);
        d.addData(T0 + 300, 0, 0, 4);
        var g = new MyGraphControl();
        Assert.Equal(4, g.SetData(1000, Base, ref d));
        Assert.Equal(Expected, g.arrPointZ);
    }

    class Agmb : MyGraphControlAgmb { public void Draw(Graphics g) => OnPaint(new PaintEventArgs(g, ClientRectangle)); }

    // Agmb shows the battery voltage as "3.30V" only, so 3.301 V and 3.3 V look the same.
    [Fact]
    public void AgmbBatteryVoltageShownWithTwoDecimals()
    {
        Bitmap Shot(float volt)
        {
            var c = new Agmb { Size = new Size(600, 200) };
            c.SetBatt(volt, new Bitmap(40, 16));
            var b = new Bitmap(600, 200);
            using (var g = Graphics.FromImage(b)) { g.Clear(Color.WhiteSmoke); c.Draw(g); }
            return b;
        }
        Bitmap a = Shot(3.301f), e = Shot(3.3f);
        for (int x = 0; x < 85; x++)
            for (int y = 110; y < 160; y++)
                Assert.Equal(e.GetPixel(x, y), a.GetPixel(x, y));
    }
}
