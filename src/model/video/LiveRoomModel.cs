/*
 * Deserialization shapes for room JSON cut from pages: parseHuya reads the first StreamData and
 * its first GameStreamInfo, and parseHuajiao maps feed and author onto a room. Properties bind by
 * name, since no attributes rename them.
 */
using System.Collections.Generic;

namespace LiveVideoDownload.model.video
{
    // 快手页面（浏览器）中的主播
    public class KuaiShouUser
    {
        public string id { get; set; }
        public string name { get; set; }
        public string avatar { get; set; }
    }

    public class MultiResolutionPlayUrlsItem
    {
        public List<UrlsItem> urls { get; set; }
    }

    public class LiveGetInfoModelStreamsItem
    {
    }

    // 虎牙 hyPlayerConfig.stream
    public class HuyaInfoModel
    {
        public class GameLiveInfo
        {
            public string profileRoom { get; set; }
            public string nick { get; set; }
            public string avatar180 { get; set; }
            public string introduction { get; set; }
            public string screenshot { get; set; }
            /// <summary>
            /// The viewer count is kept as a string and shown as is.
            /// </summary>
            public string totalCount { get; set; }
        }

        public class GameStreamInfo
        {
            public string sFlvUrl { get; set; }
            public string sStreamName { get; set; }
            public string sFlvUrlSuffix { get; set; }
            /// <summary>
            /// May hold HTML entities; parseHuya decodes it before adding it as the query string.
            /// </summary>
            public string sFlvAntiCode { get; set; }
        }

        public class StreamData
        {
            public GameLiveInfo gameLiveInfo { get; set; }
            public List<GameStreamInfo> gameStreamInfoList { get; set; }
        }

        public List<StreamData> data { get; set; }
    }

    // 花椒 var feed
    public class HuajiaoInfoModel
    {
        public class Feed
        {
            public string title { get; set; }
            public string image { get; set; }
            public string watches { get; set; }
            /// <summary>
            /// HLS playlist URL; parseHuajiao uses it as livelink, and its presence alone marks the
            /// room live.
            /// </summary>
            public string m3u8 { get; set; }
        }

        public class Author
        {
            /// <summary>
            /// Becomes the room id; without it parseHuajiao returns null.
            /// </summary>
            public string uid { get; set; }
            public string nickname { get; set; }
            public string avatar { get; set; }
        }

        public Feed feed { get; set; }
        public Author author { get; set; }
    }
}
