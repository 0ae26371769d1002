/*
 * Groups an X scale, a base time and received command data.
 */
using System;

public class dataGraph
{
	public int iScaleX;
	public DateTime dtBaseTime;
	public dataReceiveSenbCmd data;
}
