using LiveVideoDownload.model;
using LiveVideoDownload.model.inc;
using LiveVideoDownload.model.live.dl;
using System;
using System.Collections.ObjectModel;
using System.IO;
using Xunit;

namespace LiveVideoDownload.Tests
{
    public class RoomTests : SettingTestBase
    {
        [Fact]
        public void loadItemReadsSavedRooms()
        {
            Directory.CreateDirectory(dataDir);
            File.WriteAllText(Path.Combine(dataDir, "r1.json"), "{\"id\":\"r1\",\"name\":\"主播\",\"link\":\"https://live.douyin.com/1\",\"platform\":\"dy\",\"isAutoSave\":true}");
            File.WriteAllText(Path.Combine(dataDir, "broken.json"), "{");
            DataItemViewModel model = new DataItemViewModel(new ObservableCollection<DataItem>());

            model.loadItem();

            DataItem item = Assert.Single(model.Datas);
            Assert.Equal("主播", item.name);
            Assert.Equal("https://live.douyin.com/1", item.link);
            Assert.True(item.isAutoSave);
        }

        [Theory]
        [InlineData("/douyin/1", "<script id=\"RENDER_DATA\" type=\"application/json\">{0}</script>",
            "{\"app\":{\"initialState\":{\"roomStore\":{\"roomInfo\":{\"anchor\":{\"id_str\":\"dy1\",\"nickname\":\"抖\"},\"room\":{\"status\":2,\"title\":\"t\",\"stream_url\":{\"flv_pull_url\":{\"HD1\":\"http://x/dy.flv\"}}}}}}}}",
            "dy1", "http://x/dy.flv")]
        [InlineData("/kuaishou/u/1", "<script>window.__INITIAL_STATE__={0};(function(){{}})</script>",
            "{\"result\":1,\"liveStream\":{\"userEid\":\"ks1\",\"living\":true,\"caption\":\"a}b\\\"}\",\"user\":{\"user_name\":\"快\"},\"playUrls\":[{\"url\":\"http://x/ks.flv\"}]},\"currentWatching\":\"9\"}",
            "ks1", "http://x/ks.flv")]
        [InlineData("/huya/1", "<script>var hyPlayerConfig = {{ html5: 1, stream: {0} }};</script>",
            "{\"data\":[{\"gameLiveInfo\":{\"profileRoom\":\"hy1\",\"nick\":\"虎\"},\"gameStreamInfoList\":[{\"sFlvUrl\":\"http://x\",\"sStreamName\":\"s\",\"sFlvUrlSuffix\":\"flv\",\"sFlvAntiCode\":\"a=1&amp;b=2\"}]}]}",
            "hy1", "http://x/s.flv?a=1&b=2")]
        [InlineData("/huajiao.com/l/1", "<script>var feed = {0};</script>",
            "{\"feed\":{\"title\":\"花\",\"m3u8\":\"http://x/hj.m3u8\"},\"author\":{\"uid\":\"hj1\",\"nickname\":\"椒\"}}",
            "hj1", "http://x/hj.m3u8")]
        public void parseLiveRoomReadsEachPlatform(string path, string page, string json, string id, string livelink)
        {
            using (PageServer server = new PageServer())
            {
                server.pages[path] = string.Format(page, path.StartsWith("/douyin") ? Uri.EscapeDataString(json) : json);
                Video video = new Video(new DataItem { link = server.url.TrimEnd('/') + path }) { liveNet = new LiveDownloadNet() };

                DataItem room = video.ParseLiveRoom(false);

                Assert.Equal(id, room.id);
                Assert.Equal(livelink, room.livelink);
                Assert.Equal(1, room.livestatus);
                Assert.Equal(2, room.status);
            }
        }

        [Fact]
        public void pageThatIsNotARoomGivesNoRoom()
        {
            using (PageServer server = new PageServer())
            {
                server.pages["/huya/2"] = "<script>var hyPlayerConfig = { stream: {\"data\":[]} };</script>";
                DataItem data = new DataItem { link = server.url + "huya/2" };

                Assert.Null(new Video(data) { liveNet = new LiveDownloadNet() }.ParseLiveRoom(false).id);
                Assert.Null(new Video(new DataItem { link = server.url + "douyin/404" }) { liveNet = new LiveDownloadNet() }.ParseLiveRoom(false).id);
            }
        }

        [Fact]
        public void kuaishouSendsDidCookiesFromSettingsPage()
        {
            using (PageServer server = new PageServer())
            {
                Directory.CreateDirectory(dataDir + "\\local\\");
                File.WriteAllText(Path.Combine(dataDir + "\\local\\", "ks.json"), "{\"did\":\"web_1\",\"didv\":\"2\"}");

                new Video(new DataItem { link = server.url + "kuaishou/u/2" }) { liveNet = new LiveDownloadNet() }.ParseLiveRoom(false);

                Assert.Contains("did=web_1", server.lastCookie);
                Assert.Contains("didv=2", server.lastCookie);
            }
        }

        [Fact]
        public void queryParseReadsKuaishouBrowserState()
        {
            string json = "{\"clients\":{\"graphqlServerClient\":{\"User\":{\"id\":\"ks2\",\"name\":\"快\"},\"live\":{\"liveStream\":{\"json\":{\"caption\":\"c\",\"playUrls\":[{\"url\":\"http://x/ks2.flv\"}]}}}}}}";

            DataItem room = new LiveDownloadNet().QueryParse(new ksHtmlParseVi("ks2", json));

            Assert.Equal("ks", room.platform);
            Assert.Equal("ks2", room.id);
            Assert.Equal("http://x/ks2.flv", room.livelink);
            Assert.Equal(1, room.livestatus);
            Assert.Null(new LiveDownloadNet().QueryParse(new ksHtmlParseVi("ks2", "{\"clients\":{}}")));
        }
    }
}
