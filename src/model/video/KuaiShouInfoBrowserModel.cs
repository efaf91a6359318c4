/*
 * Property-only classes that nest into one tree: KuaiShouInfoBrowserModel to clients, then
 * graphqlServerClient, then live and liveStream, down to json. The json node holds the stream id,
 * caption, two cover URLs and a playUrls list whose entries each carry quality, url and name.
 * graphqlServerClient also holds a User. Property names keep their source casing, so renaming one
 * changes which key it binds to under name-based mapping.
 */
using System.Collections.Generic;

namespace LiveVideoDownload.model.video
{
    public class KuaiShouInfoBrowserModel
    {
        public Clients clients { get; set; }
    }

    public class KuaiShouPlayUrlsItem
    {
        public string quality { get; set; }
        public string url { get; set; }
        public string name { get; set; }
    }

    public class Json
    {
        public string liveStreamId { get; set; }
        public string caption { get; set; }
        public List<KuaiShouPlayUrlsItem> playUrls { get; set; }
        public string coverUrl { get; set; }
        public string rtCoverUrl { get; set; }
    }

    public class KuaiShouLiveStream
    {
        public string type { get; set; }
        public Json json { get; set; }
    }

    public class KuaiShouLive
    {
        public KuaiShouLiveStream liveStream { get; set; }
    }

    public class GraphqlServerClient
    {
        public KuaiShouUser User { get; set; }
        public KuaiShouLive live { get; set; }
    }

    public class Clients
    {
        public GraphqlServerClient graphqlServerClient { get; set; }
    }
}
