/*
 * Holds the list of live rooms with per-row buttons, and its DataContext must be a
 * DataItemViewModel. Each click handler takes the row's DataItem from the button's DataContext and
 * acts on it through a new Video: play or stop the player, record or stop, save data, open the
 * room's folder or link, or delete. Commands raised by the control's own LiveDownloadNet are
 * passed on outward as CommandFormLiveDownloadDatItemListPage, with this control as sender.
 */
using LiveVideoDownload.model;
using LiveVideoDownload.model.inc;
using LiveVideoDownload.model.live.dl;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace LiveVideoDownload.view
{
    /// <summary>
    /// 直播间列表
    /// </summary>
    public partial class DatItemList : UserControl
    {
        private readonly LiveDownloadNet live = new LiveDownloadNet();
        public delegate void CommandFormLiveDownloadDatItemListPageHandler(object sender, LiveDownloadNetEventArgs dt);
        public event CommandFormLiveDownloadDatItemListPageHandler CommandFormLiveDownloadDatItemListPage;

        public DatItemList()
        {
            InitializeComponent();
            // The relay swaps the sender for this control, so listeners see the list rather than
            // the network object.
            live.CommandFormLiveDownloadNet += (sender, dt) => CommandFormLiveDownloadDatItemListPage?.Invoke(this, dt);
        }

        private DataItemViewModel dataModel
        {
            // A DataContext of any other type throws InvalidCastException here.
            get { return (DataItemViewModel)DataContext; }
        }

        private static DataItem item(object sender)
        {
            // Buttons inside a row template inherit that row's DataItem as their DataContext.
            return (DataItem)((FrameworkElement)sender).DataContext;
        }

        private void Play_Click(object sender, RoutedEventArgs e)
        {
            DataItem data = item(sender);
            Video video = new Video(data);
            // Status 1 means playing, so a second click stops the player and clears pid.
            if (data.liveplaystatus == 1)
            {
                video.StopPlayer();
                data.liveplaystatus = 0;
                data.pid = 0;
                return;
            }
            data.pid = video.PlayLive();
            // A pid of 0 from PlayLive counts as a failed start, so the status stays 0.
            data.liveplaystatus = data.pid != 0 ? 1 : 0;
        }

        private void Record_Click(object sender, RoutedEventArgs e)
        {
            DataItem data = item(sender);
            if (data.liverecordstatus == 1)
            {
                new Video(data).StopSave();
                return;
            }
            // 先问一次服务器，登录后才能录制
            live.heartbeat();
            // heartbeat is called before LoginStatus is read, so the check uses the answer from
            // that call.
            if (!dataModel.LoginStatus)
            {
                data.message = "请先登录";
                return;
            }
            Video video = new Video(ref data);
            data.liverecordtime = DateTime.Now;
            // Save runs on the thread pool so the UI does not block, and the process and its id
            // are stored only when a process came back.
            Task.Run(() =>
            {
                Process process = video.Save();
                if (process != null)
                {
                    data.process = process;
                    data.fid = process.Id;
                }
            });
        }

        private void SaveData_Click(object sender, RoutedEventArgs e)
        {
            new Video(item(sender)).saveData();
        }

        private void OpenFolder_Click(object sender, RoutedEventArgs e)
        {
            // The folder is data\video\<id>, and it is created first so that Explorer always opens
            // an existing folder.
            string path = Setting.getConfig("data") + "\\video\\" + item(sender).id;
            Directory.CreateDirectory(path);
            Process.Start("explorer.exe", path);
        }

        private void OpenLink_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(item(sender).link);
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            DataItem data = item(sender);
            if (MessageBox.Show("确定删除【" + data.name + "】？", "提示", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
            {
                return;
            }
            Video video = new Video(data);
            // Recording and playback are both stopped before the room leaves the list and its
            // data\<id>.json is deleted; File.Delete does nothing if that file is already gone.
            video.StopSave();
            video.StopPlayer();
            dataModel.Datas.Remove(data);
            File.Delete(Path.Combine(Setting.getConfig("data").ToString(), data.id + ".json"));
        }
    }
}
