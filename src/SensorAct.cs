/*
 * Holds received sensor samples as four parallel lists, with time, X, Y and Z at the same index
 * for one sample, plus eight strings for memory-read results. The sample methods lock the object
 * itself with Monitor, so a receiving thread and a reader can share it. init must run first,
 * because the lists start null.
 */
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;


// 受信データ時の処理
#region(dataReceiveSenbCmd Class:センサ出力生データクラス)
public class dataReceiveSenbCmd
{
	public List<int> time;
	public List<int> X;
	public List<int> Y;
	public List<int> Z;

	public dataReceiveSenbCmd()
	{
	}

	public void init()
	{
		this.time = new List<int>();
		this.X = new List<int>();
		this.Y = new List<int>();
		this.Z = new List<int>();
	}

	public void delList(int iSize)
	{
		Monitor.Enter(this);
		time.RemoveRange(0, iSize);
		X.RemoveRange(0, iSize);
		Y.RemoveRange(0, iSize);
		Z.RemoveRange(0, iSize);
		Monitor.Exit(this);
	}

	public void clrList()
	{
		Monitor.Enter(this);
		time.Clear();
		X.Clear();
		Y.Clear();
		Z.Clear();
		Monitor.Exit(this);
	}

	public void addData(uint time, short x, short y, short z)
	{
		Monitor.Enter(this);
		// A time above int.MaxValue wraps to a negative number under the default unchecked cast.
		this.time.Add((int)time);
		X.Add(x);
		Y.Add(y);
		Z.Add(z);
		Monitor.Exit(this);
	}
}
#endregion

#region(dataReceiveMemlrCmd Class:メモリRead用クラス)
public class dataReceiveMemlrCmd
{
	public string[] arrMemlrData;

	public dataReceiveMemlrCmd()
	{
		arrMemlrData = new string[8];
	}

	public void init()
	{
		int i;
		i = 0;
		do
		{
			arrMemlrData[ i ] = "";
			i++;
		}while(i < 8);
	}
}
#endregion
