/*
 * Holds static helpers that the forms share: message boxes, a connection string built from
 * arguments or from HKLM registry values, registry reads and writes under one product key, and a
 * daily log file guarded by a process-wide mutex. The two getDBConnection overloads only build and
 * store SqlConnectString for later use; neither opens a connection. The list helpers join entries
 * without repeats or trim a trailing dash suffix, and the remaining helpers dock one form beside
 * another and check a date range.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using Microsoft.Win32;

namespace SerialPortTest.PubLibrary
{
	/// <summary>
	/// Summary description for PubFunction.
	/// </summary>
	public class PubFunction
	{

        public static string SqlConnectString;
        /// <summary>
        /// Both registry helpers use this one path under HKEY_LOCAL_MACHINE, built from the
        /// application's company and product names.
        /// </summary>
        private static string RegKeyTitle = "Software\\\\" + Application.CompanyName + "\\\\" + Application.ProductName;

		public PubFunction()
		{
		}
		
		public static void ShowMessageInfo(string strMessageInfo)
		{
            MessageBox.Show(strMessageInfo, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
		public static void ShowMessageError(string strMessageInfo)
		{
            MessageBox.Show(strMessageInfo, "Sct", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
        public static bool getDBConnection(string ServicesName, string UserName, string Password)
        {
            bool flag = false;
            try
            {
                // Only string concatenation happens here, so the call returns true for any input,
                // empty or not.
                SqlConnectString = "User Id=" + UserName + ";Password=" + Password + ";Data Source=" + ServicesName + ";Max Pool Size=200;Min Pool Size=20";
                flag = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                flag = false;
            }
            return flag;
        }

        public static bool getDBConnection()
        {
            bool flag = false;
            try
            {
                // Any exception from the registry reads is swallowed here and reported only as a
                // false return; a missing key gives empty user, password and data source.
                SqlConnectString = "User Id=" + ReadRegistryString("User", "") + ";Password=" + ReadRegistryString("Password", "") + ";Data Source=" + ReadRegistryString("ServicesName", "") + ";Max Pool Size=200;Min Pool Size=20";
                flag = true;
            }
            catch (Exception ex)
            {
                ex.ToString();
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// Opens the key for reading only, so a user without write access can read; a missing key
        /// gives DefaultValue.
        /// </summary>
        public static string ReadRegistryString(string Key, string DefaultValue)
        {
            RegistryKey rkLocalMachine;
            rkLocalMachine = Registry.LocalMachine.OpenSubKey(RegKeyTitle);
            if (rkLocalMachine == null)
            {
                return DefaultValue;
            }
            using (rkLocalMachine)
            {
                // GetValue returns DefaultValue when the named value is absent, so both a missing
                // key and a missing value give the caller's default.
                return rkLocalMachine.GetValue(Key, DefaultValue).ToString();
            }
        }

        public static bool WriteRegistryString(string Key, string Value)
        {
            bool CreateFlag = false;
            try
            {
                RegistryKey rkLocalMachine;
                // CreateSubKey opens the key for writing, creating it if needed; any failure, such
                // as lacking rights to HKLM, lands in the catch and returns false.
                rkLocalMachine = Registry.LocalMachine.CreateSubKey(RegKeyTitle);
                using (rkLocalMachine)
                {
                    rkLocalMachine.SetValue(Key, Value);
                }
                CreateFlag = true;
            }
            catch
            {
                CreateFlag = false;
            }
            return CreateFlag;
        }

		/// <summary>
		/// One mutex for every call, so the writers in this process take turns.
		/// </summary>
		private static Mutex mutx =new Mutex();      //文件操作的互斥类

		/// <summary>
		/// The log file is named by the date as yyyy-MM-dd, which holds no path separator.
		/// </summary>
		public static void WriteLog(string logMsg)
		{
			StreamWriter sw = null;
			 // The path is fixed before the lock, and the Log folder has to exist already; if it
			 // does not, the IOException handler shows the error in a message box.
			 string path= Application.StartupPath + "\\Log\\" + System.DateTime.Now.ToString("yyyy-MM-dd") + ".txt";
			try
			{
				mutx.WaitOne();    // 请求获得线程的同步锁定
                sw = new StreamWriter(path, true);
				sw.WriteLine(System.DateTime.Now.ToString() + "发生错误:");
				sw.WriteLine("");
				sw.WriteLine(logMsg);
				sw.WriteLine("--");
				sw.WriteLine("");
			}
			catch(IOException e)
			{
                MessageBox.Show(e.ToString());
			}
			finally
			{
				if(sw != null)
				{
					sw.Close();
				}
				// Releasing in finally means a failed write, of any kind, still frees the mutex,
				// so later callers do not block forever.
				mutx.ReleaseMutex();
			}
		}
/// <summary>
/// 获取ArrayList数组
/// </summary>
		public static string GetArrayText(System.Collections.ArrayList array)
		{
			string textInfo="";
			int intIndex=0;
			// The leading comma added in the search lets the first entry match like the rest.
			// Example: ["12","1","12"] builds "12," and then "12,1,", skips the second "12", and
			// returns "12,1".
			for(int i=0;i<array.Count;i++)
			{
				// Only a whole entry already in the list is skipped: "1" is kept after "12".
				intIndex=(","+textInfo).IndexOf(","+array[i].ToString()+",");
				if(intIndex==-1)
				{
					textInfo=textInfo+array[i].ToString()+",";
				}
			}
			if(textInfo!="")
			{
				// Drops the trailing comma; an empty list returns "".
				textInfo=textInfo.Substring(0,textInfo.Length-1);
			}
			return textInfo;
		}
/// <summary>
/// 局部处理数组
/// </summary>
		public static System.Collections.ArrayList SetArrayText(System.Collections.ArrayList array)
		{
            for (int i = 0; i < array.Count; i++)
            {
                string str = array[i].ToString();
                // Cuts each entry at its last dash, in place, and returns the same list: "A-B-C"
                // becomes "A-B". Entries that have no dash, or whose only dash is at index 0 such
                // as "-5", stay unchanged.
                int post = str.LastIndexOf("-");
                if (post != 0 && post != -1)
                {
                    array[i] = array[i].ToString().Substring(0, post);
                }
            }
			return array;
		}
        public static void SetDockWindow(Form dockForm, Form positionForm)
        {
            if (dockForm != null && positionForm != null)
            {
                dockForm.Top = positionForm.Top;
                // Puts dockForm flush against the left edge of positionForm, with the same top and
                // height; its width is kept.
                dockForm.Left = positionForm.Left - dockForm.Width;
                dockForm.Height = positionForm.Height;
            }
        }
        /// <summary>
        /// 时间比较
        /// </summary>
        public static bool CompareToDate(string dateB, string dateE)
        {
            bool b = false;
            // DateTime.Parse throws on text it cannot read. Equal dates count as valid and return
            // true.
            if (System.DateTime.Parse(dateB) > System.DateTime.Parse(dateE))
            {
                PubFunction.ShowMessageError("开始日期不能大于结束日期！");
                b = false;
            }
            else
                b = true;
            return b;
        }    
	}
}
