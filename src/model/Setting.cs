/*
 * Keeps key-value settings as JSON beside the executable, with built-in defaults for keys the file
 * lacks. Every read and write reparses the whole file under one lock, so a write keeps the other
 * keys and callers see changes at once without a cache. Deleting the file makes every key fall
 * back to its default.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;

namespace LiveVideoDownload.model
{
    // 软件设置，保存在程序目录的 setting.json（数据目录本身也是一项设置，会被移动）
    public static class Setting
    {
        private static readonly object configLock = new object();
        private static readonly string configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "setting.json");

        /// <summary>
        /// Built fresh on each call, so callers cannot alter the defaults; the paths are joined by
        /// plain concatenation, which relies on BaseDirectory normally ending with a separator.
        /// </summary>
        private static Dictionary<string, object> defaults()
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            return new Dictionary<string, object>
            {
                { "data", baseDir + "data" },
                { "ffmpeg", baseDir + "ffmpeg" },
                { "video_limit", 5 },// 同时录制的最多个数
                { "watch_limit", 3 },// 断线重连次数
                { "ks_did_domain", "https://live.kuaishou.com" },
                { "api", "https://api.vendor.example" }
            };
        }

        private static JObject readConfig()
        {
            return File.Exists(configPath) ? JObject.Parse(File.ReadAllText(configPath)) : new JObject();
        }

        public static object getConfig(string key)
        {
            lock (configLock)
            {
                JToken value = readConfig()[key];
                if (value == null)
                {
                    // A key that is neither in the file nor in the defaults yields null.
                    defaults().TryGetValue(key, out object def);
                    return def;
                }
                // Integer tokens come back as int so callers can cast directly, as
                // (int)getConfig("video_limit") does; other tokens go through ToObject.
                return value.Type == JTokenType.Integer ? value.Value<int>() : value.ToObject<object>();
            }
        }

        public static void WriteConfig(string key, object value)
        {
            lock (configLock)
            {
                JObject config = readConfig();
                // The key is added or replaced, and the whole object is written back.
                config[key] = JToken.FromObject(value);
                File.WriteAllText(configPath, config.ToString());
            }
        }

        // 恢复默认设置
        public static void delConfig()
        {
            lock (configLock)
            {
                File.Delete(configPath);
            }
        }
    }
}
