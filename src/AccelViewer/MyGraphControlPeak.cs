/*
 * Draws a chart of three integer traces, each as a polyline in its own colour, beside a left
 * gutter that shows axis labels in steps of 1000, a caption, an optional image and a voltage
 * value. SetData, SetBatt, SetLabel and SetMaxMG only store values in fields, and OnPaint reads
 * those fields on every paint. OnPaint first draws the gutter in plain pixel space, then switches
 * to a flipped, scaled world space for the grid, the axes and the traces. The X span is fixed at
 * 1000 world units and the Y span at ±m_nYMax, so the points passed in must already be in those
 * units. None of the setters repaints the control; the chart updates on a click, on a resize or on
 * any other invalidation.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;

namespace AccelViewer
{
	/// <summary>
	/// Summary description for MyGraphControlPeak.
	/// </summary>
	public class MyGraphControlPeak : System.Windows.Forms.UserControl
	{
		 /// <summary>
		 /// m_nYMax is the Y extent above and below zero, in data units, with a default of 10000;
		 /// OnPaint scales the range -m_nYMax to m_nYMax to fill the full height.
		 /// </summary>
		 private int m_nYMax, m_nXMax ;
		 private float m_fBatt;
		 private Image m_BattImage;
		 private string   m_strLabel;
		/// <summary>
		/// SetData builds all three arrays with the same length and the same X ticks; they are null
		/// until the first SetData call, and OnPaint checks for that.
		/// </summary>
		public Point[] arrPointX;
		public Point[] arrPointY;
		public Point[] arrPointZ;
		public bool m_checkDspX;
		public bool m_checkDspY;
		public bool m_checkDspZ;

	/// <summary> 
	/// Required designer variable.
	/// </summary>
	 private System.ComponentModel.Container components  ;

	public MyGraphControlPeak()
	{
      // If anything throws before the flag is set, the finally block disposes the partly built
      // control before the exception leaves the constructor.
      bool successfulCompletion = false;
      try {
	  m_nYMax=10000 ;
	  m_nXMax=1000;
		 //
		 // Required for Windows.Forms Class Composition Designer support
		 //
		 InitializeComponent();
		 
		 // ResizeRedraw is needed because every scale factor in OnPaint depends on Width and
		 // Height; the other styles and DoubleBuffered make painting go through an offscreen
		 // buffer.
		 this.SetStyle(ControlStyles.ResizeRedraw, true);
		 this.SetStyle(ControlStyles.UserPaint, true);
		 this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
		 this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
		 DoubleBuffered = true;
		 successfulCompletion = true;
      	 }
      finally {
	if (!successfulCompletion)
		base.Dispose(true);
		}
          }
	#region Component Designer generated code
	private void InitializeComponent() 
	{
      this.SuspendLayout();
      // 
      // MyGraphControlPeak
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.WhiteSmoke;
      this.Name = "MyGraphControlPeak";
      this.Click += new System.EventHandler(this.MyGraphControlPeak_Click);
      this.ResumeLayout(false);

	}
	#endregion

/// <summary>
/// Each sample index becomes an X tick of (int)(i * dScale), truncated toward zero; for example,
/// dScale 2.5 and i 3 give 7. The Y value is the raw sample. The array lengths come from PtX, so
/// PtY and PtZ must hold at least that many entries. Ticks above 1000 fall outside the fixed X
/// span.
/// </summary>
public void SetData(double dScale, ref List<Int32> PtX, ref List<Int32> PtY, ref List<Int32> PtZ, Boolean chkX, Boolean chkY, Boolean chkZ)
    {
    	int tick,i;
      
      arrPointX = new Point[PtX.Count] ;
      arrPointY = new Point[PtX.Count] ;
      arrPointZ = new Point[PtX.Count] ;
      for (i=0; i <  PtX.Count; i = i + 1){
           tick = (int)(i * dScale);
	   arrPointX[i].X = tick ;
	   arrPointX[i].Y = PtX[i] ;
	   arrPointY[i].X = tick ;
	   arrPointY[i].Y = PtY[i] ;
	   arrPointZ[i].X = tick ;
	   arrPointZ[i].Y = PtZ[i] ;
      	}
	m_checkDspX = chkX ;
	m_checkDspY = chkY ;
	m_checkDspZ = chkZ ;
   }
   
/// <summary>
/// Stores the values only; OnPaint draws the image when it is non-null and always prints the value
/// followed by "V".
/// </summary>
public void SetBatt(float fBatt, Image BattImage){
	m_fBatt = fBatt;
	m_BattImage = BattImage;
}

public void SetLabel(String strLabel)
{
	m_strLabel = strLabel ;
}

/// <summary>
/// Expects a positive value, because OnPaint divides by it for the Y scale and the label spacing;
/// the method always returns true.
/// </summary>
public Boolean SetMaxMG(int nMaxMG){
    m_nYMax = nMaxMG ;
    return true;
}

/// <summary>
/// Repaints so that values stored by the setters become visible.
/// </summary>
private void MyGraphControlPeak_Click(object sender, EventArgs e)
{
	Invalidate();
}

protected override void OnPaint(PaintEventArgs e)
{
  if ( ! DesignMode ){
   Font font = new Font("small font", 6f);
    int x,y;	
    Point[] pXY ;						// Point	
	// The first phase only moves the origin to (120, Height/2) in pixels, without flipping, so the
	// gutter lies at negative x and negative y is above the centre.
	e.Graphics.TranslateTransform(120f, Height * .5f);		
		
		SizeF strSize = e.Graphics.MeasureString("-99999",font);
		StringFormat format = new StringFormat () ;
		format.Alignment = StringAlignment.Far ;
		// Labels start at m_nYMax rounded down to a multiple of 1000 and fall by 1000 per row,
		// while step rises from -m_nYMax/1000; with m_nYMax 2500 the rows read 2000 down to -2000.
		int label = m_nYMax / 1000 * 1000;
		int step = -m_nYMax / 1000;
		int stepmax = m_nYMax / 1000 ;
	      for (; step <= stepmax;step = step + 1){
		// Height / (m_nYMax * 0.002) is the pixel distance per 1000 units; with Height 400 and
		// m_nYMax 10000 that is 20 px, so step -10 sits at -200, the top edge, and is labelled
		// 10000.
		float lpos = (float)(Height/(m_nYMax * 0.002) * step) ;
		// Each box is as wide as "-99999", is centred on its row and starts at x -30; Far
		// alignment right-aligns the numbers inside it.
		PointF ptleft_side = new PointF(-30,-strSize.Height * .5f + lpos);
		RectangleF iteml = new RectangleF(ptleft_side, strSize);
		e.Graphics.DrawString(String.Format("{0, 5}",label),font,Brushes.Black,iteml,format);
		label = label - 1000;
	      }

		Font font2 = new Font("small font", 10f,FontStyle.Bold);
		RectangleF itemname = new RectangleF(-120,-8,100,16);
		e.Graphics.DrawString(m_strLabel,font2,Brushes.Black,itemname);
		if (m_BattImage != null){
		    Rectangle battpos = new Rectangle(-95,12,40,16);
		    e.Graphics.DrawImage(m_BattImage, battpos);
		}		
		Font font3 = new Font("small font", 10f);
		e.Graphics.DrawString(m_fBatt.ToString() + "V",font3,Brushes.Black,-90,30);
		

		// invert coordinate system, i.e. y-axis rises to top
		Matrix m = new Matrix(1, 0, 0, -1, 0, 0);
		// Assigning Transform replaces the earlier translation. The appended translation then
		// moves the origin back to (120, Height/2) after the flip, so world y rises upward.
		e.Graphics.Transform = m;
		
		e.Graphics.TranslateTransform(120, Height / 2, MatrixOrder.Append);		
		// Maps X 0..1000 onto Width-120 pixels and Y ±m_nYMax onto the full height; Width 620,
		// Height 400 and m_nYMax 10000 give 0.5 px per X unit and 0.02 px per Y unit.
		e.Graphics.ScaleTransform((Width-120)*.001f, (float)Height/(m_nYMax*2));
		Point[] arr = new Point[1];
		arr[0].X = 120; arr[0].Y = 0;
		e.Graphics.TransformPoints(CoordinateSpace.Page,CoordinateSpace.World,arr);
		int height = m_nYMax ;
		int lmax;

		// The start is truncated toward zero to a multiple of 1000; a height of 2500 draws lines
		// from -2000 through 2000.
		for (y = -height / 1000 * 1000;y < height; y = y + 1000){
		  e.Graphics.DrawLine(Pens.LightGray, 0, y, 1000, y);
		}
		
		e.Graphics.DrawLine(Pens.Black, 0, 0, 1000, 0);
		// Draws vertical grid lines every 100 world units, nine lines in all, between the outer
		// edges.
		for (x=100; x<1000; x=x+100){
		  lmax = m_nYMax;
		  e.Graphics.DrawLine(Pens.LightGray, x, lmax, x, -lmax);
		}
		lmax=m_nYMax;
		e.Graphics.DrawLine(Pens.Black, 0, lmax, 0, -lmax);

		pXY = arrPointX ;
		if (pXY != null){
		    // DrawLines needs at least two points. Only the X array is checked; SetData makes the
		    // Y and Z arrays the same length.
		    if (pXY.Length > 1) {
		      if (m_checkDspX) e.Graphics.DrawLines(Pens.Blue, arrPointX);
		      if (m_checkDspY) e.Graphics.DrawLines(Pens.Red, arrPointY);
		      if (m_checkDspZ) e.Graphics.DrawLines(Pens.Green, arrPointZ);
		    }
		}
		font.Dispose();
		font2.Dispose();
		font3.Dispose();
		format.Dispose();
		m.Dispose();
		     	    
	} // if (!DesignMode){

} // protected override void OnPaint(PaintEventArgs e)

 protected override void Dispose(bool disposing)            
            {
  try {
            if (disposing)
            {
                if (components != null) components.Dispose();
            }
  } finally {
    base.Dispose(disposing);
  }
	}

	} // MyGraphControlPeak
	
} //namespace AccelViewer
