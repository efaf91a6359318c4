/*
 * Opens the given page in an embedded Chromium browser and waits for its main frame to finish
 * loading. It then reads that URL's cookies, keeps the values named did and didv, writes them as
 * JSON to data\local\ks.json, and closes the window.
 */
using CefSharp;
using CefSharp.Wpf;
using LiveVideoDownload.model;
using LiveVideoDownload.model.live.dl.vo;
using Newtonsoft.Json;
using System.IO;
using System.Linq;
using System.Windows;

namespace LiveVideoDownload.view
{
    // 打开快手页面，把 did 与 didv cookie 存到 data\local\ks.json 后关闭
    public class KuaiShouGetDidWindow : Window
    {
        private readonly string url;

        public KuaiShouGetDidWindow(string url)
        {
            this.url = url;
            Title = "获取快手 token";
            Width = 400;
            Height = 300;
            ChromiumWebBrowser browser = new ChromiumWebBrowser();
            // The handler is attached before Address is set so that the first load cannot be
            // missed.
            browser.FrameLoadEnd += FrameLoaded;
            Content = browser;
            browser.Address = url;
        }

        private async void FrameLoaded(object sender, FrameLoadEndEventArgs e)
        {
            // FrameLoadEnd also fires for each iframe, but only the main frame's load is acted on.
            if (!e.Frame.IsMain)
            {
                return;
            }
            // true includes HttpOnly cookies in the result.
            var cookies = await Cef.GetGlobalCookieManager().VisitUrlCookiesAsync(url, true);
            // A cookie that is missing leaves its field null, and it is written to the file as
            // null.
            ksHtmlParseDid did = new ksHtmlParseDid
            {
                did = cookies.FirstOrDefault(c => c.Name == "did")?.Value,
                didv = cookies.FirstOrDefault(c => c.Name == "didv")?.Value
            };
            string path = Setting.getConfig("data") + "\\local\\";
            Directory.CreateDirectory(path);
            File.WriteAllText(Path.Combine(path, "ks.json"), JsonConvert.SerializeObject(did));
            // This code does not run on the UI thread, so Close goes through the Dispatcher.
            Dispatcher.Invoke(Close);
        }
    }
}
