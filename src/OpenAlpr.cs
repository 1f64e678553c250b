using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace DefaultNamespace
{
    /// <summary>
    /// Calls the plate-recognition API's recognize_bytes with the base64 image. It runs on a
    /// background thread, where PlayerPrefs can't be read, so the URL and the secret key come from
    /// the environment variables OPENALPR_URL and OPENALPR_SECRET_KEY.
    /// </summary>
    public static class OpenAlpr
    {
        private const string DEFAULT_URL = "https://api.openalpr.com/v3/recognize_bytes";
        private static readonly HttpClient httpClient = new HttpClient();

        /// <summary>
        /// The reply's text, or null when the call fails.
        /// </summary>
        public static async Task<string> GetAlprInfo(byte[] data)
        {
            var url = Environment.GetEnvironmentVariable("OPENALPR_URL") ?? DEFAULT_URL;
            var secretKey = Environment.GetEnvironmentVariable("OPENALPR_SECRET_KEY") ?? "";
            try
            {
                var content = new StringContent(Convert.ToBase64String(data));
                var response = await httpClient.PostAsync(
                    $"{url}?recognize_vehicle=0&country=kr&secret_key={Uri.EscapeDataString(secretKey)}", content);
                return response.IsSuccessStatusCode ? await response.Content.ReadAsStringAsync() : null;
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
                return null;
            }
        }
    }
}
