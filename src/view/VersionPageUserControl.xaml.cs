/*
 * Code-behind for a page that holds a CefSharp browser field. Its FrameLoaded handler collapses
 * LoadingBar once a frame finishes loading.
 */
using System.Windows;
using System.Windows.Controls;
using CefSharp;
using CefSharp.Wpf;
using LiveVideoDownload.model.live.dl;
using LiveVideoDownload.model.live.dl.vo;
using LiveVideoDownload.model.live.dl.vo.data.douyin;

namespace LiveVideoDownload.view
{
    /// <summary>
    /// versionpageusercontrol.xaml 的交互逻辑
    /// </summary>
    public partial class VersionPageUserControl : UserControl
    {
        private ChromiumWebBrowser browser;

        public delegate void CommandFormVersionPageUserControlHandler(object sender, LiveDownloadNetEventArgs dt);
        public event CommandFormVersionPageUserControlHandler CommandFormVersionPageUserControl;
        public VersionPageUserControl()
        {
            InitializeComponent();
        }

        private void Browser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
        }

        /// <summary>
        /// CefSharp raises FrameLoadEnd off the UI thread, so LoadingBar is hidden through the
        /// application dispatcher. Collapsing an already collapsed bar on later frames changes
        /// nothing.
        /// </summary>
        private async void FrameLoaded(object sender, FrameLoadEndEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(() => {
                LoadingBar.Visibility = Visibility.Collapsed;
            });
        }
    }
}
