/*
 * Dialog for device memory records. setData loads the port, label, CSV name and overwrite flag
 * from settingData into the controls, and setListData fills the eight-row record list. Either
 * action button writes the user's choices back into m_settingData before closing. setData must run
 * before setListData, because setListData reads m_settingData.m_iMemDataNo.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AccelViewer
{
	/// <summary>
	/// メモリ記録データの表示。Form1 はリスト取得のたびに setListData してから同じインスタンスを再表示する
	/// </summary>
	public class dlgMemDisp : Form
	{
		/// <summary>
		/// Receives the edited values in button_OK_Click, including m_iInitType and the 1-based
		/// record number.
		/// </summary>
		private settingData m_settingData;
		
		private Label label_port;
		
		private ComboBox comboBox_port;
		
		private ListBox listBox_memData;
		
		private RadioButton radioButton_list;
		
		private RadioButton radioButton_play;
		
		private RadioButton radioButton_erase;
		
		private Label label_label;
		
		private TextBox textBox_label;
		
		private Label label_csvFileName;
		
		private TextBox textBox_csvFileName;
		
		private CheckBox checkBox_overWrite;
		
		private Button button_OK;
		
		private Button button_csvPlay;
		
		private Button button_cancel;
		
		public dlgMemDisp()
		{
			this.InitializeComponent();
		}
		
		/// <summary>
		/// Both action buttons are wired to button_OK_Click, which tells them apart by sender;
		/// Cancel closes through its DialogResult alone.
		/// </summary>
		private void InitializeComponent()
		{
			this.label_port = new Label();
			this.comboBox_port = new ComboBox();
			this.listBox_memData = new ListBox();
			this.radioButton_list = new RadioButton();
			this.radioButton_play = new RadioButton();
			this.radioButton_erase = new RadioButton();
			this.label_label = new Label();
			this.textBox_label = new TextBox();
			this.label_csvFileName = new Label();
			this.textBox_csvFileName = new TextBox();
			this.checkBox_overWrite = new CheckBox();
			this.button_OK = new Button();
			this.button_csvPlay = new Button();
			this.button_cancel = new Button();
			base.SuspendLayout();
			this.label_port.Location = new Point(8, 10);
			this.label_port.Size = new Size(90, 16);
			this.label_port.Text = "COMポート";
			this.comboBox_port.Location = new Point(100, 8);
			this.comboBox_port.Size = new Size(120, 20);
			this.listBox_memData.Location = new Point(8, 36);
			this.listBox_memData.Size = new Size(440, 124);
			this.radioButton_list.Checked = true;
			this.radioButton_list.Location = new Point(8, 166);
			this.radioButton_list.Size = new Size(130, 20);
			this.radioButton_list.Text = "リスト再取得";
			this.radioButton_play.Location = new Point(144, 166);
			this.radioButton_play.Size = new Size(100, 20);
			this.radioButton_play.Text = "再生";
			this.radioButton_erase.Location = new Point(250, 166);
			this.radioButton_erase.Size = new Size(130, 20);
			this.radioButton_erase.Text = "メモリ消去";
			this.label_label.Location = new Point(8, 194);
			this.label_label.Size = new Size(90, 16);
			this.label_label.Text = "ラベル";
			this.textBox_label.Location = new Point(100, 192);
			this.textBox_label.Size = new Size(120, 20);
			this.label_csvFileName.Location = new Point(8, 220);
			this.label_csvFileName.Size = new Size(90, 16);
			this.label_csvFileName.Text = "CSVファイル名";
			this.textBox_csvFileName.Location = new Point(100, 218);
			this.textBox_csvFileName.Size = new Size(200, 20);
			this.checkBox_overWrite.Location = new Point(310, 218);
			this.checkBox_overWrite.Size = new Size(100, 20);
			this.checkBox_overWrite.Text = "上書き";
			this.button_OK.Location = new Point(130, 250);
			this.button_OK.Size = new Size(75, 23);
			this.button_OK.Text = "OK";
			this.button_OK.Click += new EventHandler(button_OK_Click);
			this.button_csvPlay.Location = new Point(211, 250);
			this.button_csvPlay.Size = new Size(156, 23);
			this.button_csvPlay.Text = "再生してCSV保存";
			this.button_csvPlay.Click += new EventHandler(button_OK_Click);
			this.button_cancel.DialogResult = DialogResult.Cancel;
			this.button_cancel.Location = new Point(373, 250);
			this.button_cancel.Size = new Size(75, 23);
			this.button_cancel.Text = "キャンセル";
			this.AcceptButton = this.button_OK;
			this.CancelButton = this.button_cancel;
			this.ClientSize = new Size(456, 282);
			this.Controls.Add(this.label_port);
			this.Controls.Add(this.comboBox_port);
			this.Controls.Add(this.listBox_memData);
			this.Controls.Add(this.radioButton_list);
			this.Controls.Add(this.radioButton_play);
			this.Controls.Add(this.radioButton_erase);
			this.Controls.Add(this.label_label);
			this.Controls.Add(this.textBox_label);
			this.Controls.Add(this.label_csvFileName);
			this.Controls.Add(this.textBox_csvFileName);
			this.Controls.Add(this.checkBox_overWrite);
			this.Controls.Add(this.button_OK);
			this.Controls.Add(this.button_csvPlay);
			this.Controls.Add(this.button_cancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgMemDisp";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "メモリ記録データ";
			base.ResumeLayout(false);
		}
		
		/// <summary>
		/// ポートは使用中ポートの名前から選ぶ（Form1 が開いているポートの PortName と照合する）
		/// </summary>
		public void setData(ref settingData s)
		{
			this.m_settingData = s;
			// Scans the seven port slots and offers only the ones flagged bUsePort.
			for (int i = 0; i < 7; i++)
			{
				if (s.m_arrPortBattDat[i].bUsePort)
				{
					this.comboBox_port.Items.Add(s.m_arrPortBattDat[i].strPortNo);
				}
			}
			this.comboBox_port.Text = s.m_strMemCmdPort;
			this.textBox_label.Text = s.m_strMemCmdLabel;
			this.textBox_csvFileName.Text = s.m_strMemCmdCsvFileName;
			this.checkBox_overWrite.Checked = s.m_flgMemCmdOverWrite;
		}
		
		/// <summary>
		/// 記録1～8の一覧を入れ替える
		/// </summary>
		public void setListData(dataReceiveMemlrCmd d)
		{
			this.listBox_memData.Items.Clear();
			for (int i = 0; i < 8; i++)
			{
				this.listBox_memData.Items.Add(string.Format("{0}: {1}", i + 1, d.arrMemlrData[i]));
			}
			// m_iMemDataNo is 1-based, and 0 is clamped up to 1: 0 or 1 selects row 0, and 5
			// selects row 4.
			this.listBox_memData.SelectedIndex = Math.Max(this.m_settingData.m_iMemDataNo, 1) - 1;
			// 消去の後に続けて消去しないよう、新しい一覧ではリスト再取得に戻す
			this.radioButton_list.Checked = true;
		}
		
		private void button_OK_Click(object sender, EventArgs e)
		{
			this.m_settingData.m_strMemCmdPort = this.comboBox_port.Text;
			this.m_settingData.m_strMemCmdLabel = this.textBox_label.Text;
			this.m_settingData.m_strMemCmdCsvFileName = this.textBox_csvFileName.Text;
			this.m_settingData.m_flgMemCmdOverWrite = this.checkBox_overWrite.Checked;
			// Turns the 0-based row back into 1..8; with nothing selected, SelectedIndex -1 gives
			// 0.
			this.m_settingData.m_iMemDataNo = this.listBox_memData.SelectedIndex + 1;
			// m_iInitType encodes the action: 2 play, 3 erase, 1 re-fetch the list.
			if (this.radioButton_play.Checked)
			{
				this.m_settingData.m_iInitType = 2;
			}
			else if (this.radioButton_erase.Checked)
			{
				this.m_settingData.m_iInitType = 3;
			}
			else
			{
				this.m_settingData.m_iInitType = 1;
			}
			// 「再生してCSV保存」は Yes で閉じる
			if (sender == this.button_csvPlay)
			{
				// Forces play even if another radio button is checked, so the caller can tell CSV
				// playback apart by DialogResult.Yes.
				this.m_settingData.m_iInitType = 2;
				this.DialogResult = DialogResult.Yes;
			}
			else
			{
				this.DialogResult = DialogResult.OK;
			}
			base.Close();
		}
	}
}
