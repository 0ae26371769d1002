/*
 * Sets up and tears down the main window's state for seven sensor ports. The constructor creates
 * the same set of objects for every index 0 to 6: a SensorStream, one command object per command
 * type, one initialised receive buffer per type, a file-access object, and one hidden graph
 * control per type added to the form. It loads the settings before using them to pick the range
 * list entry and the line colours. All of these arrays are parallel, so index i in each one refers
 * to the same port. fncShutdown reverses the setup: it saves settings unless told to skip, shows a
 * shutdown dialog, sends a stop request to each open port and disposes the designer components.
 */
using System;
using Axel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace AccelViewer
{
    public partial class Form1 : Form
    {
        public myTrace m_cTrace;

        /// <summary>
        /// One command object per port for each type, each array sized to seven by the constructor;
        /// index i of every array belongs to the stream in m_arrPort[i].
        /// </summary>
        public SenbCmd[] m_arrSenbCmd;
        public AgbCmd[] m_arrAgbCmd;
        public AgebCmd[] m_arrAgebCmd;
        public GybCmd[] m_arrGybCmd;
        public MbCmd[] m_arrMbCmd;
        public McbCmd[] m_arrMcbCmd;
        public AgmbCmd[] m_arrAgmbCmd;
        /// <summary>
        /// Streams for the seven ports; fncShutdown sends a stop request only to entries whose
        /// IsOpen is true, so unopened slots are skipped.
        /// </summary>
        public SensorStream[] m_arrPort;

        /// <summary>
        /// Receive buffers, one per port and command type; the constructor calls init() on each one
        /// right after creating it.
        /// </summary>
        public dataReceiveSenbCmd[] m_lstSenbCmdRcvDat;
        public dataReceiveAgbCmd[] m_lstAgbCmdRcvDat;
        public dataReceiveAgebCmd[] m_lstAgebCmdRcvDat;
        public dataReceiveGybCmd[] m_lstGybCmdRcvDat;
        public dataReceiveMbCmd[] m_lstMbCmdRcvDat;
        public dataReceiveMcbCmd[] m_lstMcbCmdRcvDat;
        public dataReceiveAgmbCmd[] m_lstAgmbCmdRcvDat;

        /// <summary>
        /// Graph controls, one per port and type; every one is created with a 3D border, starts
        /// with Visible false and is added to the form's Controls.
        /// </summary>
        public MyGraphControl[] m_arrGraph;
        public MyGraphControlAgb[] m_arrGraphAgb;
        public MyGraphControlAgeb[] m_arrGraphAgeb;
        public MyGraphControlGyb[] m_arrGraphGyb;
        public MyGraphControlMb[] m_arrGraphMb;
        public MyGraphControlMcb[] m_arrGraphMcb;
        public MyGraphControlAgmb[] m_arrGraphAgmb;

        /// <summary>
        /// One file-access object per port, created in the constructor.
        /// </summary>
        public MyFileAccess[] m_arrFileAccess;
        public settingData m_settingData;


        /// <summary>
        /// The constructor sets the first eight entries of arrMemlrData to empty strings, so that
        /// array must hold at least eight elements.
        /// </summary>
        public dataReceiveMemlrCmd m_receiveMemlrCmd;

        /// <summary>
        /// The acceleration, angular rate and magnetic maxima are copied from the numeric up-down
        /// controls in the constructor; the A/D maximum and m_iRevision are not set there.
        /// </summary>
        public int m_iMaxMG;        //加速度最大値
        public int m_iMaxPds;       //角速度最大値
        public int m_iMaxAD;        //A/D最大値
        public int m_iMaxMag;       //磁気最大値
        public int m_iRevision;     //版番

        /// <summary>
        /// The constructor sets this to 5; no other value is assigned in this code.
        /// </summary>
        public int m_iCmdMode;      //コマンドモード（センサー種類分け）


        public bool m_flgFileSave;      //ファイル保存フラグ
        /// <summary>
        /// Read by fncShutdown: when true, the settings write is skipped. The constructor starts it
        /// as false.
        /// </summary>
        public bool m_bSkipConfigWriteWhileClose; // クローズ時のiniファイル更新をスキップするか否か


        /// <summary>
        /// Display toggles for each series and axis; the constructor sets all fifteen to true.
        /// </summary>
        public bool m_checkDspAccel;
        public bool m_checkDspX;
        public bool m_checkDspY;
        public bool m_checkDspZ;
        public bool m_checkDspGyro;
        public bool m_checkDspGyroX;
        public bool m_checkDspGyroY;
        public bool m_checkDspGyroZ;
        public bool m_checkDspMag;
        public bool m_checkDspMagX;
        public bool m_checkDspMagY;
        public bool m_checkDspMagZ;
        public bool m_checkDspAD;
        public bool m_checkDspAD1;
        public bool m_checkDspAD2;


        /// <summary>
        /// Set to false in the constructor, together with m_flgAfterTrg.
        /// </summary>
        public bool m_flgRunning;       //実行中フラグ

        /// <summary>
        /// Starts as true in the constructor, while m_tsMem starts at zero ticks and m_flgMemDisp
        /// at false.
        /// </summary>
        public bool m_flgMemDspStart;
        public bool m_flgAfterTrg;    //「traite」後フラグ
        public TimeSpan m_tsMem;

        public bool m_flgMemDisp;       //メモリRトリガー値表示フラグ

        public bool m_flgMagMtb;    //地磁気センサセンサ向き(MTB:true , MTi:false)

        /// <summary>
        /// Filled in the constructor from the Image property of the four battery PictureBoxes.
        /// </summary>
        public System.Drawing.Image m_bmBatteryHi;
        public System.Drawing.Image m_bmBatteryMd;
        public System.Drawing.Image m_bmBatteryLo;
        public System.Drawing.Image m_bmBatteryNo;

        private Button button_getTime;
        private ToolStrip toolStrip1;
        private ToolStripLabel toolStripLabel1;
        private ToolStripLabel toolStripLabel2;
        private ToolStripLabel toolStripLabel3;
        private ToolStripLabel toolStripLabel4;
        private ToolStripLabel toolStripLabel5;
        private ToolStripLabel toolStripLabel6;
        private ToolStripLabel toolStripLabel7;
        private ToolStripMenuItem AgmibToolStripMenuItem;
        private ToolStripMenuItem MibToolStripMenuItem;
        private ToolStripMenuItem AgibToolStripMenuItem;
        private ToolStripMenuItem SebeToolStripMenuItem;
        private ToolStripMenuItem GyibToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem 設定ファイルを削除後終了ToolStripMenuItem;
        public int m_iPort;
        private Timer timer_drawMcbTiming;
        private Timer timer_caribrationTime;
        private ListBox listBox_MaxRange;
        private Label label6;
        private Label label9;
        private ToolStripMenuItem agmbToolStripMenuItem;
        private Timer timer_drawAgmbTiming;
        private NumericUpDown numericUpDown_Height_uT;
        private CheckBox checkBox_MagCalOn;
        private Panel panel_Gyro;
        private PictureBox pictureBox_LineColorMaxGyroX;
        private PictureBox pictureBox_LineColorMaxGyroY;
        private PictureBox pictureBox_LineColorMaxGyroZ;
        private CheckBox checkBox_DspMaxGyroZ;
        private CheckBox checkBox_DspMaxGyroY;
        private CheckBox checkBox_DspMaxGyroX;
        private CheckBox checkBox_DispGyro;
        private Panel panel_Mag;
        private PictureBox pictureBox_LineColorMaxMagX;
        private PictureBox pictureBox_LineColorMaxMagY;
        private PictureBox pictureBox_LineColorMaxMagZ;
        private CheckBox checkBox_DspMaxMagZ;
        private CheckBox checkBox_DspMaxMagY;
        private CheckBox checkBox_DspMaxMagX;
        private CheckBox checkBox_DispMag;
        private ToolStripMenuItem mbToolStripMenuItem;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem closeToolStripMenuItem;
        private ToolStripMenuItem settingToolStripMenuItem;
        private ToolStripMenuItem 使用コマンドToolStripMenuItem;
        private ToolStripMenuItem agbToolStripMenuItem;
        private ToolStripMenuItem senbToolStripMenuItem;
        private ToolStripMenuItem gybToolStripMenuItem;
        private ToolStripMenuItem portBatteryToolStripMenuItem;
        private ToolStripMenuItem samplingToolStripMenuItem;
        private ToolStripMenuItem memDispToolStripMenuItem;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem aboutToolStripMenuItem;
        private ToolStripMenuItem manualPDFToolStripMenuItem;
        private MenuStrip menuStrip1;
        private ColorDialog colorDialog;
        private Timer timer_drawGybTiming;
        private Timer timer_drawAgebTiming;
        private Timer timer_drawTrgTiming;
        private Timer timer_memoryDrawTiming;
        private Timer timer_drawTiming;
        private Timer timer_BatteryCheckTmg;
        private System.ComponentModel.IContainer components;
        private Button button_run;
        private ToolTip toolTip_run;
        private Button button_memoryRun;
        private Button button_stop;
        private CheckBox checkBox_DspMaxX;
        private CheckBox checkBox_DspMaxY;
        private CheckBox checkBox_DspMaxZ;
        private PictureBox pictureBox_LineColorMaxX;
        private PictureBox pictureBox_LineColorMaxY;
        private PictureBox pictureBox_LineColorMaxZ;
        private NumericUpDown numericUpDown_WidthTime;
        private NumericUpDown numericUpDown_HeightMG;
        private PictureBox pictureBox_battHigh;
        private PictureBox pictureBox_battMid;
        private PictureBox pictureBox_battLow;
        private PictureBox pictureBox_battNon;
        private CheckBox checkBox_DispAccel;
        private Panel panel_Accel;
        private Timer timer_drawAgbTiming;
        private NumericUpDown numericUpDown_HeightDps;

        /// <summary>
        /// The order of steps matters: the designer controls must exist before their values are
        /// read, and the settings must be loaded before the range list and the colour swatches use
        /// them.
        /// </summary>
        public Form1()
        {
            // Set to true only as the last step of the try block, so the finally block can tell
            // whether construction threw part-way.
            bool bCompleted = false;
            try
            {
                // Must run first, because the battery images, the calibration checkbox, the
                // numeric controls, the range list and the colour boxes read below are all
                // designer-created controls.
                InitializeComponent();

                this.m_bSkipConfigWriteWhileClose = false; // クローズ時のiniファイル更新をスキップするか否か

                m_cTrace = new myTrace();                                   //2017.03.22

                m_checkDspAccel = true;
                m_checkDspX = true;
                m_checkDspY = true;
                m_checkDspZ = true;
                m_checkDspGyro = true;
                m_checkDspGyroX = true;
                m_checkDspGyroY = true;
                m_checkDspGyroZ = true;
                m_checkDspMag = true;
                m_checkDspMagX = true;
                m_checkDspMagY = true;
                m_checkDspMagZ = true;
                m_checkDspAD = true;
                m_checkDspAD1 = true;
                m_checkDspAD2 = true;

                m_flgRunning = false;
                m_flgAfterTrg = false;

                m_flgMagMtb = true; //MTB

                /*乾電池残量アイコン用*///画像取得
                m_bmBatteryHi = pictureBox_battHigh.Image;
                m_bmBatteryMd = pictureBox_battMid.Image;
                m_bmBatteryLo = pictureBox_battLow.Image;
                m_bmBatteryNo = pictureBox_battNon.Image;

                // Seven slots per array, matching every loop bound in the constructor and in
                // fncShutdown; changing the port count means changing each literal 7 together.
                m_arrPort = new SensorStream[7];  //使用ポート
                m_arrSenbCmd = new SenbCmd[7];
                m_arrAgbCmd = new AgbCmd[7];
                m_arrAgebCmd = new AgebCmd[7];
                m_arrGybCmd = new GybCmd[7];
                m_arrMbCmd = new MbCmd[7];
                m_arrMcbCmd = new McbCmd[7];
                m_arrAgmbCmd = new AgmbCmd[7];
                for (int i = 0; i < 7; i++)
                {
                    m_arrPort[i] = new SensorStream();
                    m_arrSenbCmd[i] = new SenbCmd();
                    m_arrAgbCmd[i] = new AgbCmd();
                    m_arrAgebCmd[i] = new AgebCmd();
                    m_arrGybCmd[i] = new GybCmd();
                    m_arrMbCmd[i] = new MbCmd();
                    m_arrMcbCmd[i] = new McbCmd();
                    m_arrAgmbCmd[i] = new AgmbCmd();
                }

                //iniファイルからパラメータ読み込み
                m_settingData = new settingData();
                // Loaded before m_iGsensorNo and the colour values are read further down.
                m_settingData.readAllSettingData();

                //ファイル管理クラス
                m_arrFileAccess = new MyFileAccess[7];
                for (int i = 0; i < 7; i++)
                {
                    m_arrFileAccess[i] = new MyFileAccess();
                }

                m_lstSenbCmdRcvDat = new dataReceiveSenbCmd[7];
                m_lstAgbCmdRcvDat = new dataReceiveAgbCmd[7];
                m_lstAgebCmdRcvDat = new dataReceiveAgebCmd[7];
                m_lstGybCmdRcvDat = new dataReceiveGybCmd[7];
                m_lstMbCmdRcvDat = new dataReceiveMbCmd[7];
                m_lstMcbCmdRcvDat = new dataReceiveMcbCmd[7];
                m_lstAgmbCmdRcvDat = new dataReceiveAgmbCmd[7];
                for (int i = 0; i < 7; i++)
                {
                    m_lstSenbCmdRcvDat[i] = new dataReceiveSenbCmd();
                    m_lstAgbCmdRcvDat[i] = new dataReceiveAgbCmd();
                    m_lstAgebCmdRcvDat[i] = new dataReceiveAgebCmd();
                    m_lstGybCmdRcvDat[i] = new dataReceiveGybCmd();
                    m_lstMbCmdRcvDat[i] = new dataReceiveMbCmd();
                    m_lstMcbCmdRcvDat[i] = new dataReceiveMcbCmd();
                    m_lstAgmbCmdRcvDat[i] = new dataReceiveAgmbCmd();

                    m_lstSenbCmdRcvDat[i].init();
                    m_lstAgbCmdRcvDat[i].init();
                    m_lstAgebCmdRcvDat[i].init();
                    m_lstGybCmdRcvDat[i].init();
                    m_lstMbCmdRcvDat[i].init();
                    m_lstMcbCmdRcvDat[i].init();
                    m_lstAgmbCmdRcvDat[i].init();
                }

                m_receiveMemlrCmd = new dataReceiveMemlrCmd();
                // Eight entries here, unlike the seven-port arrays around it.
                for (int i = 0; i < 8; i++)
                {
                    m_receiveMemlrCmd.arrMemlrData[i] = "";
                }


                m_arrGraph = new MyGraphControl[7];
                m_arrGraphAgb = new MyGraphControlAgb[7];
                m_arrGraphAgeb = new MyGraphControlAgeb[7];
                m_arrGraphGyb = new MyGraphControlGyb[7];
                m_arrGraphMb = new MyGraphControlMb[7];
                m_arrGraphMcb = new MyGraphControlMcb[7];
                m_arrGraphAgmb = new MyGraphControlAgmb[7];

                for (int i = 0; i < 7; i++)
                {
                    m_arrGraph[i] = new MyGraphControl();
                    m_arrGraph[i].BorderStyle = BorderStyle.Fixed3D;
                    m_arrGraph[i].Visible = false;
                    // Adding the control to Controls makes the form its parent, so disposing the
                    // form also disposes it, including the partial cleanup in the finally block.
                    this.Controls.Add(m_arrGraph[i]);

                    m_arrGraphAgb[i] = new MyGraphControlAgb();
                    m_arrGraphAgb[i].BorderStyle = BorderStyle.Fixed3D;
                    m_arrGraphAgb[i].Visible = false;
                    this.Controls.Add(m_arrGraphAgb[i]);

                    m_arrGraphAgeb[i] = new MyGraphControlAgeb();
                    m_arrGraphAgeb[i].BorderStyle = BorderStyle.Fixed3D;
                    m_arrGraphAgeb[i].Visible = false;
                    this.Controls.Add(m_arrGraphAgeb[i]);

                    m_arrGraphGyb[i] = new MyGraphControlGyb();
                    m_arrGraphGyb[i].BorderStyle = BorderStyle.Fixed3D;
                    m_arrGraphGyb[i].Visible = false;
                    this.Controls.Add(m_arrGraphGyb[i]);

                    m_arrGraphMb[i] = new MyGraphControlMb();
                    m_arrGraphMb[i].BorderStyle = BorderStyle.Fixed3D;
                    m_arrGraphMb[i].Visible = false;
                    this.Controls.Add(m_arrGraphMb[i]);

                    //地磁気センサのキャリブレーションフラグ設定
                    // The calibration flag is copied from the checkbox once per sensor at
                    // start-up. A later change to the checkbox does not reach these command
                    // objects through this code.
                    m_arrMbCmd[i].m_flgCalibration = checkBox_MagCalOn.Checked;

                    m_arrGraphMcb[i] = new MyGraphControlMcb();
                    m_arrGraphMcb[i].BorderStyle = BorderStyle.Fixed3D;
                    m_arrGraphMcb[i].Visible = false;
                    this.Controls.Add(m_arrGraphMcb[i]);

                    m_arrGraphAgmb[i] = new MyGraphControlAgmb();
                    m_arrGraphAgmb[i].BorderStyle = BorderStyle.Fixed3D;
                    m_arrGraphAgmb[i].Visible = false;
                    this.Controls.Add(m_arrGraphAgmb[i]);

                    //地磁気センサのキャリブレーションフラグ設定
                    // The same checkbox value is also copied into the combined command objects, so
                    // both command types start with the same calibration setting.
                    m_arrAgmbCmd[i].m_flgCalibration = checkBox_MagCalOn.Checked;
                }

                m_flgFileSave = false;

                // All three action buttons start disabled.
                button_run.Enabled = false;
                button_memoryRun.Enabled = false;
                button_stop.Enabled = false;

                m_flgMemDspStart = true;
                m_tsMem = new TimeSpan(0);
                m_flgMemDisp = false;

                // Convert.ToInt32 on the decimal Value rounds to the nearest integer, with ties
                // going to the even one, so a fractional setting such as 2.5 gives 2 and 3.5 gives
                // 4 instead of being truncated.
                m_iMaxMG = Convert.ToInt32(numericUpDown_HeightMG.Value);
                m_iMaxPds = Convert.ToInt32(numericUpDown_HeightDps.Value);
                m_iMaxMag = Convert.ToInt32(numericUpDown_Height_uT.Value);

                m_iCmdMode = 5;
                // The sensor number selects the list entry in reverse order: 0 picks index 3, 1
                // picks 2, 2 picks 1 and 3 picks 0. Any other value, including a negative one,
                // falls back to index 4, so the list needs at least five items or setting
                // SelectedIndex throws.
                switch (m_settingData.m_iGsensorNo)
                {
                    case 0: listBox_MaxRange.SelectedIndex = 3; break;
                    case 1: listBox_MaxRange.SelectedIndex = 2; break;
                    case 2: listBox_MaxRange.SelectedIndex = 1; break;
                    case 3: listBox_MaxRange.SelectedIndex = 0; break;
                    default: listBox_MaxRange.SelectedIndex = 4; break;
                }

                //ラインの色 初期設定
                //加速度
                pictureBox_LineColorMaxX.BackColor = Color.FromArgb(m_settingData.m_iColorAX);
                pictureBox_LineColorMaxY.BackColor = Color.FromArgb(m_settingData.m_iColorAY);
                pictureBox_LineColorMaxZ.BackColor = Color.FromArgb(m_settingData.m_iColorAZ);
                //角速度
                pictureBox_LineColorMaxGyroX.BackColor = Color.FromArgb(m_settingData.m_iColorGX);
                pictureBox_LineColorMaxGyroY.BackColor = Color.FromArgb(m_settingData.m_iColorGY);
                pictureBox_LineColorMaxGyroZ.BackColor = Color.FromArgb(m_settingData.m_iColorGZ);
                //磁気
                pictureBox_LineColorMaxMagX.BackColor = Color.FromArgb(m_settingData.m_iColorMX);
                pictureBox_LineColorMaxMagY.BackColor = Color.FromArgb(m_settingData.m_iColorMY);
                pictureBox_LineColorMaxMagZ.BackColor = Color.FromArgb(m_settingData.m_iColorMZ);
                // Runs only after all nine swatch colours have been set from the settings.
                fncSetColor();
                bCompleted = true;
            }
            finally
            {
                // Disposing here releases the controls and components created before the failure.
                // The exception still propagates to the caller after the finally block runs, so no
                // half-built form is returned.
                if (!bCompleted)
                {
                    base.Dispose(true);
                }
            }
        }


        /// <summary>
        /// Saves settings, shows a shutdown dialog and asks each open port to stop, then disposes
        /// the designer components. The wait cursor is set first because the steps below run on the
        /// UI thread.
        /// </summary>
        private void fncShutdown()
        {
            //閉じたときにiniファイル更新
            this.Cursor = Cursors.WaitCursor;
            // The settings are written before any port is stopped, so the save has already
            // happened even if a later stop step throws.
            if (this.m_bSkipConfigWriteWhileClose == false)
            {
                m_settingData.writeAllSettingData();
            }

            // -------------------------------------
            //
            //    DlgShutdown
            //
            // -------------------------------------
            DlgShutdown dlgShutdownOwnr = new DlgShutdown();
            // Show(this) opens the dialog modeless with this form as owner, and Refresh forces it
            // to paint at once, before the stop loop occupies the same thread.
            dlgShutdownOwnr.Show(this);
            dlgShutdownOwnr.Refresh();

            /* データ取りを停止 */
            for (int ii = 0; ii < 7; ii++)
            {
                // Only open ports get a stop request, and the same index selects the port label
                // from the battery settings for the log text.
                if (m_arrPort[ii].IsOpen == true)
                {
                    // Per its messages, result 1 means an NG reply and 2 a timeout; every other
                    // returned value goes to the default branch's abnormal-error message. All
                    // three branches only write to the debug output, so nothing is shown to the
                    // user and the loop moves on to the next port.
                    switch (fncStopAllSetting(ii))
                    {
                        case 1:
                            {
                                string strMsg = string.Format("{0}のstop allコマンドの応答が“ＮＧ”です。", m_settingData.m_arrPortBattDat[ii].strPortLabel); System.Diagnostics.Debug.WriteLine("~Form1 : " + strMsg);
                                break;
                            }
                        case 2://タイムアウト
                            {
                                string strMsg = string.Format("{0}のstop allコマンドでタイムアウトが発生しました。\nセンサーの電源が入っているか確認してください。", m_settingData.m_arrPortBattDat[ii].strPortLabel); System.Diagnostics.Debug.WriteLine("~Form1 : " + strMsg);
                                break;
                            }
                        default:
                            {
                                string strMsg = string.Format("{0}のstop allコマンドで異常が発生しました。\n処理を中断します。", m_settingData.m_arrPortBattDat[ii].strPortLabel); System.Diagnostics.Debug.WriteLine("~Form1 : " + strMsg);
                                break;
                            }
                    }

                    // The log line is written even when the stop command failed.
                    System.Diagnostics.Debug.WriteLine(string.Concat("デストラクタ : stop all command : port[", ii.ToString()) + "]");

                }
            }

            /*全ての接続を切断して終了*/
            // components is only created when the designer adds non-control components such as the
            // timers, so it can be null.
            if (this.components != null)
            {
                // This is done last, so the designer-owned timers are disposed and stopped only
                // after every open port has been sent its stop request.
                this.components.Dispose();
            }
        }



    }
}
