using LiveVideoDownload.model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LiveVideoDownload.Tests
{
    // 每个测试用自己的数据目录，结束时恢复默认设置
    public abstract class SettingTestBase : IDisposable
    {
        protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "lvd-" + Guid.NewGuid().ToString("N"));

        protected SettingTestBase()
        {
            Setting.delConfig();
            Setting.WriteConfig("data", dataDir);
        }

        public void Dispose()
        {
            Setting.delConfig();
            foreach (string dir in Directory.GetDirectories(Path.GetTempPath(), Path.GetFileName(dataDir) + "*"))
            {
                Directory.Delete(dir, true);
            }
        }

        public static int freePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static Process ffmpeg(string tool, string arguments)
        {
            return Process.Start(new ProcessStartInfo("/usr/bin/" + tool, "-loglevel error " + arguments) { UseShellExecute = false });
        }
    }

    // 在 127.0.0.1 上提供测试页面，记下最后一次请求的 Cookie
    public class PageServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public readonly Dictionary<string, string> pages = new Dictionary<string, string>();
        public readonly string url = "http://127.0.0.1:" + SettingTestBase.freePort() + "/";
        public string lastCookie;

        public PageServer()
        {
            listener.Prefixes.Add(url);
            listener.Start();
            listener.BeginGetContext(answer, null);
        }

        private void answer(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(answer, null);
            }
            catch (Exception)
            {
                return;
            }
            lastCookie = context.Request.Headers["Cookie"];
            pages.TryGetValue(context.Request.Url.AbsolutePath, out string page);
            byte[] bytes = Encoding.UTF8.GetBytes(page ?? "<html>404</html>");
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
