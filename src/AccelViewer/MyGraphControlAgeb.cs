/*
 * Plots three accelerometer, three gyro and two AD curves against time in milliseconds on one
 * Windows Forms control, each group on its own vertical scale over the same time axis. SetData
 * converts the caller's sample lists into Point arrays, X being milliseconds after a base time and
 * Y the raw value. OnPaint draws them, calling DrawGyro and then DrawAD, and both sides lock one
 * Mutex so the arrays are never drawn mid-replacement. The three value maxima have no setter here
 * and keep their constructor values. Defining DEBUG keeps the Debug.WriteLine diagnostics compiled
 * in.
 */
#define DEBUG

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using System.Drawing.Drawing2D;

namespace AccelViewer
{
	/// <summary>
	/// MyGraphControlAgeb の概要の説明です。
	/// </summary>
	public class MyGraphControlAgeb : System.Windows.Forms.UserControl
	{
		// デフォルトは1000、（-1000～1000）
		int m_nYMax;				// 加速度Ｙ軸最大値
		/// <summary>
		/// The gyro half-range is m_nGYMax*10 raw units, and the labels show the value divided by
		/// ten, so the 1000 grid line reads 100 at the default 500.
		/// </summary>
		int	m_nGYMax;				// ジャイロＹ軸最大値
		/// <summary>
		/// Divisor for both the AD scale and the AD label spacing.
		/// </summary>
		int	m_nADMax;				// ＡＤＹ軸最大値（mV）
		/// <summary>
		/// Time span in milliseconds after the base; SetData overwrites it, and the plot width is
		/// divided by it in every transform.
		/// </summary>
		int m_nXMax;				// Ｘ軸最大値
		float m_fBatt;				// バッテリー電圧値
		System.Drawing.Image	m_BattImage;		// バッテリーのキャプションのイメージ（nullも有）
		string	m_strLabel;			// ラベル
		/// <summary>
		/// Remains DateTime.MinValue until the first SetData, and OnPaint skips the clock labels
		/// while it does.
		/// </summary>
		System.DateTime m_baseTime;	// 基準T0時刻
		/// <summary>
		/// Public and replaced wholesale by SetData under the mutex; the X, Y and Z curves are
		/// drawn only when this X array has more than one point.
		/// </summary>
		public System.Drawing.Point[] arrPointX;
		public System.Drawing.Point[] arrPointY;
		public System.Drawing.Point[] arrPointZ;
		public System.Drawing.Point[] arrPointGX;
		public System.Drawing.Point[] arrPointGY;
		public System.Drawing.Point[] arrPointGZ;
		/// <summary>
		/// Both AD curves are gated on the length of arrPointAD1.
		/// </summary>
		public System.Drawing.Point[] arrPointAD1;
		public System.Drawing.Point[] arrPointAD2;
		/// <summary>
		/// Owned by the thread that waits on it, so each WaitOne is released on the same thread.
		/// </summary>
		System.Threading.Mutex mut;		// MUTEX
		/// <summary>
		/// A curve is drawn only when its group flag and its axis flag are both true.
		/// </summary>
		public bool	m_checkDspAccel;	// 加速度の表示・非表示フラグ
		public bool	m_checkDspX;
		public bool	m_checkDspY;
		public bool	m_checkDspZ;
		public bool	m_checkDspGyro;		// ジャイロの表示・非表示フラグ
		public bool	m_checkDspGyroX;
		public bool	m_checkDspGyroY;
		public bool	m_checkDspGyroZ;
		public bool	m_checkDspAD;		// ＡＤの表示・非表示フラグ
		public bool	m_checkDspAD1;
		public bool	m_checkDspAD2;
		public System.Drawing.Pen m_PenX;
		public System.Drawing.Pen m_PenY;
		public System.Drawing.Pen m_PenZ;
		public System.Drawing.Pen m_PenGX;
		public System.Drawing.Pen m_PenGY;
		public System.Drawing.Pen m_PenGZ;
		public System.Drawing.Pen m_PenAD1;
		public System.Drawing.Pen m_PenAD2;
		public System.Drawing.Brush m_brushMask;

		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The styles make the control paint itself in OnPaint into an off-screen buffer and
		/// repaint fully on resize, so the size-dependent scales are recomputed.
		/// </summary>
		public MyGraphControlAgeb()
		{
			/// デザイナ サポートに必要なコールです。
			InitializeComponent();

			// Form1 never sends this control its maxima or colours, so the defaults of settingData
			// are set here. The maxima, and m_nXMax, are used as divisors in the scale transforms,
			// so they must not be zero.
			m_nYMax = 5000;
			m_nGYMax = 500;
			m_nADMax = 1024;
			m_nXMax = 1000;
			mut = new System.Threading.Mutex();
			m_PenX = new Pen(Color.Blue);
			m_PenY = new Pen(Color.Red);
			m_PenZ = new Pen(Color.Lime);
			m_PenGX = new Pen(Color.Aqua);
			m_PenGY = new Pen(Color.Fuchsia);
			m_PenGZ = new Pen(Color.Lime);
			// settingData has no AD colour; these are the first two magnetometer pens of Agmb.
			m_PenAD1 = new Pen(Color.BlueViolet);
			m_PenAD2 = new Pen(Color.Maroon);
			m_brushMask = new System.Drawing.SolidBrush( Color.White );
			this.SetStyle(ControlStyles.ResizeRedraw, true);
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			DoubleBuffered = true;
		}

		/// <summary> 
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		private void DisposeComponents()
		{
			// components stays null unless designer code creates it.
			if( components != null )
				components.Dispose();
		}

		#region コンポーネント デザイナで生成されたコード 
		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			//
			// MyGraphControlAgeb
			//
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.WhiteSmoke;
			this.Name = "MyGraphControlAgeb";
			this.Click += new System.EventHandler(this.MyGraphControlAgeb_Click);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Returns the GZ count whether or not every sample was placed.
		/// </summary>
		public int SetData(int iScaleX, System.DateTime dtBaseTime, ref dataReceiveAgebCmd data)
        {
			int nMaxx = 0;
			int nMaxcount;
			uint tBase;
			uint temp;

			// Taken before the arrays are replaced, so OnPaint, which holds the same lock while
			// drawing curves, sees one consistent set.
			mut.WaitOne();
			// Converts the base time to milliseconds since midnight, ((h*60+m)*60+s)*1000+ms;
			// 01:02:03.456 gives 3723456.
			tBase = (uint)( dtBaseTime.Hour * 60);
			temp = (uint)( dtBaseTime.Minute + tBase) * 60;
			temp = (uint)( dtBaseTime.Second + temp) * 1000;
			tBase = (uint)dtBaseTime.Millisecond + temp;
			m_baseTime = dtBaseTime;
			m_nXMax = iScaleX;
			// The array size comes from GZ alone. A mismatch in the other lists is only logged
			// here; it is not corrected.
			nMaxcount = data.GZ.Count;
			if( nMaxcount != data.AX.Count ||
				nMaxcount != data.AY.Count ||
				nMaxcount != data.AZ.Count ||
				nMaxcount != data.GX.Count ||
				nMaxcount != data.GY.Count ||
				nMaxcount != data.AD1.Count ||
				nMaxcount != data.AD2.Count ||
				nMaxcount != data.time.Count )
			{
				// 描画できない可能性がある！
				System.Diagnostics.Debug.WriteLine( "描画データ数不一致！" );
				System.Diagnostics.Debug.WriteLine( "time : " + data.time.Count );
				System.Diagnostics.Debug.WriteLine( "AX   : " + data.AX.Count );
				System.Diagnostics.Debug.WriteLine( "AY   : " + data.AY.Count );
				System.Diagnostics.Debug.WriteLine( "AZ   : " + data.AZ.Count );
				System.Diagnostics.Debug.WriteLine( "GX   : " + data.GX.Count );
				System.Diagnostics.Debug.WriteLine( "GY   : " + data.GY.Count );
				System.Diagnostics.Debug.WriteLine( "GZ   : " + data.GZ.Count );
				System.Diagnostics.Debug.WriteLine( "AD1  : " + data.AD1.Count );
				System.Diagnostics.Debug.WriteLine( "AD2  : " + data.AD2.Count );
			}
			// New arrays every call, so entries the loop does not reach stay at (0,0).
			arrPointX = new System.Drawing.Point[nMaxcount];
			arrPointY = new System.Drawing.Point[nMaxcount];
			arrPointZ = new System.Drawing.Point[nMaxcount];
			arrPointGX = new System.Drawing.Point[nMaxcount];
			arrPointGY = new System.Drawing.Point[nMaxcount];
			arrPointGZ = new System.Drawing.Point[nMaxcount];
			arrPointAD1 = new System.Drawing.Point[nMaxcount];
			arrPointAD2 = new System.Drawing.Point[nMaxcount];

			try
			{
				// Walks newest to oldest so it can stop at the first sample older than the base.
				for( int i = nMaxcount - 1; i >= 0; i -- )
			    {
					// After the break, every older index keeps (0,0), so those points collapse
					// onto the origin.
					if( data.time[i] < tBase )		// ※基準時間以前のデータはX=0に合わせる。
					{
						arrPointX[i].X = 0;
						arrPointX[i].Y = data.AX[i];
						arrPointY[i].X = 0;
						arrPointY[i].Y = data.AY[i];
						arrPointZ[i].X = 0;
						arrPointZ[i].Y = data.AZ[i];
						arrPointGX[i].X = 0;
						arrPointGX[i].Y = data.GX[i];
						arrPointGY[i].X = 0;
						arrPointGY[i].Y = data.GY[i];
						arrPointGZ[i].X = 0;
						arrPointGZ[i].Y = data.GZ[i];
						arrPointAD1[i].X = 0;
						arrPointAD1[i].Y = data.AD1[i];
						arrPointAD2[i].X = 0;
						arrPointAD2[i].Y = data.AD2[i];
						break;
					}
					else
					{
						// With base 3723456, a sample at 3724706 gets X=1250.
						nMaxx = (int)(data.time[i] - tBase);	// 基準時間を0とした時間
						arrPointX[i].X = nMaxx;
						arrPointX[i].Y = data.AX[i];
						arrPointY[i].X = nMaxx;
						arrPointY[i].Y = data.AY[i];
						arrPointZ[i].X = nMaxx;
						arrPointZ[i].Y = data.AZ[i];
						arrPointGX[i].X = nMaxx;
						arrPointGX[i].Y = data.GX[i];
						arrPointGY[i].X = nMaxx;
						arrPointGY[i].Y = data.GY[i];
						arrPointGZ[i].X = nMaxx;
						arrPointGZ[i].Y = data.GZ[i];
						arrPointAD1[i].X = nMaxx;
						arrPointAD1[i].Y = data.AD1[i];
						arrPointAD2[i].X = nMaxx;
						arrPointAD2[i].Y = data.AD2[i];
					}
				}
			}
			catch( System.Exception e )
			{
				// Any exception in the loop is only logged; arrays keep what was filled, and
				// finally still releases the mutex.
				System.Diagnostics.Debug.WriteLine( "描画処理エラー\n[" + e.Message + "]\n" );
			}
			finally
			{
				mut.ReleaseMutex();
			}
			// The return value is the number of samples taken from GZ, not the number that were
			// actually placed.
			return nMaxcount;
		}

		/// <summary>
		/// ジャイロの描画
		/// 
		/// 描画条件：m_checkDspGyro = true
		/// </summary>
        public void DrawGyro(Graphics g)
        {
			int nCount;
			Point[]	arrPoint;
			int nMaxy;
			StringFormat strFormat;
			int ofsX;
			Font drawFont = new Font("small font", 6);
			SizeF SizeString;

			// Starts from identity, then flips Y so positive values point up, moves the origin to
			// the left margin at mid-height, and scales m_nXMax ms to Width-170 pixels and
			// m_nGYMax*20 units to the full height.
			g.ResetTransform();
			
			// DrawImage時のAlpha対応（アルファブレンド処理）
			g.CompositingMode = CompositingMode.SourceOver;
			// 座標系設定
			g.Transform = new Matrix( 1, 0, 0, -1, 0, 0 );
 			g.TranslateTransform( 120, this.Height / 2, MatrixOrder.Append );
			g.ScaleTransform( (this.Width - 170) / (float)m_nXMax, this.Height / (float)(m_nGYMax * 20) );
			// 横ライン
			for( nMaxy = m_nGYMax * -10; nMaxy < m_nGYMax * 10; nMaxy += 1000 )
			{
				// One line per 1000 raw units; with 500 that is -5000 through 4000.
				g.DrawLine(System.Drawing.Pens.Silver, 0, nMaxy, m_nXMax, nMaxy);
			}
			// Only the curves depend on the flag; the grid, mask, cursor and labels are drawn
			// regardless.
			if(m_checkDspGyro)
			{
				// ジャイロの波形
				if( (arrPoint = arrPointGX) != null && arrPoint.Length > 1)
				{
					if( m_checkDspGyroX )
						g.DrawLines(m_PenGX, arrPoint);
					if( m_checkDspGyroY )
						g.DrawLines(m_PenGY, arrPointGY);
					if( m_checkDspGyroZ )
						g.DrawLines(m_PenGZ, arrPointGZ);
				}
			}
			// マスクを入れる
			ofsX = m_nXMax;
			// Integer division makes the width 100 units for both 1000 and 1200. Drawn after the
			// gyro curves to cover points past the cursor.
			g.FillRectangle( m_brushMask, ofsX, -20000, ofsX/500*50, 40000 );
			// カーソル
			nMaxy = m_nXMax;
			g.DrawLine( Pens.Black, nMaxy, -20000, nMaxy, 40000 );

			// Labels are drawn in pixels, so the transform returns to a plain translation.
			g.ResetTransform();
			// DrawImage時のAlpha対応（アルファブレンド処理）
			g.CompositingMode = CompositingMode.SourceOver;

			// ジャイロの文字
			g.TranslateTransform( 120, this.Height * 0.5F );
			SizeString = g.MeasureString("-9999", drawFont);
			strFormat = new StringFormat();
			strFormat.Alignment = StringAlignment.Far;

			for(nCount = m_nGYMax / -100; nCount <= m_nGYMax / 100; nCount ++)
			{
				float	sy;

				// Label k*100 lands on the grid line for k*1000 raw units: at 500, sy steps by
				// Height/10, the pixels the scale gives 1000 units.
				sy = (float)(this.Height / (m_nGYMax * 0.02) * nCount);
				g.DrawString(string.Format("{0, 4}", nCount * -100), drawFont, Brushes.Black, 
					new RectangleF(this.Width - 170,
							SizeString.Height * -0.5F + sy, 
							SizeString.Width, 
							SizeString.Height), 
					strFormat);
			}
			drawFont.Dispose();
			strFormat.Dispose();
		}

		/// <summary>
		/// ＡＤの描画
		/// 
		/// 描画条件：m_checkDspAD = true
		/// </summary>
		public void DrawAD(Graphics g)
		{
			// Draws the AD labels in pixels first, then switches to the flipped AD scale for the
			// curves, and ends in the plain pixel translation that OnPaint uses for the axis line
			// after it.
			int nMaxy;
			Point[] arrPoint;
			float	sy;
			Font drawFont = new Font("small font", 6);
			SizeF SizeString;
			StringFormat strFormat;

			g.ResetTransform();
			// DrawImage時のAlpha対応（アルファブレンド処理）
			g.CompositingMode = CompositingMode.SourceOver;

			g.TranslateTransform(120, this.Height * 0.5F);
			SizeString = g.MeasureString("-9999", drawFont);
			strFormat = new StringFormat();
			strFormat.Alignment = StringAlignment.Far;

			// 縦軸文字
			// One label every 256 mV. m_nADMax=1024 gives labels from 1024 down to -1024, right of
			// the gyro labels.
			for(nMaxy = m_nADMax / -256; nMaxy <= m_nADMax / 256; nMaxy ++)
			{
				// 0.0078125 is 2/256, so each step is Height*256/(2*m_nADMax) pixels, Height/8 at
				// 1024; the curve scale gives 256 raw units the same height, so each label sits at
				// its own value.
				sy = (float)(this.Height / (m_nADMax * 0.0078125) * nMaxy);
				g.DrawString(string.Format("{0, 5}", nMaxy * -256), drawFont, Brushes.Black, 
					new RectangleF(this.Width - 150,
							SizeString.Height * -0.5F + sy,
							SizeString.Width,
							SizeString.Height),
					strFormat);
			}

			// 座標系設定
			g.Transform = new Matrix( 1, 0, 0, -1, 0, 0 );
 			g.TranslateTransform( 120, this.Height / 2, MatrixOrder.Append );
			// The vertical range here is ±m_nADMax mV.
			g.ScaleTransform( (this.Width - 170) / (float)m_nXMax, this.Height / (float)(m_nADMax * 2) );

			// Only curves are drawn in the AD space; AD has no grid lines of its own.
			if(m_checkDspAD)
			{
				// ＡＤの波形
				if( (arrPoint = arrPointAD1) != null && arrPoint.Length > 1)
				{
					if( m_checkDspAD1 )
						g.DrawLines(m_PenAD1, arrPoint);
					if( m_checkDspAD2 )
						g.DrawLines(m_PenAD2, arrPointAD2);
				}
			}

			// The Graphics is returned to the pixel translation before this method returns.
			g.ResetTransform();
			// DrawImage時のAlpha対応（アルファブレンド処理）
			g.CompositingMode = CompositingMode.SourceOver;

			g.TranslateTransform(120, this.Height * 0.5F);
			drawFont.Dispose();
			strFormat.Dispose();
		}

		/// <summary>
		/// 描画処理
		/// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
			// Draws in pixels for the left labels, name and battery; then the flipped
			// accelerometer scale for second lines, grid and curves; then the gyro and AD spaces
			// set by DrawGyro and DrawAD; then pixels again for the axis line and clock labels.
			int nCount;
			Point[]	arrPoint;
			Font drawFont = new Font("small font", 6);
			int ofsX;
			int nStart;
			int TimeWidth;
			int nSec;
			int nTimeOfSec;
			SizeF SizeString = new System.Drawing.SizeF();
			StringFormat strFormat;
			float	align;

			// In the designer only the background is painted.
			if(!DesignMode)
			{
				e.Graphics.TranslateTransform(120, this.Height * 0.5F);
				SizeString = e.Graphics.MeasureString("-99999", drawFont);
				strFormat = new StringFormat();
				strFormat.Alignment = StringAlignment.Far;

				// With m_nYMax 5000 the labels run every Height/10 pixels from 5000 down to -5000,
				// matching the scale that maps 1000 raw units to Height/10.
				for(nCount = m_nYMax / -1000; nCount <= m_nYMax / 1000; nCount ++)
				{
					float	sy;

					sy = (float)(this.Height / (m_nYMax * 0.002) * nCount);
					e.Graphics.DrawString( string.Format("{0, 5}", nCount * -1000), 
											drawFont, 
											Brushes.Black, 
											new RectangleF(-30, 
												SizeString.Height * -0.5F + sy, 
												SizeString.Width, 
												SizeString.Height), 
											strFormat);
				}
				// Fonts are swapped by disposing and recreating; the Dispose at the end frees the
				// current one.
				drawFont.Dispose();
				drawFont = new Font("small font", 10, FontStyle.Bold);
				// ラベル
				e.Graphics.DrawString(m_strLabel, drawFont, Brushes.Black, 
							new RectangleF(-120, -8, 100, 16));
				// Appears only after SetBatt stored an image; a later call with 0 keeps it and
				// shows 0.00V.
				if(	m_BattImage != null )
				{
					// バッテリー情報
					e.Graphics.DrawImage(m_BattImage,
										new Rectangle(-95, 12, 40, 16));
					drawFont.Dispose();
					drawFont = new Font("small font", 10);
					e.Graphics.DrawString( m_fBatt.ToString("F2") + "V", drawFont, Brushes.Black, 
										-90, 
										30 );
				}
				// 座標系設定
				e.Graphics.Transform = new Matrix( 1, 0, 0, -1, 0, 0 );
 				e.Graphics.TranslateTransform( 120, this.Height / 2, MatrixOrder.Append );
				e.Graphics.ScaleTransform( (this.Width - 170) / (float)m_nXMax, this.Height / (float)(m_nYMax * 2) );

				// 時計上秒線
				for(ofsX = 1000 - m_baseTime.Millisecond; ofsX < m_nXMax; ofsX += 1000)
				{
					// Second lines follow the wall clock: a base at .250 puts the first at 750 ms;
					// one at .000 starts at 1000.
					int nmaxline;

					nmaxline = m_nYMax;
					// 縦線を引く
					e.Graphics.DrawLine(System.Drawing.Pens.LightGray, 
								ofsX, nmaxline, 
								ofsX, - nmaxline);
				}
				// 画面保護
				mut.WaitOne();
				// 横線
				for( nStart = -m_nYMax; nStart < m_nYMax; nStart += 1000 )
				{
					// Steps of 1000 from -m_nYMax up to, but not including, m_nYMax.
					e.Graphics.DrawLine(System.Drawing.Pens.LightGray, 0, nStart, m_nXMax, nStart);
				}
				// 生成時刻
				e.Graphics.DrawLine(System.Drawing.Pens.Black, 0, 0, m_nXMax, 0);

				if(m_checkDspAccel)
				{
					// 加速度の波形
					if( (arrPoint = arrPointX) != null && arrPoint.Length > 1)
					{
						if( m_checkDspX )
							e.Graphics.DrawLines(m_PenX, arrPoint);
						if( m_checkDspY )
							e.Graphics.DrawLines(m_PenY, arrPointY);
						if( m_checkDspZ )
							e.Graphics.DrawLines(m_PenZ, arrPointZ);
					}
				}
				// ジャイロの描画
				DrawGyro(e.Graphics);

				// ＡＤの描画
				DrawAD(e.Graphics);
				// Released after DrawAD. The following axis line uses the pixel translation DrawAD
				// left, so it sits at the left plot edge, and ±20000 overshoots the control
				// height.
				mut.ReleaseMutex();
				// 縦線
				e.Graphics.DrawLine(Pens.Black, 0, 20000, 0, -20000);
				e.Graphics.ResetTransform();
				// DrawImage時のAlpha対応（アルファブレンド処理）
				e.Graphics.CompositingMode = CompositingMode.SourceOver;
				e.Graphics.TranslateTransform(120, this.Height * 0.5F);

				// 時刻
				if( m_baseTime != DateTime.MinValue)
				{
					// Label spacing is 1 s below 10000 ms of span, 5 s below 30000, otherwise 10
					// s.
					DateTime dt;
					DateTime dt2;

					// 時刻差
					if( m_nXMax < 30000 )
					{
						if( m_nXMax < 10000 )
							nSec = 1;
						else
							nSec = 5;
					}
					else
						nSec = 10;
					dt2 = m_baseTime;
					// Finds the next multiple of nSec seconds after the base: 12:34:07.250 with
					// nSec 5 becomes 12:34:10.000, the first label 2750 ms after the base.
					dt2 = dt2.AddSeconds(nSec - (m_baseTime.Second % nSec));
					dt = dt2.AddMilliseconds(-m_baseTime.Millisecond);
					dt2 = dt;
					// 時刻フォント
					drawFont.Dispose();
					drawFont = new Font("small font", 7);
					// ベースからカーソルまでの差分
					TimeSpan ts = dt - m_baseTime;
					TimeWidth = ts.Milliseconds + (ts.Seconds*1000);
					nTimeOfSec = 0;
					// ベースから秒おきに描画
					for(ofsX = TimeWidth; ofsX < m_nXMax; ofsX += (nSec*1000))
					{
						int	nMinute;
						int nSecond;
						string strStr;

						// Converts milliseconds to pixels with the scale-transform ratio, since
						// the text is drawn unscaled.
						align = (this.Width - 170) / (float)m_nXMax * ofsX;
						dt = dt2.AddSeconds(nTimeOfSec);
						nSecond = dt.Second;
						nMinute = dt.Minute;
						strStr = nMinute.ToString("00") + ":" + nSecond.ToString("00");
						SizeString = e.Graphics.MeasureString(strStr, drawFont);
						// Skips a label that would cross the left axis; the WhiteSmoke box matches
						// the background and hides grid lines behind the text.
						if(align - SizeString.Width/2 > 0)
						{
							e.Graphics.FillRectangle(System.Drawing.Brushes.WhiteSmoke, 
								align - (SizeString.Width / 2),
								this.Height * 0.5F - SizeString.Height * 1.3f,
								SizeString.Width,
								SizeString.Height);
							e.Graphics.DrawString(strStr,
								drawFont,
								System.Drawing.Brushes.Black,
								align - (SizeString.Width / 2),
								this.Height * 0.5F - SizeString.Height * 1.3f);
						}
						// Keeps each label's time in step with its position.
						nTimeOfSec += nSec;
					}
				}
				// strFormat exists only inside this branch.
				strFormat.Dispose();
			}
			drawFont.Dispose();
		}

		private void MyGraphControlAgeb_Click(object sender, System.EventArgs e)
		{
			// A click only forces a repaint.
			this.Invalidate();	
		}

		/// <summary>
		/// バッテリーの設定
		/// </summary>
		/// <param name="fBatt">バッテリー値（0なら設定なし）</param>
		/// <param name="BattImage">バッテリーの画像</param>
        public void SetBatt(float fBatt, System.Drawing.Image BattImage)
		{
			m_fBatt = fBatt;
			// The value is always stored, but the image only when the value is nonzero.
			if( fBatt != 0 )
				m_BattImage = BattImage;
		}

		/// <summary>
		/// ラベルの設定
		/// </summary>
		/// <param name="strLabel">ラベル</param>
		public void SetLabel(string strLabel)
		{
			// Drawn in bold at the left margin, mid-height, in a 100 by 16 pixel box.
			m_strLabel = strLabel;
		}
		
		/// <summary>
		/// 表示フラグ
		/// </summary>
		/// <param name="chkAcl">加速度の表示・非表示フラグ</param>
		/// <param name="chkX">　加速度Ｘ軸表示フラグ</param>
		/// <param name="chkY">  加速度Ｙ軸表示フラグ</param>
		/// <param name="chkZ">  加速度Ｚ軸表示フラグ</param>
		/// <param name="chkGyr">ジャイロの表示・非表示フラグ</param>
		/// <param name="chkGX"> ジャイロＸ軸表示フラグ</param>
		/// <param name="chkGY"> ジャイロＹ軸表示フラグ</param>
		/// <param name="chkGZ"> ジャイロＺ軸表示フラグ</param>
		/// <param name="chkAD"> ＡＤの表示・非表示フラグ</param>
		/// <param name="chkAD1">ＡＤ１表示フラグ</param>
		/// <param name="chkAD2">ＡＤ２表示フラグ</param>
		public void SetDspLine( bool chkAcl, bool chkX, bool chkY, bool chkZ, 
							    bool chkGyr, bool chkGX, bool chkGY, bool chkGZ, 
								bool chkAD, bool chkAD1, bool chkAD2 )
		{
			// Only stores the flags; they show at the next repaint.
			m_checkDspAccel = chkAcl;
			m_checkDspX = chkX;
			m_checkDspY = chkY;
			m_checkDspZ = chkZ;
			m_checkDspGyro = chkGyr;
			m_checkDspGyroX = chkGX;
			m_checkDspGyroY = chkGY;
			m_checkDspGyroZ = chkGZ;
			m_checkDspAD = chkAD;
			m_checkDspAD1 = chkAD1;
			m_checkDspAD2 = chkAD2;
		}

		/// <summary>
		/// With disposing true the designer container is released first, and finally makes sure the
		/// base still runs if that throws.
		/// </summary>
		protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
		{
			if(disposing)
			{
				try
				{
					DisposeComponents();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
				base.Dispose(false);
		}
	}
}
