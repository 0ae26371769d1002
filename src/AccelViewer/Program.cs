/*
 * Starts the Windows Forms app. If Accept.AcceptCheck() returns true, the Accept dialog must close
 * with OK or Main returns without showing Form1.
 */
using System;
using System.Windows.Forms;

namespace AccelViewer
{
    static class Program
    {
        /// <summary>
        /// 設定ファイルがまだ無いときは、パスワードを確認してから起動する。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Accept accept = new Accept();
            if (accept.AcceptCheck() && accept.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            Application.Run(new Form1());
        }
    }
}
