using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

// Several tests read and write the settings file beside the program: run them one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The program's SensorStream with only the transport replaced: bytes fed in are read back by
/// CmdStream.DataReceived, and written commands are kept.
/// </summary>
public class TestStream : SensorStream
{
    readonly Queue<byte> m_In = new Queue<byte>();
    public readonly List<string> Sent = new List<string>();

    public override int Read(byte[] buffer, int offset, int count)
    {
        int n = 0;
        while (n < count && m_In.Count > 0) buffer[offset + n++] = m_In.Dequeue();
        return n;
    }
    public override void Write(string text) { Sent.Add(text); }
    public override int BytesToRead { get { return m_In.Count; } }
    public override int ReadBufferSize { get { return 4096; } }

    public void Feed(params byte[] data)
    {
        foreach (byte b in data) m_In.Enqueue(b);
        DataReceived(this, null);
    }
    public void Feed(string text) { Feed(Encoding.ASCII.GetBytes(text)); }

    // "head" + big-endian u32 time + big-endian s16 values + 0xC1
    public static byte[] Rec(string head, uint time, params short[] v)
    {
        var b = new List<byte>(Encoding.ASCII.GetBytes(head)) { (byte)(time >> 24), (byte)(time >> 16), (byte)(time >> 8), (byte)time };
        foreach (short x in v) { b.Add((byte)(x >> 8)); b.Add((byte)x); }
        b.Add(0xC1);
        return b.ToArray();
    }

    public static T Field<T>(object o, string name)
    {
        return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }
}
