using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Axel;

namespace AccelViewer
{
	public partial class Form1 : Form
	{
		// 描画タイマー（ＡＧＥＢ）
		private void timer_drawAgebTiming_Tick(object sender, EventArgs e)
		{
			fncDrawUsePort(1);
		}
		// 描画タイマー（ＡＧＢ）
		private void timer_drawAgbTiming_Tick(object sender, EventArgs e)
		{
			fncDrawUsePort(2);
		}
		// 描画タイマー（ＳＥＮＢ）
		private void timer_drawTiming_Tick(object sender, EventArgs e)
		{
			fncDrawUsePort(3);
		}
		// 描画タイマー（ＧＹＢ）
		private void timer_drawGybTiming_Tick(object sender, EventArgs e)
		{
			fncDrawUsePort(4);
		}
		// 描画タイマー（センサー生値）
		private void timer_drawAgmbTiming_Tick(object sender, EventArgs e)
		{
			fncDrawUsePort(5);
		}
		// 描画タイマー（地磁気補正センサー）
		private void timer_drawMcbTiming_Tick(object sender, EventArgs e)
		{
			fncDrawUsePort(6);
		}

		/// <summary>
		/// Trigger mode uses port 0 only, in the mode chosen at Run (1 to 4).
		/// </summary>
		private void timer_drawTrgTiming_Tick(object sender, EventArgs e)
		{
			fncDrawPort(0, m_iCmdMode);
		}

		/// <summary>
		/// Replays the recording read from port m_iPort at its own pace: the replay clock m_tsMem
		/// starts at the first sample (fncDrawBaseTime) and moves on by one timer interval a tick.
		/// </summary>
		private void timer_memoryDrawTiming_Tick(object sender, EventArgs e)
		{
			fncDrawPort(m_iPort, m_iCmdMode);
			if (!m_flgMemDspStart)
			{
				m_tsMem = m_tsMem.Add(TimeSpan.FromMilliseconds(timer_memoryDrawTiming.Interval));
			}
		}

		private void fncDrawUsePort(int iMode)
		{
			for (int i = 0; i < 7; i++)
			{
				if (m_settingData.m_arrPortBattDat[i].bUsePort)
				{
					fncDrawPort(i, iMode);
				}
			}
		}

		private void fncDrawPort(int i, int iMode)
		{
			// 表示幅（秒→ms）
			int iWidth = Convert.ToInt32(numericUpDown_WidthTime.Value) * 1000;
			switch (iMode)
			{
				case 1: fncDrawAgeb(i, iWidth); break;
				case 2: fncDrawAgb(i, iWidth); break;
				case 3: fncDrawSenb(i, iWidth); break;
				case 4: fncDrawGyb(i, iWidth); break;
				case 5: fncDrawAgmb(i, iWidth); break;
				case 6: fncDrawMcb(i, iWidth); break;
			}
		}

		/// <summary>
		/// Start of the shown window. Live and trigger: now minus the width, since the records carry
		/// the sensor's time of day in ms. Memory replay: the replay clock m_tsMem minus the width;
		/// the clock is set to the first sample's time once the first samples are there.
		/// </summary>
		private DateTime fncDrawBaseTime(int iWidth, int iCount, long lFirstTime)
		{
			if (!m_flgMemDisp)
			{
				return DateTime.Now.AddMilliseconds(-iWidth);
			}
			if (m_flgMemDspStart && iCount > 0)
			{
				m_tsMem = TimeSpan.FromMilliseconds(lFirstTime);
				m_flgMemDspStart = false;
			}
			return DateTime.Today.Add(m_tsMem).AddMilliseconds(-iWidth);
		}

		// Each helper below hands the port's samples to its graph, then drops the samples older
		// than the window (the leading ones whose time is before the base) under the data lock,
		// and shows the latest battery voltage.
		private void fncDrawAgeb(int i, int iWidth)
		{
			m_arrAgebCmd[i].getRspBinDat(ref m_lstAgebCmdRcvDat[i]);
			dataReceiveAgebCmd data = m_lstAgebCmdRcvDat[i];
			Monitor.Enter(data);
			DateTime dtBase = fncDrawBaseTime(iWidth, data.time.Count, data.time.FirstOrDefault());
			int iBase = (int)dtBase.TimeOfDay.TotalMilliseconds;
			m_arrGraphAgeb[i].SetData(iWidth, dtBase, ref m_lstAgebCmdRcvDat[i]);
			m_arrAgebCmd[i].delLstRspBinDat(data.time.TakeWhile(t => t < iBase).Count());
			Monitor.Exit(data);
			float battDat = m_arrAgebCmd[i].getBattDat();
			m_arrGraphAgeb[i].SetBatt(battDat, GetBattImage(battDat));
			m_arrGraphAgeb[i].Invalidate();
		}

		private void fncDrawAgb(int i, int iWidth)
		{
			m_arrAgbCmd[i].getRspBinDat(ref m_lstAgbCmdRcvDat[i]);
			dataReceiveAgbCmd data = m_lstAgbCmdRcvDat[i];
			Monitor.Enter(data);
			DateTime dtBase = fncDrawBaseTime(iWidth, data.time.Count, data.time.FirstOrDefault());
			int iBase = (int)dtBase.TimeOfDay.TotalMilliseconds;
			m_arrGraphAgb[i].SetMemDspMode(m_flgMemDisp);
			m_arrGraphAgb[i].SetData(iWidth, dtBase, ref m_lstAgbCmdRcvDat[i]);
			m_arrAgbCmd[i].delLstRspBinDat(data.time.TakeWhile(t => t < iBase).Count());
			Monitor.Exit(data);
			float battDat = m_arrAgbCmd[i].getBattDat();
			m_arrGraphAgb[i].SetBatt(battDat, GetBattImage(battDat));
			m_arrGraphAgb[i].Invalidate();
		}

		private void fncDrawSenb(int i, int iWidth)
		{
			m_arrSenbCmd[i].getRspBinDat(ref m_lstSenbCmdRcvDat[i]);
			dataReceiveSenbCmd data = m_lstSenbCmdRcvDat[i];
			Monitor.Enter(data);
			DateTime dtBase = fncDrawBaseTime(iWidth, data.time.Count, data.time.FirstOrDefault());
			int iBase = (int)dtBase.TimeOfDay.TotalMilliseconds;
			m_arrGraph[i].SetData(iWidth, dtBase, ref m_lstSenbCmdRcvDat[i]);
			m_arrSenbCmd[i].delLstRspBinDat(data.time.TakeWhile(t => t < iBase).Count());
			Monitor.Exit(data);
			float battDat = m_arrSenbCmd[i].getBattDat();
			m_arrGraph[i].SetBatt(battDat, GetBattImage(battDat));
			m_arrGraph[i].Invalidate();
		}

		private void fncDrawGyb(int i, int iWidth)
		{
			m_arrGybCmd[i].getRspBinDat(ref m_lstGybCmdRcvDat[i]);
			dataReceiveGybCmd data = m_lstGybCmdRcvDat[i];
			Monitor.Enter(data);
			DateTime dtBase = fncDrawBaseTime(iWidth, data.time.Count, data.time.FirstOrDefault());
			int iBase = (int)dtBase.TimeOfDay.TotalMilliseconds;
			m_arrGraphGyb[i].SetData(iWidth, dtBase, ref m_lstGybCmdRcvDat[i]);
			m_arrGybCmd[i].delLstRspBinDat(data.time.TakeWhile(t => t < iBase).Count());
			Monitor.Exit(data);
			float battDat = m_arrGybCmd[i].getBattDat();
			m_arrGraphGyb[i].SetBatt(battDat, GetBattImage(battDat));
			m_arrGraphGyb[i].Invalidate();
		}

		private void fncDrawAgmb(int i, int iWidth)
		{
			m_arrAgmbCmd[i].getRspBinDat(ref m_lstAgmbCmdRcvDat[i]);
			dataReceiveAgmbCmd data = m_lstAgmbCmdRcvDat[i];
			Monitor.Enter(data);
			DateTime dtBase = fncDrawBaseTime(iWidth, data.time.Count, data.time.FirstOrDefault());
			int iBase = (int)dtBase.TimeOfDay.TotalMilliseconds;
			m_arrGraphAgmb[i].SetMemDspMode(m_flgMemDisp);
			m_arrGraphAgmb[i].SetData(iWidth, dtBase, ref m_lstAgmbCmdRcvDat[i]);
			m_arrAgmbCmd[i].delLstRspBinDat(data.time.TakeWhile(t => t < iBase).Count());
			Monitor.Exit(data);
			float battDat = m_arrAgmbCmd[i].getBattDat();
			m_arrGraphAgmb[i].SetBatt(battDat, GetBattImage(battDat));
			m_arrGraphAgmb[i].Invalidate();
		}

		private void fncDrawMcb(int i, int iWidth)
		{
			m_arrMcbCmd[i].getRspBinDat(ref m_lstMcbCmdRcvDat[i]);
			dataReceiveMcbCmd data = m_lstMcbCmdRcvDat[i];
			Monitor.Enter(data);
			DateTime dtBase = fncDrawBaseTime(iWidth, data.time.Count, data.time.FirstOrDefault());
			int iBase = (int)dtBase.TimeOfDay.TotalMilliseconds;
			m_arrGraphMcb[i].SetData(iWidth, dtBase, ref m_lstMcbCmdRcvDat[i]);
			m_arrMcbCmd[i].delLstRspBinDat(data.time.TakeWhile(t => t < iBase).Count());
			Monitor.Exit(data);
			float battDat = m_arrMcbCmd[i].getBattDat();
			m_arrGraphMcb[i].SetBatt(battDat, GetBattImage(battDat));
			m_arrGraphMcb[i].Invalidate();
		}
	}
}
