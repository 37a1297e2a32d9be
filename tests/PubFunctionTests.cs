/*
 * Checks PubFunction's static helpers directly: building a connection string from arguments or
 * from registry values, the dated log file, the ArrayList join and trim helpers, placing a form
 * beside another, and date comparison. The registry test reads the private RegKeyTitle by
 * reflection so it can remove that key under HKEY_LOCAL_MACHINE first, making the later reads
 * start from a known state.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using SerialPortTest.PubLibrary;
using Xunit;

namespace SerialPortTest.Tests
{
    public class PubFunctionTests
    {
        [Fact]
        public void GetDBConnectionFromArgumentsAndFromRegistry()
        {
            Assert.True(PubFunction.getDBConnection("orcl", "sa", "pw"));
            Assert.Equal("User Id=sa;Password=pw;Data Source=orcl;Max Pool Size=200;Min Pool Size=20", PubFunction.SqlConnectString);

            // A read opens the key for reading only, so it needs no write access and creates nothing.
            string title = (string)typeof(PubFunction).GetField("RegKeyTitle", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // Passing false means an absent key raises no error, so the test starts from no key
            // either way.
            Registry.LocalMachine.DeleteSubKeyTree(title, false);
            Assert.Equal("none", PubFunction.ReadRegistryString("User", "none"));
            Assert.Null(Registry.LocalMachine.OpenSubKey(title));

            Assert.True(PubFunction.WriteRegistryString("User", "scott"));
            Assert.True(PubFunction.WriteRegistryString("Password", "tiger"));
            Assert.True(PubFunction.WriteRegistryString("ServicesName", "db1"));
            // The parameterless overload fills User Id, Password and Data Source from the User,
            // Password and ServicesName values just written.
            Assert.True(PubFunction.getDBConnection());
            Assert.Equal("User Id=scott;Password=tiger;Data Source=db1;Max Pool Size=200;Min Pool Size=20", PubFunction.SqlConnectString);
        }

        [Fact]
        public void WriteLogWritesTodaysFileInLog()
        {
            string dir = Path.Combine(Application.StartupPath, "Log");
            // Creating Log beforehand leaves the test checking only the file write.
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, DateTime.Now.ToString("yyyy-MM-dd") + ".txt");
            PubFunction.WriteLog("串口测试日志");
            Assert.Contains("串口测试日志", File.ReadAllText(file));
        }

        [Fact]
        public void GetArrayTextSkipsOnlyRealDuplicates()
        {
            Assert.Equal("a,b", PubFunction.GetArrayText(new ArrayList { "a", "b", "a" }));
            // "1" is kept next to "12", so only an exact match counts as a duplicate.
            Assert.Equal("12,1", PubFunction.GetArrayText(new ArrayList { "12", "1" }));
            // An empty list gives an empty string, with no stray comma.
            Assert.Equal("", PubFunction.GetArrayText(new ArrayList()));
        }

        [Fact]
        public void SetArrayTextCutsFromLastDash()
        {
            ArrayList list = PubFunction.SetArrayText(new ArrayList { "a-b-c", "-x", "plain" });
            // Each item is cut at its last dash, so a-b-c becomes a-b. Here -x, whose only dash is
            // at index 0, is kept whole, as is an item with no dash.
            Assert.Equal(new object[] { "a-b", "-x", "plain" }, list.ToArray());
        }

        [Fact]
        public void SetDockWindowPlacesFormOnTheLeft()
        {
            using (Form dock = new Form { Width = 200 })
            using (Form main = new Form { Left = 500, Top = 100, Height = 300 })
            {
                PubFunction.SetDockWindow(dock, main);
                // Worked numbers: dock takes main's Top of 100 and main's Height of 300, and its
                // Left becomes 500 − 200 = 300, so its right edge meets main's left edge.
                Assert.Equal(new[] { 100, 300, 300 }, new[] { dock.Top, dock.Left, dock.Height });
            }
        }

        [Fact]
        public void CompareToDateAcceptsDatesInOrder()
        {
            Assert.True(PubFunction.CompareToDate("2026-01-01", "2026-02-01"));
            // Equal dates also count as being in order.
            Assert.True(PubFunction.CompareToDate("2026-01-01", "2026-01-01"));
        }
    }
}
