/*
 * Runs one mcb session end to end over a real pseudo-terminal. A python3 script creates ports in a
 * directory unique to this process and prints a line when they are ready. The test opens port1
 * through SensorStream, sends stop all and checks the "ok", starts mcb at interval 20 and polls
 * until five records arrive. It then stops and closes. The finally block kills the script and
 * deletes the directory whether the test passed or not.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

/// <summary>
/// End to end over the sensor-receiver stand-in (stubs/sensor_receivers.py, python3) on a
/// pseudo-terminal. Under mono the test run needs the stubs/ioctl_pty.c library in LD_PRELOAD.
/// </summary>
public class DeviceTests
{
    [Fact]
    public void McbRecordsArriveOverStandInPort()
    {
        // The process id keeps concurrent runs from sharing a directory.
        string dir = Path.Combine(Path.GetTempPath(), "accelviewer-test-" + Process.GetCurrentProcess().Id);
        string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/sensor_receivers.py");
        Process stub = Process.Start(new ProcessStartInfo("python3", "\"" + script + "\" \"" + dir + "\"")
            { UseShellExecute = false, RedirectStandardOutput = true });
        try
        {
            stub.StandardOutput.ReadLine();     // the ports are made
            SensorStream port = new SensorStream();
            McbCmd mcb = new McbCmd();
            port.SetCmdResp(mcb);
            Assert.True(port.Open(Path.Combine(dir, "port1")), "Open failed; is stubs/ioctl_pty.c built and in LD_PRELOAD?");
            // Open also returns true when the port is already open.
            Assert.True(port.Open(Path.Combine(dir, "port1")));     // reopening an open port

            port.SetCmdMode(false);
            mcb.SetStopAllCmd();
            mcb.SendStopAllCmd();
            Assert.Equal(0, mcb.GetRetCmd());

            port.SetCmdMode(true);
            mcb.SetMcbCmd(false, 0, 20, 1, 0);
            mcb.SendMcbCmd(false, 0, 20, 1, 0);
            Assert.Equal(0, mcb.GetRetCmd());
            dataReceiveMcbCmd data = null;
            mcb.getRspBinDat(ref data);
            // The test polls for at most 100 × 20 ms, about 2 s, for five records.
            for (int i = 0; i < 100 && data.time.Count < 5; i++) Thread.Sleep(20);
            Assert.True(data.time.Count >= 5, "records: " + data.time.Count);
            // The spacing of 20 between time stamps matches the interval argument 20 given to
            // SetMcbCmd.
            Assert.Equal(20, data.time[1] - data.time[0]);

            port.SetCmdMode(false);
            mcb.SetStopAllCmd();
            mcb.SendStopAllCmd();
            Assert.Equal(0, mcb.GetRetCmd());
            port.Close();
        }
        finally
        {
            // WaitForExit runs before the directory is removed, so the script no longer uses its
            // ports.
            stub.Kill();
            stub.WaitForExit();
            Directory.Delete(dir, true);
        }
    }
}
