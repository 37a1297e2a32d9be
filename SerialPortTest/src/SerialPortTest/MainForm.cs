/*
 * Gates the window behind SMSReg's registration check, then restores the saved message-centre
 * number from ComConfig.ini beside the executable. After that, each button passes its text-box
 * values to the single ComPortClass instance held in com and appends the string that call returns
 * to the result box. The centre number moves through the static IniFile.strCsCa: it is read into
 * it at load and written from it when the set button is pressed. A successful open replaces com,
 * so every later button works on the instance from the last successful open.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;
using SerialPortTest.PubLibrary;

namespace SerialPortTest
{
    /// <summary>
    /// Main window: runs the registration check on load, then drives the SMS modem through
    /// ComPortClass and appends each reply to the result box.
    /// </summary>
    public class MainForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Holds an unopened port until 打开串口 succeeds, so a button pressed before that shows
        /// the class's own failure text.
        /// </summary>
        private ComPortClass.ComPortClass com = new ComPortClass.ComPortClass();

        public MainForm()
        {
            //
            // Windows 窗体设计器支持所必需的
            //
            InitializeComponent();
            // The list holds the ports the system reports when the form is built, so a port
            // attached later is not listed. The combo keeps its default editable style, so a name
            // can still be typed into PortNameCmb.Text.
            PortNameCmb.Items.AddRange(SerialPort.GetPortNames());
        }

        private void MainForm_Load(object sender, System.EventArgs e)
        {
            SMSReg reg = new SMSReg();
            // A machine that is already registered passes without seeing the dialog.
            reg.IsRedId();
            if (!reg.IS_REGID)
            {
                reg.ShowDialog();
            }
            // The flag is read again because ShowDialog may have changed it. If it is still false,
            // the form closes and returns before the INI is touched.
            if (!reg.IS_REGID)
            {
                Close();
                return;
            }
            // The same startup-path-plus-backslash path is built again in SetCsCaBtn_Click, so the
            // two must change together.
            IniFile ini = new IniFile(Application.StartupPath + "\\ComConfig.ini");
            // A missing key reads back as an empty string (see IniFileWritesAndReadsBack), so the
            // box then starts blank.
            IniFile.strCsCa = ini.IniReadValue("COM", "CsCa");
            CsCaTxt.Text = IniFile.strCsCa;
        }

        private void ShowResult(string ret)
        {
            // Each reply gets its own line, and earlier output is kept.
            ResultTxt.AppendText(ret + "\r\n");
        }

        private void OpenComBtn_Click(object sender, System.EventArgs e)
        {
            try
            {
                // int.Parse throws FormatException on a non-numeric box, which the catch below
                // handles. If parsing or the constructor throws, com keeps its previous instance.
                // The tests expect the codes to map as follows: stop bits 2 gives StopBits.Two and
                // parity 2 gives Parity.Even.
                com = new ComPortClass.ComPortClass(PortNameCmb.Text, int.Parse(BaudRateTxt.Text),
                    int.Parse(DataBitTxt.Text), int.Parse(StopBitTxt.Text), int.Parse(ParityBitTxt.Text));
                ShowResult("串口已打开：" + PortNameCmb.Text);
            }
            catch (Exception ex)
            {
                // The user sees only the message, while the full exception text goes to the log.
                PubFunction.ShowMessageError("打开串口失败：" + ex.Message);
                PubFunction.WriteLog(ex.ToString());
            }
        }

        private void CloseComBtn_Click(object sender, System.EventArgs e)
        {
            // The closed notice is shown without checking any outcome of CloseCom.
            com.CloseCom();
            ShowResult("串口已关闭");
        }

        private void SetCsCaBtn_Click(object sender, System.EventArgs e)
        {
            // The static value is set before the modem call. The INI write that follows runs
            // whatever the reply says, so a number the modem rejects is still saved and restored
            // at the next load.
            IniFile.strCsCa = CsCaTxt.Text;
            ShowResult(com.SetMsgCenter(IniFile.strCsCa));
            IniFile ini = new IniFile(Application.StartupPath + "\\ComConfig.ini");
            ini.IniWriteValue("COM", "CsCa", IniFile.strCsCa);
        }

        private void SendBtn_Click(object sender, System.EventArgs e)
        {
            // After CloseCom this returns the failure text instead of throwing (see
            // SendToComFailsAfterCloseCom).
            ShowResult(com.SendToCom(MobileTxt.Text, MsgTxt.Text));
        }

        private void ATBtn_Click(object sender, System.EventArgs e)
        {
            // Text that is not an AT command comes back as the fixed failure string (see
            // ATCommandSendsOnlyATCommands).
            ShowResult(com.ATCommand(ATCmdTxt.Text));
        }

        private void ReadMsgBtn_Click(object sender, System.EventArgs e)
        {
            ShowResult(com.ReadMsg(MsgIndexTxt.Text));
        }

        private void ReadComBtn_Click(object sender, System.EventArgs e)
        {
            // When nothing is waiting, this returns an empty string at once instead of blocking.
            ShowResult(com.ReadCom());
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox PortNameCmb;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox BaudRateTxt;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox DataBitTxt;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox StopBitTxt;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox ParityBitTxt;
        private System.Windows.Forms.Button OpenComBtn;
        private System.Windows.Forms.Button CloseComBtn;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox CsCaTxt;
        private System.Windows.Forms.Button SetCsCaBtn;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox MobileTxt;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox MsgTxt;
        private System.Windows.Forms.Button SendBtn;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox ATCmdTxt;
        private System.Windows.Forms.Button ATBtn;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox MsgIndexTxt;
        private System.Windows.Forms.Button ReadMsgBtn;
        private System.Windows.Forms.Button ReadComBtn;
        private System.Windows.Forms.TextBox ResultTxt;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.PortNameCmb = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.BaudRateTxt = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.DataBitTxt = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.StopBitTxt = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.ParityBitTxt = new System.Windows.Forms.TextBox();
            this.OpenComBtn = new System.Windows.Forms.Button();
            this.CloseComBtn = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.CsCaTxt = new System.Windows.Forms.TextBox();
            this.SetCsCaBtn = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.MobileTxt = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.MsgTxt = new System.Windows.Forms.TextBox();
            this.SendBtn = new System.Windows.Forms.Button();
            this.label9 = new System.Windows.Forms.Label();
            this.ATCmdTxt = new System.Windows.Forms.TextBox();
            this.ATBtn = new System.Windows.Forms.Button();
            this.label10 = new System.Windows.Forms.Label();
            this.MsgIndexTxt = new System.Windows.Forms.TextBox();
            this.ReadMsgBtn = new System.Windows.Forms.Button();
            this.ReadComBtn = new System.Windows.Forms.Button();
            this.ResultTxt = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(35, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "串口:";
            // 
            // PortNameCmb
            // 
            this.PortNameCmb.Location = new System.Drawing.Point(72, 15);
            this.PortNameCmb.Name = "PortNameCmb";
            this.PortNameCmb.Size = new System.Drawing.Size(110, 20);
            this.PortNameCmb.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(192, 18);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(47, 12);
            this.label2.TabIndex = 2;
            this.label2.Text = "波特率:";
            // 
            // BaudRateTxt
            // 
            this.BaudRateTxt.Location = new System.Drawing.Point(242, 15);
            this.BaudRateTxt.Name = "BaudRateTxt";
            this.BaudRateTxt.Size = new System.Drawing.Size(60, 21);
            this.BaudRateTxt.TabIndex = 3;
            this.BaudRateTxt.Text = "9600";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(312, 18);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(47, 12);
            this.label3.TabIndex = 4;
            this.label3.Text = "数据位:";
            // 
            // DataBitTxt
            // 
            this.DataBitTxt.Location = new System.Drawing.Point(362, 15);
            this.DataBitTxt.Name = "DataBitTxt";
            this.DataBitTxt.Size = new System.Drawing.Size(30, 21);
            this.DataBitTxt.TabIndex = 5;
            this.DataBitTxt.Text = "8";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(402, 18);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(47, 12);
            this.label4.TabIndex = 6;
            this.label4.Text = "停止位:";
            // 
            // StopBitTxt
            // 
            this.StopBitTxt.Location = new System.Drawing.Point(452, 15);
            this.StopBitTxt.Name = "StopBitTxt";
            this.StopBitTxt.Size = new System.Drawing.Size(30, 21);
            this.StopBitTxt.TabIndex = 7;
            this.StopBitTxt.Text = "1";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(492, 18);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(47, 12);
            this.label5.TabIndex = 8;
            this.label5.Text = "校验位:";
            // 
            // ParityBitTxt
            // 
            this.ParityBitTxt.Location = new System.Drawing.Point(542, 15);
            this.ParityBitTxt.Name = "ParityBitTxt";
            this.ParityBitTxt.Size = new System.Drawing.Size(30, 21);
            this.ParityBitTxt.TabIndex = 9;
            this.ParityBitTxt.Text = "0";
            // 
            // OpenComBtn
            // 
            this.OpenComBtn.Location = new System.Drawing.Point(72, 44);
            this.OpenComBtn.Name = "OpenComBtn";
            this.OpenComBtn.Size = new System.Drawing.Size(100, 23);
            this.OpenComBtn.TabIndex = 10;
            this.OpenComBtn.Text = "打开串口";
            this.OpenComBtn.UseVisualStyleBackColor = true;
            this.OpenComBtn.Click += new System.EventHandler(this.OpenComBtn_Click);
            // 
            // CloseComBtn
            // 
            this.CloseComBtn.Location = new System.Drawing.Point(182, 44);
            this.CloseComBtn.Name = "CloseComBtn";
            this.CloseComBtn.Size = new System.Drawing.Size(100, 23);
            this.CloseComBtn.TabIndex = 11;
            this.CloseComBtn.Text = "关闭串口";
            this.CloseComBtn.UseVisualStyleBackColor = true;
            this.CloseComBtn.Click += new System.EventHandler(this.CloseComBtn_Click);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(12, 81);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(59, 12);
            this.label6.TabIndex = 12;
            this.label6.Text = "短信中心:";
            // 
            // CsCaTxt
            // 
            this.CsCaTxt.Location = new System.Drawing.Point(72, 78);
            this.CsCaTxt.Name = "CsCaTxt";
            this.CsCaTxt.Size = new System.Drawing.Size(160, 21);
            this.CsCaTxt.TabIndex = 13;
            // 
            // SetCsCaBtn
            // 
            this.SetCsCaBtn.Location = new System.Drawing.Point(242, 77);
            this.SetCsCaBtn.Name = "SetCsCaBtn";
            this.SetCsCaBtn.Size = new System.Drawing.Size(100, 23);
            this.SetCsCaBtn.TabIndex = 14;
            this.SetCsCaBtn.Text = "设置短信中心";
            this.SetCsCaBtn.UseVisualStyleBackColor = true;
            this.SetCsCaBtn.Click += new System.EventHandler(this.SetCsCaBtn_Click);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(12, 111);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(59, 12);
            this.label7.TabIndex = 15;
            this.label7.Text = "手机号码:";
            // 
            // MobileTxt
            // 
            this.MobileTxt.Location = new System.Drawing.Point(72, 108);
            this.MobileTxt.Name = "MobileTxt";
            this.MobileTxt.Size = new System.Drawing.Size(160, 21);
            this.MobileTxt.TabIndex = 16;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(12, 141);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(59, 12);
            this.label8.TabIndex = 17;
            this.label8.Text = "短信内容:";
            // 
            // MsgTxt
            // 
            this.MsgTxt.Location = new System.Drawing.Point(72, 138);
            this.MsgTxt.Name = "MsgTxt";
            this.MsgTxt.Size = new System.Drawing.Size(390, 21);
            this.MsgTxt.TabIndex = 18;
            // 
            // SendBtn
            // 
            this.SendBtn.Location = new System.Drawing.Point(472, 137);
            this.SendBtn.Name = "SendBtn";
            this.SendBtn.Size = new System.Drawing.Size(100, 23);
            this.SendBtn.TabIndex = 19;
            this.SendBtn.Text = "发送短信";
            this.SendBtn.UseVisualStyleBackColor = true;
            this.SendBtn.Click += new System.EventHandler(this.SendBtn_Click);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(12, 171);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(47, 12);
            this.label9.TabIndex = 20;
            this.label9.Text = "AT指令:";
            // 
            // ATCmdTxt
            // 
            this.ATCmdTxt.Location = new System.Drawing.Point(72, 168);
            this.ATCmdTxt.Name = "ATCmdTxt";
            this.ATCmdTxt.Size = new System.Drawing.Size(160, 21);
            this.ATCmdTxt.TabIndex = 21;
            // 
            // ATBtn
            // 
            this.ATBtn.Location = new System.Drawing.Point(242, 167);
            this.ATBtn.Name = "ATBtn";
            this.ATBtn.Size = new System.Drawing.Size(100, 23);
            this.ATBtn.TabIndex = 22;
            this.ATBtn.Text = "AT指令";
            this.ATBtn.UseVisualStyleBackColor = true;
            this.ATBtn.Click += new System.EventHandler(this.ATBtn_Click);
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(12, 201);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(59, 12);
            this.label10.TabIndex = 23;
            this.label10.Text = "短信序号:";
            // 
            // MsgIndexTxt
            // 
            this.MsgIndexTxt.Location = new System.Drawing.Point(72, 198);
            this.MsgIndexTxt.Name = "MsgIndexTxt";
            this.MsgIndexTxt.Size = new System.Drawing.Size(60, 21);
            this.MsgIndexTxt.TabIndex = 24;
            // 
            // ReadMsgBtn
            // 
            this.ReadMsgBtn.Location = new System.Drawing.Point(142, 197);
            this.ReadMsgBtn.Name = "ReadMsgBtn";
            this.ReadMsgBtn.Size = new System.Drawing.Size(100, 23);
            this.ReadMsgBtn.TabIndex = 25;
            this.ReadMsgBtn.Text = "读取短信";
            this.ReadMsgBtn.UseVisualStyleBackColor = true;
            this.ReadMsgBtn.Click += new System.EventHandler(this.ReadMsgBtn_Click);
            // 
            // ReadComBtn
            // 
            this.ReadComBtn.Location = new System.Drawing.Point(252, 197);
            this.ReadComBtn.Name = "ReadComBtn";
            this.ReadComBtn.Size = new System.Drawing.Size(100, 23);
            this.ReadComBtn.TabIndex = 26;
            this.ReadComBtn.Text = "读缓冲区";
            this.ReadComBtn.UseVisualStyleBackColor = true;
            this.ReadComBtn.Click += new System.EventHandler(this.ReadComBtn_Click);
            // 
            // ResultTxt
            // 
            this.ResultTxt.Location = new System.Drawing.Point(12, 232);
            this.ResultTxt.Multiline = true;
            this.ResultTxt.Name = "ResultTxt";
            this.ResultTxt.ReadOnly = true;
            this.ResultTxt.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.ResultTxt.Size = new System.Drawing.Size(560, 180);
            this.ResultTxt.TabIndex = 27;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 424);
            this.Controls.Add(this.ResultTxt);
            this.Controls.Add(this.ReadComBtn);
            this.Controls.Add(this.ReadMsgBtn);
            this.Controls.Add(this.MsgIndexTxt);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.ATBtn);
            this.Controls.Add(this.ATCmdTxt);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.SendBtn);
            this.Controls.Add(this.MsgTxt);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.MobileTxt);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.SetCsCaBtn);
            this.Controls.Add(this.CsCaTxt);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.CloseComBtn);
            this.Controls.Add(this.OpenComBtn);
            this.Controls.Add(this.ParityBitTxt);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.StopBitTxt);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.DataBitTxt);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.BaudRateTxt);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.PortNameCmb);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "短信猫串口测试";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
