/*
 * Shows a gRPC image stream in a Unity RawImage and sends frames flagged as containing a car to a
 * plate detection job. StartStream saves the host and port, then CheckServer polls the server
 * until it is ready. StartStreaming then repeats GrpcStreamProcedure on a background coroutine,
 * which jumps to the main thread to decode each frame. Detection results arrive off the main
 * thread and are dispatched back, and canGetDetectedOfDelay with WaitNextDetect throttles the next
 * automatic detection. An FPS thread averages per-frame samples once a second, and the pointer
 * handlers tell taps from long presses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CielaSpike;
using DefaultNamespace;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Rtspstream;
using TMPro;
using DG.Tweening;
using Google.Protobuf;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Task = System.Threading.Tasks.Task;

namespace MrGrpcStreamView
{
    /// <summary>
    /// The pointer handlers feed Update's long-press check and the tap handling in OnPointerUp.
    /// </summary>
    public class GrpcStreamView : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        /**
         * 속성
         */
        public int CHANNEL = 1;
        /// <summary>
        /// Overwritten in StartStream by the trimmed host input, which Start fills from saved prefs
        /// with localhost as the fallback.
        /// </summary>
        [SerializeField]
        public string HOST = LOCALHOST;
        /// <summary>
        /// Replaced in StartStream by the parsed port input, with 1004 passed as the parse default.
        /// </summary>
        [SerializeField] 
        public int PORT = 1004;
        /// <summary>
        /// Only used to build WFS in Start.
        /// </summary>
        [Tooltip("Value for WaitForSecond")]
        [Range(0.1f, 1.0f)]
        public float FRAME_RATE_SEC = 0.1f;
        /// <summary>
        /// Created in Start and used both for readiness checks and for each blocking frame request.
        /// </summary>
        private GrpcStreamClient gsClient;

        [Space]
        public Sprite fullSizeIconSprites_Up;
        [Space]
        public Sprite fullSizeIconSprites_Down;
        public Image fullSizeBtnSprite;
        [Space]
        public RawImage streamImage;

        [Space]
        public GameObject statusObj;
        public MosScrollVeiwItemContainer statusLogItemContainer;
        private List<string> statusStringList = new List<string>();
        [Space]
        public TMP_Text txtStatus;
        public TMP_Text screenInfoTxt;
        public TMP_Text fpsTxt;

        [Space]
        public GameObject fullScreenObject;
        [Space]
        public Transform originTrans;
        public Transform frontParentOf4Screen;
        public SimpleAlert simpleAlert;
        public GameObject carDetectedIcon;

        private readonly float CHECK_SERVER_WAITING = 0.6f;

        /// <summary>
        /// Gate for automatic plate detection: cleared when a detection is launched, set again by
        /// ResetStreamable right after an empty result or when WaitNextDetect finishes.
        /// </summary>
        private volatile bool canGetDetectedOfDelay = true;
        /// <summary>
        /// Copy of the object's name taken in Awake, so Log and LogError can run on the background
        /// stream thread, where Unity object properties cannot be read.
        /// </summary>
        private volatile string gameObjectName = nameof(GrpcStreamView);

        /// <summary>
        /// screenChannel and channelToken are sent only with the readiness check; frame requests
        /// use CHANNEL and a time-based token.
        /// </summary>
        [SerializeField] 
        private int screenChannel = 1;
        [SerializeField] 
        private string channelToken = "channel_token_1";

        /// <summary>
        /// Per-frame FPS samples, added on the main thread in GrpcStreamProcedure and averaged and
        /// cleared in the FPS thread's dispatched callback, also on the main thread.
        /// </summary>
        private List<int> fpsValList = new List<int>();
        private bool shouldFpsCheck = true;
        private Thread fpsThread;

        /// <summary>
        /// Replaced whole on the main thread with each detection result, never edited in place.
        /// </summary>
        private volatile List<CarDetectedModel> carDetectedList = new List<CarDetectedModel>();

        public GameObject connectionInputs;
        public TMP_InputField inputHost;
        public TMP_InputField inputPort;
        /// <summary>
        /// While true, ScreenSizeBtnClicked does nothing.
        /// </summary>
        public bool fullScreenMode = false;

        public ConnetionInfoPool connectionInfoScrollView;
        public ScreenMenuButton screenMenuBtn;
        public ScreenLoading screenLoading;
        /// <summary>
        /// True when no press is pending; OnPointerDown clears it, and whichever of Update's
        /// long-press check or OnPointerUp acts first sets it back, so each press is handled once.
        /// </summary>
        private bool isClickTriggered = true;
        private Thread thread;
        private bool canStream;
        /// <summary>
        /// Set by StartBtnClicked and cleared by StopBtnClicked; while set, a null frame triggers
        /// StopStreaming followed by a new CheckServer.
        /// </summary>
        private bool shouldKeepConnect;
        /// <summary>
        /// Reused for every frame; LoadImage resizes it to each decoded image.
        /// </summary>
        private Texture2D tex;
        private CielaSpike.Task grpcTask;
        private AuthToken streamingToken;

        void Awake()
        {
            gameObjectName = gameObject.name;
        }

        void Start()
        {
            // Without the stream image nothing can be shown, so the rest of setup is skipped and
            // gsClient stays null.
            if (streamImage == null)
            {
                Debug.LogError(GetType().Name + " Stream iamge is not set");
                return;
            }

            // A missing log container only disables on-screen log rows; AddStatusString checks for
            // it before inserting.
            if (statusLogItemContainer == null)
            {
                Debug.LogError(GetType().Name + " MosScrollViewItemContainer is NULL");
            }

            inputHost.text = SingletonPattern<PlayerPrefsHelper>.Instance.GetString("host", LOCALHOST);
            inputPort.text = SingletonPattern<PlayerPrefsHelper>.Instance.GetInt("port", 1004).ToString();
            
            screenInfoTxt.text = "";
            fpsTxt.text = "";
            
            WFS = new WaitForSeconds(FRAME_RATE_SEC);
            // Remembered so that shrinking from full size can reparent the view back.
            originParent = transform.parent;
            if (originTrans == null)
            {
                originTrans = gameObject.transform;
            }
            
            // apiCallManually starts false, so the manual call button starts hidden.
            btnCallAPI.SetActive(apiCallManually);
            carDetectedIcon.SetActive(false);
            connectionInputs.SetActive(false);
            gsClient = new GrpcStreamClient();
        }

        /// <summary>
        /// Stops any previous FPS thread first so only one loop runs; shouldFpsCheck is set true
        /// again after the stop cleared it.
        /// </summary>
        private void StartFpsSchedule()
        {
            Debug.Log("StartFpsSchedule");
            StopFpsSchedule();
            shouldFpsCheck = true;
            FpsSchedule();
        }

        private void StopFpsSchedule()
        {
            // Clearing the flag ends the loop at its next check; Interrupt wakes a sleeping thread
            // so it exits through the catch without waiting out the second.
            shouldFpsCheck = false;
            if (fpsThread != null)
            {
                fpsThread.Interrupt();
            }
        }

        private void FpsSchedule()
        {
            fpsThread = new Thread(() =>
            {
                while (shouldFpsCheck)
                {
                    try
                    {
                        Thread.Sleep(1000);
                    }
                    catch (ThreadInterruptedException e)
                    {
                        break;
                    }
                    // Averages are posted only while a frame is shown, and the list is read and
                    // cleared inside the main-thread callback, the same thread that adds samples.
                    if (isShowingScreen)
                    {
                        UnityMainThreadDispatcher.Instance().Enqueue(() =>
                        {
                            if (fpsValList.Count > 0)
                            {
                                // Integer average: samples 20, 25 and 30 give 75 / 3 = 25. The
                                // list is cleared only when the sum is positive.
                                var totalFps = fpsValList.Sum();
                                if (totalFps > 0)
                                {
                                    var avgFps = totalFps / fpsValList.Count;
                                    fpsTxt.text = $"FPS : {avgFps}";
                                    Debug.Log($"FPS : {avgFps}");
                                    fpsValList.Clear();
                                    return;
                                }
                                Debug.Log("FPS : 0");
                                return;
                            }
                            Debug.Log("FPS : 0");
                        });
                    }
                }
            });
            fpsThread.Start();
        }

        /// <summary>
        /// Runs on the main thread until canStream is cleared; each pass runs one frame request on
        /// a background thread and waits for it, so one view's requests never overlap.
        /// </summary>
        private IEnumerator StartStreaming()
        {
            // create the empty texture and prepare the color
            tex = new Texture2D(0, 0);

            // A full white tint shows the texture unaltered; StopStreaming dims it again.
            streamImage.color = new Color32(255, 255, 255, 255);

            // init token
            streamingToken = new AuthToken
            {
                Token = $"ct_{DateTime.Now}",
                Channel = CHANNEL,
                ImageWidth = streamWidth,
                ImageHeight = streamHeight
            };
            AddStatusString($"영상 수신 정보 [{HOST} : {PORT}]");

            while (canStream)
            {
                this.StartCoroutineAsync(GrpcStreamProcedure(), out grpcTask);
                yield return StartCoroutine(grpcTask.Wait());
            }
        }

        /// <summary>
        /// Starts on a background thread, where the blocking GetStreaming call runs; all work on
        /// Unity objects happens after the jump to the main thread.
        /// </summary>
        private IEnumerator GrpcStreamProcedure()
        {
            // Milliseconds since midnight; a frame that spans midnight ends below its start and is
            // left out of the FPS samples.
            startMillis = (int) DateTime.Now.TimeOfDay.TotalMilliseconds;
            streamData = gsClient.GetStreaming(streamingToken);
            if (streamData != null)
            {
                ParseUtil.ParseStringToInt(streamData.Token, -1);
                // Warn image is frame buffer, we need to jump to UnityMain to render the image
                yield return Ninja.JumpToUnity;
                // A frame without an image marks the screen as not shown, which also pauses FPS
                // averaging.
                if (streamData.Image != null && streamData.Image.Length > 0)
                {
                    // get the image data
                    byte[] data = streamData.Image.ToByteArray();
                    ImageConversion.LoadImage(tex, data);
                    streamImage.texture = tex;
                    isShowingScreen = true;

                    // Detected list exist
                    if (streamData.CarDetected > 0 && !isCarDetected && canGetDetectedOfDelay && !apiCallManually)
                    {
                        Debug.Log("-----------------------");
                        var msgTemp = $"차량진입함 => [ImageSize W : {tex.width}, H : {tex.height}]";
                        Debug.Log(msgTemp);
                        AddStatusString(msgTemp);
                        // Runs on the thread pool and reports through OnPlateDetectResult, so the
                        // frame loop does not wait for detection.
                        Task.Run(async () =>
                        {
                            await DetectPlateJob.Instance.GetCarInfo(data, OnPlateDetectResult);
                        });
                        
                        // Closed before the result arrives, so later frames that still carry the
                        // car flag do not launch more detections.
                        canGetDetectedOfDelay = false;
                        carDetectedIcon.SetActive(true);
                        
                        // 데이터 파일 저장 하기
                        currentData = new byte[data.Length];
                        // currentData keeps the triggering frame so a successful plate can later
                        // be saved with that image.
                        data.CopyTo(currentData, 0);

                        var savePath = SingletonPattern<Logger>.Instance.GetSaveImgInvokeFullPath($"{tex.width}X{tex.height}_invoke.png");
                        Log($"Save invoking image : {savePath}");
                        SingletonPattern<Logger>.Instance.SaveInvokeImage(currentData, savePath);
                    }

                    // Once the server stops flagging a car, an earlier confirmed plate no longer
                    // blocks the next detection.
                    if (streamData.CarDetected < 1)
                    {
                        isCarDetected = false;
                    }
                }
                else
                {
                    Debug.LogError("GrpcStreamProcedure streamData NULL");
                    isShowingScreen = false;
                }

                // Elapsed time covers the request and decode: 40 ms gives 1000 / 40 = 25 fps, 10
                // ms gives 100, clamped to 60, and over 1000 ms gives 0 by integer division.
                endMillis = (int) DateTime.Now.TimeOfDay.TotalMilliseconds;
                var elapsedMillis = 0;
                if (endMillis > startMillis)
                {
                    elapsedMillis = endMillis - startMillis;
                }

                if (elapsedMillis > 0)
                {
                    var fps = 1000 / elapsedMillis;
                    if (fps < 0)
                    {
                        fps = 0;
                    }
                    else if(fps > 60)
                    {
                        fps = 60;
                    }
                    screenInfoTxt.text = $"{DateTime.Now}  SIZE {tex.width} {tex.height}";
                    fpsValList.Add(fps);
                }



                // Switches back to the background thread before the coroutine ends.
                yield return Ninja.JumpBack;
            }
            else
            {
                LogError("StreamData NULL");
                
                // If keep connecting, retry connect
                if (shouldKeepConnect)
                {
                    // Stopping and rechecking are dispatched to the main thread because both touch
                    // Unity objects and start coroutines.
                    UnityMainThreadDispatcher.Instance().Enqueue(() =>
                    {
                        StopStreaming();
                        CheckServer();
                    });
                }
            }
        }
        
        /// <summary>
        /// Called off the main thread; a null or empty list becomes an empty list, so the
        /// dispatched step reports a failed detection.
        /// </summary>
        private void OnPlateDetectResult(List<CarDetectedModel> plateList)
        {
            var detectedList = new List<CarDetectedModel>();
            if (plateList != null && plateList.Count > 0)
            {
                Log($"OnPlateDetectResult DetectedCount <= {plateList.Count}");
                detectedList.AddRange(plateList);
            }

            // Warn : not Unity main thread, we need to jump to main
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                carDetectedList = detectedList;
                DoWithPlateInfoMakeDelay();
            });
        }

        /// <summary>
        /// Runs on the main thread. An empty result reopens detection at once; otherwise each model
        /// with a plate confirms the car and saves the triggering frame under the plate name, and
        /// detection stays closed for DELAY_DETECT_NORMAL, 0.5 s.
        /// </summary>
        private void DoWithPlateInfoMakeDelay()
        {
            isCarDetected = false;
            // Cancels a pending WaitNextDetect so only the one started below reopens detection.
            if (delayCoroutine != null)
            {
                StopCoroutine(delayCoroutine);
            }
            
            if (carDetectedList.Count < 1)
            {
                AddStatusString($"차량 진입 인식 - 검출 실패", StatusModel.MSG_TYPE_ERROR);
                Log($"차량인식실패 - No car detected list");
                ResetStreamable();
                return;
            }

            for (int i = 0; i < carDetectedList.Count; i++)
            {
                // carDetectedModel is static, so the last processed model is shared by every view
                // instance.
                carDetectedModel = carDetectedList[i];
                Log($"Processing dispatched detected data => {carDetectedModel}");
                if (carDetectedModel != null)
                {
                    if (!string.IsNullOrEmpty(carDetectedModel.plate))
                    {
                        AddStatusString($"차량 진입 인식 - 검출 [plate : {carDetectedModel.plate}], [confidence : {carDetectedModel.confidence}]");
                        isCarDetected = true;
                        if (currentData != null && currentData.Length > 0)
                        {
                            // The plate text becomes the file name, so two results with the same
                            // plate write to the same path.
                            var plateFileName = $"{ToFileNamePart(carDetectedModel.plate)}.png";
                            var savePath = SingletonPattern<Logger>.Instance.GetSaveImgInvokeFullPath(plateFileName);
                            AddStatusString($"Save plate image : {savePath}");
                            SingletonPattern<Logger>.Instance.SaveSucceedImage(currentData, savePath);
                        }
                    }
                    else
                    {
                        LogError("CarDetected number is NULL");
                        AddStatusString($"차량 진입 인식 - 검출 실패", StatusModel.MSG_TYPE_ERROR);
                    }
                    Log($"OnPlateDetected result => {carDetectedModel}");
                }
                else
                {
                    LogError("OnPlateDetected result NULL");
                }
            }
            delayCoroutine = StartCoroutine(WaitNextDetect(DELAY_DETECT_NORMAL));
            carDetectedIcon.SetActive(false);
        }

        /// <summary>
        /// Replaces each character that the platform forbids in file names with an underscore; a
        /// plate written as 12/34 becomes 12_34.
        /// </summary>
        private static string ToFileNamePart(string name)
        {
            var invalidChars = Path.GetInvalidFileNameChars();
            return new string(name.Select(c => invalidChars.Contains(c) ? '_' : c).ToArray());
        }

        /// <summary>
        /// Keeps automatic detection closed for the given seconds, then reopens it and hides the
        /// car icon through ResetStreamable.
        /// </summary>
        IEnumerator WaitNextDetect(float second)
        {
            canGetDetectedOfDelay = false;
            Debug.Log($">>>>> WaitNextDetect start sec : {second} : {canGetDetectedOfDelay}");
            yield return new WaitForSeconds(second);
            ResetStreamable();
            Debug.Log($"<<<<< WaitNextDetect end : {canGetDetectedOfDelay}");
        }

        private IEnumerator UpdateLogFromThread(string message)
        {
            AddStatusString(message);

            yield return null;
        }

        void ResetStreamable()
        {
            canGetDetectedOfDelay = true;
            carDetectedIcon.SetActive(false);
        }
        
        /**
         * 상태 메시지 추가
         */
        void AddStatusString(string str, int msgType = StatusModel.MSG_TYPE_INFO)
        {
            // Each entry carries a timestamp and the object name, so lines from several views can
            // be told apart.
            var msg = $"[{DateTime.Now}] [{gameObject.name}] {str}";
            if (statusLogItemContainer != null)
            {
                StatusModel item = new StatusModel {Message = msg, MessageType = msgType};
                // The third argument passes whether the status panel is currently visible.
                statusLogItemContainer.InsertItem(10000, item, statusObj.activeSelf);
            }

            // The file log gets every entry, even when no container is set.
            SingletonPattern<Logger>.Instance.LogToFile(msg);
        }
        
        void Update()
        {
            // Long press: a press held past DELAY_DETECT_FAILED, 2 s, opens the quit dialog once;
            // pressed at 5.0 s, it fires on the first frame after 7.0 s, and setting
            // isClickTriggered keeps the release from also acting as a tap.
            if (Time.time - pointerStartTime > DELAY_DETECT_FAILED && !isClickTriggered)
            {
                isClickTriggered = true;
                OnBackBtnClicked();
            }
        }
        
        public void OnBackBtnClicked()
        {
            connectionInputs.SetActive(false);
            // Connection inputs are hidden first, and only the OK result quits.
            simpleAlert.ShowConfirmDialogueWithTwoButtons("", "앱을 종료하시겠습니까?", "OK", "CANCEL", (result) =>
            {
                if (result.Equals("OK"))
                {
                    Application.Quit();
                }
            });
        }

        private float pointerStartTime;
        public void OnPointerDown(PointerEventData eventData)
        {
            // Starts timing the press for Update's long-press check.
            isClickTriggered = false;
            pointerStartTime = Time.time;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            Debug.Log($"{gameObject.name} screen Clicked isShowing : {isShowingScreen}, isCheckServer : {isCheckingServer}");
            // A tap resizes a showing stream; otherwise, unless a server check is running, it
            // toggles the connection inputs and hides the saved-host list when they close.
            if (!isClickTriggered)
            {
                if (isShowingScreen)
                {
                    ScreenSizeBtnClicked();
                }
                else if(!isCheckingServer)
                {
                    simpleAlert.ClearAll();
                    connectionInputs.SetActive(!connectionInputs.activeSelf);
                    if (!connectionInputs.activeSelf)
                    {
                        connectionInfoScrollView.HideList();
                    } 
                    statusObj.SetActive(false);
                }
            }

            isClickTriggered = true;
        }

        /// <summary>
        /// serverRetrySec is the countdown that ServerRetryCountText shows; serverRetryCount counts
        /// positive non-ready results since the last CheckServer call.
        /// </summary>
        private int serverRetrySec;
        private int serverRetryCount;
        private Coroutine serverRetryCoroutine;
        private void CheckServer()
        {
            // The readiness check uses the configured channel token and detection size, not the
            // streaming token.
            isCheckingServer = true;
            var streamingTokenTemp = new AuthToken
            {
                Token = channelToken,
                Channel = screenChannel,
                ImageWidth = detectWidth,
                ImageHeight = detectHeight
            };
            serverRetryCount = 0;
            screenLoading.Show("Loading ...");
            // The callback's handling is enqueued onto Unity's main thread because it touches UI
            // and starts coroutines.
            gsClient.CheckServerReady(HOST, $"{PORT}", streamingTokenTemp, (result) =>
            {
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    if (result == GrpcStreamClient.SERVER_READY)
                    {
                        Debug.Log("CheckServer ready");
                        isCheckingServer = false;
                        screenLoading.Hide();
                        // This is the only place that starts StartStreaming, together with the FPS
                        // thread.
                        canStream = true;
                        StartCoroutine(StartStreaming());
                        StartFpsSchedule();
                    }
                    else
                    {
                        Debug.Log($"CheckServer fail reconnect : {result}");
                        // Positive non-ready results below 30 show a plain connecting text; 30 or
                        // more are taken as seconds to wait and counted down; zero or negative
                        // results change nothing on screen.
                        if (result > 0)
                        {
                            serverRetryCount++;
                            if (result < 30)
                            {
                                screenLoading.SetLoadingText("Connecting to server ...");
                            }
                            else
                            {
                                serverRetrySec = result;
                                if (serverRetryCoroutine != null)
                                {
                                    StopCoroutine(serverRetryCoroutine);
                                }

                                serverRetryCoroutine = StartCoroutine(ServerRetryCountText());
                            }
                        }
                    }
                });
            });
        }

        /// <summary>
        /// Counts down once per second: with serverRetrySec at 35 it shows 35 down to 1 over 35
        /// seconds, then shows the retry count one second later.
        /// </summary>
        private IEnumerator ServerRetryCountText()
        {
            while (true)
            {
                yield return new WaitForSeconds(1);
                if (serverRetrySec <= 0)
                {
                    break;
                }
                screenLoading.SetLoadingText($"Connecting to server after {serverRetrySec--} seconds.");
            }
            screenLoading.SetLoadingText($"Connecting to server ...\nRetry count : {serverRetryCount}");
        }

        /// <summary>
        /// Clearing canStream ends the StartStreaming loop after its current pass; the running
        /// request is cancelled through grpcTask, and a pending readiness check through the client.
        /// </summary>
        private void StopStreaming()
        {
            canStream = false;
            // Dims the image to a translucent dark grey to mark the stream as stopped.
            streamImage.color = new Color32(53, 53, 53, 225);
            isCheckingServer = false;
            simpleAlert.HideAlertNotice();
            screenLoading.Hide();
            connectionInputs.SetActive(false);
            carDetectedIcon.SetActive(false);
            isShowingScreen = false;
            serverRetryCount = 0;
            if (serverRetryCoroutine != null)
            {
                StopCoroutine(serverRetryCoroutine);
            }
            // Clears isShowingScreen again one second later, in case a frame that completed in the
            // meantime set it.
            StartCoroutine(StopProcessing());
            if (gsClient != null)
            {
                gsClient.CancelCheckServerReady();
            }

            if (grpcTask != null)
            {
                grpcTask.Cancel();
            }
        }
        
        /// <summary>
        /// Full reset of streaming, alerts, the manual API button and the menu button, also
        /// cancelling a pending detection delay.
        /// </summary>
        public void ResetView()
        {
            StopStreaming();
            simpleAlert.ClearAll();
            HideAPICallBtn();
            screenMenuBtn.ResetView();
            if (delayCoroutine != null)
            {
                StopCoroutine(delayCoroutine);
            }
        }

        private Transform originParent;
        private bool isAnimating = false;
        private bool isShowingScreen;
        private bool isCheckingServer;
        private int retryCount;
        private static CarDetectedModel carDetectedModel;
        private Coroutine delayCoroutine;

        private int startMillis;
        private int endMillis;
        private WaitForSeconds WFS;

        private bool apiCallManually;
        public GameObject btnCallAPI;
        public GameObject btnCallAPIToggle;
        private const float SCREEN_ANIM_DURATION = 0.3f;
        private const string LOCALHOST = "localhost";
        private const float DELAY_DETECT_FAILED = 2.0f;
        private const float DELAY_DETECT_SUCCEED = 10.0f;
        private const float DELAY_DETECT_NORMAL = 0.5f;
        private const int MAX_STATUS_LOG_COUNT = 50;
        private bool isCarDetected;
        private int detectWidth;
        private int detectHeight;
        private int streamWidth;
        private int streamHeight;
        private StreamData streamData;
        private byte[] currentData;
        /// <summary>
        /// The current x scale decides the direction: below 1 it enlarges into frontParentOf4Screen
        /// to match fullScreenObject's position and scale; otherwise it shrinks back to
        /// originTrans. isAnimating blocks new toggles until the scale tween completes.
        /// </summary>
        public void ScreenSizeBtnClicked()
        {
            if (isAnimating)
            {
                return;
            }

            if (fullScreenMode)
            {
                return;
            }

            if (transform.localScale.x < 1.0f)
            {
                Log($"{gameObject.name} - full screen ");
                // 확대
                transform.SetParent(frontParentOf4Screen);
                transform
                    .DOMove(fullScreenObject.transform.position, SCREEN_ANIM_DURATION)
                    .SetEase(Ease.Linear)
                    .OnComplete(() => { });
                transform
                    .DOScale(fullScreenObject.transform.localScale, SCREEN_ANIM_DURATION)
                    .SetEase(Ease.Linear)
                    .OnComplete(() =>
                    {
                        fullSizeBtnSprite.sprite = fullSizeIconSprites_Down;
                        isAnimating = false;
                    });
            }
            else
            {
                Log($"{gameObject.name} - minimize screen");
                // 축소
                transform
                    .DOMove(originTrans.position, SCREEN_ANIM_DURATION)
                    .SetEase(Ease.Linear);
                transform
                    .DOScale(originTrans.localScale, SCREEN_ANIM_DURATION)
                    .SetEase(Ease.Linear)
                    .OnComplete(() =>
                    {
                        // Reparenting waits until the tween ends, so the view shrinks while still
                        // on the front layer.
                        transform.SetParent(originParent);
                        fullSizeBtnSprite.sprite = fullSizeIconSprites_Up;
                        isAnimating = false;
                    });
            }

            // Set after the tweens start; their completion callbacks run in a later frame, so the
            // flag is cleared only after the animation.
            isAnimating = true;
        }

        /// <summary>
        /// Shows the connection inputs and turns on reconnect-on-null-frame; streaming itself
        /// begins in StartStream.
        /// </summary>
        public void StartBtnClicked()
        {
            connectionInputs.SetActive(true);
            statusObj.SetActive(false);
            shouldKeepConnect = true;
        }

        /// <summary>
        /// Validates the inputs, loads detection and streaming sizes from prefs, saves host and
        /// port, then starts the readiness check that leads to streaming.
        /// </summary>
        public void StartStream()
        {
            var hostTemp = inputHost.text;
            var portTemp = inputPort.text;
            if (string.IsNullOrEmpty(hostTemp))
            {
                Debug.LogError("Start host is NULL");
                AddStatusString("Error : Start stream but host is not set yet", StatusModel.MSG_TYPE_ERROR);
                return;
            }
            if (string.IsNullOrEmpty(portTemp))
            {
                Debug.LogError("Start port is NULL");
                AddStatusString("Error : Start stream but port is not set yet", StatusModel.MSG_TYPE_ERROR);
                return;
            }

            connectionInputs.SetActive(false);

            AddStatusString("영상 수신을 시작합니다");
            detectWidth = SingletonPattern<PlayerPrefsHelper>.Instance.GetInt("detectsizewidth", 120);
            detectHeight = SingletonPattern<PlayerPrefsHelper>.Instance.GetInt("detectsizeheight", 120);
            streamWidth = SingletonPattern<PlayerPrefsHelper>.Instance.GetStreamingImageWidth();
            streamHeight = SingletonPattern<PlayerPrefsHelper>.Instance.GetStreamingImageHeight();
            
            // These stored values are what CheckServer and StartStreaming read.
            HOST = hostTemp.Trim();
            PORT = ParseUtil.ParseStringToInt(portTemp, 1004);
            SingletonPattern<PlayerPrefsHelper>.Instance.SetString("host", HOST);
            SingletonPattern<PlayerPrefsHelper>.Instance.SetInt("port", PORT);
            
            connectionInfoScrollView.SaveHost(HOST, PORT);

            Log($"=====> Start [Host : {hostTemp}], [Port : {PORT}], [StreamImage W : {streamWidth}, H : {streamHeight}], [DetectRect W : {detectWidth}, H : {detectHeight}]");
            canStream = true;
            if (statusObj.activeSelf)
            {
                statusObj.SetActive(false);
            }
            CheckServer();
        }

        /// <summary>
        /// StopStreaming does not touch shouldKeepConnect; clearing it here stops a null frame from
        /// starting a reconnect.
        /// </summary>
        public void StopBtnClicked()
        {
            StopStreaming();
            shouldKeepConnect = false;
            AddStatusString("영상 수신을 중지하였습니다");
            Log($"Stop btn clicked isShowing : {isShowingScreen}");
            // The FPS thread is stopped only here, not in StopStreaming.
            StopFpsSchedule();
        }

        private IEnumerator StopProcessing()
        {
            yield return new WaitForSeconds(1.0f);
            isShowingScreen = false;
        }

        public void StatusBtnClicked()
        {
            StatusCloseBtnClicked();
        }

        public void ClearStatusBtnClicked()
        {
            statusLogItemContainer.ClearItem();
        }

        public void StatusCloseBtnClicked()
        {
            // Toggles the status panel and then refreshes the list display.
            statusObj.SetActive(!statusObj.activeSelf);
            statusLogItemContainer.UpdateUI();
        }

        /// <summary>
        /// Manual detection on the most recent frame; ToByteArray copies the bytes, so the
        /// background job is unaffected when streamData is replaced.
        /// </summary>
        public void CallAPI()
        {
            if (streamData != null && streamData.Image != null && streamData.Image.Length > 0)
            {
                var dataTemp = streamData.Image.ToByteArray();
                Log($"CallAPI => dataLength : {streamData.Image.Length}");
                Task.Run(async () =>
                {
                    await DetectPlateJob.Instance.GetCarInfo(dataTemp, OnPlateDetectResult);
                });
            }
            else
            {
                LogError("CallAPI data NULL");
            }
        }

        /// <summary>
        /// Manual mode is the inverse of the call button's current visibility; showing slides the
        /// button out from the toggle to its own position, hiding reverses that. A pending
        /// detection delay is cancelled in both cases.
        /// </summary>
        public void APIManualBtnClicked()
        {
            apiCallManually = !btnCallAPI.activeSelf;
            if (apiCallManually)
            {
                btnCallAPI.SetActive(apiCallManually);
                btnCallAPIToggle.GetComponent<ButtonChildTextMeshProSetter>().SetTextColorFirstChild(colorSelected);
                var targetPos = btnCallAPI.transform.position;
                btnCallAPI.transform.position = new Vector3(btnCallAPIToggle.transform.position.x, btnCallAPIToggle.transform.position.y, targetPos.z);
                btnCallAPI.transform.DOMove(targetPos, 0.2f).OnComplete(() =>
                {
                });
            }
            else
            {
                HideAPICallBtn();
            }
            
            if (delayCoroutine != null)
            {
                StopCoroutine(delayCoroutine);
            }
            Log($"APIManualBtnClicked : {apiCallManually}");
        }

        /// <summary>
        /// Slides the button onto the toggle, then restores its position before deactivating, so
        /// the next show animates to the same place.
        /// </summary>
        private void HideAPICallBtn()
        {
            var originPos = btnCallAPI.transform.position;
            btnCallAPIToggle.GetComponent<ButtonChildTextMeshProSetter>().SetTextColorFirstChild(Color.white);
            btnCallAPI.transform.DOMove(btnCallAPIToggle.transform.position, 0.2f).OnComplete(() =>
            {
                btnCallAPI.transform.position = originPos;
                btnCallAPI.SetActive(false);
            });
            
        }
        
        public void ShowConectionInfoScrollView()
        {
            connectionInfoScrollView.ShowList();
        }
        
        /// <summary>
        /// Uses the cached name instead of gameObject.name so it can be called from the background
        /// stream thread; the file log is skipped when the logger instance is null.
        /// </summary>
        private void Log(string msg)
        {
            msg = $"[{gameObjectName}] [Debug] {msg}";
            Debug.Log(msg);
            SingletonPattern<Logger>.Instance?.LogToFileWithTimeStamp(msg);
        } 
        
        /// <summary>
        /// Same prefix and outputs as Log.
        /// </summary>
        private void LogError(string msg)
        {
            msg = $"[{gameObjectName}] [Debug] {msg}";
            Debug.Log(msg);
            SingletonPattern<Logger>.Instance?.LogToFileWithTimeStamp(msg);
        }

        /// <summary>
        /// Text colour of the toggle while manual mode is on; HideAPICallBtn sets it back to white.
        /// </summary>
        public Color colorSelected = new Color32(0, 85, 182, 255);
    }
}
