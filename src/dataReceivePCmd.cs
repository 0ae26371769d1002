/*
 * Holds decoded peak records as thirteen parallel lists: a repeat count plus, for each of X, Y and
 * Z, the time and value of the max and of the min. Entry k of every list belongs to the same
 * record.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

public class dataReceivePCmd{ // CmdGet_pRspBin
  public List<short> repeat ;
  public List<int>   timeMaxX ;
  public List<int>   maxX ;
  public List<int>   timeMinX ;
  public List<int>   minX ;
  public List<int>   timeMaxY ;
  public List<int>   maxY ;
  public List<int>   timeMinY ;
  public List<int>   minY ;
  public List<int>   timeMaxZ ;
  public List<int>   maxZ ;
  public List<int>   timeMinZ ;
  public List<int>   minZ ;

public dataReceivePCmd(){ // construct

}    
/// <summary>
/// The lists stay null until init runs; calling it again discards all entries by replacing every
/// list.
/// </summary>
public void init(){
      repeat   = new List<short>();
      timeMaxX = new List<Int32>();
      maxX     = new List<Int32>();
      timeMinX = new List<Int32>();
      minX     = new List<Int32>();
      timeMaxY = new List<Int32>();
      maxY     = new List<Int32>();
      timeMinY = new List<Int32>();
      minY     = new List<Int32>();
      timeMaxZ = new List<Int32>();
      maxZ     = new List<Int32>();
      timeMinZ = new List<Int32>();
      minZ     = new List<Int32>();
}
}
