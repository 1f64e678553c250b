// Stand-in for the camera stream server: serves the PNG/JPEG frames of a folder over gRPC on
// 127.0.0.1, one per GetStreaming call, in name order, cycling. The folder's first file is the
// empty scene; a frame that differs from it is flagged as a car.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using Grpc.Core;
using Rtspstream;

namespace RtspstreamServer
{
    public class FrameService : Rtspstream.Rtspstream.RtspstreamBase
    {
        private readonly byte[][] frames;
        private int served;

        public FrameService(byte[][] frames) => this.frames = frames;

        public override Task<CheckData> GetCheckStreaming(AuthToken request, ServerCallContext context) =>
            Task.FromResult(new CheckData());

        public override Task<StreamData> GetStreaming(AuthToken request, ServerCallContext context)
        {
            var number = Interlocked.Increment(ref served) - 1;
            var frame = frames[number % frames.Length];
            return Task.FromResult(new StreamData
            {
                Token = $"{number}",
                Image = ByteString.CopyFrom(frame),
                CarDetected = frame.AsSpan().SequenceEqual(frames[0]) ? 0 : 1
            });
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: RtspstreamServer PORT FRAME_FOLDER");
                Environment.Exit(2);
            }
            var frames = Directory.GetFiles(args[1])
                .Where(f => new[] {".png", ".jpg", ".jpeg"}.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .OrderBy(f => f, StringComparer.Ordinal)
                .Select(File.ReadAllBytes)
                .ToArray();
            if (frames.Length == 0)
            {
                Console.Error.WriteLine($"no PNG or JPEG frames in {args[1]}");
                Environment.Exit(2);
            }
            var server = new Server
            {
                Services = {Rtspstream.Rtspstream.BindService(new FrameService(frames))},
                Ports = {new ServerPort("127.0.0.1", int.Parse(args[0]), ServerCredentials.Insecure)}
            };
            server.Start();
            Console.WriteLine($"Serving {frames.Length} frames on 127.0.0.1:{args[0]}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
