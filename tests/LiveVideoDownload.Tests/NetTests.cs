using LiveVideoDownload.model;
using LiveVideoDownload.model.live.dl;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Xunit;

namespace LiveVideoDownload.Tests
{
    // 对着 stubs/VendorServer：它总是拒绝
    public class NetTests : SettingTestBase
    {
        private readonly List<LiveDownloadNetEventArgs> events = new List<LiveDownloadNetEventArgs>();
        private readonly LiveDownloadNet live = new LiveDownloadNet();

        public NetTests()
        {
            live.CommandFormLiveDownloadNet += (sender, dt) => events.Add(dt);
        }

        private HttpListener startServer()
        {
            string prefix = "http://127.0.0.1:" + freePort() + "/";
            Setting.WriteConfig("api", prefix.TrimEnd('/'));
            return VendorServer.Server.start(prefix, "v2.0", "https://example.invalid/down", "https://ks.example.invalid/");
        }

        [Fact]
        public void heartbeatIsConnectedButNotLogined()
        {
            using (startServer())
            {
                live.heartbeat();
            }

            Assert.Equal(new[] { "connected", "logined" }, events.ConvertAll(e => e.cmd));
            Assert.False((bool)events[1].obj);
        }

        [Fact]
        public void loginIsRefusedWithServersWords()
        {
            using (startServer())
            {
                Assert.Equal("账号或密码错误", live.login("user", "pass"));
            }

            Assert.Empty(events);
            Assert.False(File.Exists(Path.Combine(dataDir + @"\local\", "token.json")));
        }

        [Fact]
        public void getRulesGivesKuaishouPage()
        {
            using (startServer())
            {
                Assert.Equal("https://ks.example.invalid/", live.getRules().ks.url);
            }
        }

        [Fact]
        public void closedPortIsDisconnected()
        {
            Setting.WriteConfig("api", "http://127.0.0.1:" + freePort());

            live.heartbeat();

            Assert.Equal("disconnected", Assert.Single(events).cmd);
            Assert.Null(live.getRules());
        }
    }
}
