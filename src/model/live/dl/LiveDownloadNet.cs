/*
 * Talks to the account server and parses room JSON. heartbeat, login and logout report outcomes
 * through CommandFormLiveDownloadNet as string commands and keep the session token in token.json
 * under the data directory. QueryParse turns JSON cut from a room page into a DataItem by platform
 * code, with room() building every result so all platforms share the same empty-id and live-status
 * rules. The server address is read from settings on each call.
 */
using LiveVideoDownload.model.inc;
using LiveVideoDownload.model.live.dl.vo;
using LiveVideoDownload.model.live.dl.vo.data.douyin.VO;
using LiveVideoDownload.model.video;
using LiveVideoDownload.util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Net;

namespace LiveVideoDownload.model.live.dl
{
    public class LiveDownloadNet
    {
        public delegate void CommandFormLiveDownloadNetHandler(object sender, LiveDownloadNetEventArgs dt);
        public event CommandFormLiveDownloadNetHandler CommandFormLiveDownloadNet;
        /// <summary>
        /// Set true once a heartbeat gets a JSON answer, so connected is sent only on the change
        /// from unreached to reached, while disconnected is sent on every failed heartbeat.
        /// </summary>
        private bool connected;

        private static string api
        {
            get { return Setting.getConfig("api").ToString(); }
        }

        // 与 NetUserControl.delToken 删除的是同一个文件
        private static string tokenPath
        {
            get { return Path.Combine(Setting.getConfig("data") + @"\local\", "token.json"); }
        }

        private void send(string cmd, object obj = null, object args = null)
        {
            CommandFormLiveDownloadNet?.Invoke(this, new LiveDownloadNetEventArgs(cmd, obj, args));
        }

        /// <summary>
        /// Text that does not parse as a JSON object, such as an error page, becomes null, which
        /// callers treat as an unreachable server.
        /// </summary>
        private static JObject answer(string body)
        {
            try
            {
                return JObject.Parse(body);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public void initServerConnection()
        {
            heartbeat();
        }

        // 心跳：服务器是否可达，账号是否登录、试用、过期、多终端
        public void heartbeat()
        {
            // With no token file an empty token is sent; a file without a token key also ends up
            // as an empty string.
            string token = File.Exists(tokenPath) ? (string)JObject.Parse(File.ReadAllText(tokenPath))["token"] : "";
            JObject res = answer(HttpRequestHelper.HttpGet(api + "/live/heartbeat", "token=" + Uri.EscapeDataString(token ?? "")));
            if (res == null)
            {
                connected = false;
                send("disconnected");
                return;
            }
            if (!connected)
            {
                connected = true;
                send("connected");
            }
            string status = (string)res["status"];
            // expred and multi-terminal end the heartbeat here, so no trial or logined event
            // follows them.
            if (status == "expred" || status == "multi-terminal")
            {
                send(status);
                return;
            }
            if (!string.IsNullOrEmpty((string)res["trial"]))
            {
                send("trial", null, (string)res["trial"]);
            }
            // obj is true only when status is exactly logined; any other or missing status sends
            // false.
            send("logined", status == "logined");
        }

        // 登录，成功返回 null，否则返回服务器的回答
        public string login(string account, string password)
        {
            JObject res = answer(HttpRequestHelper.HttpPost(api + "/live/login", new JObject { ["account"] = account, ["password"] = password }.ToString()));
            if (res == null)
            {
                send("disconnected");
                return "无法连接服务器";
            }
            if ((string)res["status"] != "logined")
            {
                // A refusal returns the server's msg or a fixed text and leaves any existing token
                // file as it is.
                return (string)res["msg"] ?? "登录失败";
            }
            // The local folder may not exist yet, so it is created before writing; the stored
            // object holds only the token.
            Directory.CreateDirectory(Path.GetDirectoryName(tokenPath));
            File.WriteAllText(tokenPath, new JObject { ["token"] = res["token"] }.ToString());
            send("logined", true);
            return null;
        }

        public void logout()
        {
            File.Delete(tokenPath);
            send("logout");
        }

        public GetRulesVo getRules()
        {
            try
            {
                return JsonConvert.DeserializeObject<GetRulesVo>(HttpRequestHelper.HttpGet(api + "/live/rules", ""));
            }
            catch (JsonException)
            {
                return null;
            }
        }

        // 按平台解析页面中取出的 JSON，不是直播间时返回 null
        public DataItem QueryParse(object obj)
        {
            // obj is expected to be the ksHtmlParseVi built in HtmlParse.parse; anything else, or
            // empty JSON, gives null.
            ksHtmlParseVi vi = obj as ksHtmlParseVi;
            if (string.IsNullOrEmpty(vi?.json))
            {
                return null;
            }
            try
            {
                // An unknown type code falls through to null, as does JSON whose shape makes the
                // model deserialization throw.
                switch (vi.type)
                {
                    case "dy":
                        return parseDouyin(JsonConvert.DeserializeObject<DouyingInfoModel>(vi.json));
                    case "ks":
                        return parseKuaishou(JsonConvert.DeserializeObject<KuaiShouInfoModel>(vi.json));
                    case "ks2":
                        return parseKuaishouBrowser(JsonConvert.DeserializeObject<KuaiShouInfoBrowserModel>(vi.json));
                    case "hy":
                        return parseHuya(JsonConvert.DeserializeObject<HuyaInfoModel>(vi.json));
                    case "hj":
                        return parseHuajiao(JsonConvert.DeserializeObject<HuajiaoInfoModel>(vi.json));
                }
            }
            catch (JsonException)
            {
            }
            return null;
        }

        /// <summary>
        /// No id means no room, so null is returned; text fields become empty strings instead of
        /// null, and livestatus is 1 only when the platform reports live and a play link was found.
        /// </summary>
        private static DataItem room(string platform, string icon, string id, string name, string avater, string title, string img, string onlineusers, string livelink, bool living)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            return new DataItem
            {
                platform = platform,
                platform_icon = icon,
                id = id,
                name = name ?? "",
                avater = avater ?? "",
                title = title ?? "",
                img = img ?? "",
                onlineusers = onlineusers ?? "",
                livelink = livelink ?? "",
                livestatus = living && !string.IsNullOrEmpty(livelink) ? 1 : 0
            };
        }

        private DataItem parseDouyin(DouyingInfoModel model)
        {
            // Room data sits under app.initialState.roomStore.roomInfo; any missing level gives a
            // null id and so no room.
            RoomInfo info = model?.app?.initialState?.roomStore?.roomInfo;
            Room r = info?.room;
            // The viewer count prefers stats.user_count_str and falls back to the room's own; the
            // stream is the best flv link from DyPullUrl, and the room is live when status equals
            // DyPullUrl.LiveStatus.
            return room("dy", "https://www.douyin.com/favicon.ico", info?.anchor?.id_str, info?.anchor?.nickname, info?.anchor?.avatar_thumb?.url_list?.FirstOrDefault(),
                r?.title, r?.cover?.url_list?.FirstOrDefault(), r?.stats?.user_count_str ?? r?.user_count_str, DyPullUrl.best(r?.stream_url?.flv_pull_url), r?.status == DyPullUrl.LiveStatus);
        }

        private DataItem parseKuaishou(KuaiShouInfoModel model)
        {
            LiveStream s = model?.liveStream;
            // Link preference: first URL of the first multi-resolution entry, then the first
            // playUrls entry, then the HLS URL.
            string livelink = s?.multiResolutionPlayUrls?.FirstOrDefault()?.urls?.FirstOrDefault()?.url ?? s?.playUrls?.FirstOrDefault()?.url ?? s?.hlsPlayUrl;
            return room("ks", "https://live.kuaishou.com/favicon.ico", s?.userEid, s?.user?.user_name, s?.user?.headurl,
                s?.caption, s?.coverUrl, model?.currentWatching, livelink, s != null && s.living);
        }

        private DataItem parseKuaishouBrowser(KuaiShouInfoBrowserModel model)
        {
            GraphqlServerClient client = model?.clients?.graphqlServerClient;
            Json s = client?.live?.liveStream?.json;
            // This layout gives no viewer count, so an empty string is passed, and living is true,
            // so livestatus depends only on finding a play URL.
            return room("ks", "https://live.kuaishou.com/favicon.ico", client?.User?.id, client?.User?.name, client?.User?.avatar,
                s?.caption, s?.coverUrl, "", s?.playUrls?.FirstOrDefault()?.url, true);
        }

        private DataItem parseHuya(HuyaInfoModel model)
        {
            HuyaInfoModel.StreamData d = model?.data?.FirstOrDefault();
            HuyaInfoModel.GameLiveInfo info = d?.gameLiveInfo;
            HuyaInfoModel.GameStreamInfo s = d?.gameStreamInfoList?.FirstOrDefault();
            // The flv link is assembled as base/name.suffix?anticode with HTML entities in the
            // anticode decoded; e.g. name x and suffix flv give sFlvUrl + "/x.flv?" + decoded
            // anticode.
            string livelink = s == null ? null : s.sFlvUrl + "/" + s.sStreamName + "." + s.sFlvUrlSuffix + "?" + WebUtility.HtmlDecode(s.sFlvAntiCode);
            return room("hy", "https://www.huya.com/favicon.ico", info?.profileRoom, info?.nick, info?.avatar180,
                info?.introduction, info?.screenshot, info?.totalCount, livelink, true);
        }

        private DataItem parseHuajiao(HuajiaoInfoModel model)
        {
            // The m3u8 URL is used as the live link, so an hj room counts as live whenever that
            // field is present.
            return room("hj", "https://www.huajiao.com/favicon.ico", model?.author?.uid, model?.author?.nickname, model?.author?.avatar,
                model?.feed?.title, model?.feed?.image, model?.feed?.watches, model?.feed?.m3u8, true);
        }
    }
}
