/// <summary>
/// The fields every WebSocketClient message carries: a request's method and id, the server time
/// in milliseconds, and a result code and message. A message without an id is a notification.
/// </summary>
public class BaseWebSocketMessage
{
    public string method;
    public long id;
    public long time;
    public int code;
    public string msg;

    public bool isNotification
    {
        get { return id == 0; }
    }
}
