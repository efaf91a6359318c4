namespace LiveVideoDownload.model.live.dl.vo
{
    // 服务器下发的规则
    public class GetRulesVo
    {
        public class Ks
        {
            // 获取快手 did 的页面
            public string url { get; set; }
        }

        public Ks ks { get; set; }
    }

    // 快手页面的 did 与 didv cookie，保存在 data\local\ks.json
    public class ksHtmlParseDid
    {
        public string did { get; set; }
        public string didv { get; set; }
    }
}
