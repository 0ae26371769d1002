using System;
using System.Drawing;
using System.Windows.Forms;

namespace AccelViewer
{
    /// <summary>
    /// 終了処理中の表示（fncShutdown でセンサー停止の間 Show(this) で表示）
    /// </summary>
    public class DlgShutdown : Form
    {
        public DlgShutdown()
        {
            Label label = new Label();
            label.SetBounds(16, 16, 320, 32);
            label.Text = "センサーを停止しています。しばらくお待ちください。";
            this.Controls.Add(label);
            this.ClientSize = new Size(352, 64);
            this.ControlBox = false;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "AccelViewer";
        }
    }
}
