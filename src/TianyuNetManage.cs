using System.Collections.Generic;
using Pomelo.DotNetClient;
using TianyuNewNetClient;

/// <summary>
/// Owns the net client and follows the game socket's state. Answers and pushes wait in the
/// sockets until Update hands them out, so their callbacks run on the main thread.
/// </summary>
public class TianyuNetManage
{
    /// <summary>
    /// Travels untouched with a request as its option; RequestStart and RequestEnd read it to
    /// decide on the wait indicator and the error tip.
    /// </summary>
    public class PackExtData
    {
        public bool IsWaiting { get; private set; }
        public bool IsShowError { get; private set; }

        /// <summary>A quiet request: no wait indicator and no error tip.</summary>
        public PackExtData()
            : this(false, false)
        {
        }

        public PackExtData(bool isWaiting, bool isShowError)
        {
            IsWaiting = isWaiting;
            IsShowError = isShowError;
        }
    }

    private static TianyuNetManage mInstance;

    public static TianyuNetManage Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new TianyuNetManage();
            }
            return mInstance;
        }
    }

    private readonly List<ITianyuNetObserver> mObservers = new List<ITianyuNetObserver>();

    /// <summary>Null until InitNetWork; a start straight into battle never creates it.</summary>
    public NetClient NetClient { get; private set; }

    /// <summary>The current scene talks to the game server; local scenes clear it.</summary>
    public bool IsNet = true;

    /// <summary>True while the game socket is connected.</summary>
    public bool mGameServerConnected { get; private set; }

    /// <summary>Set when a working connection drops; whoever shows the popup clears it.</summary>
    public bool mShowDisconnectPopup;

    public bool mLoginReconnect;
    public bool mClickReconnect;
    public bool mIsFromReconnect;
    public int mReconnectTime;

    private TianyuNetManage()
    {
    }

    /// <summary>
    /// Creates the net client once; later calls keep it, with the pushes registered on it.
    /// </summary>
    public void InitNetWork()
    {
        if (NetClient != null)
        {
            return;
        }
        NetClient = new NetClient();
        NetClient.GameSocket.NetWorkStateChangedEvent += OnGameSocketStateChanged;
    }

    public void AttachObserver(ITianyuNetObserver observer)
    {
        if (observer != null && !mObservers.Contains(observer))
        {
            mObservers.Add(observer);
        }
    }

    public void Update(float deltaTime)
    {
        if (NetClient != null)
        {
            NetClient.Update();
        }
    }

    /// <summary>
    /// A connection that the socket itself closed (CLOSED) was ended on purpose and shows no
    /// popup; one lost any other way does, once it had been up.
    /// </summary>
    private void OnGameSocketStateChanged(NetWorkState state)
    {
        bool connected = state == NetWorkState.CONNECTED || state == NetWorkState.GateServerGameServerConnected;
        if (connected == mGameServerConnected)
        {
            return;
        }
        mGameServerConnected = connected;
        if (!connected && state != NetWorkState.CLOSED)
        {
            mShowDisconnectPopup = true;
        }
        foreach (ITianyuNetObserver observer in mObservers.ToArray())
        {
            if (connected)
            {
                observer.OnConnectSuccess();
            }
            else
            {
                observer.OnDisConnect();
            }
        }
    }
}
