/*
 * Shows a fixed-size modal box with two lines of text and an OK button. The button's DialogResult
 * ends ShowDialog with OK, so the form needs no click handler.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AccelViewer
{
    /// <summary>
    /// バージョン情報（ヘルプ メニューから ShowDialog で表示）
    /// </summary>
    public class DlgAbout : Form
    {
        public DlgAbout()
        {
            Label label = new Label();
            Button button_OK = new Button();
            label.SetBounds(16, 16, 260, 40);
            label.Text = "AccelViewer\nモーションセンサー計測ビューア";
            button_OK.SetBounds(108, 64, 75, 24);
            button_OK.Text = "OK";
            button_OK.DialogResult = DialogResult.OK;
            this.Controls.Add(label);
            this.Controls.Add(button_OK);
            // Pressing Enter acts as a click on OK, which closes the dialog with DialogResult.OK.
            this.AcceptButton = button_OK;
            this.ClientSize = new Size(292, 100);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            // When the dialog is shown with an owner, it opens centred on that owner.
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "AccelViewer のバージョン情報";
        }
    }
}
