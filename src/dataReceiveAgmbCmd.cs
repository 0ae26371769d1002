/*
 * Collects accelerometer, gyro and magnetic samples in ten parallel lists, with index i in each
 * belonging to one sample. addData, delList, clrList and the list setup in init each lock the
 * instance with Monitor, so code taking the same lock sees the lists change together. getData
 * returns this same instance rather than a copy.
 */
using System;
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// One sample as separate fields; the magnetic values here are int, while the lists hold Int16.
/// </summary>
public class agmbParamData
{
    public int time;
    public Int16 ax;
    public Int16 ay;
    public Int16 az;
    public Int16 gx;
    public Int16 gy;
    public Int16 gz;
    public int mx;
    public int my;
    public int mz;
}

public class dataReceiveAgmbCmd
{
    public List<UInt32> time;
    public List<Int16> AX;
    public List<Int16> AY;
    public List<Int16> AZ;
    public List<Int16> GX;
    public List<Int16> GY;
    public List<Int16> GZ;
    public List<Int16> MX;
    public List<Int16> MY;
    public List<Int16> MZ;
    public double m_dFukukaku;
    public double m_dHenkaku;

    public dataReceiveAgmbCmd()
    {
    }

    public void init()
    {
        // Replaces all ten lists under the lock, then sets the angle defaults 49 and 7 outside it.
        Monitor.Enter(this); 
        this.time = new List<uint>();
        this.AX = new List<Int16>();
        this.AY = new List<Int16>();
        this.AZ = new List<Int16>();
        this.GX = new List<Int16>();
        this.GY = new List<Int16>();
        this.GZ = new List<Int16>();
        this.MX = new List<Int16>();
        this.MY = new List<Int16>();
        this.MZ = new List<Int16>();
        Monitor.Exit(this); 
        m_dFukukaku = 49;     //福角（0.00ｱﾝﾍﾟｱ/m固定値) 名古屋の場合 (zret = 700; (cHeading/700*90.0)
        m_dHenkaku = 7;     //偏角（0.25ｱﾝﾍﾟｱ/m固定値) 名古屋の場合(1198/dHeading-90.0)
    }

    public void delList(int iSize)
    {
        // Drops the oldest iSize samples from every list; an iSize above the count makes
        // RemoveRange throw.
        Monitor.Enter(this);
        time.RemoveRange(0, iSize);
        AX.RemoveRange(0, iSize);
        AY.RemoveRange(0, iSize);
        AZ.RemoveRange(0, iSize);
        GX.RemoveRange(0, iSize);
        GY.RemoveRange(0, iSize);
        GZ.RemoveRange(0, iSize);
        MX.RemoveRange(0, iSize);
        MY.RemoveRange(0, iSize);
        MZ.RemoveRange(0, iSize);
        Monitor.Exit(this);
    }

    public void clrList()
    {
        Monitor.Enter(this);
        time.Clear();
        AX.Clear();
        AY.Clear();
        AZ.Clear();
        GX.Clear();
        GY.Clear();
        GZ.Clear();
        MX.Clear();
        MY.Clear();
        MZ.Clear();
        Monitor.Exit(this);
    }

    public void addData(UInt32 time, Int16 x, Int16 y, Int16 z, Int16 gx, Int16 gy, Int16 gz, Int16 mx, Int16 my, Int16 mz)
    {
        Monitor.Enter(this);
        this.time.Add(time);
        AX.Add(x);
        AY.Add(y);
        AZ.Add(z);
        GX.Add(gx);
        GY.Add(gy);
        GZ.Add(gz);
        MX.Add(mx);
        MY.Add(my);
        MZ.Add(mz);
        Monitor.Exit(this);
    }

    public dataReceiveAgmbCmd getData()
    {
        // Returns the live object, so callers reading its lists should take the same Monitor lock.
        return this;
    }
}
