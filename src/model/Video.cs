/*
 * Tracks one monitored live room held in a DataItem and drives its recording. ParseLiveRoom picks
 * a platform parser from the room link, rebuilds the DataItem from what it returns and can persist
 * it through saveJSON. Save starts a recording process through LiveSaveClass.ConvertVideo, and
 * StopSave ends it. Two one-second timers kept on the DataItem share its state: timer shows the
 * elapsed recording time and, after a stretch of steady recording, clears the retry counter, while
 * WatchTimer counts down and calls Save again until watch_limit retries are used up. Only the ref
 * DataItem constructor creates those timers, and Save needs both to exist.
 */
using LiveVideoDownload.model.inc;
using LiveVideoDownload.model.live.dl;
using LiveVideoDownload.model.live.dl.vo;
using LiveVideoDownload.model.live.dl.vo.data.douyin.VO;
using LiveVideoDownload.model.video;
using LiveVideoDownload.util;
using System;
using System.Net;
using System.Threading;
using Newtonsoft.Json;
using System.IO;
using System.Diagnostics;
using System.Windows;

namespace LiveVideoDownload.model
{
    public class Video
    {
        /// <summary>
        /// Each Video owns its own LiveSaveClass, which it uses both for playback and for starting
        /// and stopping the recording process.
        /// </summary>
        private LiveSaveClass live = new LiveSaveClass();
        public LiveDownloadNet liveNet { get; set; }
        public DataItem data { get; set; }
        /// <summary>
        /// System.Timers.Timer raises Elapsed on thread-pool threads, so retry ticks that overlap
        /// are serialized on this lock.
        /// </summary>
        private object WatchLock = new object();
        /// <summary>
        /// Timers are created only if the DataItem has none yet, so their Elapsed handlers stay
        /// bound to the first Video built with this constructor for that item. Later instances
        /// reuse those timers without subscribing to them.
        /// </summary>
        public Video(ref DataItem data)
        {
            this.data = data;
            if(data.timer == null)
            {
                data.timer = new System.Timers.Timer(1000);
                data.timer.AutoReset = true;
                data.timer.Elapsed += new System.Timers.ElapsedEventHandler(this.TimerUp);
            }
            initWatchTimer();
        }
        /// <summary>
        /// Creates no timers. Save touches both data.timer and data.WatchTimer, and StopSave
        /// touches data.timer while recording, so both expect an item already prepared by the ref
        /// constructor.
        /// </summary>
        public Video(DataItem data)
        {
            this.data = data;
        }
        /// <summary>
        /// Wraps Datas.Items[index]; like the plain constructor, it sets up no timers.
        /// </summary>
        public Video(ref DataItems Datas, int index)
        {
            this.data = Datas.Items[index];
        }

        private void initWatchTimer()
        {
            if (data.WatchTimer == null)
            {
                data.WatchTimer = new System.Timers.Timer(1000);
                data.WatchTimer.AutoReset = true;
                data.WatchTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.WatchVideoSaveTimeUp);
            }
        }

        /// <summary>
        /// WatchSec counts countdown ticks from 0 to 3 before a retry. WatchNum counts attempts and
        /// is reset both when the limit is hit and by TimerUp.
        /// </summary>
        private int WatchSec { get; set; }
        private int WatchNum { get; set; }
        /// <summary>
        /// Retry countdown at one tick per second. Ticks with WatchSec 0, 1 and 2 show 3, 2 and 1
        /// seconds left, and the fourth tick calls Save. With AutoWatchRetrys at 0 the message
        /// announces retry 1, and the attempt raises the counter to 1. When the counter equals
        /// watch_limit, the item is marked failed and both timers stop.
        /// </summary>
        private void WatchVideoSaveTimeUp(object sender, System.Timers.ElapsedEventArgs e)
        {
            Console.WriteLine("WatchVideoSaveTimeUp:" + WatchSec);
            int WatchRetryMax = (int)Setting.getConfig("watch_limit");
            lock (WatchLock)
            {
                if (data.AutoWatchRetrys == WatchRetryMax)
                {
                    data.WatchTimer.Enabled = false;
                    data.isStopVideoSave = 1;
                    data.message = "录制失败";
                    data.liverecordstatus = 0;
                    data.timer.Enabled = false;
                    data.runtime = "";
                    WatchSec = 0;
                    WatchNum = 0;
                    watchTimeSec = 0;
                }
                else
                {
                    if (WatchSec == 3)
                    {
                        data.isStopVideoSave = 2;
                        data.message = "";
                        // The watch timer is paused while Save runs, so no countdown ticks during
                        // the attempt. watchTimeSec restarts so that TimerUp measures steady
                        // recording from this attempt onward.
                        data.WatchTimer.Enabled = false;
                        watchTimeSec = 0;
                        WatchNum++;
                        data.AutoWatchRetrys++;
                        data.message = "尝试录制";
                        Process process = Save();
                        // On success the process id is stored, so a later Save can spot a
                        // still-running process and return it instead of starting another. On
                        // failure the countdown restarts from 3.
                        if(process != null)
                        {
                            data.timer.Enabled = true;
                            data.process = process;
                            data.fid = process.Id;
                            data.isStopVideoSave = 1;
                            WatchSec = 0;
                        }
                        else
                        {
                            //没有录起来，继续倒数重试
                            data.WatchTimer.Enabled = true;
                            WatchSec = 0;
                        }
                    }
                    else
                    {
                        data.message = (3 - WatchSec) + "秒后重试" + (data.AutoWatchRetrys + 1) + "次";
                        WatchSec++;
                    }
                }
            }
        }
        /// <summary>
        /// Plays the stream at livelink in a window titled "title[name]" and returns the result of
        /// LiveSaveClass.play.
        /// </summary>
        public int PlayLive()
        {
            return live.play(data.title + "[" + data.name + "]", data.livelink);
        }
        /// <summary>
        /// Stops playback only when liveplaystatus marks the room as playing, using the stored
        /// player pid.
        /// </summary>
        public void StopPlayer()
        {
            if (data.liveplaystatus == 1)
            {
                live.stopplay(data.pid);
            }
        }


        public void initLiveNet(ref LiveDownloadNet o)
        {
            liveNet = o;
        }

        /// <summary>
        /// Handler for each platform parser's CommandGetNetData event. It hands the event payload
        /// to liveNet.QueryParse, so initLiveNet must have run before any parser raises the event.
        /// </summary>
        public DataItem GetNetData(object sender, LiveDownloadNetEventArgs dt)
        {
            return liveNet.QueryParse(dt.obj);
        }

        /// <summary>
        /// Substring checks on the link pick the parser, tested in the order douyin, kuaishou,
        /// huya, huajiao.com; a link matching none of them leaves liveInfo null. In every case
        /// data.status is set to 2, and the possibly replaced data is returned.
        /// </summary>
        public DataItem ParseLiveRoom(bool isSave = false)
        {
            // Replaces the shared static HttpRequestHelper.cookie with an empty container before
            // parsing.
            HttpRequestHelper.cookie = new CookieContainer();
            DataItem liveInfo = null;
            // Read before data may be replaced, because the rebuilt DataItem does not copy
            // isAutoSave.
            bool isAutoSave = data.isAutoSave;
            if (data.link.IndexOf("douyin") != -1)
            {//抖音
                DyHtmlParse dyHtmlParse = new DyHtmlParse(data);
                dyHtmlParse.CommandGetNetData += new DyHtmlParse.CommandGetNetDouyingDataHandler(GetNetData);
                liveInfo = dyHtmlParse.parse();
            }
            else if (data.link.IndexOf("kuaishou") != -1)
            {//快手
                KsHtmlParse ksHtmlParse = new KsHtmlParse(data);
                ksHtmlParse.CommandGetNetData += new KsHtmlParse.CommandGetNetDataHandler(GetNetData);
                liveInfo = ksHtmlParse.parse();
            }else if(data.link.IndexOf("huya") != -1)
            {//虎牙
                HyHtmlParse hyHtmlParse = new HyHtmlParse(data);
                hyHtmlParse.CommandGetNetData += new HyHtmlParse.CommandGetNetHyDataHandler(GetNetData);
                liveInfo = hyHtmlParse.parse();
            } else if (data.link.IndexOf("huajiao.com") != -1)
            {//花椒
                HjHtmlParse hjHtmlParse = new HjHtmlParse(data);
                hjHtmlParse.CommandGetNetData += new HjHtmlParse.CommandGetNetHuJiaoDataHandler(GetNetData);
                liveInfo = hjHtmlParse.parse();
            }
            // A parse that yields an id replaces data with a new DataItem. The link and user
            // settings (isAutoWatch, width, height, crop) come from the old item and the rest
            // comes from the parse. Fields not listed, such as the timers and process, are not
            // carried over. Without an id, nothing is saved.
            if(liveInfo != null && liveInfo.id != null)
            {
                //更换到真实ID
                data = new DataItem
                {
                    platform = liveInfo.platform,
                    platform_icon = liveInfo.platform_icon,
                    id = liveInfo.id,
                    name = liveInfo.name,
                    img = liveInfo.img,
                    avater = liveInfo.avater,
                    link = data.link,
                    title = liveInfo.title,
                    onlineusers = liveInfo.onlineusers,
                    created = DateTime.Now,
                    livelink = liveInfo.livelink,
                    livestatus = liveInfo.livestatus,
                    isAutoWatch = data.isAutoWatch,
                    width = data.width,
                    height = data.height,
                    crop = data.crop,
                    status = 2
                };
            } else
            {
                //解析不存在
                isSave = false;
            }
            if(isSave && data.id != null)
            {
                // Persists the isAutoSave value captured earlier, not the rebuilt item's value.
                DouyingInfoSaveModel DySave = new DouyingInfoSaveModel
                {
                    id = data.id,
                    name = data.name,
                    img = data.img,
                    link = data.link,
                    livelink = data.livelink,
                    avater = data.avater,
                    created = data.created,
                    onlineusers = data.onlineusers,
                    title = data.title,
                    platform = data.platform,
                    platform_icon = data.platform_icon,
                    isAutoSave = isAutoSave,
                    isAutoWatch = data.isAutoWatch,
                    width = data.width,
                    height = data.height,
                    crop = data.crop
                };
                if (isSave)
                {
                    saveJSON(JsonConvert.SerializeObject(DySave), data.id);
                }
            }
            data.status = 2;
            return data;
        }

        /// <summary>
        /// Writes the current item, including its own isAutoSave, to the same per-id JSON file that
        /// ParseLiveRoom writes.
        /// </summary>
        public void saveData()
        {
            DouyingInfoSaveModel DySave = new DouyingInfoSaveModel
            {
                id = data.id,
                name = data.name,
                img = data.img,
                link = data.link,
                livelink = data.livelink,
                avater = data.avater,
                created = data.created,
                onlineusers = data.onlineusers,
                title = data.title,
                platform = data.platform,
                platform_icon = data.platform_icon,
                isAutoSave = data.isAutoSave,
                isAutoWatch = data.isAutoWatch,
                width = data.width,
                height = data.height,
                crop = data.crop
            };
            //存储抖音信息
            saveJSON(JsonConvert.SerializeObject(DySave), data.id);
        }

        /// <summary>
        /// Writes json to &lt;data&gt;/&lt;id&gt;.json, replacing any existing file. A null or
        /// empty id writes nothing. If the data directory cannot be created, a warning box is shown
        /// and nothing is written.
        /// </summary>
        public void saveJSON(string json, string id)
        {
            if(id == "" || id == null)
            {
                return;
            }
            string path = Setting.getConfig("data").ToString();
            string filename = id + ".json";

            if (!Directory.Exists(path))
            {
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show("当前目录不可写，无法进行录制操作，建议不要安装到C盘，或者给安装目录给予写入权限\n\n目录位置：" + path, "警告", System.Windows.MessageBoxButton.OK);
                    return;
                }
            }
            string configPath = Path.Combine(path, filename);
            File.WriteAllText(configPath, json);
        }

        /// <summary>
        /// Marks the item as recording and switches from the watch timer to the runtime timer
        /// before anything else. Output goes to
        /// &lt;data&gt;\video\&lt;id&gt;\yyyy-MM-dd-HH-mm-ss.mp4. If the output directory cannot be
        /// created, it returns null with liverecordstatus reset to 0. Otherwise it returns either
        /// the still-running process or the result of ConvertVideo.
        /// </summary>
        public Process Save()
        {
            data.timer.Enabled = true;
            data.WatchTimer.Enabled = false;
            data.liverecordstatus = 1;

            string outputpath = Setting.getConfig("data") + "\\video\\" + data.id;
            string fileName = DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + ".mp4";

            if (!Directory.Exists(outputpath))
            {
                try
                {
                    Directory.CreateDirectory(outputpath);
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show("当前目录不可写，无法进行录制操作，建议不要安装到C盘，或者给安装目录给予写入权限\n\n目录位置：" + outputpath, "警告", System.Windows.MessageBoxButton.OK);
                    data.liverecordstatus = 0;
                    return null;
                }
            }
            // A nonzero fid whose process still exists means a recording is already running, so
            // the stored process is returned rather than starting a second one.
            if(data.fid != 0)
            {
                if (isActive(data.fid))
                {
                    return data.process;
                }
            }
            return live.ConvertVideo(data, Path.Combine(outputpath, fileName), true, false);
        }

        /// <summary>
        /// Process.GetProcessById throws when no process has that id, and any exception is treated
        /// as not running.
        /// </summary>
        private bool isActive(int fid)
        {
            try
            {
                Process.GetProcessById(fid);
                return true;
            }
            catch (Exception e)
            {
                //没有此进程
            }
            return false;
        }

        /// <summary>
        /// Every call clears runtime, message and fid and counts one more video. The recording
        /// process is stopped and the runtime timer disabled only while liverecordstatus is 1.
        /// </summary>
        public void StopSave()
        {
            data.runtime = "";
            data.message = "";
            data.videos++;
            data.fid = 0;
            if (data.liverecordstatus == 1)
            {
                data.liverecordstatus = 0;
                data.timer.Enabled = false;
                live.StopConvertVideo(data.process);
                data.process = null;
            }
        }

        /// <summary>
        /// Counts runtime ticks since the last reset; WatchVideoSaveTimeUp zeroes it at each retry
        /// attempt.
        /// </summary>
        private int watchTimeSec { get; set; }
        /// <summary>
        /// Runtime timer tick. If recording has stopped, the timer halts itself and clears runtime.
        /// Otherwise it formats the time since liverecordtime: for example, 3725 s gives 1 h and
        /// leaves 125 s, which gives 2 min and leaves 5 s, shown as 01:02:05.
        /// </summary>
        private void TimerUp(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (data.liverecordstatus == 0)
            {
                data.timer.Stop();
                data.timer.Enabled = false;
                data.timer.Interval = 1000;
                data.runtime = "";
                return;
            }
            TimeSpan ts = DateTime.Now - data.liverecordtime;
            int sec = (int)ts.TotalSeconds;
            int hh = 0;
            int mm = 0;
            if (sec >= 3600)
            {
                hh = sec / 3600;
                sec = sec - hh * 3600;
            }
            if (sec >= 60)
            {
                mm = sec / 60;
                sec = sec - mm * 60;
            }
            data.runtime = RightChar("0" + hh, 2) + ":" + RightChar("0" + mm, 2) + ":" + RightChar("0" + sec, 2) + "";
            // When watchTimeSec reaches 10, which is eleven ticks after the last reset, the retry
            // counters and message are cleared. A recording that keeps running thus earns a full
            // watch_limit again.
            if(watchTimeSec == 10)
            {
                WatchNum = 0;
                data.message = "";
                data.AutoWatchRetrys = 0;
                watchTimeSec = 0;
            } else
            {
                watchTimeSec++;
            }
            
        }

        /// <summary>
        /// Returns the last len characters, or s unchanged when it is shorter. RightChar("07", 2)
        /// is "07" and RightChar("012", 2) is "12", which pads hours, minutes and seconds to two
        /// digits.
        /// </summary>
        public string RightChar(string s, int len)
        {
            if (len > s.Length)
            {
                return s;
            }
            else
            {
                return s.Substring(s.Length - len);
            }
        }
    }
}
