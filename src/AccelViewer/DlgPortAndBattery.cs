/*
 * Edits the port, CSV, battery, memory-mode and trigger values of a settingData in a fixed dialog.
 * InitializeComponent builds seven port rows and eight trigger threshold boxes. The caller must
 * call setData before the dialog is used: it stores the settings in m_settingData and copies them
 * into the controls. Clicking OK reads every control back into the stored settings, keeps fields
 * that have no control, and closes with DialogResult.OK. Cancel closes and leaves the settings
 * alone.
 */
using System;
using System.Drawing;
using System.IO.Ports;
using System.Windows.Forms;

namespace AccelViewer
{
	/// <summary>
	/// ポート・バッテリ設定。OKで settingData に書き戻す（設定ファイルへの保存とポートの開き直しは Form1 が行う）
	/// </summary>
	public class DlgPortAndBattery : Form
	{
		/// <summary>
		/// Set by setData and written by button_OK_Click, so setData must run before OK can be
		/// clicked.
		/// </summary>
		private settingData m_settingData;
		
		private Panel panel_values;
		
		private Label label_portNo;
		
		private Label label_portLabel;
		
		private Label label_csvFileName;
		
		private Label label_overWrite;
		
		/// <summary>
		/// These arrays hold one row per port, index 0..6. In both setData and button_OK_Click,
		/// index i maps to m_arrPortBattDat[i].
		/// </summary>
		private CheckBox[] checkBox_usePort;
		
		private ComboBox[] comboBox_portNo;
		
		private TextBox[] textBox_portLabel;
		
		private TextBox[] textBox_csvFileName;
		
		private CheckBox[] checkBox_overWrite;
		
		private Label label_folder;
		
		private TextBox textBox_folder;
		
		private CheckBox checkBox_writeTimeFormat;
		
		private Label label_battery;
		
		private NumericUpDown numericUpDown_batteryHigh;
		
		private NumericUpDown numericUpDown_batteryMid;
		
		private NumericUpDown numericUpDown_batteryLow;
		
		private CheckBox checkBox_batteryCheck;
		
		private CheckBox checkBox_memModeUse;
		
		private CheckBox checkBox_memMode;
		
		private CheckBox checkBox_memAndBtSend;
		
		private GroupBox groupBox_trg;
		
		private CheckBox checkBox_trgMode;
		
		private Label label_trgTime;
		
		/// <summary>
		/// The hour box is capped at 23 and the minute and second boxes at 59. A stored trigger
		/// time outside these ranges makes the Value assignments in setData throw.
		/// </summary>
		private NumericUpDown numericUpDown_trgTimeHH;
		
		private NumericUpDown numericUpDown_trgTimeMM;
		
		private NumericUpDown numericUpDown_trgTimeSS;
		
		/// <summary>
		/// Index 0..7 follows arrTrgName (X, Y, Z, GX, GY, GZ, AD1, AD2) and matches the m_strTrg
		/// fields in that same order.
		/// </summary>
		private Label[] label_trg;
		
		private TextBox[] textBox_trg;
		
		private Label label_trgBDaddress;
		
		private TextBox textBox_trgBDaddress;
		
		private Label label_trgSndPort;
		
		private ComboBox comboBox_trgSndPort;
		
		private Label label_trgRcvPort;
		
		private ComboBox comboBox_trgRcvPort;
		
		private Label label_trgLabel;
		
		private TextBox textBox_trgLabel;
		
		private Label label_trgCsvFileName;
		
		private TextBox textBox_trgCsvFileName;
		
		private CheckBox checkBox_trgOverWrite;
		
		private Button button_OK;
		
		private Button button_cancel;
		
		public DlgPortAndBattery()
		{
			this.InitializeComponent();
		}
		
		/// <summary>
		/// Port rows sit at y = 26 + i * 24, so the last row (i = 6) is at 170, above the folder
		/// row at 200. Trigger threshold boxes step by 68 pixels, so the last one starts at 38 + 7
		/// * 68 = 514, inside the 576-wide group.
		/// </summary>
		private void InitializeComponent()
		{
			string[] arrTrgName = new string[] { "X", "Y", "Z", "GX", "GY", "GZ", "AD1", "AD2" };
			this.panel_values = new Panel();
			this.label_portNo = new Label();
			this.label_portLabel = new Label();
			this.label_csvFileName = new Label();
			this.label_overWrite = new Label();
			this.checkBox_usePort = new CheckBox[7];
			this.comboBox_portNo = new ComboBox[7];
			this.textBox_portLabel = new TextBox[7];
			this.textBox_csvFileName = new TextBox[7];
			this.checkBox_overWrite = new CheckBox[7];
			this.label_folder = new Label();
			this.textBox_folder = new TextBox();
			this.checkBox_writeTimeFormat = new CheckBox();
			this.label_battery = new Label();
			this.numericUpDown_batteryHigh = new NumericUpDown();
			this.numericUpDown_batteryMid = new NumericUpDown();
			this.numericUpDown_batteryLow = new NumericUpDown();
			this.checkBox_batteryCheck = new CheckBox();
			this.checkBox_memModeUse = new CheckBox();
			this.checkBox_memMode = new CheckBox();
			this.checkBox_memAndBtSend = new CheckBox();
			this.groupBox_trg = new GroupBox();
			this.checkBox_trgMode = new CheckBox();
			this.label_trgTime = new Label();
			this.numericUpDown_trgTimeHH = new NumericUpDown();
			this.numericUpDown_trgTimeMM = new NumericUpDown();
			this.numericUpDown_trgTimeSS = new NumericUpDown();
			this.label_trg = new Label[8];
			this.textBox_trg = new TextBox[8];
			this.label_trgBDaddress = new Label();
			this.textBox_trgBDaddress = new TextBox();
			this.label_trgSndPort = new Label();
			this.comboBox_trgSndPort = new ComboBox();
			this.label_trgRcvPort = new Label();
			this.comboBox_trgRcvPort = new ComboBox();
			this.label_trgLabel = new Label();
			this.textBox_trgLabel = new TextBox();
			this.label_trgCsvFileName = new Label();
			this.textBox_trgCsvFileName = new TextBox();
			this.checkBox_trgOverWrite = new CheckBox();
			this.button_OK = new Button();
			this.button_cancel = new Button();
			this.panel_values.SuspendLayout();
			this.groupBox_trg.SuspendLayout();
			base.SuspendLayout();
			this.label_portNo.Location = new Point(80, 8);
			this.label_portNo.Size = new Size(100, 16);
			this.label_portNo.Text = "COMポート";
			this.label_portLabel.Location = new Point(186, 8);
			this.label_portLabel.Size = new Size(120, 16);
			this.label_portLabel.Text = "ラベル";
			this.label_csvFileName.Location = new Point(312, 8);
			this.label_csvFileName.Size = new Size(160, 16);
			this.label_csvFileName.Text = "CSVファイル名";
			this.label_overWrite.Location = new Point(478, 8);
			this.label_overWrite.Size = new Size(60, 16);
			this.label_overWrite.Text = "上書き";
			this.panel_values.Controls.Add(this.label_portNo);
			this.panel_values.Controls.Add(this.label_portLabel);
			this.panel_values.Controls.Add(this.label_csvFileName);
			this.panel_values.Controls.Add(this.label_overWrite);
			// ポート1～7の行
			for (int i = 0; i < 7; i++)
			{
				int y = 26 + i * 24;
				this.checkBox_usePort[i] = new CheckBox();
				this.checkBox_usePort[i].Location = new Point(8, y);
				this.checkBox_usePort[i].Size = new Size(70, 20);
				this.checkBox_usePort[i].Text = "ポート" + (i + 1).ToString();
				this.comboBox_portNo[i] = new ComboBox();
				this.comboBox_portNo[i].Location = new Point(80, y);
				this.comboBox_portNo[i].Size = new Size(100, 20);
				this.textBox_portLabel[i] = new TextBox();
				this.textBox_portLabel[i].Location = new Point(186, y);
				this.textBox_portLabel[i].Size = new Size(120, 20);
				this.textBox_csvFileName[i] = new TextBox();
				this.textBox_csvFileName[i].Location = new Point(312, y);
				this.textBox_csvFileName[i].Size = new Size(160, 20);
				this.checkBox_overWrite[i] = new CheckBox();
				this.checkBox_overWrite[i].Location = new Point(490, y);
				this.checkBox_overWrite[i].Size = new Size(20, 20);
				this.panel_values.Controls.Add(this.checkBox_usePort[i]);
				this.panel_values.Controls.Add(this.comboBox_portNo[i]);
				this.panel_values.Controls.Add(this.textBox_portLabel[i]);
				this.panel_values.Controls.Add(this.textBox_csvFileName[i]);
				this.panel_values.Controls.Add(this.checkBox_overWrite[i]);
			}
			this.label_folder.Location = new Point(8, 200);
			this.label_folder.Size = new Size(90, 16);
			this.label_folder.Text = "CSVフォルダ";
			this.textBox_folder.Location = new Point(100, 198);
			this.textBox_folder.Size = new Size(260, 20);
			this.checkBox_writeTimeFormat.Location = new Point(370, 198);
			this.checkBox_writeTimeFormat.Size = new Size(200, 20);
			this.checkBox_writeTimeFormat.Text = "CSVの時刻を絶対時刻で出力";
			this.label_battery.Location = new Point(8, 226);
			this.label_battery.Size = new Size(190, 16);
			this.label_battery.Text = "バッテリ電圧(V) 高/中/低";
			this.numericUpDown_batteryHigh.DecimalPlaces = 2;
			this.numericUpDown_batteryHigh.Increment = 0.05m;
			this.numericUpDown_batteryHigh.Location = new Point(200, 224);
			this.numericUpDown_batteryHigh.Size = new Size(60, 20);
			this.numericUpDown_batteryMid.DecimalPlaces = 2;
			this.numericUpDown_batteryMid.Increment = 0.05m;
			this.numericUpDown_batteryMid.Location = new Point(266, 224);
			this.numericUpDown_batteryMid.Size = new Size(60, 20);
			this.numericUpDown_batteryLow.DecimalPlaces = 2;
			this.numericUpDown_batteryLow.Increment = 0.05m;
			this.numericUpDown_batteryLow.Location = new Point(332, 224);
			this.numericUpDown_batteryLow.Size = new Size(60, 20);
			this.checkBox_batteryCheck.Location = new Point(404, 224);
			this.checkBox_batteryCheck.Size = new Size(160, 20);
			this.checkBox_batteryCheck.Text = "バッテリチェックする";
			this.checkBox_memModeUse.Location = new Point(8, 250);
			this.checkBox_memModeUse.Size = new Size(180, 20);
			this.checkBox_memModeUse.Text = "メモリモードを設定する";
			this.checkBox_memMode.Location = new Point(200, 250);
			this.checkBox_memMode.Size = new Size(160, 20);
			this.checkBox_memMode.Text = "メモリ記録する";
			this.checkBox_memAndBtSend.Location = new Point(370, 250);
			this.checkBox_memAndBtSend.Size = new Size(200, 20);
			this.checkBox_memAndBtSend.Text = "記録中も送信する";
			this.checkBox_trgMode.Location = new Point(8, 18);
			this.checkBox_trgMode.Size = new Size(150, 20);
			this.checkBox_trgMode.Text = "トリガモード";
			this.label_trgTime.Location = new Point(192, 20);
			this.label_trgTime.Size = new Size(150, 16);
			this.label_trgTime.Text = "開始 (HH:MM:SS 後)";
			this.numericUpDown_trgTimeHH.Location = new Point(344, 18);
			this.numericUpDown_trgTimeHH.Maximum = 23;
			this.numericUpDown_trgTimeHH.Size = new Size(44, 20);
			this.numericUpDown_trgTimeMM.Location = new Point(394, 18);
			this.numericUpDown_trgTimeMM.Maximum = 59;
			this.numericUpDown_trgTimeMM.Size = new Size(44, 20);
			this.numericUpDown_trgTimeSS.Location = new Point(444, 18);
			this.numericUpDown_trgTimeSS.Maximum = 59;
			this.numericUpDown_trgTimeSS.Size = new Size(44, 20);
			this.groupBox_trg.Controls.Add(this.checkBox_trgMode);
			this.groupBox_trg.Controls.Add(this.label_trgTime);
			this.groupBox_trg.Controls.Add(this.numericUpDown_trgTimeHH);
			this.groupBox_trg.Controls.Add(this.numericUpDown_trgTimeMM);
			this.groupBox_trg.Controls.Add(this.numericUpDown_trgTimeSS);
			// 閾値 X Y Z GX GY GZ AD1 AD2
			for (int i = 0; i < 8; i++)
			{
				this.label_trg[i] = new Label();
				this.label_trg[i].Location = new Point(8 + i * 68, 46);
				this.label_trg[i].Size = new Size(30, 16);
				this.label_trg[i].Text = arrTrgName[i];
				this.textBox_trg[i] = new TextBox();
				this.textBox_trg[i].Location = new Point(38 + i * 68, 44);
				this.textBox_trg[i].Size = new Size(34, 20);
				this.groupBox_trg.Controls.Add(this.label_trg[i]);
				this.groupBox_trg.Controls.Add(this.textBox_trg[i]);
			}
			this.label_trgBDaddress.Location = new Point(8, 72);
			this.label_trgBDaddress.Size = new Size(80, 16);
			this.label_trgBDaddress.Text = "BDアドレス";
			this.textBox_trgBDaddress.Location = new Point(90, 70);
			this.textBox_trgBDaddress.Size = new Size(120, 20);
			this.label_trgSndPort.Location = new Point(220, 72);
			this.label_trgSndPort.Size = new Size(70, 16);
			this.label_trgSndPort.Text = "送信ポート";
			this.comboBox_trgSndPort.Location = new Point(290, 70);
			this.comboBox_trgSndPort.Size = new Size(100, 20);
			this.label_trgRcvPort.Location = new Point(398, 72);
			this.label_trgRcvPort.Size = new Size(70, 16);
			this.label_trgRcvPort.Text = "受信ポート";
			this.comboBox_trgRcvPort.Location = new Point(468, 70);
			this.comboBox_trgRcvPort.Size = new Size(100, 20);
			this.label_trgLabel.Location = new Point(8, 98);
			this.label_trgLabel.Size = new Size(80, 16);
			this.label_trgLabel.Text = "ラベル";
			this.textBox_trgLabel.Location = new Point(90, 96);
			this.textBox_trgLabel.Size = new Size(120, 20);
			this.label_trgCsvFileName.Location = new Point(220, 98);
			this.label_trgCsvFileName.Size = new Size(90, 16);
			this.label_trgCsvFileName.Text = "CSVファイル名";
			this.textBox_trgCsvFileName.Location = new Point(310, 96);
			this.textBox_trgCsvFileName.Size = new Size(150, 20);
			this.checkBox_trgOverWrite.Location = new Point(468, 96);
			this.checkBox_trgOverWrite.Size = new Size(100, 20);
			this.checkBox_trgOverWrite.Text = "CSV上書き";
			this.groupBox_trg.Controls.Add(this.label_trgBDaddress);
			this.groupBox_trg.Controls.Add(this.textBox_trgBDaddress);
			this.groupBox_trg.Controls.Add(this.label_trgSndPort);
			this.groupBox_trg.Controls.Add(this.comboBox_trgSndPort);
			this.groupBox_trg.Controls.Add(this.label_trgRcvPort);
			this.groupBox_trg.Controls.Add(this.comboBox_trgRcvPort);
			this.groupBox_trg.Controls.Add(this.label_trgLabel);
			this.groupBox_trg.Controls.Add(this.textBox_trgLabel);
			this.groupBox_trg.Controls.Add(this.label_trgCsvFileName);
			this.groupBox_trg.Controls.Add(this.textBox_trgCsvFileName);
			this.groupBox_trg.Controls.Add(this.checkBox_trgOverWrite);
			this.groupBox_trg.Location = new Point(4, 276);
			this.groupBox_trg.Size = new Size(576, 124);
			this.groupBox_trg.Text = "トリガ";
			this.panel_values.Controls.Add(this.label_folder);
			this.panel_values.Controls.Add(this.textBox_folder);
			this.panel_values.Controls.Add(this.checkBox_writeTimeFormat);
			this.panel_values.Controls.Add(this.label_battery);
			this.panel_values.Controls.Add(this.numericUpDown_batteryHigh);
			this.panel_values.Controls.Add(this.numericUpDown_batteryMid);
			this.panel_values.Controls.Add(this.numericUpDown_batteryLow);
			this.panel_values.Controls.Add(this.checkBox_batteryCheck);
			this.panel_values.Controls.Add(this.checkBox_memModeUse);
			this.panel_values.Controls.Add(this.checkBox_memMode);
			this.panel_values.Controls.Add(this.checkBox_memAndBtSend);
			this.panel_values.Controls.Add(this.groupBox_trg);
			this.panel_values.Location = new Point(0, 0);
			this.panel_values.Size = new Size(584, 404);
			this.button_OK.Location = new Point(424, 410);
			this.button_OK.Size = new Size(75, 23);
			this.button_OK.Text = "OK";
			this.button_OK.Click += new EventHandler(button_OK_Click);
			this.button_cancel.DialogResult = DialogResult.Cancel;
			this.button_cancel.Location = new Point(505, 410);
			this.button_cancel.Size = new Size(75, 23);
			this.button_cancel.Text = "キャンセル";
			this.AcceptButton = this.button_OK;
			this.CancelButton = this.button_cancel;
			this.ClientSize = new Size(584, 442);
			this.Controls.Add(this.panel_values);
			this.Controls.Add(this.button_OK);
			this.Controls.Add(this.button_cancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DlgPortAndBattery";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "ポート・バッテリ設定";
			this.groupBox_trg.ResumeLayout(false);
			this.panel_values.ResumeLayout(false);
			base.ResumeLayout(false);
		}
		
		/// <summary>
		/// 現在値を表示する。計測中は表示のみで変更できない
		/// </summary>
		public void setData(ref settingData s)
		{
			// Every port combo lists the ports present right now. Its Text is set to the stored
			// name, so a saved port that is absent still shows, because the default combo style
			// accepts free text.
			string[] arrPortName = SerialPort.GetPortNames();
			this.m_settingData = s;
			for (int i = 0; i < 7; i++)
			{
				this.checkBox_usePort[i].Checked = s.m_arrPortBattDat[i].bUsePort;
				this.comboBox_portNo[i].Items.AddRange(arrPortName);
				this.comboBox_portNo[i].Text = s.m_arrPortBattDat[i].strPortNo;
				this.textBox_portLabel[i].Text = s.m_arrPortBattDat[i].strPortLabel;
				this.textBox_csvFileName[i].Text = s.m_arrPortBattDat[i].strCsvFileName;
				this.checkBox_overWrite[i].Checked = s.m_arrPortBattDat[i].bOverWrite;
			}
			this.textBox_folder.Text = s.m_strFolderName;
			this.checkBox_writeTimeFormat.Checked = s.m_bWriteTimeFormat;
			// The battery strings are parsed with the current culture. A non-numeric string throws
			// FormatException, and a value outside the default 0..100 range of NumericUpDown
			// throws ArgumentOutOfRangeException.
			this.numericUpDown_batteryHigh.Value = Convert.ToDecimal(s.m_strBatteryHigh);
			this.numericUpDown_batteryMid.Value = Convert.ToDecimal(s.m_strBatteryMid);
			this.numericUpDown_batteryLow.Value = Convert.ToDecimal(s.m_strBatteryLow);
			this.checkBox_batteryCheck.Checked = s.m_bBatteryCheck;
			this.checkBox_memModeUse.Checked = s.m_flgMemModeUse;
			this.checkBox_memMode.Checked = s.m_flgMemMode;
			this.checkBox_memAndBtSend.Checked = s.m_flgMemAndBtSend;
			this.checkBox_trgMode.Checked = s.m_flgTrgMode;
			this.numericUpDown_trgTimeHH.Value = s.m_iTrgTimeHH;
			this.numericUpDown_trgTimeMM.Value = s.m_iTrgTimeMM;
			this.numericUpDown_trgTimeSS.Value = s.m_iTrgTimeSS;
			this.textBox_trg[0].Text = s.m_strTrgX;
			this.textBox_trg[1].Text = s.m_strTrgY;
			this.textBox_trg[2].Text = s.m_strTrgZ;
			this.textBox_trg[3].Text = s.m_strTrgGX;
			this.textBox_trg[4].Text = s.m_strTrgGY;
			this.textBox_trg[5].Text = s.m_strTrgGZ;
			this.textBox_trg[6].Text = s.m_strTrgAD1;
			this.textBox_trg[7].Text = s.m_strTrgAD2;
			this.textBox_trgBDaddress.Text = s.m_strTrgBDaddress;
			this.comboBox_trgSndPort.Items.AddRange(arrPortName);
			this.comboBox_trgSndPort.Text = s.m_strTrgCmdSndPort;
			this.comboBox_trgRcvPort.Items.AddRange(arrPortName);
			this.comboBox_trgRcvPort.Text = s.m_strTrgCmdRcvPort;
			this.textBox_trgLabel.Text = s.m_strTrgCmdLabel;
			this.textBox_trgCsvFileName.Text = s.m_strTrgCmdCsvFileName;
			this.checkBox_trgOverWrite.Checked = s.m_flgTrgCmdOverWrite;
			// While m_flgRunning is set, the whole panel and OK are disabled, so values are only
			// shown and only Cancel closes the dialog.
			this.panel_values.Enabled = this.button_OK.Enabled = !s.m_flgRunning;
		}
		
		private void button_OK_Click(object sender, EventArgs e)
		{
			settingData s = this.m_settingData;
			for (int i = 0; i < 7; i++)
			{
				dataPortBattery dat = new dataPortBattery();
				dat.bUsePort = this.checkBox_usePort[i].Checked;
				dat.strPortNo = this.comboBox_portNo[i].Text;
				dat.strPortLabel = this.textBox_portLabel[i].Text;
				// The dialog has no control for bSniff, so the current value is carried over
				// instead of taking whatever a new dataPortBattery holds.
				dat.bSniff = s.m_arrPortBattDat[i].bSniff;
				dat.strCsvFileName = this.textBox_csvFileName[i].Text;
				dat.bOverWrite = this.checkBox_overWrite[i].Checked;
				// Folder, time format and the three battery voltages are passed again on each of
				// the seven calls, always with the same values. The voltages go back as strings
				// formatted with the current culture, matching the parsing in setData.
				s.setDataPortBattery(i, dat, this.textBox_folder.Text, this.checkBox_writeTimeFormat.Checked,
					this.numericUpDown_batteryHigh.Value.ToString(), this.numericUpDown_batteryMid.Value.ToString(),
					this.numericUpDown_batteryLow.Value.ToString(), this.checkBox_batteryCheck.Checked);
			}
			s.m_flgMemModeUse = this.checkBox_memModeUse.Checked;
			s.m_flgMemMode = this.checkBox_memMode.Checked;
			s.m_flgMemAndBtSend = this.checkBox_memAndBtSend.Checked;
			s.m_flgTrgMode = this.checkBox_trgMode.Checked;
			// The casts keep only the whole number of hours, minutes and seconds and drop any
			// fraction.
			s.m_iTrgTimeHH = (int)this.numericUpDown_trgTimeHH.Value;
			s.m_iTrgTimeMM = (int)this.numericUpDown_trgTimeMM.Value;
			s.m_iTrgTimeSS = (int)this.numericUpDown_trgTimeSS.Value;
			s.m_strTrgX = this.textBox_trg[0].Text;
			s.m_strTrgY = this.textBox_trg[1].Text;
			s.m_strTrgZ = this.textBox_trg[2].Text;
			s.m_strTrgGX = this.textBox_trg[3].Text;
			s.m_strTrgGY = this.textBox_trg[4].Text;
			s.m_strTrgGZ = this.textBox_trg[5].Text;
			s.m_strTrgAD1 = this.textBox_trg[6].Text;
			s.m_strTrgAD2 = this.textBox_trg[7].Text;
			s.m_strTrgBDaddress = this.textBox_trgBDaddress.Text;
			s.m_strTrgCmdSndPort = this.comboBox_trgSndPort.Text;
			s.m_strTrgCmdRcvPort = this.comboBox_trgRcvPort.Text;
			s.m_strTrgCmdLabel = this.textBox_trgLabel.Text;
			s.m_strTrgCmdCsvFileName = this.textBox_trgCsvFileName.Text;
			s.m_flgTrgCmdOverWrite = this.checkBox_trgOverWrite.Checked;
			// OK has no DialogResult of its own, so it is set here before Close, and ShowDialog
			// then returns OK to the caller.
			this.DialogResult = DialogResult.OK;
			base.Close();
		}
	}
}
