/*
 * Fetches a room page, cuts the embedded room JSON out of its HTML and hands it, tagged with a
 * platform code, to the handler of the subclass's CommandGetNetData event. parse fixes the order:
 * HTTP GET of data.link, then the subclass's cut, then getNetData. Each subclass only picks the
 * marker and raises its own event, and KsHtmlParse first adds stored cookies to
 * HttpRequestHelper.cookie. HtmlJson.cut is the brace-matching extractor used by the ks, hy and hj
 * subclasses.
 */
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
    // 取回 data.link，把页面中的直播间 JSON 交给 CommandGetNetData 解析
    public abstract class HtmlParse
    {
        protected readonly DataItem data;
        /// <summary>
        /// Platform code placed into ksHtmlParseVi, which LiveDownloadNet.QueryParse switches on.
        /// </summary>
        private readonly string type;

        protected HtmlParse(DataItem data, string type)
        {
            this.data = data;
            this.type = type;
        }

        protected abstract string cut(string html);

        protected abstract DataItem getNetData(LiveDownloadNetEventArgs dt);

        public virtual DataItem parse()
        {
            string json = cut(HttpRequestHelper.HttpGet(data.link, ""));
            // When cut finds nothing the event is not raised, so handlers only see non-null JSON;
            // with no handler subscribed the result is null as well.
            return json == null ? null : getNetData(new LiveDownloadNetEventArgs("parse", new ksHtmlParseVi(type, json), data));
        }
    }

    // 抖音：取 RENDER_DATA
    public class DyHtmlParse : HtmlParse
    {
        public delegate DataItem CommandGetNetDouyingDataHandler(object sender, LiveDownloadNetEventArgs dt);
        public event CommandGetNetDouyingDataHandler CommandGetNetData;

        public DyHtmlParse(DataItem data) : base(data, "dy")
        {
        }

        protected override string cut(string html)
        {
            return DyRenderData.cut(html);
        }

        protected override DataItem getNetData(LiveDownloadNetEventArgs dt)
        {
            return CommandGetNetData?.Invoke(this, dt);
        }
    }

    // 快手：带上设置页取得的 did 与 didv，取 window.__INITIAL_STATE__
    public class KsHtmlParse : HtmlParse
    {
        public delegate DataItem CommandGetNetDataHandler(object sender, LiveDownloadNetEventArgs dt);
        public event CommandGetNetDataHandler CommandGetNetData;

        public KsHtmlParse(DataItem data) : base(data, "ks")
        {
        }

        public override DataItem parse()
        {
            // Cookies come from data\local\ks.json; without that file, or when data.link is not an
            // absolute URI, the request goes out without them, and an empty did or didv is not
            // added.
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
            return base.parse();
        }

        protected override string cut(string html)
        {
            return HtmlJson.cut(html, "window.__INITIAL_STATE__=");
        }

        protected override DataItem getNetData(LiveDownloadNetEventArgs dt)
        {
            return CommandGetNetData?.Invoke(this, dt);
        }
    }

    // 虎牙：取 hyPlayerConfig 的 stream
    public class HyHtmlParse : HtmlParse
    {
        public delegate DataItem CommandGetNetHyDataHandler(object sender, LiveDownloadNetEventArgs dt);
        public event CommandGetNetHyDataHandler CommandGetNetData;

        public HyHtmlParse(DataItem data) : base(data, "hy")
        {
        }

        protected override string cut(string html)
        {
            return HtmlJson.cut(html, "stream: ");
        }

        protected override DataItem getNetData(LiveDownloadNetEventArgs dt)
        {
            return CommandGetNetData?.Invoke(this, dt);
        }
    }

    // 花椒：取 var feed
    public class HjHtmlParse : HtmlParse
    {
        public delegate DataItem CommandGetNetHuJiaoDataHandler(object sender, LiveDownloadNetEventArgs dt);
        public event CommandGetNetHuJiaoDataHandler CommandGetNetData;

        public HjHtmlParse(DataItem data) : base(data, "hj")
        {
        }

        protected override string cut(string html)
        {
            return HtmlJson.cut(html, "var feed = ");
        }

        protected override DataItem getNetData(LiveDownloadNetEventArgs dt)
        {
            return CommandGetNetData?.Invoke(this, dt);
        }
    }

    public static class HtmlJson
    {
        // 取出页面中 marker 之后的第一个完整 JSON 对象，没有则返回 null
        public static string cut(string html, string marker)
        {
            // Finds the first '{' anywhere after the marker, so text between them such as spaces
            // is skipped; a missing marker or brace returns null.
            int start = html.IndexOf(marker);
            start = start == -1 ? -1 : html.IndexOf('{', start + marker.Length);
            if (start == -1)
            {
                return null;
            }
            // depth counts open braces outside strings; quotes start and end string mode so that
            // text such as "a}" inside a value does not end the object early.
            int depth = 0;
            bool inString = false;
            for (int i = start; i < html.Length; i++)
            {
                char c = html[i];
                if (inString)
                {
                    if (c == '\\')
                    {
                        // Skips the character after a backslash, so an escaped quote stays inside
                        // the string.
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
                    // Returns at the brace that brings depth back to 0; e.g. for marker=
                    // {"a":{"b":1}} the inner brace raises depth to 2, its close drops it to 1,
                    // and the final brace returns the whole object including both outer braces.
                    return html.Substring(start, i - start + 1);
                }
            }
            // The page ended before depth came back to 0, so the JSON is unbalanced and null is
            // returned.
            return null;
        }
    }
}
