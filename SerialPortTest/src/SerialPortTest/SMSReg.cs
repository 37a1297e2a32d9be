/*
 * Checks whether this machine holds a valid registration code tied to its network card, and lets
 * the user enter one. IsRedId reads the stored code from ComConfig.ini, reads the MAC address,
 * derives five expected 4-hex-digit groups from it with CRC16_C, and sets IS_REGID. The submit
 * button compares the typed groups with those same fields, so IsRedId must run first; before then
 * the expected groups are empty and no entry can match. A match writes the code back to the INI
 * file in the dashed form that ReadIniFile slices.
 */
using System;
using System.Management;
using System.Windows.Forms;
using SerialPortTest.PubLibrary;

namespace SerialPortTest
{
    public class SMSReg : System.Windows.Forms.Form
    {
        public bool IS_REGID;

       

        private string[] STR_KEY = { "A", "0", "B", "1", "C", "2", "D", "3", "E", "4", "F", "5", "9", "6", "8", "7", "C", "5", "B", "2" };
        private string REG_ID1 = "";
        private string REG_ID2 = "";
        private string REG_ID3 = "";
        private string REG_ID4 = "";
        private string REG_ID5 = "";
        private string INI_REG_ID1 = "";
        private string INI_REG_ID2 = "";
        private string INI_REG_ID3 = "";
        private string INI_REG_ID4 = "";
        private string INI_REG_ID5 = "";
        private string NET_CAR_ADDRESS = "";

        public SMSReg()
        {
            //
            // Windows 窗体设计器支持所必需的
            //
            InitializeComponent();
        }
        public void OnLoadData()
        {
            NET_CAR_ADDRESS = GetNetCardMacAddress();
            ComputerIdTxt.Text = GetNetCarAddressPwd();
        }


        /// <summary>
        /// Keeps the MAC of the last IP-enabled adapter that WMI lists, or "" if there is none.
        /// Later Substring calls on that empty string throw.
        /// </summary>
        public string GetNetCardMacAddress()
        {

            ManagementClass MC = new ManagementClass("Win32_NetworkAdapterConfiguration");

            ManagementObjectCollection MOC = MC.GetInstances();

            string str = "";

            foreach (ManagementObject MO in MOC)
            {
                if ((bool)MO["IPEnabled"])
                {
                    str = MO["MacAddress"].ToString();
                }
            }

            return str;
        }
        public string GetNetCardNoStr()
        {
            string NetCard = NET_CAR_ADDRESS;
            // Drops the separators from the 17-character MAC form: "00:1A:2B:3C:4D:5E" becomes
            // "001A2B3C4D5E". The next line joins the same three 4-character pieces in their
            // original order, so the result equals NetCard.
            NetCard = NetCard.Substring(0, 2) + NetCard.Substring(3, 2) + NetCard.Substring(6, 2) + NetCard.Substring(9, 2) + NetCard.Substring(12, 2) + NetCard.Substring(15, 2);
            string Strpwd = NetCard.Substring(0, 4) + NetCard.Substring(4, 4) + NetCard.Substring(8, 4);
            return Strpwd;
        }
        public string GetNetCarAddressPwd()
        {
            Random ro = new Random();
            string Strpwd = "";
            string NetCard = NET_CAR_ADDRESS;
            // Builds the displayed 18-character machine code from random STR_KEY entries mixed
            // with the MAC octets in the order 5, 4, 6, 2, 1, 3. It changes on every call and
            // takes no part in validation.
            Strpwd = STR_KEY[ro.Next(0, 19)].ToString() + STR_KEY[ro.Next(0, 19)].ToString() + NetCard.Substring(12, 2);
            Strpwd = Strpwd + NetCard.Substring(9, 2) + NetCard.Substring(15, 2) + STR_KEY[ro.Next(0, 19)].ToString();
            Strpwd += STR_KEY[ro.Next(0, 19)].ToString();
            Strpwd = Strpwd + NetCard.Substring(3, 2) + NetCard.Substring(0, 2) + NetCard.Substring(6, 2);
            Strpwd = Strpwd + STR_KEY[ro.Next(0, 19)].ToString() + STR_KEY[ro.Next(0, 19)].ToString();
            return Strpwd;
        }



        /// <summary>
        /// Runs a bytewise checksum over the first nLength bytes of data, which must be at least
        /// that long, keeping a two-byte state that starts at 0xFF, 0xFF. Each byte is XORed into
        /// the low byte, followed by eight shift rounds across the pair. nRe 0 returns the high
        /// byte and any other value the low byte.
        /// </summary>
        public byte CRC16_C(byte[] data, int nLength, int nRe)
        {
            byte uSum = 0xFF;
            byte uCRCHi = 0xFF;

            byte i = 0x01;
            byte o_high = 0xa0;
            byte high;
            byte low;
            byte[] pData = data;
            int j;
            for (j = 0; j < nLength; j++)
            {
                uSum ^= pData[j]; /*计算CRC 	*/

                for (int k = 0; k <= 7; k++)
                {
                    high = uCRCHi;
                    low = uSum;

                    uCRCHi >>= 1;
                    uSum >>= 1;

                    if ((high & 0x01) == 0x01)
                    {
                        uSum |= 0x80;
                    }
                    if ((low & 0x01) == 0x01)
                    {
                        uCRCHi ^= o_high;
                        uSum ^= i;
                    }
                }
            }
            if (nRe == 0)
                return uCRCHi;
            else
                return (byte)uSum;
        }

        private static byte[] strToToHexByte(string hexString)
        {

            hexString = hexString.Replace(" ", "");
            // An odd length gets a space appended so that the halved length still covers the last
            // digit; "0A1B" gives {0x0A, 0x1B}.
            if ((hexString.Length % 2) != 0)
                hexString += " ";
            byte[] returnBytes = new byte[hexString.Length / 2];
            for (int i = 0; i < returnBytes.Length; i++)
                returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
            return returnBytes;
        }

        public void ReadIniFile()
        {
            try
            {
                IniFile ini = new IniFile(Application.StartupPath + "\\ComConfig.ini");
                IniFile.strRegId = ini.IniReadValue("COM", "RegId");
                string strCsca = IniFile.strRegId;
                // The stored code must look like "XXXX-XXXX-XXXX-XXXX-XXXX" (24 characters). A
                // shorter or missing value throws here, shows the error, and leaves the INI groups
                // empty, which then fail the comparison.
                INI_REG_ID1 = strCsca.Substring(0, 4);
                INI_REG_ID2 = strCsca.Substring(5, 4);
                INI_REG_ID3 = strCsca.Substring(10, 4);
                INI_REG_ID4 = strCsca.Substring(15, 4);
                INI_REG_ID5 = strCsca.Substring(20, 4);
            }
            catch
            {
                MessageBox.Show("  对不起,注册码不正确！  ");
            }
        }

        public void WriteIniFile()
        {
            IniFile ini = new IniFile(Application.StartupPath + "\\ComConfig.ini");
            string sCsca = "";
            sCsca = RegId1.Text + "-" + RegId2.Text + "-" + RegId3.Text + "-" + RegId4.Text + "-" + RegId5.Text;
            ini.IniWriteValue("COM", "RegId", sCsca);
        }

        public void IsRedId()
        {
            ReadIniFile();
            OnLoadData();
            string mac = GetNetCardNoStr();
            // Each padded string is a whole number of bytes, and the lengths passed below match
            // it: 7, 8, 9, 10 and 10 bytes for the 12-digit MAC plus the extra digits.
            string par1 = mac + "2c";
            string par2 = "e4" + mac + "d2";
            string par3 = "a321" + mac + "b3";
            string par4 = "ad04" + mac + "ec08";
            string par5 = "aece" + mac + "2528";


            byte[] ID1 = new byte[1];
            ID1[0] = CRC16_C(strToToHexByte(par1), 7, 1);
            // Each group is the low byte followed by the high byte as uppercase hex, so the
            // comparison is case-sensitive and typed codes must be uppercase.
            REG_ID1 = ID1[0].ToString("X2");
            ID1[0] = CRC16_C(strToToHexByte(par1), 7, 0);
            REG_ID1 += ID1[0].ToString("X2");

            byte[] ID2 = new byte[1];
            ID2[0] = CRC16_C(strToToHexByte(par2), 8, 1);
            REG_ID2 = ID2[0].ToString("X2");
            ID2[0] = CRC16_C(strToToHexByte(par2), 8, 0);
            REG_ID2 += ID2[0].ToString("X2");

            byte[] ID3 = new byte[1];
            ID3[0] = CRC16_C(strToToHexByte(par3), 9, 1);
            REG_ID3 = ID3[0].ToString("X2");
            ID3[0] = CRC16_C(strToToHexByte(par3), 9, 0);
            REG_ID3 += ID3[0].ToString("X2");

            byte[] ID4 = new byte[1];
            ID4[0] = CRC16_C(strToToHexByte(par4), 10, 1);
            REG_ID4 = ID4[0].ToString("X2");
            ID4[0] = CRC16_C(strToToHexByte(par4), 10, 0);
            REG_ID4 += ID4[0].ToString("X2");

            byte[] ID5 = new byte[1];
            ID5[0] = CRC16_C(strToToHexByte(par5), 10, 1);
            REG_ID5 = ID5[0].ToString("X2");
            ID5[0] = CRC16_C(strToToHexByte(par5), 10, 0);
            REG_ID5 += ID5[0].ToString("X2");

            if ((INI_REG_ID1 == REG_ID1) && (INI_REG_ID2 == REG_ID2) && (INI_REG_ID3 == REG_ID3) && (INI_REG_ID4 == REG_ID4) && (INI_REG_ID5 == REG_ID5))
            {
                IS_REGID = true;
            }
            else
            {
                IS_REGID = false;
            }
        }

        private void button1_Click(object sender, System.EventArgs e)
        {
            bool flag = true;
            // The fields are checked from last to first so that the final Focus call lands on the
            // first empty box.
            if (RegId5.Text == "") { flag = false; RegId5.Focus(); }
            if (RegId4.Text == "") { flag = false; RegId4.Focus(); }
            if (RegId3.Text == "") { flag = false; RegId3.Focus(); }
            if (RegId2.Text == "") { flag = false; RegId2.Focus(); }
            if (RegId1.Text == "") { flag = false; RegId1.Focus(); }
            if (!flag)
            {
                MessageBox.Show("     请输入注册码！     ");
                return;
            }
            if ((RegId1.Text == REG_ID1) && (RegId2.Text == REG_ID2) && (RegId3.Text == REG_ID3) && (RegId4.Text == REG_ID4) && (RegId5.Text == REG_ID5))
            {
                IS_REGID = true;
                // Saves only after a full match, so the file holds a code that IsRedId will accept
                // next time.
                WriteIniFile();
                MessageBox.Show("       注册成功！       ");
                Close();
            }
            else
            {
                IS_REGID = false;
                MessageBox.Show("  对不起,注册码不正确！  ");
            }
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
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.TextBox RegId5;
        private System.Windows.Forms.TextBox RegId4;
        private System.Windows.Forms.TextBox RegId3;
        private System.Windows.Forms.TextBox RegId2;
        private System.Windows.Forms.TextBox RegId1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox ComputerIdTxt;
        private System.Windows.Forms.Label label1;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label4;

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.label3 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.RegId5 = new System.Windows.Forms.TextBox();
            this.RegId4 = new System.Windows.Forms.TextBox();
            this.RegId3 = new System.Windows.Forms.TextBox();
            this.RegId2 = new System.Windows.Forms.TextBox();
            this.RegId1 = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.ComputerIdTxt = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.ForeColor = System.Drawing.Color.Red;
            this.label3.Location = new System.Drawing.Point(34, 127);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(305, 12);
            this.label3.TabIndex = 19;
            this.label3.Text = "注意:如您没有注册码,请与我们联系,将机器码告诉我们!";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(88, 97);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 18;
            this.button1.Text = "注册提交";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // RegId5
            // 
            this.RegId5.Location = new System.Drawing.Point(272, 55);
            this.RegId5.Name = "RegId5";
            this.RegId5.Size = new System.Drawing.Size(40, 21);
            this.RegId5.TabIndex = 17;
            // 
            // RegId4
            // 
            this.RegId4.Location = new System.Drawing.Point(226, 55);
            this.RegId4.Name = "RegId4";
            this.RegId4.Size = new System.Drawing.Size(40, 21);
            this.RegId4.TabIndex = 16;
            // 
            // RegId3
            // 
            this.RegId3.Location = new System.Drawing.Point(180, 55);
            this.RegId3.Name = "RegId3";
            this.RegId3.Size = new System.Drawing.Size(40, 21);
            this.RegId3.TabIndex = 15;
            // 
            // RegId2
            // 
            this.RegId2.Location = new System.Drawing.Point(134, 55);
            this.RegId2.Name = "RegId2";
            this.RegId2.Size = new System.Drawing.Size(40, 21);
            this.RegId2.TabIndex = 14;
            // 
            // RegId1
            // 
            this.RegId1.Location = new System.Drawing.Point(88, 55);
            this.RegId1.Name = "RegId1";
            this.RegId1.Size = new System.Drawing.Size(40, 21);
            this.RegId1.TabIndex = 13;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(34, 60);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(47, 12);
            this.label2.TabIndex = 12;
            this.label2.Text = "注册码:";
            // 
            // ComputerIdTxt
            // 
            this.ComputerIdTxt.Location = new System.Drawing.Point(88, 17);
            this.ComputerIdTxt.Name = "ComputerIdTxt";
            this.ComputerIdTxt.ReadOnly = true;
            this.ComputerIdTxt.Size = new System.Drawing.Size(185, 21);
            this.ComputerIdTxt.TabIndex = 11;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(34, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(47, 12);
            this.label1.TabIndex = 10;
            this.label1.Text = "机器码:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.ForeColor = System.Drawing.Color.Red;
            this.label4.Location = new System.Drawing.Point(224, 108);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(107, 12);
            this.label4.TabIndex = 31;
            this.label4.Text = "客服QQ:1000000001";
            // 
            // SMSReg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(364, 157);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.RegId5);
            this.Controls.Add(this.RegId4);
            this.Controls.Add(this.RegId3);
            this.Controls.Add(this.RegId2);
            this.Controls.Add(this.RegId1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.ComputerIdTxt);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "SMSReg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "注册验证";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
