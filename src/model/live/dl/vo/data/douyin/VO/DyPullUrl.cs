/*
 * Picks the highest flv quality present, trying FULL_HD1, HD1, SD1, then SD2; a null map or no
 * link at all gives null.
 */
using LiveVideoDownload.model.video;

namespace LiveVideoDownload.model.live.dl.vo.data.douyin.VO
{
    public static class DyPullUrl
    {
        // 抖音 2 为直播中
        public const int LiveStatus = 2;

        // 取清晰度最高的 flv 地址
        public static string best(Flv_pull_url flv)
        {
            return flv == null ? null : flv.FULL_HD1 ?? flv.HD1 ?? flv.SD1 ?? flv.SD2;
        }
    }
}
