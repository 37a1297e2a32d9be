/*
 * Runs the modem script as a python3 child process in a fresh temporary folder and passes it the
 * link, inbox and outbox paths. The constructor waits for the script to create the link. Dispose
 * kills the process and then deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace SerialPortTest.Tests
{
    /// <summary>
    /// Starts the modem stand-in (stubs/modem.py) on a pseudo-terminal linked at Link.
    /// </summary>
    public class ModemFixture : IDisposable
    {
        /// <summary>
        /// A new GUID per fixture keeps separate runs from sharing a link or files.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "modem-" + Guid.NewGuid().ToString("N"));
        private readonly Process modem;

        public string Link { get { return Path.Combine(Dir, "ttyMODEM"); } }
        public string Inbox { get { return Path.Combine(Dir, "inbox.txt"); } }
        public string Outbox { get { return Path.Combine(Dir, "outbox.txt"); } }

        public ModemFixture()
        {
            Directory.CreateDirectory(Dir);
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "modem.py");
            ProcessStartInfo start = new ProcessStartInfo("python3", string.Format("\"{0}\" \"{1}\" \"{2}\" \"{3}\"", script, Link, Inbox, Outbox));
            start.UseShellExecute = false;
            // Removing LD_PRELOAD keeps whatever the test host preloads out of python3.
            start.EnvironmentVariables.Remove("LD_PRELOAD");
            modem = Process.Start(start);
            // Polls up to 100 times at 100 ms, about 10 s in all. If the link never appears,
            // construction still returns, and the tests then fail when they open the port.
            for (int i = 0; i < 100 && !File.Exists(Link); i++)
            {
                Thread.Sleep(100);
            }
        }

        public void Dispose()
        {
            // The process is stopped and waited for before the folder it writes into is deleted.
            modem.Kill();
            modem.WaitForExit();
            Directory.Delete(Dir, true);
        }
    }
}
