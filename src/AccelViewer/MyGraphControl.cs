/*
 * Plots one sensor's X, Y and Z values as three lines across a time window, with a value scale,
 * grid lines, once-a-second lines, minute:second labels, a name and a battery readout. SetData
 * turns received samples into points (milliseconds after the window start, raw value) under a
 * mutex, and OnPaint reads the same arrays under that mutex and maps them through a flipped,
 * scaled transform. The range, visible axes, colours, label and battery setters only store values,
 * which take effect at the next paint.
 */
namespace AccelViewer
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Runtime.InteropServices;
	using System.Threading;
	using System.Windows.Forms;

	public class MyGraphControl : UserControl
	{
		/// <summary>
		/// 表示データY座標最大値（mG）
		/// </summary>
		private int m_nYMax;

		/// <summary>
		/// 表示データX座標最大値
		/// </summary>
		private int m_nXMax;

		/// <summary>
		/// Battery voltage printed with two decimals and a "V" under the battery image.
		/// </summary>
		private float m_fBatt;

		/// <summary>
		/// Drawn only when not null; SetBatt leaves it unchanged when the voltage is 0.
		/// </summary>
		private Image m_BattImage;

		/// <summary>
		/// グラフ枠表示のためのラベル
		/// </summary>
		private string m_strLabel;

		/// <summary>
		/// 原点のタイムスタンプ
		/// </summary>
		private DateTime m_baseTime;

		/// <summary>
		/// Guards arrPointX/Y/Z so that SetData does not replace them while OnPaint is drawing
		/// them.
		/// </summary>
		private Mutex mut;

		/// <summary>
		/// Set by SetData: X is milliseconds after m_baseTime and Y is the sample value. The three
		/// arrays always have the same length.
		/// </summary>
		public Point[] arrPointX;

		public Point[] arrPointY;

		public Point[] arrPointZ;

		/// <summary>
		/// Set together by SetDspLine; OnPaint skips the line of any axis whose flag is false.
		/// </summary>
		public bool m_checkDspX;

		public bool m_checkDspY;

		public bool m_checkDspZ;

		/// <summary>
		/// グラフデブの幅
		/// </summary>
		public int m_iThickness;

		/// <summary>
		/// X用ペン
		/// </summary>
		public Pen m_PenX;

		/// <summary>
		/// Y用ペン
		/// </summary>
		public Pen m_PenY;

		/// <summary>
		/// Z用ペン
		/// </summary>
		public Pen m_PenZ;

		/// <summary>
		/// Designer のサポートに必要です。
		/// </summary>
		private Container components;

		public MyGraphControl()
		{
			// If any step below throws, the finally block disposes the base control before the
			// exception propagates.
			bool success = false;
			try
			{
				this.m_nYMax = 5000;
				this.m_nXMax = 1000;
				this.mut = new Mutex();
				this.m_iThickness = 1;
				this.m_PenX = new Pen(Color.Blue, this.m_iThickness);
				this.m_PenY = new Pen(Color.Red, this.m_iThickness);
				this.m_PenZ = new Pen(Color.Green, this.m_iThickness);
				// これは、Windows Forms デザイナで必要です。
				this.InitializeComponent();
				// Repaints the whole control on resize and buffers drawing, so the frequent
				// Invalidate calls from the draw timers do not flicker.
				SetStyle(ControlStyles.ResizeRedraw, true);
				SetStyle(ControlStyles.UserPaint, true);
				SetStyle(ControlStyles.AllPaintingInWmPaint, true);
				SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
				this.DoubleBuffered = true;
				success = true;
			}
			finally
			{
				if (!success)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		private void DisposeComponents()
		{
			if (this.components != null)
			{
				this.components.Dispose();
			}
		}

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();
			AutoScaleDimensions = new SizeF(6.0f, 12.0f);
			AutoScaleMode = AutoScaleMode.Font;
			BackColor = Color.WhiteSmoke;
			Name = "MyGraphControl";
			Click += new EventHandler(MyGraphControl_Click);
			ResumeLayout(false);
		}

		/// <summary>
		/// 取得した加速度データをセットする
		/// </summary>
		public int SetData(int iScaleX, System.DateTime dtBaseTime, ref dataReceiveSenbCmd data)
		{
			this.mut.WaitOne();
			int i;
			// Milliseconds since midnight for the base time, in the same unit as data.time. For
			// example, 12:00:01.250 gives 43201250.
			int baseMs = (((dtBaseTime.Hour * 60) + dtBaseTime.Minute) * 60 + dtBaseTime.Second) * 1000 + dtBaseTime.Millisecond;
			this.m_baseTime = dtBaseTime;
			this.m_nXMax = iScaleX;
			int count = data.time.Count;
			this.arrPointX = new Point[count];
			this.arrPointY = new Point[count];
			this.arrPointZ = new Point[count];
			try
			{
				// Walks from the newest sample back. The first sample older than the base gets X =
				// 0 so the line reaches the left edge, then the loop stops. Any earlier entries
				// keep their default (0,0).
				i = count - 1;
				while (i >= 0)
				{
					if (data.time[i] < baseMs)
					{
						arrPointX[i].X = 0;
						arrPointX[i].Y = data.X[i];
						arrPointY[i].X = 0;
						arrPointY[i].Y = data.Y[i];
						arrPointZ[i].X = 0;
						arrPointZ[i].Y = data.Z[i];

						break;
					}

					// Example: sample at 43202000 with base 43201250 gives X = 750.
					int offset = data.time[i] - baseMs;
					this.arrPointX[i].X = offset;
					this.arrPointX[i].Y = data.X[i];
					this.arrPointY[i].X = offset;
					this.arrPointY[i].Y = data.Y[i];
					this.arrPointZ[i].X = offset;
					this.arrPointZ[i].Y = data.Z[i];
					i = i - 1;
				}
			}
			catch (Exception ex)
			{
				Debug.WriteLine("描画処理エラー\n[" + ex.Message + "]\n");
			}
			this.mut.ReleaseMutex();
			// Returns the number of received samples, not the number inside the window.
			return count;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (!this.DesignMode)
			{
				Font small_font = new Font("small font", 6f);
				// Moves the origin 120 px right and to mid-height. The strip on the left holds the
				// labels and battery.
				e.Graphics.TranslateTransform(120f, this.Height * 0.5f);
				SizeF labelSize = e.Graphics.MeasureString("-99999", small_font);
				StringFormat format = new StringFormat();
				format.Alignment = StringAlignment.Far;
				// Integer division: m_nYMax 5000 gives rows -5..5 and labels 5000 down to -5000.
				// Row -5 sits 300 px above the centre when Height is 600.
				int row = this.m_nYMax / -1000;
				if (row <= (this.m_nYMax / 1000))
				{
					int labelValue = row * -1000;
					float labelY;
					do
					{
						// Label spacing is Height / (m_nYMax * 0.002) pixels per step, and each
						// step is labelled 1000 mG lower. For example, Height 600 and m_nYMax 5000
						// give 60 px per step.
						labelY = (float)((this.Height / (this.m_nYMax * 0.002)) * row);
						PointF labelPos = new PointF(-30f, labelSize.Height * -0.5f + labelY);
						RectangleF layoutRectangle = new RectangleF(labelPos, labelSize);
						e.Graphics.DrawString(string.Format("{0, 5}", labelValue), small_font, Brushes.Black, layoutRectangle, format);
						row++;
						labelValue -= 1000;
					}
					while (row <= (this.m_nYMax / 1000));
				}
				Font font2 = new Font("small font", 10f, FontStyle.Bold);
				RectangleF labelRect = new RectangleF(-120, -8, 100, 0x10);
				e.Graphics.DrawString(this.m_strLabel, font2, Brushes.Black, labelRect);
				if (this.m_BattImage != null)
				{
					Rectangle rect = new Rectangle(-95, 12, 40, 0x10);
					e.Graphics.DrawImage(this.m_BattImage, rect);
					Font font = new Font("small font", 10f);
					e.Graphics.DrawString(this.m_fBatt.ToString("F2") + "V", font, Brushes.Black, -90, 30);
					font.Dispose();
				}
				// Flips Y so positive values go up, moves the origin as above, then scales so
				// m_nXMax ms fill the width right of the strip and ±m_nYMax fill the height.
				Matrix matrix = new Matrix(1f, 0f, 0f, -1f, 0f, 0f);
				e.Graphics.Transform = matrix;
				e.Graphics.TranslateTransform(120f, this.Height / 2, MatrixOrder.Append);
				e.Graphics.ScaleTransform((this.Width - 120f) / this.m_nXMax, this.Height / (float)(this.m_nYMax * 2));
				int nYMax = this.m_nYMax;
				int bottom = -nYMax;
				int top = nYMax;
				// Horizontal grid every 1000 from -m_nYMax upward, stopping below +m_nYMax.
				int y = bottom;
				if (bottom < top)
				{
					do
					{
						e.Graphics.DrawLine(Pens.LightGray, 0, y, this.m_nXMax, y);
						y += 1000;
					}
					while (y < top);
				}
				e.Graphics.DrawLine(Pens.Black, 0, 0, this.m_nXMax, 0);
				// Vertical line where the clock's second changes. Example: base millisecond 250
				// puts the first line at 750 ms, then every 1000 ms.
				int secondX = 0x3e8 - this.m_baseTime.Millisecond;
				if (secondX < this.m_nXMax)
				{
					do
					{
						e.Graphics.DrawLine(Pens.LightGray, secondX, top, secondX, bottom);
						secondX += 0x3e8;
					}
					while (secondX < this.m_nXMax);
				}
				this.mut.WaitOne();
				Point[] arrPointX = this.arrPointX;
				// DrawLines needs at least two points. Only X is checked because SetData sizes all
				// three arrays alike.
				if ((arrPointX != null) && (arrPointX.Length > 1))
				{
					if (this.m_checkDspX)
					{
						e.Graphics.DrawLines(this.m_PenX, arrPointX);
					}
					if (this.m_checkDspY)
					{
						e.Graphics.DrawLines(this.m_PenY, this.arrPointY);
					}
					if (this.m_checkDspZ)
					{
						e.Graphics.DrawLines(this.m_PenZ, this.arrPointZ);
					}
				}
				this.mut.ReleaseMutex();
				e.Graphics.DrawLine(Pens.Black, 0, top, 0, bottom);
				e.Graphics.ResetTransform();
				e.Graphics.CompositingMode = CompositingMode.SourceOver;
				// Time labels are drawn in pixels again, with the origin at the left of the plot
				// and at mid-height.
				e.Graphics.TranslateTransform(120f, this.Height * 0.5f);
				// Skipped until SetData has set a base time.
				if (this.m_baseTime != DateTime.MinValue)
				{
					int interval;
					DateTime rounded;
					TimeSpan mSpan;
					int second;
					int minute;
					string text;
					// Label spacing follows the window width: 30000 ms or more gives 10 s, 10000
					// ms or more gives 5 s, otherwise 1 s.
					if (this.m_nXMax >= 0x7530)
					{
						interval = 10;
					}
					else if (this.m_nXMax >= 0x2710)
					{
						interval = 5;
					}
					else
					{
						interval = 1;
					}
					rounded = this.m_baseTime;
					// Moves to the next multiple of interval seconds and drops the milliseconds. For
					// example, 12:00:03.400 with a 5 s interval gives 12:00:05.000. A base time
					// already on a multiple moves a full interval ahead.
					rounded = rounded.AddSeconds(interval - (this.m_baseTime.Second % interval));
					DateTime firstLabel = rounded.AddMilliseconds(-this.m_baseTime.Millisecond);
					// Example: base 12:00:03.400 and 5 s interval give a first label at
					// 12:00:05.000, so mSpan is 1.6 s and labelMs is 1600.
					mSpan = firstLabel - this.m_baseTime;
					Font timeFont = new Font("small font", 7f);
					int secondsMs = mSpan.Seconds * 0x3e8;
					int labelMs = mSpan.Milliseconds + secondsMs;
					int secondsAfter = 0;
					if (labelMs < this.m_nXMax)
					{
						int intervalMs = interval * 0x3e8;
						do
						{
							float x = ((this.Width - 120f) / this.m_nXMax) * labelMs;
							DateTime time = firstLabel.AddSeconds(secondsAfter);
							second = time.Second;
							minute = time.Minute;
							text = minute.ToString("00") + ":" + second.ToString("00");
							SizeF textSize = e.Graphics.MeasureString(text, timeFont);
							// Labels whose left half would cross the value axis are skipped. The
							// filled rectangle clears the grid behind the text, placed just above
							// the bottom edge.
							if ((x - (textSize.Width * 0.5f)) > 0f)
							{
								e.Graphics.FillRectangle(Brushes.WhiteSmoke, x - (textSize.Width * 0.5f), (this.Height * 0.5f) - (textSize.Height * 1.3f), textSize.Width, textSize.Height);
								e.Graphics.DrawString(text, timeFont, Brushes.Black, x - (textSize.Width * 0.5f), (this.Height * 0.5f) - (textSize.Height * 1.3f));
							}
							labelMs = intervalMs + labelMs;
							secondsAfter = interval + secondsAfter;
						}
						while (labelMs < this.m_nXMax);
					}
					timeFont.Dispose();
				}
				small_font.Dispose();
				format.Dispose();
				font2.Dispose();
				matrix.Dispose();
			}
		}

		private void MyGraphControl_Click(object sender, EventArgs e)
		{
			this.Invalidate();
		}

		/// <summary>
		/// A 0 V reading updates the number but keeps the previous image.
		/// </summary>
		public void SetBatt(float fBatt, Image BattImage)
		{
			this.m_fBatt = fBatt;
			if (fBatt != 0f)
			{
				this.m_BattImage = BattImage;
			}
		}

		public void SetLabel(string strLabel)
		{
			this.m_strLabel = strLabel;
		}

		/// <summary>
		/// Stores the half range; the call always returns true.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool SetMaxMG(int nMaxMG)
		{
			this.m_nYMax = nMaxMG;
			return true;
		}

		public void SetDspLine([MarshalAs(UnmanagedType.U1)] bool chkX, [MarshalAs(UnmanagedType.U1)] bool chkY, [MarshalAs(UnmanagedType.U1)] bool chkZ)
		{
			this.m_checkDspX = chkX;
			this.m_checkDspY = chkY;
			this.m_checkDspZ = chkZ;
		}

		/// <summary>
		/// New pens use the default width of 1, so m_iThickness does not apply to them.
		/// </summary>
		public void SetColor(Color x, Color y, Color z)
		{
			this.m_PenX = new Pen(x);
			this.m_PenY = new Pen(y);
			this.m_PenZ = new Pen(z);
		}

		/// <summary>
		/// With disposing true, the base control is disposed even if disposing the components
		/// throws.
		/// </summary>
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (!disposing)
			{
				base.Dispose(false);
			}
			else
			{
				try
				{
					this.DisposeComponents();
				}
				finally
				{
					base.Dispose(true);
				}
			}
		}
	}
}
