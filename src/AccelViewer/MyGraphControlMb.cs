/*
 * Draws a scrolling time graph of three sample series, X, Y and Z, in a user control, plus a
 * compass in the left margin that shows a heading from the latest X and Y values. SetData converts
 * a sample buffer into point arrays whose X is milliseconds after a base time, and stores that
 * base time and the visible span. OnPaint draws the value scale, caption, battery and, if at least
 * two points exist, the compass, all in screen orientation. It then flips Y to draw grid, axes and
 * polylines, and returns to screen orientation for the minute:second labels. Within this class the
 * point arrays are replaced and read only under the Mutex. SetHenkaku sets the angle subtracted
 * from the heading.
 */
using System;
using Axel;
using System.Drawing;
using System.Runtime;
using System.Windows.Forms;
using System.Threading;


namespace AccelViewer
{
	/// <summary>
	/// グラフ描画用のユーザ・コントロールです
	/// </summary>
	public class MyGraphControlMb : UserControl
	{
		#region 変数
		/// <summary>
		/// Half-range of the value scale in label units. Data Y is drawn a thousand times finer, so
		/// a sample of m_nYMax*1000 reaches the top edge.
		/// </summary>
		int m_nYMax;
		int m_nXMax;
		float m_fBatt;
		Image m_BattImage;
		string m_strLabel;
		double m_dFukukaku;
		/// <summary>
		/// Angle in degrees subtracted from the compass heading; it is 7 until SetHenkaku changes
		/// it.
		/// </summary>
		double m_dHenkaku;

		/// <summary>
		/// Filled by SetData with X = ms after m_baseTime and Y = the sample truncated to int;
		/// DrawCompass also reads the last Y of the X and Y arrays.
		/// </summary>
		public Point []arrPointX;
		public Point []arrPointY;
		public Point []arrPointZ;

		DateTime m_baseTime;		// 元タイム

		public bool m_checkDspX;
		public bool m_checkDspY;
		public bool m_checkDspZ;

		public int m_adjX;
		public int m_adjY;
		public int m_adjZ;
		/// <summary>
		/// Width used when the constructor builds the default pens; changing it later does not
		/// alter existing pens.
		/// </summary>
		public int m_iThickness;

		Mutex mut;

		// 表示色
		public Pen m_PenX;
		public Pen m_PenY;
		public Pen m_PenZ;
		public Brush m_brushMask;

		private System.ComponentModel.Container components;

		#endregion

		#region Windows フォーム デザイナ サポート メソッド

		/// <summary>
		/// コンストラクタ です
		/// </summary>
		public MyGraphControlMb()
		{
			// If any step fails, the base control is disposed before the exception is rethrown.
			try
			{
				// 初期化
				m_nYMax = 300;
				m_nXMax = 1000;
				mut = new System.Threading.Mutex();

				// デフォルト描画色
				m_iThickness = 1;
				m_PenX = new Pen(Color.Blue, m_iThickness);
				m_PenY = new Pen(Color.Red, m_iThickness);
				m_PenZ = new Pen(Color.Green, m_iThickness);
		
				// デザイン サポートに必要です
				InitializeComponent();

				// 描画を滑らかに
				this.SetStyle(ControlStyles.ResizeRedraw, true);
				// With these styles, all painting happens in OnPaint into an off-screen buffer,
				// and a resize repaints the whole control.
				this.SetStyle(ControlStyles.UserPaint, true);
				this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
				this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
				DoubleBuffered = true;

				// 標準値
				m_dFukukaku = 49;
				m_dHenkaku = 7;
			}
			catch
			{
					base.Dispose(true);
					throw;
			}
		}


		#endregion

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		private void CleanupComponents()
		{
			if( components != null )
				components.Dispose();
		}

		#region コンポーネント デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドを編集
		/// する場合は、ソース コード エディタでは行わず、コード ジェネレータ
		/// を使用してください。
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// MyGraphControlMb
			// 
			this.SuspendLayout();
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = Color.WhiteSmoke;
			this.Name = "MyGraphControlMb";
			this.Click += new System.EventHandler(this.MyGraphControlMb_Click);
			this.ResumeLayout(false);
		}

		#endregion


		/// <summary>
		/// データセット
		/// </summary>
		/// <param name="iScaleX"></param>
		/// <param name="dtBaseTime"></param>
		/// <param name="data"></param>
		/// <returns></returns>
		public int SetData(int iScaleX, DateTime dtBaseTime, ref dataReceiveMbCmd data)
		{
			// Held for the whole rebuild so OnPaint and DrawCompass never see a freshly allocated,
			// half-filled array.
			mut.WaitOne();

			// 時間帯
			int i;
			int iHourMilli = 0;
			int iMinuteMilli = 0;
			int iSecondMilli = 0;
			int iMilli = 0;
			
			// Base time as milliseconds since midnight, e.g. 10:15:30.250 gives 36,930,250; sample
			// times are compared on the same scale.
			iHourMilli = dtBaseTime.Hour * 60 * 60 * 1000;
			iMinuteMilli = iHourMilli + dtBaseTime.Minute * 60 * 1000;
			iSecondMilli = iMinuteMilli + dtBaseTime.Second * 1000;
			iMilli = iSecondMilli + dtBaseTime.Millisecond;


			m_baseTime = dtBaseTime;

			//目盛の分割数(1秒単位）を渡す	
			m_nXMax = iScaleX;

			int id_num;
   			// Length follows the time list; X, Y or Z shorter than that makes indexing throw into
   			// the catch below, and the fractional part of each sample is dropped.
   			id_num = data.time.Count;
			arrPointX = new Point[id_num];
			arrPointY = new Point[id_num];
			arrPointZ = new Point[id_num];

			// Walks from the newest sample back, keeping all samples at or after the base time and
			// stopping at the first older one.
			try
			{
				// 配列最後尾から？
				for( i=id_num-1; i>=0; --i )
				{
					// 描画基準時間よりも描画対象データの時間が短ければ
					if( data.time[i] < iMilli )
					{
						// The newest sample before the base time is pinned to X = 0; entries below
						// this index stay (0, 0).
						arrPointX[i].X = 0;
						arrPointX[i].Y = (int)data.X[i];
						arrPointY[i].X = 0;
						arrPointY[i].Y = (int)data.Y[i];
						arrPointZ[i].X = 0;
						arrPointZ[i].Y = (int)data.Z[i];
						break;
					}
					
					// ms 単位の描画用時間 = 元時間（描画基準時間)から経過した時間
					int iNowMilli = 0;
					// E.g. a sample at 36,931,250 with base 36,930,250 lands at X = 1000.
					iNowMilli = data.time[i] - iMilli;

					// 描画データの時間と基準時間との時間差
					if( data.time[i] >= iMilli )
					{
						arrPointX[i].X = iNowMilli;
						arrPointX[i].Y = (int)data.X[i];
						arrPointY[i].X = iNowMilli;
						arrPointY[i].Y = (int)data.Y[i];
						arrPointZ[i].X = iNowMilli;
						arrPointZ[i].Y = (int)data.Z[i];
					}
				}
			}
			catch(Exception e)
			{
				// The exception is only logged; the partly filled arrays are kept and the mutex is
				// still released.
				System.Diagnostics.Debug.WriteLine("描画処理エラー\n[" + e.Message + "]\n");
			}
			mut.ReleaseMutex();

			return id_num;
		}


		/// <summary>
		/// コンパス
		/// </summary>
		/// <param name="g"></param>
		public void DrawCompass(System.Drawing.Graphics g)
		{
			// 変数
			float	fY=0;
			float	fY0 = 0;
			float	fVecX;
			float	fVecY;
			float	fArrowX;
			float	fArrowY;
			SizeF	TextSize;

			double dAngle;
			int iDeg = 0;

			// Expects the margin-origin transform set at the start of OnPaint, with Y pointing
			// down; pens, font and format are made per call and disposed at the end.
			Pen pen1 = new Pen(Color.Blue, 3);	// 枠
			Pen pen2 = new Pen(Color.Red, 3);	// 針

			// The circle below is 98 pixels wide with its top-left corner at (-120, -Height/2), so
			// its centre is about (-71, 49 - Height/2); fY places W and E at mid-circle.
			fY = 41-(this.Height/2);

			Font font = new Font("small font", 9f);
			TextSize = g.MeasureString("方位:999°", font);
			StringFormat sf = new StringFormat();

			//Compass 枠
			g.DrawEllipse(pen1 , (- 120), ((this.Height/2) * -1) , 98, 98);
			
			//上下左右に文字を打つ
			g.DrawString( "N" , font, Brushes.Black,  -76, this.Height/2 *-1);
			g.DrawString( "S" , font, Brushes.Black,  -76, 83-(this.Height/2));
			g.DrawString( "W" , font, Brushes.Black, (-120), fY);
			g.DrawString( "E" , font, Brushes.Black, (-35), fY);
			
			//実数部
			fVecX = arrPointY[arrPointY.Length-1].Y;
			// Reads the newest sample, so both arrays must be non-null and non-empty; OnPaint
			// calls this only with more than one point, under the mutex. The Y series gives the
			// horizontal component and the X series the vertical one.
			fVecY = arrPointX[arrPointX.Length-1].Y;

			//方角と磁気を出す
			dAngle = Math.Atan2(fVecY,fVecX);

			//補正
			dAngle = dAngle - m_dHenkaku * (Math.PI / 180);

			//円の大きさ
			fArrowX = (float)(Math.Cos(dAngle)*(40));
			fArrowY = (float)(Math.Sin(dAngle)*(40));

			// fY0 is the circle's vertical centre; the needle runs 40 pixels from near the centre,
			// pointing up for an angle of 90 degrees.
			fY0 = fY + 8;	// 描画位置

			//針の位置
			g.DrawLine(pen2, -70, fY0, (-70-fArrowX), fY0-fArrowY );


			//方位を出す
			iDeg = (-90) - (int)(dAngle * -(180 / Math.PI));
			// iDeg is -90 plus the angle in whole degrees. For vectors (0, 100) and declination 7,
			// the angle is 83, so iDeg is -7, wrapped to 353. One wrap covers atan2's range minus
			// a small declination.
			if (iDeg < 0 )
			{
				iDeg = iDeg + 360;
			}

			// Heading text goes just below the 98-pixel circle.
			PointF pt = new PointF((-120) , (98-(this.Height/2)));
			RectangleF Rct = new RectangleF (pt, TextSize);
			g.DrawString (string.Format("{0, 3}",("方位:" +iDeg.ToString()+ "°")), font, Brushes.Black, Rct, sf );
			pen1.Dispose();
			pen2.Dispose();
			font.Dispose();
			sf.Dispose();



		}


		/// <summary>
		/// Scale, caption, battery and compass are drawn before the Y flip; grid, axes and lines
		/// after it; and time labels after a reset.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			if(DesignMode)
				return;

			// 変数
			int i;
			int nScaleMax;	// 目盛の最大値
			System.Drawing.Drawing2D.Matrix matrix;	// Transform用
			float yPos;	// 補正前の位置

			Font font1 = new Font("small font", 6);
			// Origin sits 120 pixels in, at mid-height, so negative X draws into the left margin.
			e.Graphics.TranslateTransform( 120, this.Height * 0.5f );		// 原点を設定


			// 文字のサイズを得る
			SizeF labelSize;
			labelSize = e.Graphics.MeasureString("-999", font1);
			StringFormat sf = new StringFormat();
			sf.Alignment = StringAlignment.Far; // 右寄せ

			// ＤＰＳの表示
			int n1;
			int n1Max;	// 目盛の最大値
			n1Max = this.m_nYMax;
			// n1 spans ±m_nYMax/10 but yPos = Height*n1/(0.04*m_nYMax), so only |n1| up to
			// m_nYMax/50 falls inside the control. With 300, the labels 300 down to -300 in steps
			// of 50 are visible, and the rest are clipped.
			n1= -(n1Max/10);
			if (n1<=(n1Max/10))
			{
				do
				{
					nScaleMax = n1*-50;
					yPos = (float)(Height / (m_nYMax*0.04) * n1);
					PointF ptx = new PointF (-20, labelSize.Height/-2+yPos);
					RectangleF Rctx = new RectangleF (ptx, labelSize);
					e.Graphics.DrawString( string.Format("{0, 3}", nScaleMax) , font1, Brushes.Black, Rctx, sf );
					n1+=1;
				
				} while(n1<=(m_nYMax / 10));
			}
			
			// Draw Label
			Font v_fontLabel = new Font("small font", 10f, FontStyle.Bold);
			 // Caption and battery sit in the margin just left of the scale numbers.
			 RectangleF rectLabel = new RectangleF(-120+0, -8, 100, 16);
			e.Graphics.DrawString(this.m_strLabel, v_fontLabel, Brushes.Black, rectLabel );

			// Draw Battery Voltage
			if (m_BattImage != null)
			{
				Rectangle rectBatt = new Rectangle(-95, 12, 40, 16);
				e.Graphics.DrawImage(m_BattImage, rectBatt);

				Font v_fontBatt= new Font("small font", 10f);
				e.Graphics.DrawString( string.Format("{0:F2}",this.m_fBatt)+"V", v_fontBatt, Brushes.Black, -90 , 30 );
				v_fontBatt.Dispose();
			}
			// コンパスを描く。

			mut.WaitOne();
			// 動的配列ゲット
			Point []PointX = arrPointX;
			// The compass must be drawn here, while Y still points down, before Transform is
			// replaced below.
			if (PointX!=null && PointX.Length >1)
			{
				this.DrawCompass(e.Graphics);
			}
			mut.ReleaseMutex();
			// Y座標 は 上が正

			//座標としてWorld座標系を考えたときに
			//点(0,0)はWindowの真ん中に表示する
			matrix = new System.Drawing.Drawing2D.Matrix(
				1, 0,
				0,-1,	//Y軸反転
				0, 0);
			// Replaces the earlier translation; after the scale below, world (x, y) maps to
			// (x*(Width-120)/m_nXMax + 120, Height/2 - y*Height/(m_nYMax*2000)).
			e.Graphics.Transform = matrix;		// 座標軸を変更したMatrixをセットする

			e.Graphics.TranslateTransform( 120, this.Height / 2, System.Drawing.Drawing2D.MatrixOrder.Append);		// 原点を移動

			//画像を拡大、縮小する（X方向、Y方向）
			e.Graphics.ScaleTransform((float)(Width-120) / m_nXMax,(float)Height / (m_nYMax*2000));
			
			// Y座標のオフセットを求める
			Point[] aPoint = new Point[1];
			aPoint[0].X = 120;
			aPoint[0].Y = 0;

			// Grid range is five times the visible one: with 300 it is ±1,500,000, while ±300,000
			// fills the height.
			int nRectLow = m_nYMax*-5000;
			int nRectHigh = m_nYMax* 5000;

			e.Graphics.TransformPoints(System.Drawing.Drawing2D.CoordinateSpace.Page, System.Drawing.Drawing2D.CoordinateSpace.World, aPoint);

			// A line every 50,000 data units, i.e. every 50 label units, matching the scale
			// numbers.
			i = nRectLow;
			if (nRectLow<nRectHigh)
			{
				do
				{
					e.Graphics.DrawLine(Pens.LightGray, 0, i, m_nXMax, i );
					i+=50000;
				
				} while(i<nRectHigh);
			}
			// Y=0線
			e.Graphics.DrawLine(Pens.Black, 0, 0, m_nXMax, 0 );				//全体のY軸

			//X=時間
			//1秒ビート
			int iLineTime_x=1000-m_baseTime.Millisecond;
			// Whole-second lines: base .250 puts them at 750, 1750 and so on.
			if (iLineTime_x<m_nXMax)
			{
				do
				{
					e.Graphics.DrawLine(Pens.LightGray, iLineTime_x, nRectHigh, iLineTime_x, nRectLow );
					iLineTime_x +=1000;

				} while(iLineTime_x<m_nXMax);
			}


			// 動的配列ゲット
			mut.WaitOne();
			// DrawLines needs at least two points; each axis is drawn only when its flag is set.
			PointX = arrPointX;
			if (PointX!=null && PointX.Length >1)
			{
				if (m_checkDspX == true)
				{
					e.Graphics.DrawLines(m_PenX,PointX);
				}
				if (m_checkDspY == true)
				{
					e.Graphics.DrawLines(m_PenY,arrPointY);
				}
				if (m_checkDspZ == true)
				{
					e.Graphics.DrawLines(m_PenZ,arrPointZ);
				}
				
			}
			mut.ReleaseMutex();
			// Vertical axis at X = 0 across the grid range.
			e.Graphics.DrawLine(Pens.Black, 0, nRectHigh, 0, nRectLow );
			// Back to plain pixels for the time labels, keeping the margin offset.
			e.Graphics.ResetTransform();

			e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
			e.Graphics.TranslateTransform( 120, this.Height * 0.5f );	// 原点を設定

			// 時刻の表示
			if (m_baseTime != DateTime.MinValue)
			{
				// 目盛（１秒単位 or ５秒単位）
				int num;
				// Label step grows with the span: at least 30 s gives 10 s steps, at least 10 s
				// gives 5 s, else 1 s.
				if(m_nXMax >= 30000)
				{
					num = 10;		//10秒単位で表示
				}
				else if(m_nXMax >= 10000)
				{
					num = 5;		//5秒単位で表示
				}
				else
				{
					num = 1;		//1秒単位で表示
				}
				// Next multiple of num seconds with milliseconds dropped; 12:34:07.250 with num 5
				// becomes 12:34:10.000, giving a first-label offset of 2750 ms.
				DateTime odt = m_baseTime;
				//コレクト秒を得る
				odt = odt.AddSeconds(num - m_baseTime.Second % num); 
				odt = odt.AddMilliseconds(-m_baseTime.Millisecond); 
				
				//基準値を得る？
				DateTime dt = odt;
				TimeSpan tSpan = dt-m_baseTime;

				//目盛
				Font font = new Font("small font", 7f);

				int wTSpan_seconds = tSpan.Seconds * 1000;
				// tSpan stays under a minute, so its Seconds and Milliseconds give the whole
				// offset.
				int wTime = tSpan.Milliseconds + wTSpan_seconds;
				float vPosTime;
				int wSec = 0;

				if(wTime < m_nXMax)
				{
					int intervalMs = num * 1000;
					do
					{
						//現在位置（枠の高さは一定です）
						vPosTime = ((float)(Width-120) / m_nXMax) * wTime;
						// The label text is the minute and second of the base time plus wSec, and
						// vPosTime is its pixel X from the margin.
						DateTime dt1 = dt.AddSeconds(wSec);
						int sec=dt1.Second;
						int min=dt1.Minute;

						string strTime = min.ToString("00") +":"+ sec.ToString("00");

						SizeF fs = e.Graphics.MeasureString(strTime, font);
						// 背景
						if ( (vPosTime - fs.Width*0.5f) > 0 )
						{
							// The label is drawn on a background patch near the bottom edge, and
							// skipped if its left side would touch the vertical axis.
							e.Graphics.FillRectangle(Brushes.WhiteSmoke, (vPosTime - fs.Width*0.5f), Height*0.5f-fs.Height*1.30f, 
								fs.Width, fs.Height);
							e.Graphics.DrawString( strTime, font, Brushes.Black, (vPosTime - fs.Width*0.5f), Height*0.5f-fs.Height*1.30f );
						}

						// Each label is one step of num seconds later, in both time and position.
						wTime += intervalMs;
						wSec += num;
					}while(wTime < m_nXMax);
				}
				font.Dispose();

			}
			// Fonts, the format and the matrix are created on every paint and disposed here.
			font1.Dispose();
			sf.Dispose();
			v_fontLabel.Dispose();
			matrix.Dispose();

		}

		/// <summary>
		/// クリック・ハンドラ
		/// </summary>
		private void MyGraphControlMb_Click(object sender, EventArgs e)
		{
			// A click forces a repaint, showing any data set since the last one.
			Invalidate();
		}

		/// <summary>
		/// バッテリー、電池表示をセットする
		/// </summary>
		/// <param name="fBatt">現在のバッテリー電圧</param>
		/// <param name="BattImage">電池表示用</param>
		public void SetBatt( float fBatt, Image BattImage )
		{
			m_fBatt = fBatt;
			// A zero voltage updates the number but keeps the previous image.
			if ( fBatt != 0 )
			{
				this.m_BattImage = BattImage;
			}
		}

		/// <summary>
		/// グラフ用のラベルをセットする
		/// </summary>
		/// <param name="strLabel"></param>
		public void SetLabel( string strLabel )
		{
			m_strLabel = strLabel;
		}

		/// <summary>
		/// YMax_uT値
		/// </summary>
		/// <param name="nMax_uT"></param>
		/// <returns></returns>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public bool SetMax_uT( int nMax_uT )
		{
			// Only rescales the next paint; always returns true.
			m_nYMax = nMax_uT;
			return true;
		}

		/// <summary>
		/// 表示色をセットする
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="z"></param>
		public void SetColor(Color x, Color y, Color z)
		{
			// The control owns the pens, so the old ones are disposed; the new ones have the
			// default width of 1.
			m_PenX.Dispose(); m_PenY.Dispose(); m_PenZ.Dispose();
			m_PenX = new Pen(x);
			m_PenY = new Pen(y);
			m_PenZ = new Pen(z);
		}

		/// <summary>
		/// 表示線をセットする
		/// </summary>
		/// <param name="chkX"></param>
		/// <param name="chkY"></param>
		/// <param name="chkZ"></param>
		public void SetDspLine( [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool chkX, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool chkY, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool chkZ)
		{
			// Read by OnPaint to choose which polylines to draw; the compass is drawn regardless.
			m_checkDspX = chkX;
			m_checkDspY = chkY;
			m_checkDspZ = chkZ;
		}

		/// <summary>
		/// 偏角をセットする
		/// </summary>
		/// <param name="dDat"></param>
		public void SetHenkaku(double dDat)
		{
			// Takes effect at the next paint, when DrawCompass subtracts it from the heading.
			m_dHenkaku = dDat;

		}
        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
			// On finalisation only the base class is released; the mutex and pens are disposed
			// only on an explicit Dispose.
			if (!disposing)
            { base.Dispose(false); return; }

			try
			{
				CleanupComponents();
				mut.Close();
				m_PenX.Dispose(); m_PenY.Dispose(); m_PenZ.Dispose();
			}
			finally
			{
				base.Dispose(true);
			}
		}

    }
}
