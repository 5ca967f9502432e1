// Stand-in for the copy of MiniJSON that the OneSignal plugin ships under its own namespace
// (OneSignalPush.MiniJSON, used by CPushManager.cs); it hands on to the MiniJSON stand-in.
namespace OneSignalPush.MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            return global::MiniJSON.Json.Deserialize(json);
        }

        public static string Serialize(object obj)
        {
            return global::MiniJSON.Json.Serialize(obj);
        }
    }
}
