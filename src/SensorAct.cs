using System.Collections.Generic;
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

	/// <summary>
	/// The lists stay null until init is called; calling init again discards earlier samples.
	/// </summary>
	public void init()
	{
		this.time = new List<int>();
		this.X = new List<int>();
		this.Y = new List<int>();
		this.Z = new List<int>();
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

	/// <summary>
	/// Resets all 8 slots to empty; the array size is fixed at 8 in the constructor.
	/// </summary>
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
