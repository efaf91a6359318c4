/*
 * Observable record for one monitored live room: every property with a backing field goes through
 * ViewModelBase.SetProperty so bindings update. It also holds runtime handles that raise no change
 * notice: the process, two timers and the crop. DataItems is a plain wrapper holding a list of
 * them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Timers;

namespace LiveVideoDownload.model.inc
{
    // 一个监控的直播间
    public class DataItem : ViewModelBase
    {
        /// <summary>
        /// String fields start as null; LiveDownloadNet.room fills the text fields with empty
        /// strings instead.
        /// </summary>
        private string _id, _name, _img, _avater, _link, _livelink, _title, _onlineusers, _platform, _platform_icon, _message, _runtime, _size;
        /// <summary>
        /// Integer flags default to 0, so a new item reads as not live, not playing and not
        /// recording; LiveSaveClass.play returns 0 as pid when ffplay could not start.
        /// </summary>
        private int _status, _livestatus, _liveplaystatus, _liverecordstatus, _pid, _fid, _videos, _isStopVideoSave, _AutoWatchRetrys, _width, _height;
        private bool _allowAutoSave, _isAutoSave, _isAutoWatch;
        private DateTime _created, _liverecordtime;

        /// <summary>
        /// Room identifier from the platform page; DataItemViewModel.loadItem skips saved files
        /// without it, and LiveDownloadNet.room returns null when it is empty.
        /// </summary>
        public string id { get { return _id; } set { SetProperty(ref _id, value); } }
        public string name { get { return _name; } set { SetProperty(ref _name, value); } }
        public string img { get { return _img; } set { SetProperty(ref _img, value); } }
        // 作者头像
        public string avater { get { return _avater; } set { SetProperty(ref _avater, value); } }
        // 直播间地址
        public string link { get { return _link; } set { SetProperty(ref _link, value); } }
        // 播放视频地址
        public string livelink { get { return _livelink; } set { SetProperty(ref _livelink, value); } }
        public string title { get { return _title; } set { SetProperty(ref _title, value); } }
        // 在线人数
        public string onlineusers { get { return _onlineusers; } set { SetProperty(ref _onlineusers, value); } }
        public DateTime created { get { return _created; } set { SetProperty(ref _created, value); } }
        // 平台 dy ks hy hj
        public string platform { get { return _platform; } set { SetProperty(ref _platform, value); } }
        public string platform_icon { get { return _platform_icon; } set { SetProperty(ref _platform_icon, value); } }
        // 2 已解析
        public int status { get { return _status; } set { SetProperty(ref _status, value); } }
        // 1 直播中
        public int livestatus { get { return _livestatus; } set { SetProperty(ref _livestatus, value); } }
        // 1 播放中
        public int liveplaystatus { get { return _liveplaystatus; } set { SetProperty(ref _liveplaystatus, value); } }
        // 1 录制中
        public int liverecordstatus { get { return _liverecordstatus; } set { SetProperty(ref _liverecordstatus, value); } }
        public DateTime liverecordtime { get { return _liverecordtime; } set { SetProperty(ref _liverecordtime, value); } }
        // ffplay 进程
        public int pid { get { return _pid; } set { SetProperty(ref _pid, value); } }
        // ffmpeg 进程
        public int fid { get { return _fid; } set { SetProperty(ref _fid, value); } }
        /// <summary>
        /// Plain property with no change notice, so setting it does not refresh bindings.
        /// </summary>
        public Process process { get; set; }
        /// <summary>
        /// System.Timers.Timer raises Elapsed on thread-pool threads, so handlers touching bound UI
        /// state run off the UI thread.
        /// </summary>
        public Timer timer { get; set; }
        public Timer WatchTimer { get; set; }
        public string message { get { return _message; } set { SetProperty(ref _message, value); } }
        // 录制时长
        public string runtime { get { return _runtime; } set { SetProperty(ref _runtime, value); } }
        public int videos { get { return _videos; } set { SetProperty(ref _videos, value); } }
        public string size { get { return _size; } set { SetProperty(ref _size, value); } }
        // 登录后才允许录制
        public bool allowAutoSave { get { return _allowAutoSave; } set { SetProperty(ref _allowAutoSave, value); } }
        public bool isAutoSave { get { return _isAutoSave; } set { SetProperty(ref _isAutoSave, value); } }
        public bool isAutoWatch { get { return _isAutoWatch; } set { SetProperty(ref _isAutoWatch, value); } }
        public int isStopVideoSave { get { return _isStopVideoSave; } set { SetProperty(ref _isStopVideoSave, value); } }
        public int AutoWatchRetrys { get { return _AutoWatchRetrys; } set { SetProperty(ref _AutoWatchRetrys, value); } }
        /// <summary>
        /// Not observable; loadItem copies it from the saved file as it is.
        /// </summary>
        public DataItemCrop crop { get; set; }
        /// <summary>
        /// Crop size read by LiveSaveClass.ConvertVideo, which adds a crop filter only when both
        /// width and height are above 0.
        /// </summary>
        public int width { get { return _width; } set { SetProperty(ref _width, value); } }
        public int height { get { return _height; } set { SetProperty(ref _height, value); } }
    }

    public class DataItems
    {
        /// <summary>
        /// Starts as an empty list, so a new DataItems never holds a null Items.
        /// </summary>
        public List<DataItem> Items { get; set; } = new List<DataItem>();
    }
}
