/*
 * Tests the IniFile wrapper on a temporary file, then SMSReg's machine code derived from the
 * network card, its CRC16 routine, and its registration check against a code saved in
 * ComConfig.ini beside the test host. Each SMSReg is a form that its using block disposes.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using SerialPortTest.PubLibrary;
using Xunit;

// The tests share forms, the INI file beside the test host and the modem stand-in: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SerialPortTest.Tests
{
    public class SMSRegTests
    {
        [Fact]
        public void IniFileWritesAndReadsBack()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ini");
            IniFile ini = new IniFile(path);
            ini.IniWriteValue("COM", "CsCa", "13800100500");
            ini.IniWriteValue("COM", "RegId", "AAAA");
            ini.IniWriteValue("COM", "CsCa", "13800200500");
            // Section and key names match regardless of case. A second write to a key replaces its
            // value and leaves the other key alone.
            Assert.Equal("13800200500", ini.IniReadValue("com", "CSCA"));
            Assert.Equal("AAAA", ini.IniReadValue("COM", "RegId"));
            Assert.Equal("", ini.IniReadValue("COM", "Missing"));
            File.Delete(path);
        }

        [Fact]
        public void MachineCodeCarriesTheMacPairs()
        {
            using (SMSReg reg = new SMSReg())
            {
                // The getters below are read only after OnLoadData has run.
                reg.OnLoadData();
                string[] pair = reg.GetNetCardMacAddress().Split(':');
                Assert.Matches("^[0-9A-F]{12}$", reg.GetNetCardNoStr());
                Assert.Equal(string.Concat(pair), reg.GetNetCardNoStr());
                string code = reg.GetNetCarAddressPwd();
                // The MAC splits into pairs P0 to P5. Characters 2–7 of the code must be P4 P3 P5
                // and characters 10–15 must be P1 P0 P2, while the card number is all six pairs
                // joined with no separator.
                Assert.Equal(pair[4] + pair[3] + pair[5], code.Substring(2, 6));
                Assert.Equal(pair[1] + pair[0] + pair[2], code.Substring(10, 6));
            }
        }

        [Fact]
        public void CRC16MatchesTheModbusCheckValue()
        {
            using (SMSReg reg = new SMSReg())
            {
                byte[] data = Encoding.ASCII.GetBytes("123456789");
                // The standard CRC-16/MODBUS check value for ASCII "123456789" is 0x4B37. The
                // third argument picks the byte: 1 gives the low byte 0x37 and 0 gives the high
                // byte 0x4B.
                Assert.Equal(0x37, reg.CRC16_C(data, data.Length, 1));
                Assert.Equal(0x4B, reg.CRC16_C(data, data.Length, 0));
            }
        }

        [Fact]
        public void IsRedIdRefusesASavedCodeThatDoesNotMatch()
        {
            // A code that cannot match is written before the form is built. The finally deletes
            // the whole file, not just this key.
            new IniFile(Application.StartupPath + "\\ComConfig.ini").IniWriteValue("COM", "RegId", "0000-0000-0000-0000-0000");
            try
            {
                using (SMSReg reg = new SMSReg())
                {
                    reg.IsRedId();
                    Assert.False(reg.IS_REGID);
                }
            }
            finally
            {
                File.Delete(Path.Combine(Application.StartupPath, "ComConfig.ini"));
            }
        }
    }
}
