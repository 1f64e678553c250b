/*
 * Wraps a blocking gRPC client for the Rtspstream service and polls the server until a check call
 * succeeds. CheckServerReady must come first: it builds the channel, stores the token and
 * callback, and has CheckServer start a background thread that calls GetCheckStreaming. On success
 * the callback receives SERVER_READY. On an RpcException it receives the wait in seconds, and the
 * thread sleeps and then retries on a new thread. CancelCheckServerReady stops further retries and
 * interrupts the latest thread.
 */
#define ENABLE_LOG
using System;
using System.Threading;
using DefaultNamespace;
using Google.Protobuf;
using Grpc.Core;
using Rtspstream;
using UnityEngine;

namespace MrGrpcStreamView {
    public class GrpcStreamClient {
        
        private const string TAG = "GrpcStreamClient";

        private const int MAX_RETRY_CONNECT_COUNT = 5;
        
        /// <summary>
        /// Starts at 3000 ms and is not a constant: RetryCheckServer grows it and nothing resets
        /// it, so a later CheckServerReady keeps the grown wait; retryCount likewise keeps
        /// counting.
        /// </summary>
        private int RETRY_INTERVAL = 3000;

        private const float MAX_RECONNECT_INTERVAL = 300f;

        public const int SERVER_READY = -111;

        private Rtspstream.Rtspstream.RtspstreamClient client;
        private AuthToken authToken;
        private bool shouldKeepCheckServerReady = true;
        private int retryCount = 0;
        private Thread thread = null;
        public ScreenLoading screenLoading;
        private Action<int> serverListener;

        public StreamData GetStreaming(AuthToken token) {
            try {
                // A failed RPC turns into null here, while GetCheckStreaming lets the RpcException
                // reach the caller.
                return client.GetStreaming(token);
            }
            catch (RpcException e) {
                return null;
            }
        }

        public CheckData GetCheckStreaming(AuthToken token) {
            return client.GetCheckStreaming(token);
        }

        public void InitClient(string host, string port) {
            if (string.IsNullOrEmpty(host) || string.IsNullOrEmpty(port)) {
                throw new Exception(this.GetType().Name + " Need proper host and port for initializing client");
            }
            
            var channel = new Channel(
                host + ":" + port
                , ChannelCredentials.Insecure);
            client = new Rtspstream.Rtspstream.RtspstreamClient(channel);
        }
        
        public void CheckServerReady(string host, string port, AuthToken token, Action<int> cb) {
            Debug.Log($"CheckServerReady host : {host}, port : {port}");
            this.InitClient(host, port);
            this.authToken = token;
            serverListener = cb;

            this.shouldKeepCheckServerReady = true;
            CheckServer();
        }

        public void CancelCheckServerReady() {
            this.shouldKeepCheckServerReady = false;

            if (thread != null) {
                // Interrupt wakes the thread out of Thread.Sleep with ThreadInterruptedException,
                // which ends it without retrying.
                thread.Interrupt();
            }
        }
        
        private void CheckServer() {
            if (authToken == null) {
                throw new Exception($"{TAG} CheckServer authToken can not be null");  
            }
            
            Debug.Log($"{TAG} CheckServer retryCount : {retryCount}, interval : {RETRY_INTERVAL}");

            thread = new Thread(() => {
                try {                
                    // A return without an exception, whatever the CheckData holds, counts as
                    // ready.
                    client.GetCheckStreaming(authToken);

                    if (client != null) {
                        serverListener(SERVER_READY); 
                    }
                    else if (shouldKeepCheckServerReady) {
                        serverListener(RETRY_INTERVAL / 1000);
                        Thread.Sleep(RETRY_INTERVAL);
                        RetryCheckServer();
                    }
                }
                catch (RpcException e) {
                    if(shouldKeepCheckServerReady) {
                        // The listener receives the wait in seconds, 3 for the starting 3000 ms,
                        // and runs on this worker thread, not the caller's.
                        serverListener(RETRY_INTERVAL / 1000);
                        try {
                            Thread.Sleep(RETRY_INTERVAL);
                        }
                        catch (ThreadInterruptedException ie) {
                            return;
                        }
                        RetryCheckServer();       
                    }
                }
                catch (ThreadInterruptedException e) {
                    Debug.Log($"{TAG} CheckServer Stop");
                }
                
            
            });
            thread.Start();
        }
       

        private void RetryCheckServer() {
            retryCount++;
            if (retryCount < MAX_RETRY_CONNECT_COUNT) {
                CheckServer();

            }
            else {
                // From retry 5 on, the wait grows tenfold per retry, capped at 300 s: 3000 ms
                // becomes 30000, then 300000, and stays there.
                RETRY_INTERVAL = (int) Math.Min(RETRY_INTERVAL * 10f, MAX_RECONNECT_INTERVAL * 1000);
                CheckServer();
            }
        }

    }
}
