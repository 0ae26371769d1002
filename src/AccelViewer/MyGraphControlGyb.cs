/*
 * Draws a scrolling time graph of three signed sample series in a user control. A 120-pixel left
 * margin holds a value scale, a caption and an optional battery icon with its voltage. SetData
 * turns the GX, GY and GZ series of a sample buffer into three point arrays, where X is
 * milliseconds after a base time and Y is the raw sample, and stores that base time and the
 * visible span. OnPaint later reads those arrays to draw the grid, the axes, the polylines and
 * minute:second labels. Within this class the arrays are replaced and read only while the Mutex is
 * held. The setters change drawing state but do not repaint.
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
	public class MyGraphControlGyb : UserControl
	{
		#region 変数
		 /// <summary>
		 /// Half-range of the value scale in label units. Data Y is drawn ten times finer, so a
		 /// sample of m_nYMax*10 reaches the top edge.
		 /// </summary>
		 int m_nYMax;
		 /// <summary>
		 /// Visible time span in milliseconds of X, set by SetData; it is also the divisor of the
		 /// horizontal scale.
		 /// </summary>
		 int m_nXMax;
		 float m_fBatt;
		 /// <summary>
		 /// Shown only when non-null; SetBatt replaces it only for a nonzero voltage.
		 /// </summary>
		 Image m_BattImage;
		 string m_strLabel;

		/// <summary>
		/// Filled by SetData with X = ms after m_baseTime and Y = raw sample; OnPaint draws X, Y
		/// and Z with m_PenX, m_PenY and m_PenZ.
		/// </summary>
		public Point []arrPointX;
		public Point []arrPointY;
		public Point []arrPointZ;
		public Point []arrPointGX;
		public Point []arrPointGY;
		public Point []arrPointGZ;
		public Point []arrPointAD1;
		public Point []arrPointAD2;

		/// <summary>
		/// Stays DateTime.MinValue until the first SetData, which suppresses the time labels in
		/// OnPaint.
		/// </summary>
		DateTime m_baseTime;		// 元タイム

		/// <summary>
		/// 加速度グラフ描画用
		/// </summary>
		public bool m_checkDspAccel;
		public bool m_checkDspX;
		public bool m_checkDspY;
		public bool m_checkDspZ;


		/// <summary>
		/// ジャイロ描画用
		/// </summary>
		public bool m_checkDspGyro;
		/// <summary>
		/// OnPaint consults only these three flags when choosing which polylines to draw.
		/// </summary>
		public bool m_checkDspGyroX;
		public bool m_checkDspGyroY;
		public bool m_checkDspGyroZ;
		

		/// <summary>
		/// 差分電圧値描画用
		/// </summary>
		public bool m_checkDspAD;
		public bool m_checkDspAD1;
		public bool m_checkDspAD2;

		/// <summary>
		/// Serialises SetData's array rebuild against OnPaint's reads; WaitOne and ReleaseMutex
		/// must run on the same thread.
		/// </summary>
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
		/// 
		public MyGraphControlGyb()
		{
			// If any step fails, the base control is disposed before the exception is rethrown.
			try
			{
				// 初期化
				m_nYMax = 500;
				m_nXMax = 1000;
				mut = new System.Threading.Mutex();

				// デフォルト描画色
				m_PenX = new Pen(Color.Blue,1);
				m_PenY = new Pen(Color.Red,1);
				m_PenZ = new Pen(Color.Green,1);
				m_brushMask = new SolidBrush(Color.White);
		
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
			// components is never assigned in this class, so this only matters if designer code
			// fills it.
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
			// MyGraphControlGyb
			// 
			this.SuspendLayout();
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = Color.WhiteSmoke;
			this.Name = "MyGraphControlGyb";
			this.Click += new System.EventHandler(this.MyGraphControlGyb_Click);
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
		public int SetData(int iScaleX, DateTime dtBaseTime, ref dataReceiveGybCmd data)
		{
			// Held for the whole rebuild so OnPaint never sees a freshly allocated, half-filled
			// array.
			mut.WaitOne();

			// 時間帯
			int i;
			int iHourMilli = 0;
			int iMinuteMilli = 0;
			int iSecondMilli = 0;
			int iMilli = 0;

			// Base time as milliseconds since midnight, e.g. 10:15:30.250 gives 36,000,000 +
			// 900,000 + 30,000 + 250 = 36,930,250; sample times are compared on this same scale.
			iHourMilli = dtBaseTime.Hour * 60 * 60 * 1000;
			iMinuteMilli = iHourMilli + dtBaseTime.Minute * 60 * 1000;
			iSecondMilli = iMinuteMilli + dtBaseTime.Second * 1000;
			iMilli = iSecondMilli + dtBaseTime.Millisecond;
			m_baseTime = dtBaseTime;

			//目盛の分割数(1秒単位）を渡す
			m_nXMax = iScaleX;

			int id_num;
   			// Array length follows GZ; a mismatch is only logged, and a shorter GX, GY or time
   			// list makes indexing throw into the catch below.
   			id_num = data.GZ.Count;
            if (id_num != data.GX.Count ||
                id_num != data.GY.Count ||
                id_num != data.time.Count)
            {
                System.Diagnostics.Debug.WriteLine("描画データ数不一致！");
                System.Diagnostics.Debug.WriteLine("time : " + data.time.Count);
                System.Diagnostics.Debug.WriteLine("GX   : " + data.GX.Count);
                System.Diagnostics.Debug.WriteLine("GY   : " + data.GY.Count);
                System.Diagnostics.Debug.WriteLine("GZ   : " + data.GZ.Count);
            }
			// New arrays start as all (0, 0) points.
			arrPointX = new Point[id_num];
			arrPointY = new Point[id_num];
			arrPointZ = new Point[id_num];

			// Walks from the newest sample back; every sample at or after the base time is kept,
			// and the walk stops at the first older one.
			try
			{
				// 配列最後尾から？
				for( i=id_num-1; i>=0; --i )
				{
					// 描画基準時間よりも描画対象データの時間が短ければ
					if( data.time[i] < iMilli )
					{
						// The newest sample before the base time is pinned to X = 0 so the line
						// reaches the left edge; entries below this index stay (0, 0).
						arrPointX[i].X = 0;
						arrPointX[i].Y = data.GX[i];
						arrPointY[i].X = 0;
						arrPointY[i].Y = data.GY[i];
						arrPointZ[i].X = 0;
						arrPointZ[i].Y = data.GZ[i];
						break;
					}
					
					// ms 単位の描画用時間 = 元時間（描画基準時間)から経過した時間
					int iNowMilli = 0;
					// E.g. a sample at 36,931,250 with base 36,930,250 lands at X = 1000, one
					// second into the graph.
					iNowMilli = data.time[i] - iMilli;

					// 描画データの時間と基準時間との時間差
					if( data.time[i] >= iMilli )
					{
						arrPointX[i].X = iNowMilli;
						arrPointX[i].Y = data.GX[i];
						arrPointY[i].X = iNowMilli;
						arrPointY[i].Y = data.GY[i];
						arrPointZ[i].X = iNowMilli;
						arrPointZ[i].Y = data.GZ[i];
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

			// Returns the number of points allocated, which is the GZ count.
			return id_num;
		}


		protected override void OnPaint(PaintEventArgs e)
		{
			if(DesignMode)
				return;

			// 変数
			int nScaleMax;	// 目盛の最大値
			System.Drawing.Drawing2D.Matrix matrix;	// Transform用
			float yPos;	// 補正前の位置

			Font font1 = new Font("small font", 6);
			// Origin sits 120 pixels in, at mid-height, so negative X draws into the left margin.
			e.Graphics.TranslateTransform( 120, this.Height * 0.5f );		// 原点を設定


			// 文字のサイズを得る
			SizeF labelSize;
			labelSize = e.Graphics.MeasureString("-9999", font1);
			StringFormat sf = new StringFormat();
			sf.Alignment = StringAlignment.Far; // 右寄せ

			// ＤＰＳの表示
			int n1;
			int n1Max;	// 目盛の最大値
			n1Max = this.m_nYMax;
			// With m_nYMax 500, n1 runs -5 to 5, labels go 500 down to -500 in steps of 100, and
			// yPos = Height/10 * n1 puts 500 at the top edge.
			n1= -(n1Max/100);
			if (n1<=(n1Max/100))
			{
				do
				{
					nScaleMax = n1*-100;
					yPos = (float)(Height / (m_nYMax*0.02) * n1);
					PointF ptx = new PointF (-30, labelSize.Height/-2+yPos);
					RectangleF Rctx = new RectangleF (ptx, labelSize);
					e.Graphics.DrawString( string.Format("{0, 4}", nScaleMax) , font1, Brushes.Black, Rctx, sf );
					n1+=1;
					
				} while(n1<=(m_nYMax / 100));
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

			// Y座標 は 上が正

			//座標としてWorld座標系を考えたときに
			//点(0,0)はWindowの真ん中に表示する
			matrix = new System.Drawing.Drawing2D.Matrix(
				1, 0,
				0,-1,	//Y軸反転
				0, 0);
			// Setting Transform discards the earlier translation; after the scale below, a world
			// point (x, y) maps to (x*(Width-120)/m_nXMax + 120, Height/2 -
			// y*Height/(m_nYMax*20)).
			e.Graphics.Transform = matrix;		// 座標軸を変更したMatrixをセットする

			e.Graphics.TranslateTransform( 120, this.Height / 2, System.Drawing.Drawing2D.MatrixOrder.Append);		// 原点を移動
			//画像を拡大、縮小する（X方向、Y方向）

			e.Graphics.ScaleTransform((float)(Width-120) / m_nXMax,(float)Height / (m_nYMax*20));
			
			// Y座標のオフセットを求める
			Point[] aPoint = new Point[1];
			aPoint[0].X = 120;
			aPoint[0].Y = 0;
			e.Graphics.TransformPoints(System.Drawing.Drawing2D.CoordinateSpace.Page, System.Drawing.Drawing2D.CoordinateSpace.World, aPoint);
			int nYMax = this.m_nYMax;

			//目盛り線を引く（上下が支線無くなるまで引く 100barルール）
			int n=nYMax*-10;
			// Horizontal grid every 1000 data units, i.e. every 100 label units, from -m_nYMax*10
			// up to just below +m_nYMax*10.
			if (n<nYMax*10)
			{
				do
				{
					e.Graphics.DrawLine(Pens.LightGray, 0, n, m_nXMax, n );
				n+=1000;
				
				} while(n<m_nYMax * 10);
			}
			// Y=0線
			e.Graphics.DrawLine(Pens.Black, 0, 0, m_nXMax, 0 );	//軸

			//X=時間
			//1秒ビート
			int iLineTime_x=1000-m_baseTime.Millisecond;
			// X is ms after the base time, so whole seconds fall at 1000 minus its milliseconds;
			// base .250 puts lines at 750, 1750 and so on.
			if (iLineTime_x<m_nXMax)
			{
				do
				{
					yPos = this.m_nYMax;
					e.Graphics.DrawLine(Pens.LightGray, iLineTime_x, (yPos*+10), iLineTime_x, (yPos*-10) );
				iLineTime_x+=1000;
				
				} while(iLineTime_x<m_nXMax);
			}



			// 動的配列ゲット
			mut.WaitOne();
			// DrawLines needs at least two points; each axis is drawn only when its flag is set.
			Point []PointX = arrPointX;
			if (PointX!=null && PointX.Length >1)
			{
				if (m_checkDspGyroX == true)
				{
					e.Graphics.DrawLines(m_PenX,PointX);
				}
				if (m_checkDspGyroY == true)
				{
					e.Graphics.DrawLines(m_PenY,arrPointY);
				}
				if (m_checkDspGyroZ == true)
				{
					e.Graphics.DrawLines(m_PenZ,arrPointZ);
				}
				
			}
			mut.ReleaseMutex();

			yPos = this.m_nYMax;
			// Vertical axis at X = 0, over the full value range.
			e.Graphics.DrawLine(Pens.Black, 0, (yPos*+10), 0, (yPos*-10) );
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

				//コレクト秒を得る
				DateTime odt = m_baseTime;
				// Moves to the next multiple of num seconds and drops the milliseconds;
				// 12:34:07.250 with num 5 becomes 12:34:10.000. A second already on a multiple
				// moves a full step ahead.
				odt = odt.AddSeconds(num - m_baseTime.Second % num); 
				odt = odt.AddMilliseconds(-m_baseTime.Millisecond); 
				
				//基準値を得る？
				DateTime dt = odt;
				TimeSpan tSpan = dt-m_baseTime;

				//目盛
				Font font = new Font("small font", 7f);
				// Offset of the first label in ms; the example above gives 2750. tSpan never
				// reaches a minute, so Seconds and Milliseconds cover it.
				int wTSpan_seconds = tSpan.Seconds * 1000;
				int wTime = tSpan.Milliseconds + wTSpan_seconds;
				int wSec = 0;

				if(wTime < m_nXMax)
				{
					int intervalMs = num * 1000;
					do
					{
						//現在位置（枠の高さは一定です）
						float vPosTime = ((float)(Width-120) / m_nXMax) * wTime;
						// Pixel X of this label: ms times pixels per ms, drawn relative to the
						// shifted origin.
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
		private void MyGraphControlGyb_Click(object sender, EventArgs e)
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
			this.m_fBatt = fBatt;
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
		/// YMaxをセットする
		/// </summary>
		/// <param name="nMaxDps">最大DPS値</param>
		/// <returns></returns>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public bool SetMaxDps( int nMaxDps )
		{
			// Only rescales the next paint; always returns true.
			this.m_nYMax = nMaxDps;
			return true;
		}


		/// <summary>
		/// 線を描くか見るかをセットする
		/// </summary>
		/// <param name="chkGyr"></param>
		/// <param name="chkGX"></param>
		/// <param name="chkGY"></param>
		/// <param name="chkGZ"></param>
		public void SetDspLine( [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool chkGyr, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool chkGX, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool chkGY, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool chkGZ)
		{
			m_checkDspGyro = chkGyr;
			m_checkDspGyroX = chkGX;
			m_checkDspGyroY = chkGY;
			m_checkDspGyroZ = chkGZ;
		}

		/// <summary>
		/// 各軸の表示色をセットする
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
        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
			// On finalisation only the base class is released; managed members are disposed only
			// on an explicit Dispose.
			if (!disposing)
            { base.Dispose(false); return; }

			try
			{
				CleanupComponents();
				mut.Close();
				m_PenX.Dispose(); m_PenY.Dispose(); m_PenZ.Dispose();
				m_brushMask.Dispose();
			}
			finally
			{
				base.Dispose(true);
			}
		}
    }
}
