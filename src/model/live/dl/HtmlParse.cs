using LiveVideoDownload.model.inc;
using LiveVideoDownload.model.live.dl.vo;
using LiveVideoDownload.model.live.dl.vo.data.douyin;
using LiveVideoDownload.util;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;

namespace LiveVideoDownload.model.live.dl
{
    // 抖音：取 RENDER_DATA
    public class DyHtmlParse
    {
        private readonly DataItem data;
        public delegate DataItem CommandGetNetDouyingDataHandler(object sender, LiveDownloadNetEventArgs dt);
        public event CommandGetNetDouyingDataHandler CommandGetNetData;

        public DyHtmlParse(DataItem data)
        {
            this.data = data;
        }

        public DataItem parse()
        {
            string json = DyRenderData.cut(HttpRequestHelper.HttpGet(data.link, ""));
            return json == null ? null : CommandGetNetData?.Invoke(this, new LiveDownloadNetEventArgs("parse", new ksHtmlParseVi("dy", json), data));
        }
    }

    // 快手：带上设置页取得的 did 与 didv，取 window.__INITIAL_STATE__
    public class KsHtmlParse
    {
        private readonly DataItem data;
        public delegate DataItem CommandGetNetDataHandler(object sender, LiveDownloadNetEventArgs dt);
        public event CommandGetNetDataHandler CommandGetNetData;

        public KsHtmlParse(DataItem data)
        {
            this.data = data;
        }

        public DataItem parse()
        {
            string configPath = Path.Combine(Setting.getConfig("data") + "\\local\\", "ks.json");
            if (File.Exists(configPath) && Uri.TryCreate(data.link, UriKind.Absolute, out Uri uri))
            {
                ksHtmlParseDid did = JsonConvert.DeserializeObject<ksHtmlParseDid>(File.ReadAllText(configPath));
                if (!string.IsNullOrEmpty(did?.did))
                {
                    HttpRequestHelper.cookie.Add(uri, new Cookie("did", did.did));
                }
                if (!string.IsNullOrEmpty(did?.didv))
                {
                    HttpRequestHelper.cookie.Add(uri, new Cookie("didv", did.didv));
                }
            }
            string json = HtmlJson.cut(HttpRequestHelper.HttpGet(data.link, ""), "window.__INITIAL_STATE__=");
            return json == null ? null : CommandGetNetData?.Invoke(this, new LiveDownloadNetEventArgs("parse", new ksHtmlParseVi("ks", json), data));
        }
    }

    // 虎牙：取 hyPlayerConfig 的 stream
    public class HyHtmlParse
    {
        private readonly DataItem data;
        public delegate DataItem CommandGetNetHyDataHandler(object sender, LiveDownloadNetEventArgs dt);
        public event CommandGetNetHyDataHandler CommandGetNetData;

        public HyHtmlParse(DataItem data)
        {
            this.data = data;
        }

        public DataItem parse()
        {
            string json = HtmlJson.cut(HttpRequestHelper.HttpGet(data.link, ""), "stream: ");
            return json == null ? null : CommandGetNetData?.Invoke(this, new LiveDownloadNetEventArgs("parse", new ksHtmlParseVi("hy", json), data));
        }
    }

    // 花椒：取 var feed
    public class HjHtmlParse
    {
        private readonly DataItem data;
        public delegate DataItem CommandGetNetHuJiaoDataHandler(object sender, LiveDownloadNetEventArgs dt);
        public event CommandGetNetHuJiaoDataHandler CommandGetNetData;

        public HjHtmlParse(DataItem data)
        {
            this.data = data;
        }

        public DataItem parse()
        {
            string json = HtmlJson.cut(HttpRequestHelper.HttpGet(data.link, ""), "var feed = ");
            return json == null ? null : CommandGetNetData?.Invoke(this, new LiveDownloadNetEventArgs("parse", new ksHtmlParseVi("hj", json), data));
        }
    }

    public static class HtmlJson
    {
        // 取出页面中 marker 之后的第一个完整 JSON 对象，没有则返回 null
        public static string cut(string html, string marker)
        {
            int start = html.IndexOf(marker);
            start = start == -1 ? -1 : html.IndexOf('{', start + marker.Length);
            if (start == -1)
            {
                return null;
            }
            int depth = 0;
            bool inString = false;
            for (int i = start; i < html.Length; i++)
            {
                char c = html[i];
                if (inString)
                {
                    if (c == '\\')
                    {
                        i++;
                    }
                    else if (c == '"')
                    {
                        inString = false;
                    }
                }
                else if (c == '"')
                {
                    inString = true;
                }
                else if (c == '{')
                {
                    depth++;
                }
                else if (c == '}' && --depth == 0)
                {
                    return html.Substring(start, i - start + 1);
                }
            }
            return null;
        }
    }
}
