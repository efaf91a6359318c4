using LiveVideoDownload.model;
using LiveVideoDownload.model.inc;
using LiveVideoDownload.model.live.dl;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace LiveVideoDownload.Tests
{
    public class RecordTests : SettingTestBase
    {
        public RecordTests()
        {
            Setting.WriteConfig("ffmpeg", "/usr/bin");
            Directory.CreateDirectory(dataDir);
        }

        [Fact]
        public void recordsLiveStreamUntilStoppedAndRefusesBeyondLimit()
        {
            Setting.WriteConfig("video_limit", 1);
            string live = "http://127.0.0.1:" + freePort() + "/live.ts";
            // 一个直播源：ffmpeg 以 HTTP 服务的方式按实时速度推流
            Process source = ffmpeg("ffmpeg", "-re -f lavfi -i testsrc=size=64x48:rate=10 -t 60 -c:v mpeg2video -f mpegts -listen 1 " + live);
            try
            {
                Thread.Sleep(1000);
                LiveSaveClass save = new LiveSaveClass();
                string path = Path.Combine(dataDir, "1.mp4");
                // 抓来的链接里可能有引号，也要原样交给 ffmpeg
                Process process = save.ConvertVideo(new DataItem { livelink = live + "?t=\"" }, path, true, false);
                Thread.Sleep(2000);
                DataItem second = new DataItem { livelink = live, liverecordstatus = 1 };

                Assert.Null(save.ConvertVideo(second, Path.Combine(dataDir, "2.mp4"), true, false));
                Assert.Equal(0, second.liverecordstatus);
                Assert.NotEmpty(second.message);

                Assert.False(process.HasExited);
                save.StopConvertVideo(process);
                Assert.True(process.HasExited);
                Process probe = ffmpeg("ffprobe", "\"" + path + "\"");
                probe.WaitForExit();
                Assert.Equal(0, probe.ExitCode);
            }
            finally
            {
                if (!source.HasExited)
                {
                    source.Kill();
                }
            }
        }

        [Fact]
        public void playsWithFfplayAndStops()
        {
            Environment.SetEnvironmentVariable("SDL_VIDEODRIVER", "dummy");
            Environment.SetEnvironmentVariable("SDL_AUDIODRIVER", "dummy");
            string file = Path.Combine(dataDir, "play.ts");
            ffmpeg("ffmpeg", "-f lavfi -i testsrc=size=64x48:rate=10 -t 30 -c:v mpeg2video " + file).WaitForExit();
            // 路径中的引号、标题结尾的反斜杠都不能打乱 ffplay 的参数
            string quoted = Path.Combine(dataDir, "pl\"ay.ts");
            File.Copy(file, quoted);
            LiveSaveClass save = new LiveSaveClass();

            int pid = save.play("标题[主播]\\", quoted);
            Thread.Sleep(1000);
            Process player = Process.GetProcessById(pid);
            Assert.False(player.HasExited);
            save.stopplay(pid);

            Assert.True(player.WaitForExit(5000));
        }

        [Fact]
        public void runtimeCountsEverySecondWhenRecordingAgain()
        {
            DataItem data = new DataItem();
            new Video(ref data);
            // 像 Save() 一样打开计时器；没有在录制，计时器自己停下
            data.timer.Enabled = true;
            Thread.Sleep(1500);

            data.liverecordstatus = 1;
            data.liverecordtime = DateTime.Now;
            data.timer.Enabled = true;
            Thread.Sleep(1500);

            Assert.StartsWith("00:00:0", data.runtime);
        }
    }
}
