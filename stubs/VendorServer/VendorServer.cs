// 替身：开发商的账号与授权服务器（api 设置指向它），不是真的服务器。
// 它是授权服务器，所以总是拒绝：登录都不成功，心跳都回答未登录。版本与规则来自它的参数。
// 用法：VendorServer [前缀 http://127.0.0.1:8765/] [版本 v1.52] [下载链接] [快手 did 页面]
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Text;

namespace VendorServer
{
    public static class Server
    {
        public static HttpListener start(string prefix, string version, string link, string ksUrl)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            listener.BeginGetContext(answer, new object[] { listener, version, link, ksUrl });
            return listener;
        }

        private static void answer(IAsyncResult result)
        {
            object[] state = (object[])result.AsyncState;
            HttpListener listener = (HttpListener)state[0];
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(answer, state);
            }
            catch (Exception)
            {
                return;// 已停止
            }
            JObject body;
            switch (context.Request.Url.AbsolutePath)
            {
                case "/live/version":
                    body = new JObject { ["data"] = new JObject { ["version"] = (string)state[1], ["link"] = (string)state[2] } };
                    break;
                case "/live/rules":
                    body = new JObject { ["ks"] = new JObject { ["url"] = (string)state[3] } };
                    break;
                case "/live/heartbeat":
                    body = new JObject { ["status"] = "not-logined", ["msg"] = "未登录" };
                    break;
                case "/live/login":
                    body = new JObject { ["status"] = "refused", ["msg"] = "账号或密码错误" };
                    break;
                default:
                    context.Response.StatusCode = 404;
                    context.Response.Close();
                    return;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body.ToString());
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8765/";
            start(prefix, args.Length > 1 ? args[1] : "v1.52", args.Length > 2 ? args[2] : "", args.Length > 3 ? args[3] : "https://live.kuaishou.com");
            Console.WriteLine("VendorServer 在 " + prefix + " 运行，回车退出");
            Console.ReadLine();
        }
    }
}
