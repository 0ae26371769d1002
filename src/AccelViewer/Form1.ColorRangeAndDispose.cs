/*
 * Part of the main form: copies the line colors chosen in the color picture boxes into the graph
 * set for the current command mode, maps the range list selection onto a sensor index in the
 * shared settings, asks each open port for its time, and deletes the settings file before closing.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace AccelViewer
{
	public partial class Form1 : Form
	{
		private void fncSetColor()
		{
			// Seven slots, one per port and graph; only the array matching m_iCmdMode is updated,
			// and a mode outside 2 to 6 changes no colors but still triggers the repaint.
			for (int i = 0; i < 7; i++)
			{
				switch (this.m_iCmdMode)
				{
				case 2:
					this.m_arrGraphAgb[i].SetColor(
						this.pictureBox_LineColorMaxX.BackColor,
						this.pictureBox_LineColorMaxY.BackColor,
						this.pictureBox_LineColorMaxZ.BackColor,
						this.pictureBox_LineColorMaxGyroX.BackColor,
						this.pictureBox_LineColorMaxGyroY.BackColor,
						this.pictureBox_LineColorMaxGyroZ.BackColor);
					break;
				case 3:
					this.m_arrGraph[i].SetColor(
						this.pictureBox_LineColorMaxX.BackColor,
						this.pictureBox_LineColorMaxY.BackColor,
						this.pictureBox_LineColorMaxZ.BackColor);
					break;
				case 4:
					this.m_arrGraphGyb[i].SetColor(
						this.pictureBox_LineColorMaxGyroX.BackColor,
						this.pictureBox_LineColorMaxGyroY.BackColor,
						this.pictureBox_LineColorMaxGyroZ.BackColor);
					break;
				case 5:
					this.m_arrGraphAgmb[i].SetColor(
						this.pictureBox_LineColorMaxX.BackColor,
						this.pictureBox_LineColorMaxY.BackColor,
						this.pictureBox_LineColorMaxZ.BackColor,
						this.pictureBox_LineColorMaxGyroX.BackColor,
						this.pictureBox_LineColorMaxGyroY.BackColor,
						this.pictureBox_LineColorMaxGyroZ.BackColor,
						this.pictureBox_LineColorMaxMagX.BackColor,
						this.pictureBox_LineColorMaxMagY.BackColor,
						this.pictureBox_LineColorMaxMagZ.BackColor);
					break;
				case 6:
					this.m_arrGraphMcb[i].SetColor(
						this.pictureBox_LineColorMaxMagX.BackColor,
						this.pictureBox_LineColorMaxMagY.BackColor,
						this.pictureBox_LineColorMaxMagZ.BackColor);
					break;
				}
			}
			// Passing true also invalidates child controls, so the graphs redraw with the new
			// colors.
			this.Invalidate(true);
		}
		
		private void listBox_MaxRange_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The mapping is reversed: selection 0 stores 3 and selection 3 stores 0; any other
			// index, including -1 when nothing is selected, stores -1.
			switch (this.listBox_MaxRange.SelectedIndex)
			{
			case 0:
				this.m_settingData.m_iGsensorNo = 3;
				break;
			case 1:
				this.m_settingData.m_iGsensorNo = 2;
				break;
			case 2:
				this.m_settingData.m_iGsensorNo = 1;
				break;
			case 3:
				this.m_settingData.m_iGsensorNo = 0;
				break;
			default:
				this.m_settingData.m_iGsensorNo = -1;
				break;
			}
		}
		
		private void button_getTime_Click(object sender, EventArgs e)
		{
			for (int i = 0; i < 7; i++)
			{
				if (this.m_arrPort[i].IsOpen)
				{
					Debug.WriteLine("sett issued for GetTime " + i.ToString());
					// Closed ports are skipped; index i ties each port to its own command sender.
					this.m_arrSenbCmd[i].GetTime(false);
				}
			}
		}
		
		private void 設定ファイルを削除後終了ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (DialogResult.OK == MessageBox.Show("本当に設定ファイルを削除しても良いですか？", "処理確認", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
			{
				// On failure the error box is shown and the form stays open.
				if (!this.m_settingData.DeleteSettingDataFile())
				{
					MessageBox.Show("設定ファイルの削除に失敗しました。", "処理失敗", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				else
				{
					// Set before Close so the closing code can skip writing the configuration that
					// was just deleted.
					this.m_bSkipConfigWriteWhileClose = true;
					this.Close();
				}
			}
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
