/*
 * Keeps the main window's bound state and refreshes it every five seconds from a timer started in
 * the constructor. Each tick counts running ffmpeg processes whose executable path overlaps the
 * application directory and turns that into PageStatus. It then sums the bytes under the
 * configured data folder's video subfolder into UsedSpace and reads free space on that folder's
 * drive into TotalSpace. The ticks run on a timer thread and share only the bound properties, each
 * set through SetProperty. The remaining properties hold page, dialog and settings state for the
 * view.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Forms;
using WinTimer = System.Timers.Timer;

namespace LiveVideoDownload.model
{
    public class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Fires every 5000 ms with the default AutoReset; it is started in the constructor and
        /// never stopped here.
        /// </summary>
        WinTimer ItemSpaceTimer;
        private int _count;
        private int _status = 1;// 1 主页初始化

        public int DataCount { get { return _count; } set { SetProperty(ref _count, value); } }
        public int Status { get { return _status; } set { SetProperty(ref _status, value); } }

        // 软件名称
        public string AppVersion { get; } = "v1.52";

        public string AppName { get; } = "小宾直播录制";

        private string _message;

        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }

        private int _IsSettingPage = 0;// 0关闭；1打开选项；
        public int IsSettingPage
        {
            get { return _IsSettingPage; }
            set { SetProperty(ref _IsSettingPage, value); }
        }

        private bool _hasNewVersion = false;
        public bool hasNewVersion
        {
            get { return _hasNewVersion; }
            set { SetProperty(ref _hasNewVersion, value); }
        }

        private string _PageName = "main";
        private string _PageStatus = "准备"; //准备 录制:1个
        private string _TotalSpace = "0"; // 硬盘总可用空间
        private string _UsedSpace = "0"; // 占用空间
        private bool _controlsEnabled = true;
        private readonly ICollectionView _demoItemsView;

        public MainWindowViewModel()
        {
            // Enabling the timer at construction means the first refresh happens five seconds
            // after the view model is created, not immediately.
            ItemSpaceTimer = new System.Timers.Timer(5000);
            ItemSpaceTimer.Elapsed += new ElapsedEventHandler(ItemSpaceTimerUpdate);
            ItemSpaceTimer.Enabled = true;
        }

        /// <summary>
        /// The three steps run in this order inside one try. An exception from GetUserSpace or
        /// GetHardDiskFreeSpace, for example from a missing data setting, skips the remaining steps
        /// for that tick. The next tick tries again.
        /// </summary>
        private void ItemSpaceTimerUpdate(object sender, ElapsedEventArgs e)
        {
            try
            {
                CheckFFmpegProcess();
                GetUserSpace();
                GetHardDiskFreeSpace();
            }
            catch (Exception)
            {
            }
        }

        public string PageName
        {
            get { return _PageName; }
            set { SetProperty(ref _PageName, value); }
        }

        public string PageStatus
        {
            get { return _PageStatus; }
            set { SetProperty(ref _PageStatus, value); }
        }        
        public string TotalSpace
        {
            get { return _TotalSpace; }
            set { SetProperty(ref _TotalSpace, value); }
        }    
        public string UsedSpace
        {
            get { return _UsedSpace; }
            set { SetProperty(ref _UsedSpace, value); }
        }

        private int _selectedIndex;
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set { SetProperty(ref _selectedIndex, value); }
        }

        public bool ControlsEnabled
        {
            get { return _controlsEnabled; }
            set { SetProperty(ref _controlsEnabled, value); }
        }

        // 录制的状态
        public void StatusUpdate()
        {
        }

        // 查看当前有几个录制窗口
        private void CheckFFmpegProcess()
        {
            int ProcessCount = 0;
            try
            {
                string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
                // Processes are matched by name, so an ffmpeg started by any program is listed
                // first and then filtered by its path.
                Process[] ffmpeg_pro = Process.GetProcessesByName("ffmpeg");
                if (ffmpeg_pro != null && ffmpeg_pro.Length > 0)
                {
                    for (int j = 0; j < ffmpeg_pro.Length; j++)
                    {
                        // Reading MainModule can throw for processes the app cannot inspect.
                        // Because the catch is outside the loop, such a throw ends the loop, and
                        // the count reached so far is still reported below.
                        string modulePath = ffmpeg_pro[j].MainModule.FileName;
                        // Matches when either path contains the other. For example, with base
                        // directory C:\App\ and module C:\App\ffmpeg\ffmpeg.exe, the module path
                        // contains the base directory, so the process is counted.
                        if (baseDirectory.Contains(modulePath) || modulePath.Contains(baseDirectory))
                        {
                            ProcessCount = ProcessCount + 1;
                        }
                    }
                }
            }
            catch (Exception)
            { 
            }

            // With two matches PageStatus becomes "录制:2个". With none it returns to "准备", the same
            // as its initial value.
            if (ProcessCount > 0)
            {
                PageStatus = "录制:" + ProcessCount.ToString() + "个";
            }
            else
            {
                PageStatus = "准备";
            }
        }

        // 查询用户视频文件的体积
        private void GetUserSpace()
        {
            double fileLength = 0;
            // Resetting to "0" first means a missing folder or a zero total still shows "0" rather
            // than a stale size.
            UsedSpace = "0";
            if (!Directory.Exists(Setting.getConfig("data").ToString() + "\\video"))
            { 
                return;
            }
            GetDirSizeByPath(Setting.getConfig("data").ToString() + "\\video", ref fileLength);
            if (fileLength > 0) {
                // 1073741824 is 2^30 bytes. For example, 1610612736 bytes gives 1.5 and shows
                // "1.5G", rounded to at most two decimals.
                UsedSpace = Math.Round(fileLength / 1073741824, 2).ToString() + "G";
            }      
        }

        // 查询设置的视频下载目录的剩余硬盘容量
        private void GetHardDiskFreeSpace()
        {
            // Only the first character of the data path is kept. For "d:\rec" this gives "D:\",
            // the same form as DriveInfo.Name. An empty path makes Substring throw, which is
            // caught by the timer handler.
            string DiskName = Setting.getConfig("data").ToString().Substring(0, 1);
            double totalFreeSpace = 0;
            DiskName = DiskName.ToUpper() + ":\\";
            DriveInfo[] allDrives = DriveInfo.GetDrives();
            foreach (DriveInfo d in allDrives)
            {
                if (d.Name == DiskName)
                {
                    totalFreeSpace = (double)d.TotalFreeSpace / 1073741824;
                }
            }
            // If no drive name matches, for example with a network path, totalFreeSpace stays 0
            // and "0G" is shown.
            TotalSpace = Math.Round(totalFreeSpace, 2).ToString() + "G";
        }

        /// <summary>
        /// 获取某个目录下文件总大小
        /// </summary>
        /// <param name="dir">文件夹的物理路径</param>
        /// <param name="dirSize">文件总大小,调用时传0值,递归累加</param>
        public void GetDirSizeByPath(string dir, ref double dirSize)
        {
            try
            {
                DirectoryInfo Dir = new DirectoryInfo(dir);
                DirectoryInfo[] child = Dir.GetDirectories();
                FileInfo[] files = Dir.GetFiles();

                foreach (DirectoryInfo dirChild in child)
                {
                    GetDirSizeByPath(dirChild.FullName, ref dirSize);
                }

                foreach (FileInfo fsChild in files)
                {
                    dirSize += fsChild.Length;
                }
            }
            catch (Exception err)
            {
                Console.WriteLine("获取文件大小失败" + err.Message);
            }
        }
    }
}
