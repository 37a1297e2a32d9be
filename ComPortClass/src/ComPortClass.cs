using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Ports;
using System.Threading;
using System.Text.RegularExpressions;
using System.Windows.Forms;
namespace ComPortClass
{
    /// <summary>
    /// Each instance owns one modem connection through sp, and each method assumes the read buffer
    /// holds only the reply to its own command, so calls are meant to be made one at a time.
    /// </summary>
    public class ComPortClass
    {
        #region PDU固定参数
        /// <summary>
        /// Each constant is a two-digit hex string, i.e. one PDU octet written as text.
        /// </summary>
        private const string CSCACode = "00";//短信中心号码的类型
        private const string FO = "11";  //第一个八位组
        private const string TPMR = "00"; //信息参照号，消息发出前自动加1
        private const string MBLenth = "0D";//发出的号码长度
        private const string TAddress = "91";//发出的号码类型
        private const string QH = "68";//国际区号86
        private const string PID = "00";//协议类型
        private const string CodeMode = "08";//编码模式
        private const string Msg_Time = "01";//有效期限
        #endregion
        /// <summary>
        /// Public so callers can configure, open or subscribe to it directly; with the default
        /// constructor it stays closed with SerialPort's default settings.
        /// </summary>
        public SerialPort sp = new SerialPort();
        public ComPortClass()
        { }
        /// <summary>
        /// All settings are applied before Open so the port opens with them; if the port name does
        /// not exist or is in use, the exception from Open reaches the caller.
        /// </summary>
        public ComPortClass(string PortName, int BaudRate, 
            int DataBit, int StopBit, int ParityBit)
        {
            sp.BaudRate = BaudRate;
            sp.DataBits = DataBit;
            // Enum.Parse on the number's text gives the enum member with that value, e.g. StopBit
            // 1 gives StopBits.One and ParityBit 2 gives Parity.Even.
            sp.StopBits = (StopBits)Enum.Parse(typeof(StopBits), StopBit.ToString());
            sp.Parity = (Parity)Enum.Parse(typeof(Parity), ParityBit.ToString());
            sp.PortName = PortName;
            sp.Open();
        }
        /// <summary>
        /// 设置短信中心
        /// </summary>
        /// <param name="CenterNum"></param>
        public string SetMsgCenter(string CenterNum)
        {
            // +86 is put in front of CenterNum, so the number is passed without a country code;
            // ;&W follows on the same line and CR ends the command.
            try
            {
                //将英文字符串编码为字节序列
                string sendcms = "AT+CSCA=+86" + CenterNum +";&W" + (char)13;
                sp.Write(sendcms);
                // A fixed wait stands in for waiting on a terminator: whatever has arrived after
                // 500 ms is returned, and anything later stays buffered for the next read.
                System.Threading.Thread.Sleep(500);
                //读取返回信息
                Byte[] ReceivedData = new Byte[sp.BytesToRead];
                // BytesToRead is sampled once, so an empty buffer gives an empty array and an
                // empty string, not an error.
                sp.Read(ReceivedData, 0, ReceivedData.Length);
                return Encoding.ASCII.GetString(ReceivedData);
            }
            catch
            {
                // Any exception, including a port that is not open, ends here, and the caller
                // can't tell which one it was.
                return "失败！";
            }
        }
        #region 发送短信===============
        /// <summary>
        /// 发送短信
        /// </summary>
        /// <param name="mobile">接收短信手机号</param>
        /// <param name="msgTxt">短信内容</param>
        /// <returns>短信发送结果</returns>
        public string SendToCom(string mobile, string msgTxt)
        {
            try
            {
                // SendCDMASms never reads, so the replies to its three writes stay buffered and
                // come back in the text below together with the submit result.
                SendCDMASms(msgTxt,mobile);
                // The modem answers the submit only once the network has taken it, so the pause is
                // longer here (1000 ms) before BytesToRead is taken.
                System.Threading.Thread.Sleep(1000);
                Byte[] ReceivedData = new Byte[sp.BytesToRead];
                sp.Read(ReceivedData, 0, ReceivedData.Length);
                return Encoding.ASCII.GetString(ReceivedData);
            }
            catch
            {
                return "发送失败！";
            }
        }

        /// <summary>
        /// 发送CDMA短信
        /// </summary>
        /// <param name="content"></param>
        /// <param name="phone"></param>
        private void SendCDMASms(string content, string phone)
        {
            //设置发送短信方式
            byte[] con = Encoding.BigEndianUnicode.GetBytes(content);  
            // Only a leading 86 is removed: 8613... becomes 13..., while an 86 later in the number
            // is left alone.
            if (phone.IndexOf("86") == 0)
            {
                phone = phone.Substring(2);  //设置短信发送号码
            }
            // Each write is followed by a 500 ms pause so the modem has handled it before the next
            // write; no reply is checked, so a rejected command does not stop the later steps.
            sp.Write("AT+ZMSGL=6,4" + (char)13);
            System.Threading.Thread.Sleep(500);

            //设置发送中文短信，
            sp.Write("AT+CMGS=\"" + phone + "\"," + con.Length + (char)13);
            // The length in AT+CMGS is the byte count of the big-endian UTF-16 text, two bytes per
            // character, so a four-character message announces 8.
            System.Threading.Thread.Sleep(500);

            // The bytes go out as they are, not as hex text as in the PDU path.
            sp.Write(con, 0, con.Length);  //STM模块需要以顺序的字节写入串口
            System.Threading.Thread.Sleep(500);

            // send[0] keeps its default 0, so the terminator goes out as a zero byte followed by
            // 26.
            byte[] send = new byte[2];
            send[1] = 26;
            sp.Write(send, 0, send.Length);  //要发送的短信内容，
            //    　　 ① char(26)包含的短信内容，发短信
            //    　　 ②char(27)包含的短信内容，取消当前短信的发送
        }

        /// <summary>
        /// Writes AT+CMGS with a length taken from the PDU, then the PDU text, then character 26
        /// and CR; PduStr is called twice with the same inputs, so both calls give the same string.
        /// </summary>
        private void SendPdu(string mobile, string message)
        {
            string path;
            //GSM模块发送AT指令
            path = "";
            string nCount = "";
            int n = 0;
            path = PduStr(mobile, message);
            //关键在这里，n3是信息的长度，除2是为了去除刚才两个空位的影响
            n = (path.Length - 2) / 2;
            // Example: a 60-character PDU gives n = (60 - 2) / 2 = 29; integer division rounds an
            // odd length down.
            nCount = n.ToString();
            path = "AT+CMGS=" + nCount;
            //　　那么这个n的大小会影响到短信是否能正确的发送，
            //    　　 n过小可能会使发生的字段丢失而导致短信质量变差，
            //    　　 n过大则会在GSM模块中默认加入短信中心号，
            //    　　 而这样GSM模块就不会把PDU串中的短信中心号认作短信中心号。
            //    　　 所以这个n的大小取决于发送的内容的差别.通过测试，n的值应为PDU总参数除2，
            //    　　 减去“8600”或“8613800100500”的字符数除2，再减1。做短信功能测试。
            sp.Write(path + (char)13);
            // Pauses here are 200 ms, not 500 ms, and the modem's prompt is not read before the
            // PDU is written.
            System.Threading.Thread.Sleep(200);
            //发送正文，以ctrl+z结尾
            path = PduStr(mobile, message);
            sp.Write(path);
            System.Threading.Thread.Sleep(200);
            // ConvertFromUtf32(26) is the single character 26 that ends the body.
            sp.Write(Char.ConvertFromUtf32(26) + (char)13);
        }

        //构造PDU流
        private string PduStr(string mobile, string content)
        {
            //从当前串口对象sp得到的短信内容
            string number = "";
            string newContent = "";
            // smsDecodedNumber runs even for 10086, but its result is used only in the other
            // branch.
            number = smsDecodedNumber(mobile); //调用短信转码后的号码
            // The two-digit length that smsPDUEncoded puts first must come directly before the
            // text, so newContent is always the last part of the PDU.
            newContent = smsPDUEncoded(content); //调用短信转码后的指定内容
            //经过号码和信息内容的编码后，将它们同原先指定的短信串的固定部分连接成一个整体，可供提交。
            if (mobile == "10086")
            { return "0011000581018" + "0F6" + "000800" + newContent; }
            else
            { return "0011000D91" + number + "000801" + newContent; }
        }
        #endregion


        #region 检测AT指令==============
        /// <summary>
        /// 检测AT指令
        /// </summary>
        /// <param name="ATCmd">输入的AT指令</param>
        /// <returns></returns>
        public string ATCommand(string ATCmd)
        {
            try
            {
                string sendcms;
                // Only the first two characters are checked, ignoring case, so AT, at and aT all
                // pass; input shorter than two characters makes Substring throw and ends in the
                // catch with the same failure text.
                if (ATCmd.Substring(0, 2).ToLower() != "at")
                {
                    return "失败！";
                }
                //将英文字符串编码为字节序列
                sendcms = ATCmd + (char)13;
                sp.Write(sendcms);
                System.Threading.Thread.Sleep(500);
                //读取返回信息
                Byte[] ReceivedData = new Byte[sp.BytesToRead];
                sp.Read(ReceivedData, 0, ReceivedData.Length);
                return Encoding.ASCII.GetString(ReceivedData);
            }
            catch
            {
                return "失败！";
            }
        }
        #endregion
        /// <summary>
        /// 读指定位置的短信
        /// </summary>
        /// <param name="msgIndex">短信序号</param>
        /// <returns></returns>
        public string ReadMsg(string msgIndex)
        {
            // Reads one stored message and formats its body, sender and time, then reads and
            // deletes every message named by a CMTI notification in the same reply; a missing
            // header, comma or CRLF makes an index call throw and lands in the outer catch.
            try
            {
                sp.Write("AT+CMGR =" + msgIndex + (char)13);
                System.Threading.Thread.Sleep(1000);

                Byte[] ReceivedData = new Byte[sp.BytesToRead];
                sp.Read(ReceivedData, 0, ReceivedData.Length);
                string showRev = Encoding.ASCII.GetString(ReceivedData);

                int cmgrIndex = 0;
                int index1 = 0;
                int index2 = 0;
                string splitRev = ""; //分割接收的字符串
                string tele = "";   //电话号码
                string dateTime = ""; //信息时间
                string result = "";   //短信内容
                int conCount = 0;  //回车换行的计数
                byte[] resultByte = null;
                byte[] resultByte1 = null;
                string Message1 = "";
                // OK anywhere in the reply counts as success; a reply without it takes the else
                // branch.
                if (showRev.Contains("OK"))
                {
                    cmgrIndex = showRev.IndexOf("+CMGR:"); //得到"+CMGR字符"在字符串中的位置
                    // From here on parsing works on splitRev; if the header is missing, IndexOf
                    // gives -1, Substring(-1) throws and the catch answers.
                    splitRev = showRev.Substring(cmgrIndex);
                    //得到电话号码
                    cmgrIndex = splitRev.IndexOf(",");
                    // The number starts two characters after the first comma, past the comma and
                    // the opening quote; five characters are kept when they equal 10001, otherwise
                    // eleven.
                    tele = splitRev.Substring(cmgrIndex + 2, 5);
                    if (tele == "10001")
                    { tele = tele; }
                    else
                        tele = splitRev.Substring(cmgrIndex + 2, 11);
                    //得到信息时间
                    index1 = splitRev.IndexOf(",", cmgrIndex + 1);
                    index2 = splitRev.IndexOf(",", index1 + 1);
                    // index1 and index2 are the second and third commas; the slice skips the comma
                    // and quote and drops the closing quote: for ,"X", with X of n characters,
                    // index2 - index1 is n + 3 and the length is n.
                    dateTime = splitRev.Substring(index1 + 2, (index2 - index1 - 2) - 1);
                    cmgrIndex = splitRev.IndexOf("\r\n");
                    //得到短信内容
                    Message1 = splitRev.Substring(cmgrIndex - 4, 1);
                    if (Message1 == "4")
                    {
                        // The UTF-16 body is cut from the raw bytes, not from showRev, because
                        // ASCII decoding turns every byte above 127 into ?; the loop finds the
                        // six-byte marker tested below and copies from there to the end.
                        for (int i = 0; i < ReceivedData.Length; i++)
                        {
                            if (ReceivedData[i] == 43 && ReceivedData[i + 1] == 67 && ReceivedData[i + 2] == 77 && ReceivedData[i + 3] == 71 && ReceivedData[i + 4] == 82 && ReceivedData[i + 5] == 58)
                            {
                                resultByte = new byte[ReceivedData.Length - i];
                                Array.Copy(ReceivedData, i, resultByte, 0, ReceivedData.Length - i);
                                break;
                            }
                        }
                        for (int i = 0; i < resultByte.Length; i++)
                        {
                            // 0x0D 0x0A is CRLF: the first one ends the header line and the second
                            // ends the body.
                            if (resultByte[i] == 0x0D && resultByte[i + 1] == 0x0A)
                            {
                                conCount++;
                                if (conCount == 1)
                                {
                                    cmgrIndex = i;
                                }
                                if (conCount == 2)
                                {
                                    index1 = i;
                                    break;
                                }
                            }
                        }
                        // The body is the bytes between the two CRLFs: with the first at 40 and
                        // the second at 50, bytes 42 to 49 give 8 bytes, decoded as 4 characters.
                        resultByte1 = new byte[index1 - cmgrIndex - 2];
                        Array.Copy(resultByte, cmgrIndex + 2, resultByte1, 0, index1 - cmgrIndex - 2);
                        result = Encoding.BigEndianUnicode.GetString(resultByte1);
                    }
                    if (Message1 == "2")
                    {
                        cmgrIndex = splitRev.IndexOf("\r\n");
                        index1 = splitRev.IndexOf("\r\n", cmgrIndex + 2);
                        // The plain-text body is the line between the first and second CRLF of
                        // splitRev.
                        result = splitRev.Substring(cmgrIndex + 2, index1 - cmgrIndex - 2);
                    }
                    if (result != "")
                    {
                        string retstr = "内容：" + result + "  发送者：" + tele + "  接收时间：" + dateTime;
                        //======读完当前短信后  顺便会读取其它短信并删除
                        string[] tmpArr = showRev.Split(new char[] { '+' });
                        for (int i = 0; i < tmpArr.Length; i++)
                        {
                            if (tmpArr[i].Length > 5)
                            {
                                if (tmpArr[i].Substring(0, 4) == "CMTI")
                                {
                                    int k = tmpArr[i].IndexOf(",");
                                    string msgIdx = tmpArr[i].Substring(k + 1).Split(new char[] { '\r', '\n' })[0];
                                    // ReadMsg2 has no notification pass, so notifications are not
                                    // followed further; the reply to AT+CMGD is discarded. Only
                                    // indexes from notifications are deleted, and the message at
                                    // msgIndex stays stored.
                                    retstr += ReadMsg2(msgIdx);
                                    ATCommand("AT+CMGD=" + msgIdx);
                                    // The pause gives the delete time to finish before the next
                                    // read command is written.
                                    Thread.Sleep(200);
                                }
                            }
                        }
                        //=============
                        return retstr;
                    }
                    else
                        return "当前位置没有短信内容！";
                }
                else
                {
                    return "读取短信错误！";
                }
            }
            catch
            {
                return "读取信息失败！";
            }
        }
        /// <summary>
        /// Same read and parse as ReadMsg, with a leading space in the result so appended entries
        /// stay apart, and with no CMTI pass and no deletion.
        /// </summary>
        public string ReadMsg2(string msgIndex)
        {
            try  
            {
                sp.Write("AT+CMGR =" + msgIndex + (char)13);
                System.Threading.Thread.Sleep(1000);
                Byte[] ReceivedData = new Byte[sp.BytesToRead];
                sp.Read(ReceivedData, 0, ReceivedData.Length);
                string showRev = Encoding.ASCII.GetString(ReceivedData);
                int cmgrIndex = 0;
                int index1 = 0;
                int index2 = 0;
                string splitRev = ""; //分割接收的字符串
                string tele = "";   //电话号码
                string dateTime = ""; //信息时间
                string result = "";   //短信内容
                int conCount = 0;  //回车换行的计数
                byte[] resultByte = null;
                byte[] resultByte1 = null;
                String Message = "";
                if (showRev.Contains("OK"))
                {
                    cmgrIndex = showRev.IndexOf("+CMGR:"); //得到"+CMGR字符"在字符串中的位置
                    splitRev = showRev.Substring(cmgrIndex);
                    //得到电话号码
                    cmgrIndex = splitRev.IndexOf(",");
                    tele = splitRev.Substring(cmgrIndex + 2, 5);
                    if (tele == "10001")
                    { tele = tele; }
                    else
                        tele = splitRev.Substring(cmgrIndex + 2, 11);
                    //得到信息时间
                    index1 = splitRev.IndexOf(",", cmgrIndex + 1);
                    index2 = splitRev.IndexOf(",", index1 + 1);
                    dateTime = splitRev.Substring(index1 + 2, (index2 - index1 - 2) - 1);
                    cmgrIndex = splitRev.IndexOf("\r\n");
                    //得到短信内容
                    Message = splitRev.Substring(cmgrIndex - 4, 1);
                    if (Message == "4")
                    {
                        for (int i = 0; i < ReceivedData.Length; i++)
                        {
                            if (ReceivedData[i] == 43 && ReceivedData[i + 1] == 67 && ReceivedData[i + 2] == 77 && ReceivedData[i + 3] == 71 && ReceivedData[i + 4] == 82 && ReceivedData[i + 5] == 58)
                            {
                                resultByte = new byte[ReceivedData.Length - i];
                                Array.Copy(ReceivedData, i, resultByte, 0, ReceivedData.Length - i);
                                break;
                            }
                        }
                        for (int i = 0; i < resultByte.Length; i++)
                        {
                            if (resultByte[i] == 0x0D && resultByte[i + 1] == 0x0A)
                            {
                                conCount++;
                                if (conCount == 1)
                                {
                                    cmgrIndex = i;
                                }
                                if (conCount == 2)
                                {
                                    index1 = i;
                                    break;
                                }
                            }
                        }
                        resultByte1 = new byte[index1 - cmgrIndex - 2];
                        Array.Copy(resultByte, cmgrIndex + 2, resultByte1, 0, index1 - cmgrIndex - 2);
                        result = Encoding.BigEndianUnicode.GetString(resultByte1);
                    }
                    if (Message == "2")
                    {
                        cmgrIndex = splitRev.IndexOf("\r\n");
                        index1 = splitRev.IndexOf("\r\n", cmgrIndex + 2);
                        result = splitRev.Substring(cmgrIndex + 2, index1 - cmgrIndex - 2);
                    }
                    if (result != "")
                    {
                        string retstr = " 内容：" + result + "  发送者：" + tele + "  接收时间：" + dateTime;
                        return retstr;
                    }
                    else
                        return "当前位置没有短信内容！";
                }
                else
                {
                    return "读取短信错误！";
                }
            }
            catch
            {
                return "读取信息失败！";
            }
        }
        /// <summary>
        /// 读取串口缓冲区中的数据
        /// </summary>
        public string ReadCom()
        {
            // No command and no wait: returns only what is buffered right now, or an empty string
            // if nothing is.
            try
            {
                Byte[] ReceivedData = new Byte[sp.BytesToRead];
                sp.Read(ReceivedData, 0, ReceivedData.Length);
                return Encoding.ASCII.GetString(ReceivedData);
            }
            catch
            {
                return "读取信息失败";
            }
        }
        /// <summary>
        /// 关闭串口程序
        /// </summary>
        public void CloseCom()
        {
            // After Dispose this sp can't be opened again, so reconnecting needs a new
            // ComPortClass.
            sp.Dispose();
            sp.Close();
        }

        /// <summary>
        /// 接收数据DataReceived事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sp_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // ReadExisting empties the buffer; if this handler is attached to sp.DataReceived, the
            // reads that other methods make after their sleeps find less data or none.
            MessageBox.Show(sp.ReadExisting());
        }
        private void sp_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {

        }
        #region 函数说明=============================
        /// <summary> 短信正文编码 </summary>
        /// <param name="srvContent">短信正文</param>
        /// <returns>已编码完成的短信正文编码</returns>
        private string smsPDUEncoded(string srvContent)
        {
            //按指定编码返回字符串
            Encoding pContent = Encoding.BigEndianUnicode;
            // Gives the hex text of the big-endian UTF-16 bytes with their byte count first as
            // hex: Hi gives bytes 00 48 00 69, text 00480069, count 8 / 2 = 4, result 0400480069.
            string strContent = null;
            //字符串转为字节数组
            Byte[] bytes = pContent.GetBytes(srvContent);
            // BitConverter.ToString on one byte gives two uppercase hex digits and no dash, so the
            // text grows by two characters per byte.
            for (int i = 0; i < bytes.Length; i++)
            {
                //以一个十六进制的数值表示两位数，转为字符串（256）
                strContent += BitConverter.ToString(bytes, i, 1);
            }
            //算出字符长度，“2”为16进制的2位数，即为固定格式“00XX”，
            strContent = string.Format("{0:X2}{1}", strContent.Length / 2, strContent);
            // X2 pads to at least two digits; 128 or more characters make a count of 256 or more,
            // which takes three digits.
            return strContent;  //pdu部分的短信内容（405A006800680075006B0065006E006700200077006F0072006C00640021）
        }
        /// <summary> 短信号码编码 </summary>
        /// <param name="srvNumber">指定发送短信的手机号码</param>
        /// <returns>短信号码编码，以“F”结尾</returns>
        private string smsDecodedNumber(string srvNumber)
        {
            // Swaps each digit pair: 12345 becomes 8612345, the pairs 86 12 34 become 68 21 43,
            // and the odd last digit 5 becomes F5, giving 682143F5. A number shorter than two
            // characters makes Substring throw.
            string strNumber = null;
            //判断被编码的号码中有没有“86”，没有则附上，有就不管
            if (srvNumber.Substring(0, 2) != "86")
            { srvNumber = string.Format("86{0}", srvNumber); }
            int strSrvLength = srvNumber.Length;  //取得字符长度
            //从字符索引“1”开始，每次的索引值加“2”
            for (int i = 1; i < strSrvLength; i += 2)
            {
                //取被编码的号码字符串的第2个字符串，字符按索引依次拼接strNumber
                strNumber += srvNumber[i];
                //取被编码的号码字符串的第1个字符串，字符按索引依次拼接strNumber
                strNumber += srvNumber[i - 1];
            }
            //如果被编码的号码长度是奇数个的话 那么就补充一个'F'在结尾
            if (strSrvLength % 2 != 0)
            {
                // For an odd length the loop stops before the last digit, so that digit is added
                // here after the F.
                strNumber += 'F';
                //把号码的最后一位数保存下来，再拼接到字符之后
                strNumber += srvNumber[strSrvLength - 1];
            }
            return strNumber;
        }

        /// <summary>
        /// The text starts at hex position 58, a fixed offset into the PDU; padding with 0 to a
        /// multiple of 14 hex digits makes whole 7-octet blocks, each holding eight 7-bit
        /// characters.
        /// </summary>
        private string GetTextFromPdu_7Bit(string pdu)
        {
            //因下载短信的内容编码为7BIT，所以每7bit转为一个字符

            string TextToStr = pdu.Substring(58);  //截取短信文本部分   
            string resultStr = "";
            while (TextToStr.Length % 14 != 0)  //当文本长度不为14位整数倍数时候，将缺少的补0
            {
                TextToStr += "0";
            }
            //将pdu中的编码部分转为二进制字符串，以4位为1组
            char[] pduCharArray = TextToStr.ToCharArray();
            string pduBinaryStr = "";
            //便利集合中的每一个字符，串联成为1个二进制格式的字符串
            for (int i = 0; i < pduCharArray.Length; i++)
            {
                // GetBinary turns each hex digit into four bits, most significant first, so each
                // octet becomes eight characters of 0 and 1.
                pduBinaryStr += this.GetBinary(pduCharArray[i]);
            }
            char[] pduBinaryCharArray = pduBinaryStr.ToCharArray();

            // Each 56-bit block is rearranged into eight 7-bit groups, each with its most
            // significant bit first, and each group is then read as one character code.
            for (int j = 0; j < pduBinaryCharArray.Length; j += 56)
            {
                char[] OldCharArray = new char[56];
                int i;
                for (i = 0; i < 56; i++)
                {
                    OldCharArray[i] = pduBinaryCharArray[i + j];
                }

                char[] NewCharArray = new char[56];
                //7bin模式下，八个7bit字符的最大长度为56bit

                for (int k = 0; k < 7; k++)  //处理第一个七位字符结构
                {
                    // Character 1 is the low seven bits of octet 1, old positions 1 to 7.
                    NewCharArray[k] = OldCharArray[k + 1];
                }

                for (int k = 1; k <= 6; k++)  //处理中间段，9-47位字符
                {
                    for (int m = k * 7; m < (k + 1) * 7 - k; m++)
                    {
                        // For k = 1, new positions 7 to 12 take old 10 to 15, the low six bits of
                        // octet 2, and position 13 takes old 0, the top bit of octet 1; in general
                        // character k+1 joins the low 7-k bits of octet k+1 with the top k bits of
                        // octet k.
                        NewCharArray[m] = OldCharArray[m + (k * 2 + 1)];
                    }
                    for (int n = (k + 1) * 7 - k; n < (k + 1) * 7; n++)
                    {
                        NewCharArray[n] = OldCharArray[n - ((7 - k) * 2 + 1)];
                    }
                }
                for (int k = 49; k < 56; k++)  //处理第7、8组
                {
                    // Character 8 is the top seven bits of octet 7, old positions 48 to 54.
                    NewCharArray[k] = OldCharArray[k - 1];
                }

                //7位合成一个字符，字符对应ascii码表中的值，这里需要换成英汉字使用的gb2312格式              
                for (int k = 0; k < 56; k += 7)
                {
                    int asciiNumber = 0;
                    for (i = 0; i < 7; i++)
                    {
                        // Bits are weighted 64 down to 1, so 1000001 gives 65.
                        asciiNumber += Convert.ToInt16(NewCharArray[k + i].ToString()) * (int)Math.Pow(2, (6 - i));
                    }
                    resultStr += (char)asciiNumber;  //连接当前转换后的值，返回的是一个字符串
                }
            }
            return resultStr;
        }

        //将16进制的字符转换为一个4位长的二进制字符串
        private string GetBinary(char Hex)
        {
            // Only 0-9 and uppercase A-F give values 0 to 15. For A the value is 10, binary 1010;
            // the mask tests bit 3 while num shifts left each time, giving 1, 0, 1, 0.
            int num;

            //字符0-9转为整数0-9
            if ((Hex >= 0x30) && (Hex <= 0x39))
            {
                num = Convert.ToInt16(Hex - 0x30);
            }
            else
            {
                num = Convert.ToInt16(Hex - 0x41) + 10;  //字符A至F 转换为整数
            }

            int mask = 0x08;
            StringBuilder strBinary = new StringBuilder();  //创建一个2进制的空字符串
            for (int i = 0; i < 4; i++)
            {
                strBinary.Append((num & mask) == 0 ? "0" : "1");
                num <<= 1;
            }
            return strBinary.ToString();
        }

        /// <summary>
        /// From hex position 58, every four hex digits form one UTF-16 code unit: 0041 gives 4 × 16
        /// + 1 = 65, the letter A.
        /// </summary>
        private string GetTextFromPdu_UCS2(string pdu)
        {
            //中文编码为ucs2的文本解码方式 ，格式6D4B8BD5007400450057003D 转换为 测试EW=
            string TextToStr = pdu.Substring(58);  //截取短信文本部分
            string resultStr = "";
            char[] OldCharArray = TextToStr.ToCharArray();

            for (int i = 0; i < OldCharArray.Length; i += 4)
            {
                int asciiNumber = 0;
                for (int j = 0; j < 4; j++)
                {
                    asciiNumber += this.HexToDec(OldCharArray[i + j]) * (int)Math.Pow(16, (3 - j));
                }
                resultStr += (char)(asciiNumber);
            }
            return resultStr;

        }

        /// <summary>
        /// Same decoding as GetTextFromPdu_UCS2 but starting at position 50; in the 10086 helpers
        /// every field after the sender sits eight hex digits earlier.
        /// </summary>
        private string GetTextFromPdu_UCS2_10086(string pdu)
        {
            //中文编码为ucs2的文本解码方式 ，格式6D4B8BD5007400450057003D 转换为 测试EW=
            string TextToStr = pdu.Substring(50);  //截取短信文本部分
            string resultStr = "";
            char[] OldCharArray = TextToStr.ToCharArray();
            for (int i = 0; i < OldCharArray.Length; i += 4)
            {
                int asciiNumber = 0;
                for (int j = 0; j < 4; j++)
                {
                    asciiNumber += this.HexToDec(OldCharArray[i + j]) * (int)Math.Pow(16, (3 - j));
                }
                resultStr += (char)(asciiNumber);
            }
            return resultStr;

        }

        /// <summary>
        /// Same mapping as the first step of GetBinary: only 0-9 and uppercase A-F give 0 to 15.
        /// </summary>
        private int HexToDec(char Hex)
        {
            //将十六进制的字符转为对应数值
            int num;
            if ((Hex >= 0x30) && (Hex <= 0x39))
            {
                num = Convert.ToInt16(Hex - 0x30);
            }
            else
            {
                num = Convert.ToInt16(Hex - 0x41) + 10;
            }
            return num;
        }

        //截取发短信的 发送人的手机号码
        private string GetTeleFromPdu(string pdu)
        {
            // The 12 hex characters from position 26 hold the sender's digits pair-swapped with a
            // trailing F: 3121436587F9 becomes 13123456789F and the first 11 are kept.
            string getTeleStr = pdu.Substring(26, 12);
            string resolveTele = "";
            //对每个位置上的字符互换最后串联并返回字符串
            char[] OldCharArray = getTeleStr.ToCharArray();
            for (int i = 0; i < OldCharArray.Length; i += 2)
            {
                resolveTele += OldCharArray[i + 1].ToString();
                resolveTele += OldCharArray[i].ToString();
            }
            resolveTele = resolveTele.Substring(0, 11);  //手机号为11位，去除结尾的“F”
            return resolveTele;
        }

        //截取发短信的 10086发送的号码
        private string GetTeleFromPdu_10086(string pdu)
        {
            // Six characters from position 24 give five digits once swapped and the sixth is
            // dropped.
            string getTeleStr = pdu.Substring(24, 6);
            string resolveTele = "";
            //对每个位置上的字符互换最后串联并返回字符串
            char[] OldCharArray = getTeleStr.ToCharArray();
            for (int i = 0; i < OldCharArray.Length; i += 2)
            {
                resolveTele += OldCharArray[i + 1].ToString();
                resolveTele += OldCharArray[i].ToString();
            }
            resolveTele = resolveTele.Substring(0, 5);
            return resolveTele;
        }

        //截取发送信息的发送时间
        private string GetTimeFromPdu(string pdu)
        {
            // Fourteen digits from position 42; after swapping, the first twelve are year, month,
            // day, hour, minute and second, two digits each, 20 is prefixed to the year, and the
            // last two digits are not used.
            string getTimeStr = pdu.Substring(42, 14);
            string resultTimeStr = "";
            //对每个位置上的字符互换最后串联并返回字符串
            char[] OldCharArray = getTimeStr.ToCharArray();
            for (int i = 0; i < OldCharArray.Length; i += 2)
            {
                resultTimeStr += OldCharArray[i + 1].ToString();
                resultTimeStr += OldCharArray[i].ToString();
            }
            resultTimeStr = "20" + resultTimeStr;
            resultTimeStr = resultTimeStr.Substring(0, 4) + "-" + resultTimeStr.Substring(4, 2) + "-" + resultTimeStr.Substring(6, 2) + " " + resultTimeStr.Substring(8, 2) + ":" + resultTimeStr.Substring(10, 2) + ":" + resultTimeStr.Substring(12, 2);
            return resultTimeStr;
        }

        //截取发送信息的发送时间10086
        private string GetTimeFromPdu_10086(string pdu)
        {
            // Same as GetTimeFromPdu with the field at position 34.
            string getTimeStr = pdu.Substring(34, 14);
            string resultTimeStr = "";
            //对每个位置上的字符互换最后串联并返回字符串
            char[] OldCharArray = getTimeStr.ToCharArray();
            for (int i = 0; i < OldCharArray.Length; i += 2)
            {
                resultTimeStr += OldCharArray[i + 1].ToString();
                resultTimeStr += OldCharArray[i].ToString();
            }
            resultTimeStr = "20" + resultTimeStr;
            resultTimeStr = resultTimeStr.Substring(0, 4) + "-" + resultTimeStr.Substring(4, 2) + "-" + resultTimeStr.Substring(6, 2) + " " + resultTimeStr.Substring(8, 2) + ":" + resultTimeStr.Substring(10, 2) + ":" + resultTimeStr.Substring(12, 2);
            return resultTimeStr;
        }

        public static string ToUnicode(string str)
        {
            byte[] bts = System.Text.Encoding.Unicode.GetBytes(str);
            string r = "";
            for (int i = 0; i < bts.Length; i += 2)
                r += "\\u" + bts[i + 1].ToString("x").PadLeft(2, '0') + bts[i].ToString("x").PadLeft(2, '0');
            return r;
        }

        public static string ToGB2312(string str)
        {
            string r = "";
            MatchCollection mc = Regex.Matches(str, @"\\u([\w]{2})([\w]{2})", RegexOptions.Compiled | RegexOptions.IgnoreCase);
            byte[] bts = new byte[2];
            foreach (Match m in mc)
            {
                bts[0] = (byte)int.Parse(m.Groups[2].Value, System.Globalization.NumberStyles.HexNumber);
                bts[1] = (byte)int.Parse(m.Groups[1].Value, System.Globalization.NumberStyles.HexNumber);
                r += System.Text.Encoding.Unicode.GetString(bts);
            }
            return r;
        }

        /// <summary>
        /// Removes slashes and splits on the letter u, parsing each piece after the first as hex:
        /// /u0041/u0042 becomes u0041u0042, pieces empty, 0041 and 0042, result AB. If a piece is
        /// not hex, the exception message is returned in place of the text.
        /// </summary>
        public static string unicode_1(string str)
        {

            string outStr = "";
            if (!string.IsNullOrEmpty(str))
            {
                string str2 = str.Replace("/", "");
                string[] strlist = str2.Split("u".ToCharArray());

                try
                {
                    for (int i = 1; i < strlist.Length; i++)
                    {
                        //将unicode字符转为10进制整数，然后转为char中文字符  
                        outStr += (char)int.Parse(strlist[i], System.Globalization.NumberStyles.HexNumber);
                    }
                }
                catch (FormatException ex)
                {

                    outStr = ex.Message;
                }
            }
            return outStr;
        }

        //统一编码成英语
        public static string UnicodeToAscii(string unicodeString)
        {
            // Characters outside ASCII are replaced, so 中A gives ?A.
            Encoding ascii = Encoding.ASCII;
            Encoding unicode = Encoding.Unicode;

            // Convert the string into a byte[]. 
            byte[] unicodeBytes = unicode.GetBytes(unicodeString);

            // Perform the conversion from one encoding to the other. 
            //Characters outside ASCII become ?
            byte[] asciiBytes = Encoding.Convert(unicode, ascii, unicodeBytes);

            // Convert the new byte[] into a char[] and then into a string. 
            char[] asciiChars = new char[ascii.GetCharCount(asciiBytes, 0,
                                asciiBytes.Length)];
            ascii.GetChars(asciiBytes, 0, asciiBytes.Length, asciiChars, 0);
            return new string(asciiChars);
        }

        //把UNICODE码前面的\u去掉然后把得到的4位十六进制数转换为对应的字符。
public static string ConvertUnicodeStringToChinese (string unicodeString)   
        {
    if (string.IsNullOrEmpty(unicodeString))   
            {
        return  string.Empty;  
            }

    string  resultString = unicodeString;  
    Regex  regex = new Regex(@"\\u[0123456789abcdef]{4}",  RegexOptions.IgnoreCase);  
    MatchCollection  matches = regex.Matches(unicodeString);  
            foreach (Match match in matches)  
    {
        resultString = resultString.Replace(match.Value, ConvertUnicodeStringToChar(match.Value).ToString());  
            }
    return  resultString;  
        }

private static char ConvertUnicodeStringToChar (string str)   
        {
    return  (char)int.Parse(str.Remove(0, 2),  System.Globalization.NumberStyles.HexNumber);  
        }

//汉字用ucs2编码，转义为为汉字显示

public static string DecodingUCS2(string s)
{
    // The input is big-endian hex, four digits per character; each pair of bytes is stored swapped
    // so that Encoding.Unicode, which is little-endian, can decode it: 0041 stores 41 then 00 and
    // gives A.
    byte[] bytes = new byte[s.Length / 2];
            for (int i = 0; i < s.Length; i += 4)
            {
                bytes[i / 2] = System.Byte.Parse(s.Substring(2 + i, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                bytes[i / 2 + 1] = System.Byte.Parse(s.Substring(0 + i, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
            }
            return System.Text.Encoding.Unicode.GetString(bytes);
        }

        #endregion

    }
}
