/*
 * Orders strings by the integer after their first three characters, so "COM10" sorts after "COM9"
 * rather than before.
 */
using System;

using System.Drawing.Imaging;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using System.IO.Ports;
using DetectComPort;

public class NumComparer : IComparer<String>
{
	// ファイル名の並び順を変える
	public virtual int Compare(string x, string y)
	{
		int valx = Convert.ToInt32(x.Substring(3));
		int valy = Convert.ToInt32(y.Substring(3));
		return valx.CompareTo(valy);
	}
}
