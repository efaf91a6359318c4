/*
 * Merges one folder tree into another and then deletes the source, and sums the byte size of every
 * file under a directory into a short text. MoveFolder recurses once per subfolder, and each level
 * deletes its own source after its contents have moved.
 */
using System;
using System.IO;

namespace LiveVideoDownload.util
{
    public static class FileUtility
    {
        // 把文件夹的内容移到新位置（同名文件覆盖），再删除原文件夹
        public static void MoveFolder(string sourcePath, string destPath)
        {
            if (!Directory.Exists(sourcePath))
            {
                return;
            }
            Directory.CreateDirectory(destPath);
            foreach (string file in Directory.GetFiles(sourcePath))
            {
                string target = Path.Combine(destPath, Path.GetFileName(file));
                // File.Move throws when the target exists, so any file with the same name is
                // deleted first; File.Delete does nothing when the target is missing.
                File.Delete(target);
                File.Move(file, target);
            }
            foreach (string dir in Directory.GetDirectories(sourcePath))
            {
                // The recursion merges each subfolder into the destination subfolder of the same
                // name.
                MoveFolder(dir, Path.Combine(destPath, Path.GetFileName(dir)));
            }
            // By this point only emptied folders remain, and true removes them in one call.
            Directory.Delete(sourcePath, true);
        }

        // 目录下视频的总大小
        public static string getVideoFileSizeString(string path)
        {
            double size = 0;
            foreach (FileInfo file in new DirectoryInfo(path).GetFiles("*", SearchOption.AllDirectories))
            {
                size += file.Length;
            }
            // Sizes use 1024-based units, e.g. 1,610,612,736 bytes gives "1.5G", 500 bytes gives
            // "0.49K" and an empty tree gives "0K"; a missing path throws from GetFiles.
            if (size >= 1073741824)
            {
                return Math.Round(size / 1073741824, 2) + "G";
            }
            if (size >= 1048576)
            {
                return Math.Round(size / 1048576, 2) + "M";
            }
            return Math.Round(size / 1024, 2) + "K";
        }
    }
}
