/*
 * Contract for objects handed a TimeSpan difference through OnHeartbeatUpdate.
 */
namespace BestHTTP.Extensions
{
    public interface IHeartbeat
    {
        void OnHeartbeatUpdate(System.TimeSpan dif);
    }
}
