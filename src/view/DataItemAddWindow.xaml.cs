/*
 * Asks for a room link, parses it on the thread pool and, when parsing yields an id, raises
 * AddDataItemWindowDataChange with the new item and closes. On failure the window stays open with
 * a message so the link can be corrected.
 */
using LiveVideoDownload.model;
using LiveVideoDownload.model.inc;
using LiveVideoDownload.model.live.dl;
using System.Threading.Tasks;
using System.Windows;

namespace LiveVideoDownload.view
{
    /// <summary>
    /// 添加直播间
    /// </summary>
    public partial class DataItemAddWindow : Window
    {
        private readonly LiveDownloadNet live = new LiveDownloadNet();
        public delegate void AddDataItemWindowDataChangeHandler(object sender, DataChangeFormEventArgs dt);
        public event AddDataItemWindowDataChangeHandler AddDataItemWindowDataChange;

        public DataItemAddWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The handler is async void because it is an event handler, and after the await it resumes
        /// on the UI thread, so MessageText can be set directly.
        /// </summary>
        private async void Confirm_Click(object sender, RoutedEventArgs e)
        {
            string link = LinkBox.Text.Trim();
            // Trim makes a link of only spaces count as empty.
            if (link == "")
            {
                MessageText.Text = "请输入直播间链接";
                return;
            }
            MessageText.Text = "正在解析...";
            DataItem item = await Task.Run(() => new Video(new DataItem { link = link }) { liveNet = live }.ParseLiveRoom(true));
            // A null id marks a failed parse.
            if (item.id == null)
            {
                MessageText.Text = "解析失败，请检查链接是否正确";
                return;
            }
            AddDataItemWindowDataChange?.Invoke(this, new DataChangeFormEventArgs(item));
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
