/*
 * Runs each job of the screen end to end through the same handlers that a user's taps and buttons
 * call. The scene is moved on with the base class's Until and Frames, and each test then checks
 * the visible objects, the status rows, the log and the fake servers' counters. Each test gets a
 * new screen and new servers from ScreenTest. It starts the frame server itself when it needs one
 * and connects through Connect.
 */
using System.IO;
using System.Linq;
using Example;
using MrGrpcStreamView;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    /// <summary>One test a job of ../shared/DESIGN.md, run as the user runs it.</summary>
    public class JobTests : ScreenTest
    {
        private readonly PointerEventData pointer = new PointerEventData();

        /// <summary>
        /// A press and release with no frame between them, which the screen takes as a tap rather
        /// than the long press of Job11.
        /// </summary>
        private void Tap()
        {
            view.OnPointerDown(pointer);
            view.OnPointerUp(pointer);
        }

        [Fact]
        public void Job01_OpenScreen_BringsBackTheLastHostAndPort()
        {
            server.Start();
            Connect();

            // A second screen is built after the first one has connected; Wake only runs Awake and
            // Start on components it has not woken before, so only the new screen starts up.
            var reopened = ExampleScene.Build();
            Player.Wake();

            Assert.Equal("127.0.0.1", reopened.inputHost.text);
            Assert.Equal($"{server.Port}", reopened.inputPort.text);
        }

        [Fact]
        public void Job02_Connect_PollsUntilTheServerAnswers()
        {
            // Starts before the server is up, so the screen must show its connecting text and keep
            // polling until the server is started.
            view.StartBtnClicked();
            Assert.True(view.connectionInputs.activeSelf);
            view.inputHost.text = "127.0.0.1";
            view.inputPort.text = $"{server.Port}";
            view.StartStream();

            Assert.False(view.connectionInputs.activeSelf);
            Assert.True(view.screenLoading.gameObject.activeSelf);
            Assert.True(Until(() => view.screenLoading.txtLoading.text == "Connecting to server ..."));
            server.Start();
            Assert.True(Until(() => !view.screenLoading.gameObject.activeSelf && server.Served > 0));
            Assert.Contains("영상 수신을 시작합니다", StatusRows[0].Message);
        }

        [Fact]
        public void Job03_Watch_ShowsFramesWithSizeAndFps()
        {
            server.Start();
            Connect();

            // 64 and 48 are the width and height in the served PNG header.
            Assert.True(Until(() => view.screenInfoTxt.text.EndsWith("SIZE 64 48") && view.fpsTxt.text.StartsWith("FPS : ")));
        }

        [Fact]
        public void Job04_CarFrame_IsSentToThePlateApiAndEachPlateListed()
        {
            // With CarDetected set, every served frame is marked as having a car.
            server.CarDetected = 1;
            server.Start();
            Connect();

            Assert.True(Until(() => StatusRows.Any(row => row.Message.Contains("[plate : 34NA7890], [confidence : 80.25]"))));
            Assert.Contains(StatusRows, row => row.Message.Contains("[plate : 12GA3456], [confidence : 90.5]"));
            // The plate API must receive the frame itself as Base64, and the image is saved under
            // the first plate's name.
            Assert.Equal(System.Convert.ToBase64String(FrameServer.Frame), plateApi.LastBody);
            Assert.Equal(FrameServer.Frame, File.ReadAllBytes(Path.Combine("images", "12GA3456.png")));

            server.CarDetected = 0;
            // Frames with no car run for 0.7 s; then, with an empty results reply and car frames
            // again, an error row must appear.
            Frames(0.7f);
            plateApi.Reply = "{\"results\": []}";
            server.CarDetected = 1;
            Assert.True(Until(() => StatusRows.Any(row => row.MessageType == StatusModel.MSG_TYPE_ERROR && row.Message.EndsWith("검출 실패"))));
        }

        [Fact]
        public void Job05_ManualReading_SendsTheCurrentFrame()
        {
            server.CarDetected = 1;
            server.Start();
            // Manual mode is chosen before connecting, so car frames alone must not reach the
            // plate API; only CallAPI sends one.
            view.APIManualBtnClicked();
            Assert.True(view.btnCallAPI.activeSelf);
            Assert.Equal(view.colorSelected, view.btnCallAPIToggle.transform.GetChild(0).GetComponent<TMP_Text>().color);
            Connect();
            Frames(0.3f);
            Assert.Null(plateApi.LastBody);

            view.CallAPI();

            Assert.True(Until(() => StatusRows.Any(row => row.Message.Contains("[plate : 12GA3456]"))));
        }

        [Fact]
        public void Job06_Stop_EndsStreaming_WhileConnectingOrStreaming()
        {
            // The first stop comes while still connecting with no server running; the second comes
            // while streaming, after a fresh Connect.
            view.inputHost.text = "127.0.0.1";
            view.inputPort.text = $"{server.Port}";
            view.StartStream();
            Assert.True(Until(() => view.screenLoading.txtLoading.text == "Connecting to server ..."));
            view.StopBtnClicked();
            server.Start();
            Connect();

            view.StopBtnClicked();

            AssertNoMoreFrames();
            Assert.Contains("영상 수신을 중지하였습니다", StatusRows.Last().Message);
            Assert.DoesNotContain("ThreadInterruptedException", Log);
        }

        [Fact]
        public void Job07_DroppedStream_IsRetriedUntilTheServerIsBack()
        {
            server.Start();
            Connect();
            // ServedIn runs frames back to back with no sleep, so the count is per 30 frames, not
            // per second.
            var servedIn30Frames = ServedIn(30);

            server.Stop();
            Assert.True(Until(() => view.screenLoading.gameObject.activeSelf));
            var served = server.Served;
            server.Start();

            Assert.True(Until(() => !view.screenLoading.gameObject.activeSelf && server.Served > served));
            Frames(0.2f);
            // After reconnecting, the rate must match the earlier one within one frame; a polling
            // loop left over from the retry would push it up.
            Assert.InRange(ServedIn(30), servedIn30Frames - 1, servedIn30Frames + 1);
        }

        private int ServedIn(int frames)
        {
            var served = server.Served;
            for (var i = 0; i < frames; i++)
            {
                Player.RunFrame();
            }
            return server.Served - served;
        }

        [Fact]
        public void Job08_StatusLog_ShowsEachRowWithItsTypeAndClears()
        {
            // An empty host gives an error row, and the stop then adds an info row after it.
            view.inputHost.text = "";
            view.StartStream();
            view.StopBtnClicked();

            view.StatusBtnClicked();

            Assert.True(view.statusObj.activeSelf);
            var rows = view.statusLogItemContainer.transform;
            var error = rows.GetChild(0).GetComponent<Item_Status>();
            Assert.EndsWith("Error : Start stream but host is not set yet", error.txtMessage.text);
            Assert.Equal((error.iconSprError, error.colorError), (error.icon.sprite, error.icon.color));
            var info = rows.GetChild(1).GetComponent<Item_Status>();
            Assert.EndsWith("영상 수신을 중지하였습니다", info.txtMessage.text);
            Assert.Equal((info.iconSprInfo, info.colorInfo), (info.icon.sprite, info.icon.color));
            Assert.False(rows.GetChild(2).gameObject.activeSelf);

            view.ClearStatusBtnClicked();
            Assert.False(rows.GetChild(0).gameObject.activeSelf);
            // A second press of the status button hides the panel again.
            view.StatusBtnClicked();
            Assert.False(view.statusObj.activeSelf);
        }

        [Fact]
        public void Job09_SavedConnections_ListEachOnceAndFillTheInputs()
        {
            var pool = view.connectionInfoScrollView;
            pool.SaveHost("127.0.0.1", 5001);
            pool.SaveHost("camera.local", 5002);
            pool.SaveHost("127.0.0.1", 5001);

            view.ShowConectionInfoScrollView();

            var rows = pool.scrollViewItemContainer.transform;
            Assert.Equal("Host : 127.0.0.1, Port : 5001", rows.GetChild(0).GetComponent<TMP_Text>().text);
            Assert.Equal("Host : camera.local, Port : 5002", rows.GetChild(1).GetComponent<TMP_Text>().text);
            Assert.False(rows.GetChild(2).gameObject.activeSelf);

            // Clicking the second row fills both inputs from it and closes the list.
            rows.GetChild(1).GetComponent<Item_BaseItem>().OnItemClicked();

            Assert.Equal(("camera.local", "5002"), (view.inputHost.text, view.inputPort.text));
            Assert.False(pool.scrollViewPanel.activeSelf);
        }

        [Fact]
        public void Job10_TapOnAStreamingScreen_TogglesFullScreen()
        {
            server.Start();
            Connect();

            Tap();
            // 0.4 s of frames lets Player.RunFrame complete the tweens whose end time has passed.
            Frames(0.4f);
            Assert.Equal(view.fullScreenObject.transform.localScale, view.transform.localScale);
            Assert.Equal(view.frontParentOf4Screen, view.transform.parent);
            Assert.Equal(view.fullSizeIconSprites_Down, view.fullSizeBtnSprite.sprite);

            Tap();
            Frames(0.4f);
            Assert.Equal(view.originTrans.localScale, view.transform.localScale);
            Assert.Equal(view.fullSizeIconSprites_Up, view.fullSizeBtnSprite.sprite);
        }

        [Fact]
        public void Job11_LongPress_AsksToQuit()
        {
            view.OnPointerDown(pointer);
            // The pointer stays down while frames run, and the alert must appear within 2.5 s.
            Assert.True(Until(() => view.simpleAlert.gameObject.activeSelf, 2.5f));
            Assert.Equal("앱을 종료하시겠습니까?", view.simpleAlert.txtMessage.text);
            view.OnPointerUp(pointer);
            // The release after a long press must not toggle the inputs as a tap would.
            Assert.False(view.connectionInputs.activeSelf);

            view.simpleAlert.SecondButtonClicked();
            // The second button declines, so QuitRequested stays false; the back button then
            // reopens the alert and the first button quits.
            Assert.False(Player.QuitRequested);
            Assert.False(view.simpleAlert.gameObject.activeSelf);

            view.OnBackBtnClicked();
            view.simpleAlert.FirstButtonClicked();
            Assert.True(Player.QuitRequested);
        }

        [Fact]
        public void Job12_TapOnAnIdleScreen_TogglesTheInputs_AndResetViewStops()
        {
            Tap();
            Assert.True(view.connectionInputs.activeSelf);
            Tap();
            Assert.False(view.connectionInputs.activeSelf);

            server.Start();
            view.APIManualBtnClicked();
            Connect();
            // ResetView, called while streaming in manual mode, must stop the frames and hide both
            // the manual call button and the menu.
            view.ResetView();

            AssertNoMoreFrames();
            Assert.False(view.btnCallAPI.activeSelf);
            Assert.False(view.screenMenuBtn.menu.activeSelf);
        }
    }
}
