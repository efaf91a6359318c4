/*
 * Groups several independent property trees with no logic. LiveGetInfoModel holds a streams list.
 * DouyingInfoModel nests app, initialState, roomStore and roomInfo down to room and anchor, where
 * room carries title, status, cover, stream URLs, owner and stats. DouyingInfoSaveModel is a flat
 * record of one saved room. KsAuthorInfoModel wraps a list of playback items, and
 * KuaiShouInfoModel wraps a liveStream with its play URLs and user. Names keep their source casing
 * (snake_case, camelCase or upper case), so renaming any property changes the key it binds to
 * under name-based mapping.
 */
using System;
using System.Collections.Generic;

namespace LiveVideoDownload.model.video
{
    public class LiveGetInfoModel
    {
        public List<LiveGetInfoModelStreamsItem> streams { get; set; }
    }
    public class Cover
    {
        public List<string> url_list { get; set; }
    }

    /// <summary>
    /// Holds one URL per quality slot: FULL_HD1, HD1, SD1 and SD2. Hls_pull_url_map has the same
    /// four slots but is a separate class because it fills a different property of Stream_url.
    /// </summary>
    public class Flv_pull_url
    {
        public string FULL_HD1 { get; set; }
        public string HD1 { get; set; }
        public string SD1 { get; set; }
        public string SD2 { get; set; }
    }

    public class Hls_pull_url_map
    {
        public string FULL_HD1 { get; set; }
        public string HD1 { get; set; }
        public string SD1 { get; set; }
        public string SD2 { get; set; }
    }

    /// <summary>
    /// Has the same fields as QualitiesItem. This class is the single default entry under Options,
    /// while QualitiesItem is the element type of the qualities list.
    /// </summary>
    public class Default_quality
    {
        public string name { get; set; }
        public string sdk_key { get; set; }
        public string v_codec { get; set; }
        public string resolution { get; set; }
        /// <summary>
        /// level, fps and disable are ints, so a non-numeric value for them would not fit these
        /// properties.
        /// </summary>
        public int level { get; set; }
        public int v_bit_rate { get; set; }
        public string additional_content { get; set; }
        public int fps { get; set; }
        public int disable { get; set; }
    }

    public class QualitiesItem
    {
        public string name { get; set; }
        public string sdk_key { get; set; }
        public string v_codec { get; set; }
        public string resolution { get; set; }
        public int level { get; set; }
        public int v_bit_rate { get; set; }
        public string additional_content { get; set; }
        public int fps { get; set; }
        public int disable { get; set; }
    }

    public class Options
    {
        public Default_quality default_quality { get; set; }
        public List<QualitiesItem> qualities { get; set; }
    }

    public class Pull_data
    {
        public Options options { get; set; }
    }

    public class Live_core_sdk_data
    {
        public Pull_data pull_data { get; set; }
    }

    public class Extra
    {
        public int height { get; set; }
        public int width { get; set; }
        public int fps { get; set; }
        public int max_bitrate { get; set; }
        public int min_bitrate { get; set; }
        public int default_bitrate { get; set; }
        public int bitrate_adapt_strategy { get; set; }
        public int anchor_interact_profile { get; set; }
        public int audience_interact_profile { get; set; }
        public string hardware_encode { get; set; }
        public int video_profile { get; set; }
        public string h265_enable { get; set; }
        public int gop_sec { get; set; }
        public string bframe_enable { get; set; }
        public string roi { get; set; }
        public string sw_roi { get; set; }
        public string bytevc1_enable { get; set; }
    }

    /// <summary>
    /// Has no properties, so nothing under pull_datas is kept beyond the object itself.
    /// </summary>
    public class Pull_datas
    {
    }

    /// <summary>
    /// Carries FLV URLs as a per-quality object, and HLS URLs both as a per-quality map and as the
    /// single string hls_pull_url.
    /// </summary>
    public class Stream_url
    {
        public Flv_pull_url flv_pull_url { get; set; }
        public string default_resolution { get; set; }
        public Hls_pull_url_map hls_pull_url_map { get; set; }
        public string hls_pull_url { get; set; }
        public int stream_orientation { get; set; }
        public Live_core_sdk_data live_core_sdk_data { get; set; }
        public Extra extra { get; set; }
        public Pull_datas pull_datas { get; set; }
    }

    public class Avatar_thumb
    {
        public List<string> url_list { get; set; }
    }

    public class Owner
    {
        public string id_str { get; set; }
        public string sec_uid { get; set; }
        public string nickname { get; set; }
        public Avatar_thumb avatar_thumb { get; set; }
    }

    public class Stats
    {
        public string total_user_desp { get; set; }
        public int like_count { get; set; }
        public string total_user_str { get; set; }
        public string user_count_str { get; set; }
    }

    public class Room
    {
        public string id_str { get; set; }
        /// <summary>
        /// The status is held twice: status as an int and status_str as its text form.
        /// </summary>
        public int status { get; set; }
        public string status_str { get; set; }
        public string title { get; set; }
        public string user_count_str { get; set; }
        public Cover cover { get; set; }
        public Stream_url stream_url { get; set; }
        public Owner owner { get; set; }
        public int live_room_mode { get; set; }
        public Stats stats { get; set; }
    }

    public class Follow_info
    {
        public int follow_status { get; set; }
        public string follow_status_str { get; set; }
    }

    public class Anchor
    {
        public string id_str { get; set; }
        public string sec_uid { get; set; }
        public string nickname { get; set; }
        public Avatar_thumb avatar_thumb { get; set; }
        public Follow_info follow_info { get; set; }
    }

    /// <summary>
    /// roomId is a string kept alongside room.id_str, so the room id can be read at either level.
    /// </summary>
    public class RoomInfo
    {
        public Room room { get; set; }
        public string roomId { get; set; }
        public Anchor anchor { get; set; }
        public string qrcode_url { get; set; }
    }

    public class RoomStore
    {
        public RoomInfo roomInfo { get; set; }
        public string liveStatus { get; set; }
    }

    public class InitialState
    {
        public RoomStore roomStore { get; set; }
    }

    public class App
    {
        public InitialState initialState { get; set; }
    }

    /// <summary>
    /// Root of the room tree. The room data is reached as app.initialState.roomStore.roomInfo.room.
    /// </summary>
    public class DouyingInfoModel
    {
        public string _location { get; set; }
        public App app { get; set; }
    }

    /// <summary>
    /// Declared without an access modifier, so it is internal and visible only inside this
    /// assembly. It flattens one room into a saved record with its links, owner avatar, viewer
    /// count, platform labels, the two auto flags, frame size and a crop setting.
    /// </summary>
    class DouyingInfoSaveModel
    {
        public string id { get; set; }
        public string name { get; set; }
        public string img { get; set; }
        // 直播间地址
        public string link { get; set; }
        // 播放视频地址
        public string livelink { get; set; }
        // 作者头像
        public string avater { get; set; }
        public DateTime created { get; set; }
        // 在线人数
        public string onlineusers { get; set; }
        public string title { get; set; }
        // 平台
        public string platform { get; set; }
        // 平台图标
        public string platform_icon { get; set; }
        public bool isAutoSave { get; set; }
        public bool isAutoWatch { get; set; }
        public int width { get; set; }
        public int height { get; set; }
        public DataItemCrop crop { get; set; }
    }

    /// <summary>
    /// Its classes are nested, so outside code names them as KsAuthorInfoModel.ListItem and so on.
    /// The list is reached as data.playbackFeeds.list.
    /// </summary>
    public class KsAuthorInfoModel
    {
        public class ListItem
        {
            public string caption { get; set; }
            public string coverUrl { get; set; }
            /// <summary>
            /// createTime is a long to hold large numeric values.
            /// </summary>
            public long createTime { get; set; }
            public string productId { get; set; }
        }

        public class PlaybackFeeds
        {
            public List<ListItem> list { get; set; }
        }

        public class Data
        {
            public PlaybackFeeds playbackFeeds { get; set; }
        }

        public Data data { get; set; }
    }

    /// <summary>
    /// Root of the second stream tree. result is an int and currentWatching a string, next to the
    /// liveStream object.
    /// </summary>
    public class KuaiShouInfoModel
    {
        public int result { get; set; }
        public LiveStream liveStream { get; set; }
        public string currentWatching { get; set; }
    }

    /// <summary>
    /// Has the same six string fields as UrlsItem. playUrls in LiveStream uses this class.
    /// </summary>
    public class PlayUrlsItem
    {
        public string freeTrafficCdn { get; set; }
        public string cdn { get; set; }
        public string pushCdn { get; set; }
        public string url { get; set; }
        public string cdnIp { get; set; }
        public string ipValidTime { get; set; }
    }

    public class UrlsItem
    {
        public string freeTrafficCdn { get; set; }
        public string cdn { get; set; }
        public string pushCdn { get; set; }
        public string url { get; set; }
        public string cdnIp { get; set; }
        public string ipValidTime { get; set; }
    }

    /// <summary>
    /// Most flags here are strings, not bools; only user_id is numeric, held as a long.
    /// </summary>
    public class User
    {
        public string verified { get; set; }
        public string following { get; set; }
        public string visitorBeFollowed { get; set; }
        public string headurl { get; set; }
        public string user_text { get; set; }
        public string isFavorited { get; set; }
        public string user_sex { get; set; }
        public long user_id { get; set; }
        public string user_name { get; set; }
    }

    /// <summary>
    /// Offers three URL sources: hlsPlayUrl as one string, playUrls as a list, and
    /// multiResolutionPlayUrls as a list of MultiResolutionPlayUrlsItem. living is a bool and
    /// startTime a long.
    /// </summary>
    public class LiveStream
    {
        public int type { get; set; }
        public int streamType { get; set; }
        public string fromPc { get; set; }
        public string hlsPlayUrl { get; set; }
        public List<PlayUrlsItem> playUrls { get; set; }
        public List<MultiResolutionPlayUrlsItem> multiResolutionPlayUrls { get; set; }
        public string caption { get; set; }
        public string liveStreamId { get; set; }
        public string originCoverUrl { get; set; }
        public bool living { get; set; }
        public int coverHeight { get; set; }
        public int coverWidth { get; set; }
        public User user { get; set; }
        public string coverUrl { get; set; }
        public long startTime { get; set; }
        public string exp_tag { get; set; }
        public string serverExpTag { get; set; }
        public string userEid { get; set; }
    }
}
