/*
 * Starts ffplay and ffmpeg from the configured ffmpeg folder to watch and record a room's
 * livelink. Recordings sit in a static list shared by all instances, and ConvertVideo refuses a
 * new one once the running count reaches video_limit. StopConvertVideo writes q to the stdin that
 * ConvertVideo redirected, then falls back to killing the process.
 */
using LiveVideoDownload.model.inc;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

namespace LiveVideoDownload.model.live.dl
{
    // 用 ffplay 播放、ffmpeg 录制，程序在设置的 ffmpeg 目录中
    public class LiveSaveClass
    {
        // 正在录制的 ffmpeg
        private static readonly List<Process> recordings = new List<Process>();

        private static Process start(string exe, string arguments, bool redirectInput)
        {
            return Process.Start(new ProcessStartInfo(Path.Combine(Setting.getConfig("ffmpeg").ToString(), exe), arguments)
            {
                // No shell and no console window; stdin is redirected only for ffmpeg, so that
                // StopConvertVideo can send it q.
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardInput = redirectInput
            });
        }

        // 按命令行规则给一个参数加引号：参数中的引号和它前面的反斜杠、结尾的反斜杠都转义
        private static string quote(string arg)
        {
            // E.g. a"b becomes "a\"b" and C:\dir\ becomes "C:\dir\\", so a trailing backslash
            // cannot escape the closing quote.
            return "\"" + Regex.Replace(Regex.Replace(arg, "(\\\\*)\"", "$1$1\\\""), "(\\\\+)$", "$1$1") + "\"";
        }

        // 返回 ffplay 的进程号
        public int play(string title, string url)
        {
            try
            {
                // Double quotes in the title become single quotes before quoting; a failed start,
                // such as a missing ffplay, returns 0 as the pid.
                return start("ffplay", "-loglevel error -window_title " + quote(title.Replace("\"", "'")) + " -i " + quote(url), false).Id;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public void stopplay(int pid)
        {
            try
            {
                Process.GetProcessById(pid).Kill();
            }
            catch (Exception)
            {
            }
        }

        // 把 data.livelink 录制到 path，copy 为直接复制音视频流，crop 按 width、height 裁剪画面
        public Process ConvertVideo(DataItem data, string path, bool copy, bool crop)
        {
            lock (recordings)
            {
                // Exited recordings are pruned first, so only running ffmpeg processes count; e.g.
                // with a limit of 5 and 5 running, the sixth call sets a message and returns null.
                // The new process is added inside the same lock, so two callers cannot both pass
                // the check.
                recordings.RemoveAll(p => p.HasExited);
                if (recordings.Count >= (int)Setting.getConfig("video_limit"))
                {
                    data.message = "已达到同时录制上限";
                    data.liverecordstatus = 0;
                    return null;
                }
                string filter = crop && data.width > 0 && data.height > 0 ? " -vf crop=" + data.width + ":" + data.height : "";
                // Stream copy is used only without a crop filter, because ffmpeg filters need
                // re-encoding; -y overwrites an existing file at path.
                string codec = copy && filter == "" ? " -c copy" : "";
                try
                {
                    Process process = start("ffmpeg", "-hide_banner -loglevel error -y -i " + quote(data.livelink) + filter + codec + " " + quote(path), true);
                    recordings.Add(process);
                    return process;
                }
                catch (Exception)
                {
                    data.message = "找不到 ffmpeg";
                    data.liverecordstatus = 0;
                    return null;
                }
            }
        }

        // 发送 q 让 ffmpeg 写完文件，等不到就结束进程
        public void StopConvertVideo(Process process)
        {
            if (process == null)
            {
                return;
            }
            try
            {
                process.StandardInput.Write("q");
                process.StandardInput.Flush();
                if (!process.WaitForExit(10000))
                {
                    process.Kill();
                }
            }
            catch (Exception)
            {
                // If writing q fails, e.g. because stdin was not redirected or the process already
                // exited, the process is killed, and a failing Kill is ignored.
                try
                {
                    process.Kill();
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
