/*
 * View model over a shared collection of monitored rooms plus a bindable login flag. loadItem
 * refills that collection from the JSON files in the configured data directory, adding one
 * DataItem per readable file that has an id.
 */
using LiveVideoDownload.model.video;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.IO;

namespace LiveVideoDownload.model.inc
{
    public class DataItemViewModel : ViewModelBase
    {
        private bool _loginStatus;

        /// <summary>
        /// Supplied by the caller and never replaced, so UI bound to it and any code holding the
        /// same instance see every Add.
        /// </summary>
        public ObservableCollection<DataItem> Datas { get; }

        public bool LoginStatus { get { return _loginStatus; } set { SetProperty(ref _loginStatus, value); } }

        public DataItemViewModel(ObservableCollection<DataItem> datas)
        {
            Datas = datas;
        }

        // 读取 Video.saveJSON 保存在数据目录的直播间
        public void loadItem()
        {
            string path = Setting.getConfig("data").ToString();
            // No data directory means nothing was saved; Datas is left untouched.
            if (!Directory.Exists(path))
            {
                return;
            }
            // Only top-level *.json files are read; subfolders such as local are not searched.
            foreach (string file in Directory.GetFiles(path, "*.json"))
            {
                try
                {
                    DouyingInfoSaveModel save = JsonConvert.DeserializeObject<DouyingInfoSaveModel>(File.ReadAllText(file));
                    // Files that deserialize to null or lack an id are skipped. Datas is not
                    // cleared and not checked for duplicates, so a second call adds each room
                    // again.
                    if (save?.id == null)
                    {
                        continue;
                    }
                    Datas.Add(new DataItem
                    {
                        id = save.id,
                        name = save.name,
                        img = save.img,
                        link = save.link,
                        livelink = save.livelink,
                        avater = save.avater,
                        created = save.created,
                        onlineusers = save.onlineusers,
                        title = save.title,
                        platform = save.platform,
                        platform_icon = save.platform_icon,
                        isAutoSave = save.isAutoSave,
                        isAutoWatch = save.isAutoWatch,
                        width = save.width,
                        height = save.height,
                        crop = save.crop
                    });
                }
                catch (Exception)
                {
                    //文件损坏时跳过
                }
            }
        }
    }
}
