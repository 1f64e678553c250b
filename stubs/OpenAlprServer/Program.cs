// Stand-in for the plate-recognition API's recognize_bytes: takes the base64 image on
// 127.0.0.1, reads its text lines with Debian's tesseract (package tesseract-ocr) and answers in
// the API's JSON shape, one result a line.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;

namespace OpenAlprServer
{
    public static class Program
    {
        private const int CREDITS_MONTHLY_TOTAL = 1000;

        public static void Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: OpenAlprServer PORT");
                Environment.Exit(2);
            }
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{args[0]}/");
            listener.Start();
            Console.WriteLine($"Reading plates on http://127.0.0.1:{args[0]}/");
            for (var served = 1; ; served++)
            {
                var context = listener.GetContext();
                using var response = context.Response;
                byte[] image;
                try
                {
                    image = Convert.FromBase64String(new StreamReader(context.Request.InputStream).ReadToEnd());
                }
                catch (FormatException)
                {
                    response.StatusCode = 400;
                    continue;
                }
                // Each result here holds only plate and confidence, whereas the recognition API's
                // results also carry fields such as candidates and coordinates.
                var reply = JsonSerializer.SerializeToUtf8Bytes(new
                {
                    uuid = Guid.NewGuid().ToString(),
                    data_type = "alpr_results",
                    epoch_time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                    credits_monthly_used = served,
                    credits_monthly_total = CREDITS_MONTHLY_TOTAL,
                    results = ReadPlates(image)
                });
                response.ContentType = "application/json";
                response.OutputStream.Write(reply);
            }
        }

        /// <summary>Each text line's letters and digits, with the mean of its words' confidence.</summary>
        private static object[] ReadPlates(byte[] image)
        {
            var file = Path.GetTempFileName();
            File.WriteAllBytes(file, image);
            var tesseract = Process.Start(new ProcessStartInfo("tesseract", $"{file} stdout tsv")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            var tsv = tesseract.StandardOutput.ReadToEnd();
            tesseract.WaitForExit();
            File.Delete(file);
            return tsv.Split('\n')
                .Skip(1)
                .Select(row => row.Split('\t'))
                .Where(cells => cells.Length == 12 && cells[0] == "5" && cells[11].Trim().Length > 0)
                .GroupBy(cells => (cells[2], cells[3], cells[4]))
                .Select(line => new
                {
                    plate = new string(string.Concat(line.Select(cells => cells[11])).Where(char.IsLetterOrDigit).ToArray()).ToUpperInvariant(),
                    confidence = line.Average(cells => double.Parse(cells[10], System.Globalization.CultureInfo.InvariantCulture))
                })
                .Where(result => result.plate.Length > 0)
                .ToArray<object>();
        }
    }
}
