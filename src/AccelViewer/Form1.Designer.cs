using System;
using System.Drawing;
using System.Windows.Forms;

namespace AccelViewer
{
    partial class Form1
    {
        /// <summary>
        /// Creates the controls declared in Form1.cs. Values are set before the handlers are
        /// attached, because several handlers use objects the constructor creates afterwards.
        /// The graphs are placed at Top 54, so the menu and the tool row stay above that.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuStrip1 = new MenuStrip();
            this.fileToolStripMenuItem = new ToolStripMenuItem("ファイル");
            this.closeToolStripMenuItem = new ToolStripMenuItem("閉じる");
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.設定ファイルを削除後終了ToolStripMenuItem = new ToolStripMenuItem("設定ファイルを削除後終了");
            this.settingToolStripMenuItem = new ToolStripMenuItem("設定");
            this.portBatteryToolStripMenuItem = new ToolStripMenuItem("ポート・バッテリ設定");
            this.samplingToolStripMenuItem = new ToolStripMenuItem("サンプリング設定");
            this.memDispToolStripMenuItem = new ToolStripMenuItem("メモリ記録データの表示");
            this.使用コマンドToolStripMenuItem = new ToolStripMenuItem("使用コマンド");
            this.agbToolStripMenuItem = new ToolStripMenuItem("agb");
            this.senbToolStripMenuItem = new ToolStripMenuItem("senb");
            this.gybToolStripMenuItem = new ToolStripMenuItem("gyb");
            this.agmbToolStripMenuItem = new ToolStripMenuItem("agmb");
            this.mbToolStripMenuItem = new ToolStripMenuItem("mb");
            this.AgmibToolStripMenuItem = new ToolStripMenuItem("Agmib");
            this.MibToolStripMenuItem = new ToolStripMenuItem("Mib");
            this.AgibToolStripMenuItem = new ToolStripMenuItem("Agib");
            this.SebeToolStripMenuItem = new ToolStripMenuItem("Sebe");
            this.GyibToolStripMenuItem = new ToolStripMenuItem("Gyib");
            this.helpToolStripMenuItem = new ToolStripMenuItem("ヘルプ");
            this.aboutToolStripMenuItem = new ToolStripMenuItem("バージョン情報");
            this.manualPDFToolStripMenuItem = new ToolStripMenuItem("マニュアル(PDF)");
            this.button_run = new Button();
            this.button_memoryRun = new Button();
            this.button_stop = new Button();
            this.button_getTime = new Button();
            this.toolTip_run = new ToolTip(this.components);
            this.label6 = new Label();
            this.numericUpDown_WidthTime = new NumericUpDown();
            this.label9 = new Label();
            this.listBox_MaxRange = new ListBox();
            this.panel_Accel = new Panel();
            this.checkBox_DispAccel = new CheckBox();
            this.checkBox_DspMaxX = new CheckBox();
            this.checkBox_DspMaxY = new CheckBox();
            this.checkBox_DspMaxZ = new CheckBox();
            this.pictureBox_LineColorMaxX = new PictureBox();
            this.pictureBox_LineColorMaxY = new PictureBox();
            this.pictureBox_LineColorMaxZ = new PictureBox();
            this.numericUpDown_HeightMG = new NumericUpDown();
            this.panel_Gyro = new Panel();
            this.checkBox_DispGyro = new CheckBox();
            this.checkBox_DspMaxGyroX = new CheckBox();
            this.checkBox_DspMaxGyroY = new CheckBox();
            this.checkBox_DspMaxGyroZ = new CheckBox();
            this.pictureBox_LineColorMaxGyroX = new PictureBox();
            this.pictureBox_LineColorMaxGyroY = new PictureBox();
            this.pictureBox_LineColorMaxGyroZ = new PictureBox();
            this.numericUpDown_HeightDps = new NumericUpDown();
            this.panel_Mag = new Panel();
            this.checkBox_DispMag = new CheckBox();
            this.checkBox_DspMaxMagX = new CheckBox();
            this.checkBox_DspMaxMagY = new CheckBox();
            this.checkBox_DspMaxMagZ = new CheckBox();
            this.pictureBox_LineColorMaxMagX = new PictureBox();
            this.pictureBox_LineColorMaxMagY = new PictureBox();
            this.pictureBox_LineColorMaxMagZ = new PictureBox();
            this.checkBox_MagCalOn = new CheckBox();
            this.numericUpDown_Height_uT = new NumericUpDown();
            this.pictureBox_battHigh = new PictureBox();
            this.pictureBox_battMid = new PictureBox();
            this.pictureBox_battLow = new PictureBox();
            this.pictureBox_battNon = new PictureBox();
            this.colorDialog = new ColorDialog();
            this.timer_drawTiming = new Timer(this.components);
            this.timer_drawAgbTiming = new Timer(this.components);
            this.timer_drawAgebTiming = new Timer(this.components);
            this.timer_drawGybTiming = new Timer(this.components);
            this.timer_drawAgmbTiming = new Timer(this.components);
            this.timer_drawMcbTiming = new Timer(this.components);
            this.timer_drawTrgTiming = new Timer(this.components);
            this.timer_memoryDrawTiming = new Timer(this.components);
            this.timer_BatteryCheckTmg = new Timer(this.components);
            this.timer_caribrationTime = new Timer(this.components);
            this.SuspendLayout();
            //
            // menuStrip1
            //
            this.fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                this.closeToolStripMenuItem, this.toolStripSeparator1, this.設定ファイルを削除後終了ToolStripMenuItem });
            this.settingToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                this.portBatteryToolStripMenuItem, this.samplingToolStripMenuItem, this.memDispToolStripMenuItem });
            this.使用コマンドToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                this.agbToolStripMenuItem, this.senbToolStripMenuItem, this.gybToolStripMenuItem,
                this.agmbToolStripMenuItem, this.mbToolStripMenuItem, this.AgmibToolStripMenuItem,
                this.MibToolStripMenuItem, this.AgibToolStripMenuItem, this.SebeToolStripMenuItem,
                this.GyibToolStripMenuItem });
            this.helpToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                this.aboutToolStripMenuItem, this.manualPDFToolStripMenuItem });
            this.menuStrip1.Items.AddRange(new ToolStripItem[] {
                this.fileToolStripMenuItem, this.settingToolStripMenuItem,
                this.使用コマンドToolStripMenuItem, this.helpToolStripMenuItem });
            this.closeToolStripMenuItem.Click += new EventHandler(this.closeToolStripMenuItem_Click);
            this.設定ファイルを削除後終了ToolStripMenuItem.Click += new EventHandler(this.設定ファイルを削除後終了ToolStripMenuItem_Click);
            this.portBatteryToolStripMenuItem.Click += new EventHandler(this.portBatteryToolStripMenuItem_Click);
            this.samplingToolStripMenuItem.Click += new EventHandler(this.samplingToolStripMenuItem_Click);
            this.memDispToolStripMenuItem.Click += new EventHandler(this.memDispToolStripMenuItem_Click);
            this.agbToolStripMenuItem.Click += new EventHandler(this.agbToolStripMenuItem_Click);
            this.senbToolStripMenuItem.Click += new EventHandler(this.senbToolStripMenuItem_Click);
            this.gybToolStripMenuItem.Click += new EventHandler(this.gybToolStripMenuItem_Click);
            this.agmbToolStripMenuItem.Checked = true;
            this.agmbToolStripMenuItem.Click += new EventHandler(this.agmbToolStripMenuItem_Click);
            this.mbToolStripMenuItem.Click += new EventHandler(this.mcbToolStripMenuItem_Click);
            this.AgmibToolStripMenuItem.Click += new EventHandler(this.AgmibToolStripMenuItem_Click);
            this.MibToolStripMenuItem.Click += new EventHandler(this.MibToolStripMenuItem_Click);
            this.AgibToolStripMenuItem.Click += new EventHandler(this.AgibToolStripMenuItem_Click);
            this.SebeToolStripMenuItem.Click += new EventHandler(this.SebeToolStripMenuItem_Click);
            this.GyibToolStripMenuItem.Click += new EventHandler(this.GyibToolStripMenuItem_Click);
            this.aboutToolStripMenuItem.Click += new EventHandler(this.aboutToolStripMenuItem_Click);
            this.manualPDFToolStripMenuItem.Click += new EventHandler(this.manualPDFToolStripMenuItem_Click);
            //
            // ツール行（メニューの下、グラフ上端54の上）
            //
            this.button_run.SetBounds(4, 27, 44, 24);
            this.button_run.Text = "実行";
            this.toolTip_run.SetToolTip(this.button_run, "計測開始");
            this.button_run.Click += new EventHandler(this.button_run_Click);
            this.button_memoryRun.SetBounds(50, 27, 72, 24);
            this.button_memoryRun.Text = "メモリ実行";
            this.button_memoryRun.Click += new EventHandler(this.button_memoryRun_Click);
            this.button_stop.SetBounds(124, 27, 44, 24);
            this.button_stop.Text = "停止";
            this.button_stop.Click += new EventHandler(this.button_stop_Click);
            this.button_getTime.SetBounds(170, 27, 56, 24);
            this.button_getTime.Text = "GetTime";
            this.button_getTime.Click += new EventHandler(this.button_getTime_Click);
            this.label6.SetBounds(232, 32, 44, 16);
            this.label6.Text = "幅(秒)";
            this.numericUpDown_WidthTime.SetBounds(276, 29, 44, 20);
            this.numericUpDown_WidthTime.Maximum = 60;
            this.numericUpDown_WidthTime.Minimum = 1;
            this.numericUpDown_WidthTime.Value = 10;
            this.numericUpDown_WidthTime.ValueChanged += new EventHandler(this.numericUpDown_WidthTime_ValueChanged);
            this.label9.SetBounds(326, 32, 44, 16);
            this.label9.Text = "レンジ";
            // 行番号 0..3 が gsensor 3..0、4 は gsensor を送らない（-1）
            this.listBox_MaxRange.SetBounds(370, 26, 64, 28);
            this.listBox_MaxRange.Items.AddRange(new object[] { "±16G", "±8G", "±4G", "±2G", "変更なし" });
            this.listBox_MaxRange.SelectedIndexChanged += new EventHandler(this.listBox_MaxRange_SelectedIndexChanged);
            //
            // panel_Accel / panel_Gyro / panel_Mag : 表示チェックと線の色（ダブルクリックで変更）
            //
            this.fncInitSensorPanel(this.panel_Accel, 440, this.checkBox_DispAccel, "加速度",
                this.checkBox_DspMaxX, this.checkBox_DspMaxY, this.checkBox_DspMaxZ,
                this.pictureBox_LineColorMaxX, this.pictureBox_LineColorMaxY, this.pictureBox_LineColorMaxZ);
            this.checkBox_DispAccel.CheckedChanged += new EventHandler(this.checkBox_DispAccel_CheckedChanged);
            this.checkBox_DspMaxX.CheckedChanged += new EventHandler(this.checkBox_DspMaxX_CheckedChanged);
            this.checkBox_DspMaxY.CheckedChanged += new EventHandler(this.checkBox_DspMaxY_CheckedChanged);
            this.checkBox_DspMaxZ.CheckedChanged += new EventHandler(this.checkBox_DspMaxZ_CheckedChanged);
            this.pictureBox_LineColorMaxX.DoubleClick += new EventHandler(this.pictureBox_LineColorMaxX_DoubleClick);
            this.pictureBox_LineColorMaxY.DoubleClick += new EventHandler(this.pictureBox_LineColorMaxY_DoubleClick);
            this.pictureBox_LineColorMaxZ.DoubleClick += new EventHandler(this.pictureBox_LineColorMaxZ_DoubleClick);
            this.numericUpDown_HeightMG.SetBounds(628, 29, 52, 20);
            this.numericUpDown_HeightMG.Maximum = 20000;
            this.numericUpDown_HeightMG.Minimum = 1;
            this.numericUpDown_HeightMG.Value = 5000;
            this.toolTip_run.SetToolTip(this.numericUpDown_HeightMG, "mG");
            this.numericUpDown_HeightMG.ValueChanged += new EventHandler(this.numericUpDown_HeightMG_ValueChanged);
            this.fncInitSensorPanel(this.panel_Gyro, 688, this.checkBox_DispGyro, "角速度",
                this.checkBox_DspMaxGyroX, this.checkBox_DspMaxGyroY, this.checkBox_DspMaxGyroZ,
                this.pictureBox_LineColorMaxGyroX, this.pictureBox_LineColorMaxGyroY, this.pictureBox_LineColorMaxGyroZ);
            this.checkBox_DispGyro.CheckedChanged += new EventHandler(this.checkBox_DispGyro_CheckedChanged);
            this.checkBox_DspMaxGyroX.CheckedChanged += new EventHandler(this.checkBox_DspMaxGyroX_CheckedChanged);
            this.checkBox_DspMaxGyroY.CheckedChanged += new EventHandler(this.checkBox_DspMaxGyroY_CheckedChanged);
            this.checkBox_DspMaxGyroZ.CheckedChanged += new EventHandler(this.checkBox_DspMaxGyroZ_CheckedChanged);
            this.pictureBox_LineColorMaxGyroX.DoubleClick += new EventHandler(this.pictureBox_LineColorMaxGyroX_DoubleClick);
            this.pictureBox_LineColorMaxGyroY.DoubleClick += new EventHandler(this.pictureBox_LineColorMaxGyroY_DoubleClick);
            this.pictureBox_LineColorMaxGyroZ.DoubleClick += new EventHandler(this.pictureBox_LineColorMaxGyroZ_DoubleClick);
            this.numericUpDown_HeightDps.SetBounds(876, 29, 52, 20);
            this.numericUpDown_HeightDps.Maximum = 5000;
            this.numericUpDown_HeightDps.Minimum = 1;
            this.numericUpDown_HeightDps.Value = 500;
            this.toolTip_run.SetToolTip(this.numericUpDown_HeightDps, "dps");
            this.numericUpDown_HeightDps.ValueChanged += new EventHandler(this.numericUpDown_HeightDps_ValueChanged);
            this.fncInitSensorPanel(this.panel_Mag, 936, this.checkBox_DispMag, "磁気",
                this.checkBox_DspMaxMagX, this.checkBox_DspMaxMagY, this.checkBox_DspMaxMagZ,
                this.pictureBox_LineColorMaxMagX, this.pictureBox_LineColorMaxMagY, this.pictureBox_LineColorMaxMagZ);
            this.checkBox_MagCalOn.SetBounds(188, 4, 52, 20);
            this.checkBox_MagCalOn.Text = "校正";
            this.panel_Mag.Width = 240;
            this.panel_Mag.Controls.Add(this.checkBox_MagCalOn);
            this.checkBox_DispMag.CheckedChanged += new EventHandler(this.checkBox_DispMag_CheckedChanged);
            this.checkBox_DspMaxMagX.CheckedChanged += new EventHandler(this.checkBox_DspMaxMagX_CheckedChanged);
            this.checkBox_DspMaxMagY.CheckedChanged += new EventHandler(this.checkBox_DspMaxMagY_CheckedChanged);
            this.checkBox_DspMaxMagZ.CheckedChanged += new EventHandler(this.checkBox_DspMaxMagZ_CheckedChanged);
            this.checkBox_MagCalOn.CheckedChanged += new EventHandler(this.checkBox_MagCalOn_CheckedChanged);
            this.pictureBox_LineColorMaxMagX.DoubleClick += new EventHandler(this.pictureBox_LineColorMaxMagX_DoubleClick);
            this.pictureBox_LineColorMaxMagY.DoubleClick += new EventHandler(this.pictureBox_LineColorMaxMagY_DoubleClick);
            this.pictureBox_LineColorMaxMagZ.DoubleClick += new EventHandler(this.pictureBox_LineColorMaxMagZ_DoubleClick);
            this.numericUpDown_Height_uT.SetBounds(1180, 29, 52, 20);
            this.numericUpDown_Height_uT.Maximum = 3000;
            this.numericUpDown_Height_uT.Minimum = 1;
            this.numericUpDown_Height_uT.Value = 300;
            this.toolTip_run.SetToolTip(this.numericUpDown_Height_uT, "uT");
            this.numericUpDown_Height_uT.ValueChanged += new EventHandler(this.numericUpDown_Height_uT_ValueChanged);
            //
            // 乾電池残量アイコン（グラフが電圧の横に描く。画像置き場なので非表示）
            //
            this.pictureBox_battHigh.Image = fncBattImage(3, Color.LimeGreen);
            this.pictureBox_battMid.Image = fncBattImage(2, Color.Gold);
            this.pictureBox_battLow.Image = fncBattImage(1, Color.Red);
            this.pictureBox_battNon.Image = fncBattImage(0, Color.Red);
            this.pictureBox_battHigh.Visible = false;
            this.pictureBox_battMid.Visible = false;
            this.pictureBox_battLow.Visible = false;
            this.pictureBox_battNon.Visible = false;
            //
            // タイマー（すべて停止状態。描画タイマーの間隔は実行時に設定）
            //
            this.timer_caribrationTime.Interval = 8000;
            this.timer_drawTiming.Tick += new EventHandler(this.timer_drawTiming_Tick);
            this.timer_drawAgbTiming.Tick += new EventHandler(this.timer_drawAgbTiming_Tick);
            this.timer_drawAgebTiming.Tick += new EventHandler(this.timer_drawAgebTiming_Tick);
            this.timer_drawGybTiming.Tick += new EventHandler(this.timer_drawGybTiming_Tick);
            this.timer_drawAgmbTiming.Tick += new EventHandler(this.timer_drawAgmbTiming_Tick);
            this.timer_drawMcbTiming.Tick += new EventHandler(this.timer_drawMcbTiming_Tick);
            this.timer_drawTrgTiming.Tick += new EventHandler(this.timer_drawTrgTiming_Tick);
            this.timer_memoryDrawTiming.Tick += new EventHandler(this.timer_memoryDrawTiming_Tick);
            this.timer_BatteryCheckTmg.Tick += new EventHandler(this.timer_BatteryCheckTmg_Tick);
            this.timer_caribrationTime.Tick += new EventHandler(this.timer_caribrationTime_Tick);
            //
            // Form1
            //
            this.ClientSize = new Size(1240, 680);
            this.Controls.AddRange(new Control[] {
                this.button_run, this.button_memoryRun, this.button_stop, this.button_getTime,
                this.label6, this.numericUpDown_WidthTime, this.label9, this.listBox_MaxRange,
                this.panel_Accel, this.numericUpDown_HeightMG, this.panel_Gyro, this.numericUpDown_HeightDps,
                this.panel_Mag, this.numericUpDown_Height_uT,
                this.pictureBox_battHigh, this.pictureBox_battMid, this.pictureBox_battLow, this.pictureBox_battNon,
                this.menuStrip1 });
            this.MainMenuStrip = this.menuStrip1;
            this.Text = "AccelViewer";
            this.Resize += new EventHandler(this.Form1_Resize);
            // 閉じたときの処理（iniファイル更新、センサー停止）
            this.FormClosed += (s, e) => this.fncShutdown();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        // センサー1種類分のパネル：表示チェック（チェック済み）と X/Y/Z のチェック・色見本
        private void fncInitSensorPanel(Panel panel, int iLeft, CheckBox checkDisp, string strText,
            CheckBox checkX, CheckBox checkY, CheckBox checkZ, PictureBox colorX, PictureBox colorY, PictureBox colorZ)
        {
            panel.SetBounds(iLeft, 25, 186, 28);
            checkDisp.SetBounds(0, 4, 64, 20);
            checkDisp.Text = strText;
            panel.Controls.Add(checkDisp);
            CheckBox[] arrCheck = { checkDisp, checkX, checkY, checkZ };
            PictureBox[] arrColor = { colorX, colorY, colorZ };
            for (int i = 0; i < 3; i++)
            {
                arrCheck[i + 1].SetBounds(64 + i * 40, 4, 28, 20);
                arrCheck[i + 1].Text = "XYZ".Substring(i, 1);
                arrColor[i].SetBounds(92 + i * 40, 8, 12, 12);
                arrColor[i].BorderStyle = BorderStyle.FixedSingle;
                panel.Controls.Add(arrCheck[i + 1]);
                panel.Controls.Add(arrColor[i]);
            }
            foreach (CheckBox check in arrCheck)
            {
                check.Checked = true;
            }
        }

        // 乾電池残量アイコン（画像ファイルの代わり）：iLevel/3 を color で塗った電池
        private static Bitmap fncBattImage(int iLevel, Color color)
        {
            Bitmap bm = new Bitmap(40, 16);
            using (Graphics g = Graphics.FromImage(bm))
            {
                g.DrawRectangle(Pens.Black, 0, 0, 36, 15);
                g.FillRectangle(Brushes.Black, 37, 4, 3, 8);
                g.FillRectangle(new SolidBrush(color), 2, 2, iLevel * 11, 12);
            }
            return bm;
        }
    }
}
