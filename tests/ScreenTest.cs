/*
 * Gives each test a freshly built and woken example screen, a gRPC frame server that counts the
 * frames it serves, and a local HTTP plate API. The test sets that API's reply and reads its last
 * request body. Tests move the scene on by calling Player.RunFrame through Until or Frames.
 * Player, PlayerPrefs, Console.Error and the environment variable are shared by the whole process,
 * so the assembly attribute runs the tests one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Example;
using Google.Protobuf;
using Grpc.Core;
using MrGrpcStreamView;
using Rtspstream;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>The tests' own stream server on 127.0.0.1: serves one 64x48 PNG frame.</summary>
    public class FrameServer : Rtspstream.Rtspstream.RtspstreamBase
    {
        // A PNG's signature and IHDR chunk: all that the player reads of a frame.
        public static readonly byte[] Frame = {0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, 64, 0, 0, 0, 48, 8, 2, 0, 0, 0};
        private Server server;
        public int CarDetected;
        public int Served;
        /// <summary>
        /// Picked once per server, so Start after Stop listens on the same port and a client
        /// already pointed at it can reconnect.
        /// </summary>
        public int Port = FreePort();

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public FrameServer Start()
        {
            // A new Server on each call, since Stop kills the previous one; the port stays the one
            // picked at construction.
            server = new Server {Services = {Rtspstream.Rtspstream.BindService(this)}, Ports = {new ServerPort("127.0.0.1", Port, ServerCredentials.Insecure)}};
            server.Start();
            return this;
        }

        /// <summary>
        /// Does nothing when Start was never called, so Dispose also works for tests that never
        /// start the server.
        /// </summary>
        public void Stop() => server?.KillAsync().Wait();

        public override Task<CheckData> GetCheckStreaming(AuthToken request, ServerCallContext context) => Task.FromResult(new CheckData());

        public override Task<StreamData> GetStreaming(AuthToken request, ServerCallContext context)
        {
            Interlocked.Increment(ref Served);
            return Task.FromResult(new StreamData {Token = $"{Served}", Image = ByteString.CopyFrom(Frame), CarDetected = CarDetected});
        }
    }

    /// <summary>The tests' own plate API on 127.0.0.1, reached through OpenAlpr's OPENALPR_URL.</summary>
    public sealed class PlateApi : IDisposable
    {
        public const string PLATE_REPLY = "{\"uuid\": \"u-1\", \"data_type\": \"alpr_results\", \"epoch_time\": 1700000000000, \"credits_monthly_used\": 7, \"credits_monthly_total\": 1000, \"results\": [{\"plate\": \"12GA3456\", \"confidence\": 90.5}, {\"plate\": \"34NA7890\", \"confidence\": 80.25}]}";
        private readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Volatile because the listener loop writes LastBody and reads Reply on a pool thread
        /// while the test thread does the opposite.
        /// </summary>
        public volatile string Reply = PLATE_REPLY;
        public volatile string LastBody;

        public PlateApi()
        {
            var url = $"http://127.0.0.1:{FrameServer.FreePort()}/";
            listener.Prefixes.Add(url);
            listener.Start();
            // Points the code under test at this listener; each new PlateApi overwrites the
            // variable with its own port.
            Environment.SetEnvironmentVariable("OPENALPR_URL", url + "v3/recognize_bytes");
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var context = await listener.GetContextAsync();
                    LastBody = new StreamReader(context.Request.InputStream).ReadToEnd();
                    context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(Reply));
                    context.Response.Close();
                }
            });
        }

        public void Dispose() => listener.Close();
    }

    /// <summary>One screen as the example builds it, woken, with both servers of the tests.</summary>
    public abstract class ScreenTest : IDisposable
    {
        protected readonly FrameServer server = new FrameServer();
        protected readonly PlateApi plateApi = new PlateApi();
        protected readonly GrpcStreamView view;
        private readonly StringWriter log = new StringWriter();

        protected ScreenTest()
        {
            // Clears saved connections before the scene is built and woken, so keys left by
            // earlier tests do not show up; only indexes 0 to 9 are cleared.
            for (var i = 0; i < 10; i++)
            {
                PlayerPrefs.DeleteKey($"connectionkeyhost_{i}");
            }
            // Set before building, so Debug output written while waking is captured too.
            Console.SetError(log);
            view = ExampleScene.Build();
            Player.Wake();
        }

        /// <summary>What the screen logged through Debug since the test began.</summary>
        protected string Log
        {
            get
            {
                // Console.SetError wraps the writer in a synchronized one that locks itself on
                // each write, so holding its lock keeps other threads from writing while the text
                // is copied.
                lock (Console.Error) return log.ToString();
            }
        }

        protected List<StatusModel> StatusRows =>
            Enumerable.Range(0, 1000).Select(view.statusLogItemContainer.GetItem).TakeWhile(item => item != null).ToList();

        protected static bool Until(Func<bool> condition, float seconds = 5)
        {
            var end = Time.time + seconds;
            // Runs one frame about every 10 ms; the check after the loop lets a condition met on
            // the last frame still count as true.
            while (!condition() && Time.time < end)
            {
                Player.RunFrame();
                Thread.Sleep(10);
            }
            return condition();
        }

        protected static void Frames(float seconds) => Until(() => false, seconds);

        protected void Connect()
        {
            view.StartBtnClicked();
            view.inputHost.text = "127.0.0.1";
            view.inputPort.text = $"{server.Port}";
            view.StartStream();
            // Waits for the first frame's size to reach the screen's texture; the ?. covers the
            // time before any texture is set.
            Assert.True(Until(() => view.streamImage.texture?.width == 64));
        }

        protected void AssertNoMoreFrames()
        {
            // The first wait lets requests already in flight finish; only the second span must add
            // none.
            Frames(0.3f);
            var served = server.Served;
            Frames(0.3f);
            Assert.Equal(served, server.Served);
        }

        public void Dispose()
        {
            // Stops streaming before the server is killed, and deactivates the parent of
            // originTrans so that Player.RunFrame skips the objects beneath it, which stay in
            // GameObject.all for later tests.
            view.StopBtnClicked();
            view.originTrans.parent.gameObject.SetActive(false);
            server.Stop();
            plateApi.Dispose();
        }
    }
}
