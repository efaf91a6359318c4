/*
 * Checks every stored live room once the window has rendered. A background task walks a copy of
 * the room list and parses each room again through one shared LiveDownloadNet. For each room it
 * raises DataItemUpdateWindowDataChange with the parsed item and moves the progress bar on the UI
 * thread. The window closes when the loop ends, or when a parse throws and the remaining rooms are
 * skipped.
 */
using LiveVideoDownload.model;
using LiveVideoDownload.model.inc;
using LiveVideoDownload.model.live.dl;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace LiveVideoDownload.view
{
    /// <summary>
    /// 启动时逐个检查直播间
    /// </summary>
    public partial class CheckItemProcessBarWindow : Window
    {
        private readonly DataItemViewModel dataModel;
        private readonly LiveDownloadNet live = new LiveDownloadNet();
        public delegate void DataUpdateChangeFormHandler(object sender, DataChangeFormEventArgs dt);
        public event DataUpdateChangeFormHandler DataItemUpdateWindowDataChange;

        public CheckItemProcessBarWindow(DataItemViewModel dataModel)
        {
            InitializeComponent();
            this.dataModel = dataModel;
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // The copy keeps the loop independent of later changes to the shared collection while
            // the task runs on another thread.
            List<DataItem> items = dataModel.Datas.ToList();
            // An empty list still gets a Maximum of 1; the loop then does nothing and the window
            // closes at once.
            CheckProgress.Maximum = Math.Max(items.Count, 1);
            Task.Run(() =>
            {
                try
                {
                    for (int i = 0; i < items.Count; i++)
                    {
                        DataItem item = new Video(items[i]) { liveNet = live }.ParseLiveRoom(false);
                        // The event is raised on the worker thread, so any handler that touches
                        // the UI must marshal to it itself.
                        DataItemUpdateWindowDataChange?.Invoke(this, new DataChangeFormEventArgs(item));
                        // Invoke blocks until the UI has updated, so the captured i still holds
                        // this room's index; with 3 rooms the bar shows 2 and "2/3 name" after the
                        // second.
                        Dispatcher.Invoke(() =>
                        {
                            CheckProgress.Value = i + 1;
                            CheckText.Text = (i + 1) + "/" + items.Count + " " + item.name;
                        });
                    }
                }
                finally
                {
                    Dispatcher.Invoke(Close);
                }
            });
        }
    }
}
