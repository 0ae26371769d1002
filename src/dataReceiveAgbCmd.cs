/*
 * Stores received agb samples as seven parallel lists. A record sits at the same index in every
 * list. init creates the lists, addData appends one record to all seven, delList drops the oldest
 * iSize entries and clrList empties them. Each method holds the lock on the object, so a reader
 * who takes the same lock always sees seven equal counts.
 */
using System;
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// agb samples (accel mG, gyro dps): the lists change together under the object's lock.
/// </summary>
public class dataReceiveAgbCmd
{
    public List<int> time;
    public List<Int16> AX;
    public List<Int16> AY;
    public List<Int16> AZ;
    public List<Int16> GX;
    public List<Int16> GY;
    public List<Int16> GZ;

    public dataReceiveAgbCmd()
    {
    }

    /// <summary>
    /// Call this before any other method, because the lists are null until then.
    /// </summary>
    public void init()
    {
        Monitor.Enter(this);
        this.time = new List<int>();
        this.AX = new List<Int16>();
        this.AY = new List<Int16>();
        this.AZ = new List<Int16>();
        this.GX = new List<Int16>();
        this.GY = new List<Int16>();
        this.GZ = new List<Int16>();
        Monitor.Exit(this);
    }

    /// <summary>
    /// iSize must not be larger than the Count of any list, or RemoveRange throws.
    /// </summary>
    public void delList(int iSize)
    {
        Monitor.Enter(this);
        time.RemoveRange(0, iSize);
        AX.RemoveRange(0, iSize);
        AY.RemoveRange(0, iSize);
        AZ.RemoveRange(0, iSize);
        GX.RemoveRange(0, iSize);
        GY.RemoveRange(0, iSize);
        GZ.RemoveRange(0, iSize);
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
        Monitor.Exit(this);
    }

    /// <summary>
    /// One call adds one entry to each list at the same new index.
    /// </summary>
    public void addData(UInt32 time, Int16 ax, Int16 ay, Int16 az, Int16 gx, Int16 gy, Int16 gz)
    {
        Monitor.Enter(this);
        this.time.Add((int)time);
        AX.Add(ax);
        AY.Add(ay);
        AZ.Add(az);
        GX.Add(gx);
        GY.Add(gy);
        GZ.Add(gz);
        Monitor.Exit(this);
    }
}
