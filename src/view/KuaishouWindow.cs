/*
 * Opens a live room page in an embedded Chromium browser and, once the main frame has loaded,
 * reads the page source. It takes the text found after the window.__APOLLO_STATE__= marker, raises
 * CommandKuaishouWindow tagged "ks" with that text and whether any was found, then closes the
 * window.
 */
using CefSharp;
using CefSharp.Wpf;
using LiveVideoDownload.model.live.dl;
using System.Windows;

namespace LiveVideoDownload.view
{
    // 快手直播间要用浏览器打开，取出页面中的 window.__APOLLO_STATE__ 后关闭
    public class KuaishouWindow : Window
    {
        public delegate void CommandKuaishouWindowHandler(object sender, LiveDownloadNetEventArgs dt);
        public event CommandKuaishouWindowHandler CommandKuaishouWindow;

        public KuaishouWindow(string url)
        {
            ChromiumWebBrowser browser = new ChromiumWebBrowser();
            browser.FrameLoadEnd += FrameLoaded;
            Content = browser;
            browser.Address = url;
        }

        private async void FrameLoaded(object sender, FrameLoadEndEventArgs e)
        {
            if (!e.Frame.IsMain)
            {
                return;
            }
            string json = HtmlJson.cut(await e.Frame.GetSourceAsync(), "window.__APOLLO_STATE__=");
            // A null result from HtmlJson.cut is reported as a failure, with null as the data.
            CommandKuaishouWindow?.Invoke(this, new LiveDownloadNetEventArgs("ks", json != null, json));
            // The load event does not arrive on the UI thread, so Close is marshalled through the
            // Dispatcher.
            Dispatcher.Invoke(Close);
        }
    }
}
