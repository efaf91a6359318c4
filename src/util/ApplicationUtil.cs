/*
 * Turns launch at logon on or off through a per-user Run registry value named after the app, and
 * puts a desktop Internet Shortcut that opens the running program. Both take the path of the
 * current process's main module, so they point at whichever executable is running when they are
 * called.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;

namespace LiveVideoDownload.util
{
    public class ApplicationUtil
    {
        private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
        private const string AppName = "LiveVideoDownload";

        private static string exePath
        {
            get { return Process.GetCurrentProcess().MainModule.FileName; }
        }

        // 是否开机启动
        public bool GetMeAutoStart()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RunKey))
            {
                // OpenSubKey gives null when the Run key does not exist, so the ?. makes this
                // report false instead of throwing.
                return key?.GetValue(AppName) != null;
            }
        }

        public void SetMeAutoStart(bool onOff)
        {
            // CreateSubKey opens the key writable and creates it if missing, which OpenSubKey
            // would not do.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RunKey))
            {
                if (onOff)
                {
                    // The path is wrapped in quotes so that a path containing spaces is read as
                    // one program at logon.
                    key.SetValue(AppName, "\"" + exePath + "\"");
                }
                else
                {
                    // false stops DeleteValue from throwing when the value is already absent.
                    key.DeleteValue(AppName, false);
                }
            }
        }

        // 桌面快捷方式：写一个 .url 文件，不用 COM
        public void CreateDesktopQuick()
        {
            string desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            File.WriteAllText(Path.Combine(desktop, "小宾直播录制.url"),
                "[InternetShortcut]\r\nURL=file:///" + exePath.Replace('\\', '/') + "\r\nIconIndex=0\r\nIconFile=" + exePath + "\r\n");
        }
    }
}
