// Stand-in for BestHTTP's ConnectionBase: only named by the game's own
// HTTPConnectionRecycledDelegate (src/BestHTTP/CommonEnums.cs); connections are HttpClient's here.
namespace BestHTTP
{
    public abstract class ConnectionBase
    {
    }
}
