// Stand-in for the Pomelo socket client (Pomelo.DotNetClient); see README.
// There is no wire: a connect reaches the in-process game server stand-in registered at that
// host:port (StandIns.GameServer), and its answers and pushes wait in an inbox until Update()
// hands them to the callbacks on the thread that ticks the client (the game's main thread).
using System;
using System.Collections.Generic;
using StandIns;

namespace Pomelo.DotNetClient
{
    public enum NetWorkState
    {
        CLOSED,
        CONNECTING,
        CONNECTED,
        GateServerGameServerConnected,
        DISCONNECTED,
        ERROR,
    }

    public class PomeloException : Exception
    {
        /// <summary>Code the socket gives to a request sent on a closed connection.</summary>
        public const int CodeClosed = -1;

        public int Code { get; private set; }

        public PomeloException(int code, string message)
            : base(message)
        {
            Code = code;
        }
    }

    public class PomeloClient
    {
        private readonly object mLock = new object();
        private readonly List<Action> mInbox = new List<Action>();
        private readonly Dictionary<string, Action<object>> mPushHandlers = new Dictionary<string, Action<object>>();
        private GameServer.Session mSession;
        private NetWorkState mState = NetWorkState.CLOSED;

        public event Action<Exception> OnError;
        public event Action<string, object> RequestStartEvent;
        public event Action<string, PomeloException, object, object> RequestEndEvent;
        public event Action<NetWorkState> NetWorkStateChangedEvent;

        public NetWorkState NetWorkState
        {
            get { return mState; }
            internal set
            {
                if (mState != value)
                {
                    mState = value;
                    if (NetWorkStateChangedEvent != null)
                    {
                        NetWorkStateChangedEvent(value);
                    }
                }
            }
        }

        public bool IsConnected
        {
            get { return mSession != null && !mSession.Closed; }
        }

        /// <summary>
        /// The callback gets the handshake result at the next Update, as the answers do; a refused
        /// connection gives one holding s2c_code and s2c_msg, and raises OnError first.
        /// </summary>
        public void connect(string host, int port, int timeout, Action<Dictionary<string, object>> callback)
        {
            if (IsConnected)
            {
                disconnect();
            }
            NetWorkState = NetWorkState.CONNECTING;
            GameServer server = GameServer.Find(host, port);
            Dictionary<string, object> result = new Dictionary<string, object>();
            PomeloException refused = null;
            if (server == null)
            {
                NetWorkState = NetWorkState.ERROR;
                refused = new PomeloException(PomeloException.CodeClosed, "connection refused: " + host + ":" + port);
                result["s2c_code"] = refused.Code;
                result["s2c_msg"] = refused.Message;
            }
            else
            {
                mSession = server.Open(this);
                NetWorkState = NetWorkState.CONNECTED;
                result["host"] = host;
                result["port"] = port;
            }
            Enqueue(() =>
            {
                if (refused != null && OnError != null)
                {
                    OnError(refused);
                }
                if (callback != null)
                {
                    callback(result);
                }
            });
        }

        public void disconnect()
        {
            if (mSession != null)
            {
                mSession.Close();
                mSession = null;
            }
            ClearLastResponse();
            NetWorkState = NetWorkState.CLOSED;
        }

        /// <summary>
        /// Drops the answers not yet handed out, so no callback of an earlier request runs later.
        /// </summary>
        public void ClearLastResponse()
        {
            lock (mLock)
            {
                mInbox.Clear();
            }
        }

        /// <summary>
        /// Sends a request; its answer reaches the callback at the next Update. A failed request
        /// still gets an answer object, carrying the error code, beside the exception.
        /// </summary>
        public void request<T>(string route, Dictionary<string, object> msg, Action<PomeloException, T> callback, object option) where T : pomelo.Response, new()
        {
            if (RequestStartEvent != null)
            {
                RequestStartEvent(route, option);
            }
            object answer = IsConnected
                ? mSession.Request(route, msg)
                : new PomeloException(PomeloException.CodeClosed, "closed");
            PomeloException error = answer as PomeloException;
            T response = answer as T;
            if (response == null)
            {
                response = new T();
                if (error != null)
                {
                    response.s2c_code = error.Code;
                    response.s2c_msg = error.Message;
                }
            }
            else if (response.s2c_code != pomelo.Response.OK)
            {
                error = new PomeloException(response.s2c_code, response.s2c_msg);
            }
            Enqueue(() =>
            {
                if (RequestEndEvent != null)
                {
                    RequestEndEvent(route, error, response, option);
                }
                if (callback != null)
                {
                    callback(error, response);
                }
            });
            if (IsConnected)
            {
                mSession.SendAfterAnswer();
            }
        }

        /// <summary>A message that has no answer.</summary>
        public void notify(string route, Dictionary<string, object> msg)
        {
            if (IsConnected)
            {
                mSession.Request(route, msg);
            }
        }

        /// <summary>One handler per push route: registering again replaces the earlier one.</summary>
        public void on<T>(string route, Action<T> handler) where T : class
        {
            lock (mLock)
            {
                mPushHandlers[route] = message => handler(message as T);
            }
        }

        /// <summary>Hands out the answers and pushes that have arrived, in arrival order.</summary>
        public void Update()
        {
            List<Action> arrived;
            lock (mLock)
            {
                if (mInbox.Count == 0)
                {
                    return;
                }
                arrived = new List<Action>(mInbox);
                mInbox.Clear();
            }
            foreach (Action action in arrived)
            {
                action();
            }
        }

        internal void ReceivePush(string route, object message)
        {
            Enqueue(() =>
            {
                Action<object> handler;
                lock (mLock)
                {
                    mPushHandlers.TryGetValue(route, out handler);
                }
                if (handler != null)
                {
                    handler(message);
                }
            });
        }

        /// <summary>The server closed this connection (kick or shutdown).</summary>
        internal void ConnectionLost(GameServer.Session session)
        {
            Enqueue(() =>
            {
                if (mSession != session)
                {
                    return;
                }
                mSession = null;
                NetWorkState = NetWorkState.DISCONNECTED;
                if (OnError != null)
                {
                    OnError(new PomeloException(PomeloException.CodeClosed, "closed"));
                }
            });
        }

        private void Enqueue(Action action)
        {
            lock (mLock)
            {
                mInbox.Add(action);
            }
        }

        /// <summary>Builds a request message from name, value pairs.</summary>
        public static Dictionary<string, object> Message(params object[] namesAndValues)
        {
            Dictionary<string, object> msg = new Dictionary<string, object>();
            for (int i = 0; i + 1 < namesAndValues.Length; i += 2)
            {
                msg[(string)namesAndValues[i]] = namesAndValues[i + 1];
            }
            return msg;
        }
    }
}
