/*
 * Appends text lines to log.txt and writes image bytes to files, all under
 * Application.persistentDataPath. Each write holds the lock of this Logger instance, so only
 * writes through the same instance are kept apart. GetSaveImgInvokeFullPath creates the images
 * folder before returning a path in it, so a path from it is ready for SaveInvokeImage.
 */
using System;
using System.IO;
using UnityEngine;

namespace DefaultNamespace
{
    /// <summary>
    /// Writes the log file and the saved images under Application.persistentDataPath. Called from
    /// background threads too, so writes are locked.
    /// </summary>
    public class Logger
    {
        private const string LOG_FILE_NAME = "log.txt";
        private const string IMAGE_FOLDER_NAME = "images";
        private readonly object fileLock = new object();

        public void LogToFile(string msg)
        {
            lock (fileLock)
            {
                File.AppendAllText(Path.Combine(Application.persistentDataPath, LOG_FILE_NAME), msg + Environment.NewLine);
            }
        }

        public void LogToFileWithTimeStamp(string msg)
        {
            // DateTime.Now is local time, formatted by the current culture, and goes in square
            // brackets before the message.
            LogToFile($"[{DateTime.Now}] {msg}");
        }

        public string GetSaveImgInvokeFullPath(string fileName)
        {
            var folder = Path.Combine(Application.persistentDataPath, IMAGE_FOLDER_NAME);
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, fileName);
        }

        public void SaveInvokeImage(byte[] data, string path)
        {
            lock (fileLock)
            {
                File.WriteAllBytes(path, data);
            }
        }

        /// <summary>
        /// Writes just as SaveInvokeImage does, under the same lock.
        /// </summary>
        public void SaveSucceedImage(byte[] data, string path)
        {
            SaveInvokeImage(data, path);
        }
    }
}
