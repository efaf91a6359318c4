/*
 * Settings page. The view builds a SettingUserControlModel and re-raises its
 * CommandFormSettingUserControl event with itself as sender. The model starts from values read
 * through Setting and writes limits and paths back through Setting.WriteConfig. After each save or
 * reset it raises the event with the "setting" tag. Saving or resetting paths also moves the
 * config and local folders from the old data directory to the new one, and the ks token command
 * fills did and didv from data\local\ks.json once its window closes.
 */
using LiveVideoDownload.model.inc;
using LiveVideoDownload.model;
using System;
using System.Windows.Input;
using System.Windows;
using ICommand = System.Windows.Input.ICommand;
using MessageBox = System.Windows.MessageBox;
using System.Windows.Forms;
using System.IO;
using LiveVideoDownload.util;
using LiveVideoDownload.model.live.dl;
using LiveVideoDownload.model.live.dl.vo;

namespace LiveVideoDownload.view
{
    /// <summary>
    /// 设置页
    /// </summary>
    public partial class SettingUserControl : System.Windows.Controls.UserControl
    {
        public delegate void CommandFormSettingUserControlHandler(object sender, LiveDownloadNetEventArgs dt);
        public event CommandFormSettingUserControlHandler CommandFormSettingUserControl;

        public SettingUserControl()
        {
            //命令是静态的，先建好模型再加载页面
            SettingUserControlModel model = new SettingUserControlModel();
            // Forwards model events with the view as sender; the null-conditional call does
            // nothing when no one has subscribed to the view's event.
            model.CommandFormSettingUserControl += (sender, dt) => CommandFormSettingUserControl?.Invoke(this, dt);
            InitializeComponent();
            DataContext = model;
        }
    }

    public class SettingUserControlModel : ViewModelBase
    {
        private ApplicationUtil applicationUtil { get; }

        /// <summary>
        /// Initial values are read from Setting when the model is created. Edits reach the config
        /// only when a save command runs.
        /// </summary>
        private string _ffmpeg_path = Setting.getConfig("ffmpeg").ToString();
        private string _data_path = Setting.getConfig("data").ToString();
        private int _video_limit = (int)Setting.getConfig("video_limit");
        private int _watch_limit = (int)Setting.getConfig("watch_limit");
        private string _did;
        private string _didv;
        private string _did_domain;
        private bool _AutoWindowStart;

        /// <summary>
        /// Each construction reassigns the static command properties with handlers bound to this
        /// instance, so the most recently created model receives every command.
        /// </summary>
        public SettingUserControlModel()
        {
            SelectPathCommand = new AnotherCommandImplementation(RunSelectPath);
            SavePathCommand = new AnotherCommandImplementation(RunSavePath);
            SaveVideoCommand = new AnotherCommandImplementation(RunSaveVideo);
            UnsetPathCommand = new AnotherCommandImplementation(RunUnsetPath);
            GetKsUserTokenCommand = new AnotherCommandImplementation(RunGetKsUserToken);
            ToggerAutoStartWindowCommand = new AnotherCommandImplementation(ToggerAutoStartWindow);
            CreateDesktopIconCommand = new AnotherCommandImplementation(CreateDesktopIcon);
            applicationUtil = new ApplicationUtil();
            // Initialised from the current autostart state reported by ApplicationUtil.
            AutoWindowStartStatus = applicationUtil.GetMeAutoStart();
        }

        public delegate void CommandFormSettingUserControlModelHandler(object sender, LiveDownloadNetEventArgs dt);
        public event CommandFormSettingUserControlModelHandler CommandFormSettingUserControl;

        public static ICommand CreateDesktopIconCommand { get; set; } = new AnotherCommandImplementation();
        private void CreateDesktopIcon(object obj)
        {
            applicationUtil.CreateDesktopQuick();
        }

        public static ICommand ToggerAutoStartWindowCommand { get; set; } = new AnotherCommandImplementation();
        /// <summary>
        /// Passes the current AutoWindowStartStatus value to SetMeAutoStart without inverting it.
        /// </summary>
        private void ToggerAutoStartWindow(object obj)
        {
            applicationUtil.SetMeAutoStart(AutoWindowStartStatus);
        }

        public static ICommand GetKsUserTokenCommand { get; set; } = new AnotherCommandImplementation();
        /// <summary>
        /// Starts from the stored ks_did_domain. When the fetched rules contain a ks entry, that
        /// url replaces the stored value and is saved for next time. A null rules object or a null
        /// ks entry keeps the stored value.
        /// </summary>
        private void RunGetKsUserToken(object obj)
        {
            LiveDownloadNet liveDownloadNet = new LiveDownloadNet();
            GetRulesVo rulesVo = liveDownloadNet.getRules();
            did_domain = Setting.getConfig("ks_did_domain").ToString();
            if(rulesVo != null)
            {
                if(rulesVo.ks != null)
                {
                    did_domain = rulesVo.ks.url;
                    Setting.WriteConfig("ks_did_domain", did_domain);
                }
            }
            KuaiShouGetDidWindow window = new KuaiShouGetDidWindow(did_domain);
            window.Closed += KuaiShouGetDidWindow_Closed;
            window.Show();
        }

        /// <summary>
        /// Runs when the user closes the window. did and didv are taken from ks.json, or from a new
        /// ksHtmlParseDid when that file is absent.
        /// </summary>
        private void KuaiShouGetDidWindow_Closed(object sender, EventArgs e)
        {
            ksHtmlParseDid ksHtmlParseDid = GetDid();
            did = ksHtmlParseDid.did;
            didv = ksHtmlParseDid.didv;
        }

        public string ffmpeg_path
        {
            get { return _ffmpeg_path; }
            set { SetProperty(ref _ffmpeg_path, value); }
        }
        public string data_path
        {
            get { return _data_path; }
            set { SetProperty(ref _data_path, value); }
        }

        public int video_limit
        {
            get { return _video_limit; }
            set { SetProperty(ref _video_limit, value); }
        }
        public int watch_limit
        {
            get { return _watch_limit; }
            set { SetProperty(ref _watch_limit, value); }
        }

        public string did
        {
            get { return _did; }
            set { SetProperty(ref _did, value); }
        }
        public string didv
        {
            get { return _didv; }
            set { SetProperty(ref _didv, value); }
        }
        public string did_domain
        {
            get { return _did_domain; }
            set { SetProperty(ref _did_domain, value); }
        }
        public bool AutoWindowStartStatus
        {
            get { return _AutoWindowStart; }
            set { SetProperty(ref _AutoWindowStart, value); }
        }

        /// <summary>
        /// Reads data\local\ks.json, first creating the local folder if needed. Returns a new
        /// ksHtmlParseDid when the file does not exist.
        /// </summary>
        private ksHtmlParseDid GetDid()
        {
            string path = Setting.getConfig("data") + "\\local\\";
            string filename = "ks.json";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            string configPath = Path.Combine(path, filename);
            if (File.Exists(configPath))
            {
                string json = File.ReadAllText(configPath);
                return Newtonsoft.Json.JsonConvert.DeserializeObject<ksHtmlParseDid>(json);
            }
            return new ksHtmlParseDid();
        }
        public static ICommand SelectPathCommand { get; set; } = new AnotherCommandImplementation();
        /// <summary>
        /// The command parameter names the target field, either "ffmpeg" or "data". Any other
        /// value, or cancelling the dialog, changes nothing.
        /// </summary>
        private void RunSelectPath(object name)
        {
            var kind = name.ToString();
            var dialog = new System.Windows.Forms.FolderBrowserDialog();
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if(kind == "ffmpeg")
                {
                    ffmpeg_path = dialog.SelectedPath;
                } else if(kind == "data")
                {
                    data_path = dialog.SelectedPath;
                }
            }
        }

        public static ICommand SaveVideoCommand { get; set; } = new AnotherCommandImplementation();
        /// <summary>
        /// Stores both limits. Video reads watch_limit on every watch tick, so a new value takes
        /// effect on the next tick.
        /// </summary>
        private void RunSaveVideo(object obj)
        {
            Setting.WriteConfig("video_limit", video_limit);
            Setting.WriteConfig("watch_limit", watch_limit);
            CommandFormSettingUserControl(null, new LiveDownloadNetEventArgs("setting", this, null));
        }
        public static ICommand SavePathCommand { get; set; } = new AnotherCommandImplementation();
        /// <summary>
        /// The old data path must be read before WriteConfig stores the new one. Read afterwards,
        /// it would equal data_path, and moveData would skip the move.
        /// </summary>
        private void RunSavePath(object obj)
        {
            string data = Setting.getConfig("data").ToString();
            Setting.WriteConfig("data", data_path);//当前路径
            Setting.WriteConfig("ffmpeg", ffmpeg_path);
            //移动之前的数据到当前
            moveData(data, data_path);
            CommandFormSettingUserControl(null, new LiveDownloadNetEventArgs("setting", this, null));
        }
        public static ICommand UnsetPathCommand { get; set; } = new AnotherCommandImplementation();
        /// <summary>
        /// Resets the configuration with delConfig, then reloads data_path and ffmpeg_path from
        /// what Setting now reports. Data is then moved from the previous directory to the new one.
        /// </summary>
        public void RunUnsetPath(object obj)
        {
            string data = Setting.getConfig("data").ToString();
            Setting.delConfig();
            data_path = Setting.getConfig("data").ToString();
            ffmpeg_path = Setting.getConfig("ffmpeg").ToString();
            //移动之前的数据到当前
            moveData(data, data_path);
            CommandFormSettingUserControl(null, new LiveDownloadNetEventArgs("setting", this, null));
        }
        /// <summary>
        /// Does nothing when the two paths are the same string. The config and local folders are
        /// moved in separate try blocks, so a failure moving config still lets the move of local be
        /// attempted. Errors from either move are swallowed.
        /// </summary>
        private void moveData(string SourceDir, string targetDir)
        {
            if(SourceDir != targetDir)
            {
                try
                {
                    FileUtility.MoveFolder(SourceDir + "\\config\\", targetDir + "\\config\\");
                }
                catch (Exception e) {
                    //中途若有文件无法移动，便会强行中断
                }
                try
                {
                    FileUtility.MoveFolder(SourceDir + "\\local\\", targetDir + "\\local\\");
                }
                catch (Exception e) { }
            }
            
        }
    }

}
