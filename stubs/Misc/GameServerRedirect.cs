// Part of the stand-ins for the outside services: the GAME_SERVER_URL setting for the HTTP and web
// sockets that the BestHTTP stand-in opens, through the networking stand-in's own rule (HttpEngine.Resolve).
using System;

namespace StandInServices
{
    internal static class GameServerRedirect
    {
        public static Uri Apply(Uri uri)
        {
            if (uri == null || !uri.IsAbsoluteUri)
            {
                return uri;
            }
            bool socket = uri.Scheme == Uri.UriSchemeWs || uri.Scheme == Uri.UriSchemeWss;
            string url = socket ? (uri.Scheme == Uri.UriSchemeWss ? "https" : "http") + uri.AbsoluteUri.Substring(uri.Scheme.Length) : uri.AbsoluteUri;
            Uri target = new Uri(UnityEngine.Networking.HttpEngine.Resolve(url));
            return socket ? new Uri((target.Scheme == Uri.UriSchemeHttps ? "wss" : "ws") + target.AbsoluteUri.Substring(target.Scheme.Length)) : target;
        }
    }
}
