/*
 * Exercises ComPortClass against the modem script that ModemFixture runs, with one fixture shared
 * by every test in the class. Each test opens its own port on modem.Link and closes it in finally,
 * so the next test can open the same link. Side effects are observed through the fixture's files:
 * lines appended to Inbox are what ReadMsg later reports, and Outbox gains a line for each message
 * sent.
 */
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using ComPort = ComPortClass.ComPortClass;

namespace SerialPortTest.Tests
{
    public class ComPortClassTests : IClassFixture<ModemFixture>
    {
        private readonly ModemFixture modem;

        public ComPortClassTests(ModemFixture modem)
        {
            this.modem = modem;
        }

        private ComPort Open()
        {
            ComPort com = new ComPort(modem.Link, 9600, 8, 1, 0);
            // Drops whatever the script has already queued, so the assertions see only replies to
            // this test's own commands.
            com.sp.DiscardInBuffer();
            return com;
        }

        [Fact]
        public void OpensWithItsSettingsAndSetsTheMsgCenter()
        {
            // Stop-bit code 2 and parity code 2 are expected to become StopBits.Two and
            // Parity.Even. All four settings are compared as one array, so a failure shows them
            // together.
            ComPort com = new ComPort(modem.Link, 19200, 8, 2, 2);
            try
            {
                Assert.True(com.sp.IsOpen);
                Assert.Equal(new object[] { 19200, 8, StopBits.Two, Parity.Even },
                    new object[] { com.sp.BaudRate, com.sp.DataBits, com.sp.StopBits, com.sp.Parity });
                Assert.Contains("OK", com.SetMsgCenter("13800100500"));
                // The read-back expects +86 in front of the number that was passed without a
                // prefix.
                Assert.Contains("+CSCA: \"+8613800100500\"", com.ATCommand("AT+CSCA?"));
            }
            finally
            {
                com.CloseCom();
            }
        }

        [Fact]
        public void SendToComSendsChineseTextAndReturnsTheSubmitReply()
        {
            ComPort com = Open();
            try
            {
                // The stand-in answers the submit after a delay, as a modem does.
                Assert.Contains("+CMGS:", com.SendToCom("8613800138000", "你好，短信测试"));
                // Outbox gets one UTF-8 line per message, made of the number, a space and the
                // text. The leading 86 of the number passed in is expected to be gone.
                Assert.Contains("13800138000 你好，短信测试", File.ReadAllLines(modem.Outbox, Encoding.UTF8));
            }
            finally
            {
                com.CloseCom();
            }
        }

        [Fact]
        public async Task ReadComReadsTheBufferAndReturnsAtOnceWhenIdle()
        {
            ComPort com = Open();
            try
            {
                // Character 13 is the carriage return that ends an AT command. The 500 ms pause
                // lets the reply arrive before ReadCom.
                com.sp.Write("AT" + (char)13);
                Thread.Sleep(500);
                Assert.Contains("OK", com.ReadCom());
                // Running the idle read on a task lets the 2 s race catch a call that blocks
                // instead of returning an empty string.
                Task<string> idle = Task.Run(() => com.ReadCom());
                Assert.Same(idle, await Task.WhenAny(idle, Task.Delay(2000)));
                Assert.Equal("", await idle);
            }
            finally
            {
                com.CloseCom();
            }
        }

        [Fact]
        public void ATCommandSendsOnlyATCommands()
        {
            ComPort com = Open();
            try
            {
                Assert.Contains("OK", com.ATCommand("AT"));
                Assert.Equal("失败！", com.ATCommand("hello"));
            }
            finally
            {
                com.CloseCom();
            }
        }

        [Fact]
        public void ReadMsgReadsAndDeletesTheAnnouncedMessages()
        {
            ComPort com = Open();
            try
            {
                File.AppendAllText(modem.Inbox, "13912345678 中文短信测试内容\n10001 Your balance is 100 yuan.\n");
                // The one-second pause gives the script time to pick up the new inbox lines.
                Thread.Sleep(1000);
                string ret = com.ReadMsg("1");
                Assert.Matches("^内容：中文短信测试内容  发送者：13912345678  接收时间：\\d{4}-\\d\\d-\\d\\d \\d\\d:\\d\\d:\\d\\d", ret);
                Assert.Matches("内容：Your balance is 100 yuan.  发送者：10001  接收时间：\\d{4}-", ret);
                // A second read is expected to find nothing and return the error text, since the
                // first read deleted the messages.
                Assert.Equal("读取短信错误！", com.ReadMsg("2"));
            }
            finally
            {
                com.CloseCom();
            }
        }

        [Fact]
        public void SendToComFailsAfterCloseCom()
        {
            ComPort com = Open();
            com.CloseCom();
            Assert.Equal("发送失败！", com.SendToCom("13800138000", "测试"));
        }
    }
}
