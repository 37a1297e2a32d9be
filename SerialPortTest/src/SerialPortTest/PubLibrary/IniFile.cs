/*
 * Wraps the Win32 private-profile calls to read and write keyed values in one INI file, whose path
 * is set at construction. The two static strings are shared by every instance, so one caller can
 * leave a value there for another.
 */
using System.Text;
using System.Runtime.InteropServices;

namespace SerialPortTest.PubLibrary
{
    public class IniFile
    {
        public string Path;

        public static string strCsCa;
        public static string strRegId;

        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key,
          string val, string filePath);

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key,
          string def, StringBuilder retVal, int size, string filePath);

        public IniFile(string inipath)
        {
            Path = inipath;
        }

        public void IniWriteValue(string Section, string Key, string Value)
        {
            WritePrivateProfileString(Section, Key, Value, this.Path);
        }

        public string IniReadValue(string Section, string Key)
        {
            StringBuilder temp = new StringBuilder(255);
            // A missing key or file yields the empty default, and a longer value comes back cut to
            // fit the 255-character buffer.
            GetPrivateProfileString(Section, Key, "", temp, 255, this.Path);
            return temp.ToString();
        }

    }
}
