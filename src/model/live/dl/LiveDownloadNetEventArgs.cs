/*
 * Plain carriers passed between the downloader parts: a command string with two untyped payloads,
 * the tagged room JSON that QueryParse reads, and the shape of a version reply.
 */
using System;

namespace LiveVideoDownload.model.live.dl
{
    public class LiveDownloadNetEventArgs : EventArgs
    {
        public string cmd;
        public object obj;
        public object args;

        public LiveDownloadNetEventArgs(string cmd, object obj, object args)
        {
            this.cmd = cmd;
            this.obj = obj;
            this.args = args;
        }
    }

    // 页面中取出的直播间 JSON，type 为 dy ks ks2 hy hj
    public class ksHtmlParseVi
    {
        /// <summary>
        /// Selects the model type in QueryParse; an unknown code makes QueryParse return null.
        /// </summary>
        public string type;
        public string json;

        public ksHtmlParseVi(string type, string json)
        {
            this.type = type;
            this.json = json;
        }
    }

    public class CheckVersionModel
    {
        public class Data
        {
            public string version { get; set; }
            public string link { get; set; }
        }

        public Data data { get; set; }
    }
}
