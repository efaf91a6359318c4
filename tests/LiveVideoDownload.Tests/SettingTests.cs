using LiveVideoDownload.model;
using LiveVideoDownload.model.live.dl;
using LiveVideoDownload.util;
using LiveVideoDownload.view;
using System;
using System.IO;
using Xunit;

namespace LiveVideoDownload.Tests
{
    // 与设置页一样通过 SettingUserControlModel 的静态命令
    public class SettingTests : SettingTestBase
    {
        private readonly SettingUserControlModel model = new SettingUserControlModel();
        private LiveDownloadNetEventArgs raised;

        public SettingTests()
        {
            model.CommandFormSettingUserControl += (sender, dt) => raised = dt;
        }

        [Fact]
        public void savesLimitsAsNumbers()
        {
            model.video_limit = 2;
            model.watch_limit = 7;

            SettingUserControlModel.SaveVideoCommand.Execute(null);

            Assert.Equal(2, (int)Setting.getConfig("video_limit"));
            Assert.Equal(7, (int)Setting.getConfig("watch_limit"));
            Assert.Equal("setting", raised.cmd);
        }

        [Fact]
        public void savingPathsMovesConfigAndLocal()
        {
            string target = dataDir + "-new";
            Directory.CreateDirectory(dataDir + "\\local\\");
            File.WriteAllText(Path.Combine(dataDir + "\\local\\", "token.json"), "{}");
            model.data_path = target;
            model.ffmpeg_path = "/opt/ffmpeg";

            SettingUserControlModel.SavePathCommand.Execute(null);

            Assert.Equal(target, Setting.getConfig("data"));
            Assert.Equal("/opt/ffmpeg", Setting.getConfig("ffmpeg"));
            Assert.True(File.Exists(Path.Combine(target + "\\local\\", "token.json")));
            Assert.False(Directory.Exists(dataDir + "\\local\\"));
        }

        [Fact]
        public void resetBringsDefaultsBack()
        {
            Setting.WriteConfig("video_limit", 9);

            SettingUserControlModel.UnsetPathCommand.Execute(null);

            Assert.Equal(AppDomain.CurrentDomain.BaseDirectory + "data", model.data_path);
            Assert.Equal(5, (int)Setting.getConfig("video_limit"));
            Assert.Equal("https://api.vendor.example", Setting.getConfig("api"));
        }

        [Fact]
        public void autoStartTurnsOnAndOff()
        {
            model.AutoWindowStartStatus = true;
            SettingUserControlModel.ToggerAutoStartWindowCommand.Execute(null);
            Assert.True(new ApplicationUtil().GetMeAutoStart());

            model.AutoWindowStartStatus = false;
            SettingUserControlModel.ToggerAutoStartWindowCommand.Execute(null);
            Assert.False(new ApplicationUtil().GetMeAutoStart());
        }
    }
}
