/*
 * Wraps Unity's PlayerPrefs. The getters return the given default for keys never set, and each
 * setter writes to disk before it returns rather than waiting for quit. The stream size comes from
 * two fixed keys.
 */
using UnityEngine;

namespace DefaultNamespace
{
    /// <summary>
    /// PlayerPrefs with every change saved at once.
    /// </summary>
    public class PlayerPrefsHelper
    {
        private const string KEY_STREAMING_IMAGE_WIDTH = "streamingimagewidth";
        private const string KEY_STREAMING_IMAGE_HEIGHT = "streamingimageheight";

        public string GetString(string key, string defaultValue)
        {
            return PlayerPrefs.GetString(key, defaultValue);
        }

        public int GetInt(string key, int defaultValue)
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }

        public void SetString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
            PlayerPrefs.Save();
        }

        public void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
            PlayerPrefs.Save();
        }

        public int GetStreamingImageWidth()
        {
            // 640 by 480 until SetInt stores other values under these keys.
            return GetInt(KEY_STREAMING_IMAGE_WIDTH, 640);
        }

        public int GetStreamingImageHeight()
        {
            return GetInt(KEY_STREAMING_IMAGE_HEIGHT, 480);
        }
    }
}
