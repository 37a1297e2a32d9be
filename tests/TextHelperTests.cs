/*
 * xUnit facts check the static text-conversion helpers on ComPortClass by comparing fixed inputs
 * with expected strings.
 */
using System;
using System.Globalization;
using Xunit;
using ComPort = ComPortClass.ComPortClass;

namespace SerialPortTest.Tests
{
    public class TextHelperTests
    {
        [Fact]
        public void UnicodeToAsciiConvertsItsArgument()
        {
            // Each of the two Chinese characters becomes one '?', and ASCII characters pass
            // through unchanged.
            Assert.Equal("SMS?? ok", ComPort.UnicodeToAscii("SMS短信 ok"));
        }

        [Fact]
        public void ToUnicodeThenToGB2312GivesTheTextBack()
        {
            Assert.Equal("\\u6d4b\\u8bd5", ComPort.ToUnicode("测试"));
            Assert.Equal("短信测试", ComPort.ToGB2312(ComPort.ToUnicode("短信测试")));
        }

        [Fact]
        public void Unicode1DecodesEscapesOrGivesTheErrorMessage()
        {
            Assert.Equal("测试", ComPort.unicode_1("/u6d4b/u8bd5"));
            // The expected text comes from int.Parse on the same bad hex digits, so unicode_1 must
            // return that message rather than throw.
            string message = Assert.Throws<FormatException>(() => int.Parse("xyz1", NumberStyles.HexNumber)).Message;
            Assert.Equal(message, ComPort.unicode_1("/u6d4b/uxyz1"));
        }

        [Fact]
        public void ConvertUnicodeStringToChineseReplacesOnlyFullEscapes()
        {
            Assert.Equal("号码测试 ok \\u12", ComPort.ConvertUnicodeStringToChinese("号码\\u6d4b\\u8BD5 ok \\u12"));
        }

        [Fact]
        public void DecodingUCS2DecodesHex()
        {
            // Each four hex digits form one character: 6D4B, then 8BD5.
            Assert.Equal("测试", ComPort.DecodingUCS2("6D4B8BD5"));
        }
    }
}
