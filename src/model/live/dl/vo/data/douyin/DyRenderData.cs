/*
 * Cuts the RENDER_DATA script body out of a page and URL-decodes it into JSON text for the dy
 * parser.
 */
using System;

namespace LiveVideoDownload.model.live.dl.vo.data.douyin
{
    // 抖音直播间页面把房间数据 URL 编码后放在 RENDER_DATA 里
    public static class DyRenderData
    {
        private const string Start = "<script id=\"RENDER_DATA\" type=\"application/json\">";

        // 取出并解码 RENDER_DATA，没有则返回 null
        public static string cut(string html)
        {
            int start = html.IndexOf(Start);
            if (start == -1)
            {
                return null;
            }
            start += Start.Length;
            // Takes everything up to the first closing script tag after the opening tag; with no
            // closing tag the result is null.
            int end = html.IndexOf("</script>", start);
            return end == -1 ? null : Uri.UnescapeDataString(html.Substring(start, end - start));
        }
    }
}
