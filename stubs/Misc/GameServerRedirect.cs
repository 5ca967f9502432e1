// Part of the stand-ins for the outside services: the GAME_SERVER_URL setting for the HTTP that
// the BestHTTP stand-in sends. When the environment variable is set, every request goes to that
// server with its original path and query, so the game's fixed hosts reach the stand-in server.
using System;

namespace StandInServices
{
    internal static class GameServerRedirect
    {
        public static Uri Apply(Uri uri)
        {
            string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            if (string.IsNullOrEmpty(server) || uri == null || !uri.IsAbsoluteUri)
            {
                return uri;
            }
            Uri target = new Uri(server);
            UriBuilder builder = new UriBuilder(uri);
            builder.Host = target.Host;
            builder.Port = target.Port;
            if (uri.Scheme == Uri.UriSchemeWs || uri.Scheme == Uri.UriSchemeWss)
            {
                builder.Scheme = target.Scheme == Uri.UriSchemeHttps ? Uri.UriSchemeWss : Uri.UriSchemeWs;
            }
            else
            {
                builder.Scheme = target.Scheme;
            }
            return builder.Uri;
        }
    }
}
