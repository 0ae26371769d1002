/*
 * Edits the sampling fields of a settingData. setData stores the settings and loads m_Sampling
 * into four number boxes and a check box. OK writes the values back and closes with
 * DialogResult.OK, while Cancel closes without writing. During a measurement the inputs and OK are
 * disabled.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AccelViewer
{
	/// <summary>
	/// サンプリング設定。OKで m_Sampling に書き戻す（設定ファイルへの保存は Form1 が行う）
	/// </summary>
	public class DlgSampling : Form
	{
		private settingData m_settingData;
		
		private Panel panel_values;
		
		private Label label1;
		
		private Label label2;
		
		private Label label3;
		
		private Label label4;
		
		private NumericUpDown numericUpDown_samplingTime;
		
		private NumericUpDown numericUpDown_averageCount;
		
		private NumericUpDown numericUpDown_drawInterval;
		
		private NumericUpDown numericUpDown_startTimeMargin;
		
		private CheckBox checkBox_magCalCsvOut;
		
		private Button button_OK;
		
		private Button button_cancel;
		
		public DlgSampling()
		{
			this.InitializeComponent();
		}
		
		private void InitializeComponent()
		{
			this.panel_values = new Panel();
			this.label1 = new Label();
			this.label2 = new Label();
			this.label3 = new Label();
			this.label4 = new Label();
			this.numericUpDown_samplingTime = new NumericUpDown();
			this.numericUpDown_averageCount = new NumericUpDown();
			this.numericUpDown_drawInterval = new NumericUpDown();
			this.numericUpDown_startTimeMargin = new NumericUpDown();
			this.checkBox_magCalCsvOut = new CheckBox();
			this.button_OK = new Button();
			this.button_cancel = new Button();
			this.panel_values.SuspendLayout();
			base.SuspendLayout();
			this.label1.Location = new Point(8, 10);
			this.label1.Size = new Size(150, 20);
			this.label1.Text = "サンプリング時間 (ms)";
			this.label2.Location = new Point(8, 36);
			this.label2.Size = new Size(150, 20);
			this.label2.Text = "平均回数";
			this.label3.Location = new Point(8, 62);
			this.label3.Size = new Size(150, 20);
			this.label3.Text = "描画間隔 (ms)";
			this.label4.Location = new Point(8, 88);
			this.label4.Size = new Size(150, 20);
			this.label4.Text = "開始マージン (秒)";
			this.numericUpDown_samplingTime.Location = new Point(160, 8);
			this.numericUpDown_samplingTime.Maximum = 100000;
			this.numericUpDown_samplingTime.Size = new Size(80, 20);
			this.numericUpDown_averageCount.Location = new Point(160, 34);
			this.numericUpDown_averageCount.Maximum = 100000;
			this.numericUpDown_averageCount.Size = new Size(80, 20);
			this.numericUpDown_drawInterval.Location = new Point(160, 60);
			this.numericUpDown_drawInterval.Maximum = 100000;
			this.numericUpDown_drawInterval.Minimum = 1;
			this.numericUpDown_drawInterval.Size = new Size(80, 20);
			this.numericUpDown_startTimeMargin.Location = new Point(160, 86);
			this.numericUpDown_startTimeMargin.Maximum = 100000;
			this.numericUpDown_startTimeMargin.Size = new Size(80, 20);
			this.checkBox_magCalCsvOut.Location = new Point(8, 112);
			this.checkBox_magCalCsvOut.Size = new Size(232, 20);
			this.checkBox_magCalCsvOut.Text = "地磁気キャリブレーション値をCSV出力";
			this.panel_values.Controls.Add(this.label1);
			this.panel_values.Controls.Add(this.label2);
			this.panel_values.Controls.Add(this.label3);
			this.panel_values.Controls.Add(this.label4);
			this.panel_values.Controls.Add(this.numericUpDown_samplingTime);
			this.panel_values.Controls.Add(this.numericUpDown_averageCount);
			this.panel_values.Controls.Add(this.numericUpDown_drawInterval);
			this.panel_values.Controls.Add(this.numericUpDown_startTimeMargin);
			this.panel_values.Controls.Add(this.checkBox_magCalCsvOut);
			this.panel_values.Location = new Point(0, 0);
			this.panel_values.Size = new Size(250, 140);
			this.button_OK.Location = new Point(84, 146);
			this.button_OK.Size = new Size(75, 23);
			this.button_OK.Text = "OK";
			this.button_OK.Click += new EventHandler(button_OK_Click);
			this.button_cancel.DialogResult = DialogResult.Cancel;
			this.button_cancel.Location = new Point(165, 146);
			this.button_cancel.Size = new Size(75, 23);
			this.button_cancel.Text = "キャンセル";
			this.AcceptButton = this.button_OK;
			this.CancelButton = this.button_cancel;
			this.ClientSize = new Size(250, 178);
			this.Controls.Add(this.panel_values);
			this.Controls.Add(this.button_OK);
			this.Controls.Add(this.button_cancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DlgSampling";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "サンプリング設定";
			this.panel_values.ResumeLayout(false);
			base.ResumeLayout(false);
		}
		
		/// <summary>
		/// 現在値を表示する。計測中は表示のみで変更できない
		/// </summary>
		public void setData(ref settingData s)
		{
			// Stored values must fit the box ranges: 0..100000 in general and 1..100000 for the
			// draw interval. Otherwise the Value assignments throw ArgumentOutOfRangeException.
			this.m_settingData = s;
			this.numericUpDown_samplingTime.Value = s.m_Sampling.iSamplingTime;
			this.numericUpDown_averageCount.Value = s.m_Sampling.iAverageCount;
			this.numericUpDown_drawInterval.Value = s.m_Sampling.iDrawInterval;
			this.numericUpDown_startTimeMargin.Value = s.m_Sampling.iStartTimeMargin;
			this.checkBox_magCalCsvOut.Checked = s.m_Sampling.bMagCalCsvOut;
			this.panel_values.Enabled = this.button_OK.Enabled = !s.m_flgRunning;
		}
		
		private void button_OK_Click(object sender, EventArgs e)
		{
			// Writes into the m_settingData kept by setData, so setData must be called before the
			// dialog is shown. The integer casts drop any fraction of a box value.
			this.m_settingData.m_Sampling.iSamplingTime = (int)this.numericUpDown_samplingTime.Value;
			this.m_settingData.m_Sampling.iAverageCount = (int)this.numericUpDown_averageCount.Value;
			this.m_settingData.m_Sampling.iDrawInterval = (int)this.numericUpDown_drawInterval.Value;
			this.m_settingData.m_Sampling.iStartTimeMargin = (int)this.numericUpDown_startTimeMargin.Value;
			this.m_settingData.m_Sampling.bMagCalCsvOut = this.checkBox_magCalCsvOut.Checked;
			this.DialogResult = DialogResult.OK;
			base.Close();
		}
	}
}
