/*
 * Runs a background thread that polls a socket and hands received data to a WebSocket client. This
 * continues until the thread is terminated, the socket's state stops equalling 4, or an error
 * occurs. The thread then closes the client and the socket. Both objects come from the
 * constructor, and FreeOnTerminate is set. ThreadClass is a single static metaclass instance that
 * reports this type and builds new threads.
 */
using System;

public class WebSocketReaderThread : SBThreading.TElThread {
    private const int ConnectedSocketState = 4;
    private SBWebSocketClient.TElWebSocketClient client;
    private SBSocket.TElSocket socket;
    protected override void Execute() {
        try {
            // Terminated is checked on every pass, so a stop request takes effect within one 50 ms
            // sleep or one DataAvailable call.
            while (!Terminated && (int) socket.State == ConnectedSocketState) {
                try {
                    if (socket.CanReceive(0)) {
                        client.DataAvailable();
                    }
                    else {
                        System.Threading.Thread.Sleep(50);
                    }
                }
                catch (System.Exception) {
                    // Any error while polling or reading ends the read loop and moves on to the
                    // closing steps.
                    break;
                }
            }
            try {
                // After Close(false), incoming data keeps going to the client until it is no
                // longer Active or the socket leaves state 4; errors here are ignored.
                client.Close(false);
                while (client.Active && (int) socket.State == ConnectedSocketState) {
                    client.DataAvailable();
                }
                socket.Close(false);
            }
            catch (System.Exception) {
                
            }
        }
        finally 
        {
            // Only the client is passed to sbx200jo.a here; the socket reference is left
            // untouched.
            object obj = client;
            sbx200jo.a(ref obj);
            client = (SBWebSocketClient.TElWebSocketClient) obj;
        }
    }
    public WebSocketReaderThread(SBWebSocketClient.TElWebSocketClient webSocketClient, SBSocket.TElSocket webSocket) : base(true) {
        client = webSocketClient;
        socket = webSocket;
        FreeOnTerminate = true;
    }
    public override SBThreading.TElThread.MetaClass GetMetaClass() {
        return ThreadClass.Instance;
    }
    public class ThreadClass : SBThreading.TElThread.MetaClass {
        public static readonly ThreadClass Instance;
        protected ThreadClass() {
        }
        static ThreadClass() {
            Instance = new WebSocketReaderThread.ThreadClass();
        }
        public override System.Type ActualType() {
            return typeof(WebSocketReaderThread);
        }
        public object Create(SBWebSocketClient.TElWebSocketClient webSocketClient, SBSocket.TElSocket webSocket) {
            return new WebSocketReaderThread(webSocketClient, webSocket);
        }
    }
}
