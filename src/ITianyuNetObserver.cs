/// <summary>
/// Told by TianyuNetManage when the game socket connects and when it loses the connection.
/// </summary>
public interface ITianyuNetObserver
{
    void OnConnectSuccess();

    void OnDisConnect();
}
