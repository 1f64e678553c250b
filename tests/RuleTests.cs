/*
 * Checks the smaller rules the jobs rely on. These are how DetectPlateJob turns the plate API's
 * reply into models, the connection list's defaults, the values the readiness check passes to its
 * callback, and StartStream's refusal of an empty host or port.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MrGrpcStreamView;
using Rtspstream;
using TMPro;
using Xunit;

namespace Tests
{
    /// <summary>The rules that the jobs rest on.</summary>
    public class RuleTests : ScreenTest
    {
        [Theory]
        [InlineData("")]
        [InlineData("not json")]
        [InlineData("{\"uuid\": \"u-1\"}")]
        [InlineData("{\"results\": []}")]
        public async Task DetectPlateJob_GivesNull_WhenTheReplyHasNoPlate(string reply)
        {
            plateApi.Reply = reply;
            // Starts as a non-null list, so the assertion only passes if the callback ran and
            // handed back null.
            var models = new List<CarDetectedModel> {new CarDetectedModel()};

            await DetectPlateJob.Instance.GetCarInfo(new byte[] {1, 2, 3}, result => models = result);

            Assert.Null(models);
        }

        [Fact]
        public async Task DetectPlateJob_GivesOneModelPerResult_WithTheReplysFields()
        {
            List<CarDetectedModel> models = null;

            await DetectPlateJob.Instance.GetCarInfo(new byte[] {1, 2, 3}, result => models = result);

            // One model per entry of results in PLATE_REPLY, in its order; the top-level fields
            // are copied to each model as strings.
            Assert.Equal(new[] {("12GA3456", "90.5"), ("34NA7890", "80.25")}, models.Select(m => (m.plate, m.confidence)));
            Assert.All(models, m => Assert.Equal(("u-1", "alpr_results", "1700000000000", "7", "1000"),
                (m.uuid, m.dataType, m.epochTime, m.creditMonthUsed, m.creditMonthTotal)));
            // AQID is the Base64 form of the bytes 1, 2, 3.
            Assert.Equal("AQID", plateApi.LastBody);
        }

        [Fact]
        public void ConnectionList_OffersTwoDefaults_WhenNothingIsSaved()
        {
            // ScreenTest clears the saved keys, so the list shows only its two built-in entries.
            view.ShowConectionInfoScrollView();

            var rows = view.connectionInfoScrollView.scrollViewItemContainer.transform;
            Assert.Equal("Host : localHost, Port : 1004", rows.GetChild(0).GetComponent<TMP_Text>().text);
            Assert.Equal("Host : 203.0.113.10, Port : 1000", rows.GetChild(1).GetComponent<TMP_Text>().text);
            Assert.False(rows.GetChild(2).gameObject.activeSelf);
        }

        [Fact]
        public void GrpcStreamClient_ReportsReady_OrTheSecondsUntilItTriesAgain()
        {
            server.Start();
            // Callbacks arrive on other threads; the blocking collection lets the test wait up to
            // 5 s for each one.
            var results = new BlockingCollection<int>();
            var up = new GrpcStreamClient();
            var down = new GrpcStreamClient();

            up.CheckServerReady("127.0.0.1", $"{server.Port}", new AuthToken(), results.Add);
            Assert.True(results.TryTake(out var ready, 5000));
            // A fresh free port with no server on it, so this client must report the delay before
            // its next try, expected to be 3.
            down.CheckServerReady("127.0.0.1", $"{FrameServer.FreePort()}", new AuthToken(), results.Add);
            Assert.True(results.TryTake(out var retry, 5000));
            // Cancelled so that the down client stops retrying once the test is done.
            down.CancelCheckServerReady();

            Assert.Equal((GrpcStreamClient.SERVER_READY, 3), (ready, retry));
        }

        [Theory]
        [InlineData("", "1004", "host")]
        [InlineData("127.0.0.1", "", "port")]
        public void StartStream_RefusesAnEmptyHostOrPort(string host, string port, string missing)
        {
            view.inputHost.text = host;
            view.inputPort.text = port;

            view.StartStream();

            // Single() also proves that exactly one row was added.
            Assert.Equal(StatusModel.MSG_TYPE_ERROR, StatusRows.Single().MessageType);
            Assert.EndsWith($"Error : Start stream but {missing} is not set yet", StatusRows.Single().Message);
            Assert.False(view.screenLoading.gameObject.activeSelf);
        }
    }
}
