/*
 * Holds record data in parallel lists: setCount and repeat, then eighteen groups of three. Each
 * group is named by a leading X, Y or Z and a Max or Min with an axis letter, and holds an int
 * time list, a short timeM list and an int value list. The class only creates the lists; every
 * field is null until init runs.
 */
using System.Collections.Generic;
using System.Windows.Forms;

public class dataReceiveQCmd{ // CmdGet_qRspBin
  public List<short> setCount ;
  public List<short> repeat ;

  /// <summary>
  /// The timeM list of each group is declared short, unlike the int time and value lists beside it,
  /// so it holds only values from -32768 to 32767.
  /// </summary>
  public List<int>   timeXMaxX ;
  public List<short> timeMXMaxX ;
  public List<int>   XmaxX ;
  
  public List<int>   timeXMaxY ;
  public List<short> timeMXMaxY ;
  public List<int>   XmaxY ;
  
  public List<int>   timeXMaxZ ;
  public List<short> timeMXMaxZ ;
  public List<int>   XmaxZ ;
  
  public List<int>   timeXMinX ;
  public List<short> timeMXMinX ;
  public List<int>   XminX ;
  
  public List<int>   timeXMinY ;
  public List<short> timeMXMinY ;
  public List<int>   XminY ;
  
  public List<int>   timeXMinZ ;
  public List<short> timeMXMinZ ;
  public List<int>   XminZ ;

  /// <summary>
  /// The Y-prefixed block repeats the six groups of the X block in the same order: MaxX, MaxY,
  /// MaxZ, MinX, MinY, MinZ.
  /// </summary>
  public List<int>   timeYMaxX ;
  public List<short> timeMYMaxX ;
  public List<int>   YmaxX ;
  
  public List<int>   timeYMaxY ;
  public List<short> timeMYMaxY ;
  public List<int>   YmaxY ;
  
  public List<int>   timeYMaxZ ;
  public List<short> timeMYMaxZ ;
  public List<int>   YmaxZ ;
  
  public List<int>   timeYMinX ;
  public List<short> timeMYMinX ;
  public List<int>   YminX ;
  
  public List<int>   timeYMinY ;
  public List<short> timeMYMinY ;
  public List<int>   YminY ;
  
  public List<int>   timeYMinZ ;
  public List<short> timeMYMinZ ;
  public List<int>   YminZ ;

  /// <summary>
  /// The Z-prefixed block follows the same six-group order as the X and Y blocks.
  /// </summary>
  public List<int>   timeZMaxX ;
  public List<short> timeMZMaxX ;
  public List<int>   ZmaxX ;
  
  public List<int>   timeZMaxY ;
  public List<short> timeMZMaxY ;
  public List<int>   ZmaxY ;
  
  public List<int>   timeZMaxZ ;
  public List<short> timeMZMaxZ ;
  public List<int>   ZmaxZ ;
  
  public List<int>   timeZMinX ;
  public List<short> timeMZMinX ;
  public List<int>   ZminX ;
  
  public List<int>   timeZMinY ;
  public List<short> timeMZMinY ;
  public List<int>   ZminY ;
  
  public List<int>   timeZMinZ ;
  public List<short> timeMZMinZ ;
  public List<int>   ZminZ ;
  

public dataReceiveQCmd(){ // construct
    
}
/// <summary>
/// Replaces every list with a new empty one, so a second call discards all prior entries, and any
/// reference held to an old list keeps the old contents.
/// </summary>
public void init(){
      setCount  = new List<short>();		
      repeat   = new List<short>();		
		
      timeXMaxX = new List<int>();
      timeMXMaxX = new List<short>();
      XmaxX = new List<int>();
      
      timeXMaxY = new List<int>();
      timeMXMaxY = new List<short>();
      XmaxY = new List<int>();

      timeXMaxZ = new List<int>();
      timeMXMaxZ = new List<short>();
      XmaxZ = new List<int>();

      timeXMinX = new List<int>();
      timeMXMinX = new List<short>();
      XminX = new List<int>();
		
      timeXMinY = new List<int>();
      timeMXMinY = new List<short>();
      XminY = new List<int>();
		
      timeXMinZ = new List<int>();
      timeMXMinZ = new List<short>();
      XminZ = new List<int>();
      
      timeYMaxX = new List<int>();
      timeMYMaxX = new List<short>();
      YmaxX = new List<int>();
		
      timeYMaxY = new List<int>();
      timeMYMaxY = new List<short>();
      YmaxY = new List<int>();
		
      timeYMaxZ = new List<int>();
      timeMYMaxZ = new List<short>();
      YmaxZ = new List<int>();
		
      timeYMinX = new List<int>();
      timeMYMinX = new List<short>();
      YminX = new List<int>();
		
      timeYMinY = new List<int>();
      timeMYMinY = new List<short>();
      YminY = new List<int>();
		
      timeYMinZ = new List<int>();
      timeMYMinZ = new List<short>();
      YminZ = new List<int>();
      
      timeZMaxX = new List<int>();
      timeMZMaxX = new List<short>();
      ZmaxX = new List<int>();
		
      timeZMaxY = new List<int>();
      timeMZMaxY = new List<short>();
      ZmaxY = new List<int>();
		
      timeZMaxZ = new List<int>();
      timeMZMaxZ = new List<short>();
      ZmaxZ = new List<int>();
		
      timeZMinX = new List<int>();
      timeMZMinX = new List<short>();
      ZminX = new List<int>();
		
      timeZMinY = new List<int>();
      timeMZMinY = new List<short>();
      ZminY = new List<int>();
		
      timeZMinZ = new List<int>();
      timeMZMinZ = new List<short>();
      ZminZ = new List<int>();
}
}
