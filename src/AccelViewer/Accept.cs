/*
 * A password gate: AcceptCheck reports whether the stored settings failed to load, and the OK
 * button closes the form with OK only when settingData.checkPassword accepts the typed text,
 * otherwise with Cancel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AccelViewer
{
	public class Accept : Form
	{
		public settingData m_settingData;
		
		private bool m_flgAccept;
		
		private IContainer components;
		
		private Label label1;
		
		private TextBox textBox_password;
		
		private Label label2;
		
		private Button button_OK;
		
		private Button button_cancel;
		
		public Accept()
		{
			this.InitializeComponent();
			this.m_settingData = new settingData();
			this.m_flgAccept = false;
		}
		
		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(Accept));
			this.label1 = new Label();
			this.textBox_password = new TextBox();
			this.label2 = new Label();
			this.button_OK = new Button();
			this.button_cancel = new Button();
			base.SuspendLayout();
			this.label1.AccessibleDescription = null;
			this.label1.AccessibleName = null;
			componentResourceManager.ApplyResources(this.label1, "label1");
			this.label1.Font = null;
			this.label1.Name = "label1";
			this.textBox_password.AcceptsTab = true;
			this.textBox_password.AccessibleDescription = null;
			this.textBox_password.AccessibleName = null;
			componentResourceManager.ApplyResources(this.textBox_password, "textBox_password");
			this.textBox_password.BackgroundImage = null;
			this.textBox_password.Font = null;
			this.textBox_password.Name = "textBox_password";
			this.textBox_password.UseSystemPasswordChar = true;
			this.label2.AccessibleDescription = null;
			this.label2.AccessibleName = null;
			componentResourceManager.ApplyResources(this.label2, "label2");
			this.label2.Font = null;
			this.label2.Name = "label2";
			this.button_OK.AccessibleDescription = null;
			this.button_OK.AccessibleName = null;
			componentResourceManager.ApplyResources(this.button_OK, "button_OK");
			this.button_OK.BackgroundImage = null;
			this.button_OK.Font = null;
			this.button_OK.Name = "button_OK";
			this.button_OK.UseVisualStyleBackColor = true;
			this.button_OK.Click += new EventHandler(button_OK_Click);
			this.button_cancel.AccessibleDescription = null;
			this.button_cancel.AccessibleName = null;
			componentResourceManager.ApplyResources(this.button_cancel, "button_cancel");
			this.button_cancel.BackgroundImage = null;
			this.button_cancel.DialogResult = DialogResult.Cancel;
			this.button_cancel.Font = null;
			this.button_cancel.Name = "button_cancel";
			this.button_cancel.UseVisualStyleBackColor = true;
			this.AcceptButton = this.button_OK;
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			componentResourceManager.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackgroundImage = null;
			this.CancelButton = this.button_cancel;
			this.Controls.Add(this.button_cancel);
			this.Controls.Add(this.button_OK);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.textBox_password);
			this.Controls.Add(this.label1);
			this.Font = null;
			this.Icon = null;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Accept";
			this.SizeGripStyle = SizeGripStyle.Hide;
			this.Load += new EventHandler(Accept_Load);
			base.ResumeLayout(false);
			base.PerformLayout();
		}
		
		[return: MarshalAs(UnmanagedType.U1)]
		public bool AcceptCheck()
		{
			// Returns true when readAllSettingData returns false.
			return !this.m_settingData.readAllSettingData();
		}
		
		private void Accept_Load(object sender, EventArgs e)
		{
		}
		
		private void button_OK_Click(object sender, EventArgs e)
		{
			// Both branches close the dialog, so a wrong password ends it with Cancel, the same
			// result as the Cancel button.
			if (this.m_settingData.checkPassword(this.textBox_password.Text))
			{
				this.DialogResult = DialogResult.OK;
				base.Close();
			}
			else
			{
				this.DialogResult = DialogResult.Cancel;
				base.Close();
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
