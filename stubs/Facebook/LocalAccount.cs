// Part of the Facebook SDK stand-in (Facebook.Unity): the local account that plays the Facebook
// user. It is read from a JSON settings file (path from the environment variable
// FB_ACCOUNT_FILE, default facebook-account.json beside the program) and answers the Graph API
// calls that FacebookManager.cs makes, in the shapes it reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Facebook.Unity
{
    internal sealed class LocalAccount
    {
        public const string FileVariable = "FB_ACCOUNT_FILE";
        public const string DefaultFileName = "facebook-account.json";

        private static long _lastId;

        private readonly Dictionary<string, object> _profile;
        private readonly List<Dictionary<string, object>> _friends;
        private readonly List<Dictionary<string, object>> _invitableFriends;
        private readonly List<Dictionary<string, object>> _requests;

        private LocalAccount(Dictionary<string, object> profile)
        {
            _profile = profile;
            _friends = ObjectList(profile, "friends");
            _invitableFriends = ObjectList(profile, "invitable_friends");
            _requests = ObjectList(profile, "apprequests");
        }

        public string Id
        {
            get { return Text(_profile, "id"); }
        }

        /// <summary>
        /// The permissions this user granted the app in an earlier session (the file's "granted"
        /// list), which Facebook keeps from one login to the next.
        /// </summary>
        public IEnumerable<string> Granted
        {
            get
            {
                List<object> list = _profile.ContainsKey("granted") ? _profile["granted"] as List<object> : null;
                List<string> granted = new List<string>();
                if (list != null)
                {
                    foreach (object o in list)
                    {
                        granted.Add(Convert.ToString(o));
                    }
                }
                return granted;
            }
        }

        public static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(FileVariable);
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(AppContext.BaseDirectory, DefaultFileName);
                }
                return path;
            }
        }

        /// <summary>
        /// Reads the account file. Returns null and sets error when it is missing or unusable.
        /// </summary>
        public static LocalAccount Load(out string error)
        {
            string path = FilePath;
            error = null;
            if (!File.Exists(path))
            {
                error = "No Facebook account here: the file " + path + " does not exist";
                return null;
            }
            Dictionary<string, object> profile = MiniJSON.Json.Deserialize(File.ReadAllText(path)) as Dictionary<string, object>;
            if (profile == null || string.IsNullOrEmpty(Text(profile, "id")))
            {
                error = "The Facebook account file " + path + " is not a JSON object with an \"id\"";
                return null;
            }
            return new LocalAccount(profile);
        }

        /// <summary>
        /// A new id for a request or a post, unique within this run.
        /// </summary>
        public static string NewId()
        {
            long seed = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond * 1000;
            while (true)
            {
                long last = Interlocked.Read(ref _lastId);
                long next = Math.Max(last + 1, seed);
                if (Interlocked.CompareExchange(ref _lastId, next, last) == last)
                {
                    return next.ToString();
                }
            }
        }

        public string TokenString
        {
            get
            {
                string token = Text(_profile, "token");
                return string.IsNullOrEmpty(token) ? "standin-token-" + Id : token;
            }
        }

        /// <summary>
        /// Answers a Graph API call. Returns the JSON text of the answer, or null with error set.
        /// </summary>
        public string Graph(string query, HttpMethod method, IEnumerable<string> permissions, out string error)
        {
            error = null;
            string path = query ?? string.Empty;
            string queryString = string.Empty;
            int mark = path.IndexOf('?');
            if (mark >= 0)
            {
                queryString = path.Substring(mark + 1);
                path = path.Substring(0, mark);
            }
            int scheme = path.IndexOf("://", StringComparison.Ordinal);
            if (scheme >= 0)
            {
                // A full Graph URL (a paging link): keep its path.
                int slash = path.IndexOf('/', scheme + 3);
                path = slash >= 0 ? path.Substring(slash) : string.Empty;
            }
            path = path.Trim('/');
            if (path.Length > 0 && path[0] == 'v' && path.IndexOf('/') > 0 && char.IsDigit(path[1]))
            {
                // A versioned path such as v2.12/me.
                path = path.Substring(path.IndexOf('/') + 1);
            }
            Dictionary<string, string> args = ParseQuery(queryString);
            if (path.StartsWith("me/", StringComparison.Ordinal) || path == "me")
            {
                path = Id + path.Substring(2);
            }

            object answer = null;
            if (method == HttpMethod.GET)
            {
                answer = Get(path, args, permissions);
            }
            else if (method == HttpMethod.DELETE)
            {
                answer = Delete(path, args);
            }
            else if (method == HttpMethod.POST)
            {
                answer = Post(path);
            }
            if (answer == null)
            {
                error = "Unsupported " + method + " request to the Graph path '" + query + "' (stand-in account " + Id + ")";
                return null;
            }
            return MiniJSON.Json.Serialize(answer);
        }

        private object Get(string path, Dictionary<string, string> args, IEnumerable<string> permissions)
        {
            if (path == Id)
            {
                return Me(args, permissions);
            }
            // The friend list is answered whether or not user_friends is among the permissions
            // passed in, unlike the Graph API, which answers this edge only when that permission
            // was granted.
            if (path == Id + "/friends")
            {
                List<object> data = new List<object>();
                foreach (Dictionary<string, object> friend in _friends)
                {
                    Dictionary<string, object> item = new Dictionary<string, object>();
                    item["id"] = Text(friend, "id");
                    item["name"] = Text(friend, "name");
                    item["first_name"] = Text(friend, "first_name");
                    item["last_name"] = Text(friend, "last_name");
                    data.Add(item);
                }
                Dictionary<string, object> summary = new Dictionary<string, object>();
                // The count here is the number of friends listed, while the Graph API's friends
                // edge lists only friends who use the app and gives the count of all the user's
                // friends in total_count.
                summary["total_count"] = (long)_friends.Count;
                Dictionary<string, object> answer = new Dictionary<string, object>();
                answer["data"] = data;
                answer["summary"] = summary;
                return answer;
            }
            if (path == Id + "/invitable_friends")
            {
                List<object> data = new List<object>();
                foreach (Dictionary<string, object> friend in _invitableFriends)
                {
                    Dictionary<string, object> item = new Dictionary<string, object>();
                    item["id"] = Text(friend, "id");
                    item["name"] = Text(friend, "name");
                    item["picture"] = Picture(Text(friend, "picture"));
                    data.Add(item);
                }
                Dictionary<string, object> answer = new Dictionary<string, object>();
                answer["data"] = data;
                return answer;
            }
            if (path == Id + "/picture")
            {
                // The picture comes back as JSON data whatever the arguments, unlike the Graph
                // API, whose picture edge redirects to the image itself unless redirect is turned
                // off.
                return Picture(Text(_profile, "picture"));
            }
            if (path == Id + "/permissions")
            {
                return Permissions(permissions);
            }
            if (path == Id + "/apprequests")
            {
                List<object> data = new List<object>();
                foreach (Dictionary<string, object> request in _requests)
                {
                    data.Add(request);
                }
                Dictionary<string, object> answer = new Dictionary<string, object>();
                answer["data"] = data;
                return answer;
            }
            return FindRequest(path);
        }

        private object Delete(string path, Dictionary<string, string> args)
        {
            string ids;
            if (path.Length == 0 && args.TryGetValue("ids", out ids))
            {
                // One DELETE for several ids answers each id with its own outcome.
                Dictionary<string, object> answer = new Dictionary<string, object>();
                foreach (string id in ids.Split(','))
                {
                    if (id.Length > 0)
                    {
                        answer[id] = RemoveRequest(id);
                    }
                }
                return answer;
            }
            if (path.Length == 0 || !RemoveRequest(path))
            {
                return null;
            }
            Dictionary<string, object> result = new Dictionary<string, object>();
            result["success"] = true;
            return result;
        }

        /// <summary>
        /// Any POST to a non-empty path gets a fresh id, but nothing is stored, so a later GET of
        /// that id is unsupported, unlike the Graph API, where the created object can be read back.
        /// </summary>
        private object Post(string path)
        {
            if (path.Length == 0)
            {
                return null;
            }
            Dictionary<string, object> answer = new Dictionary<string, object>();
            string id = NewId();
            answer["id"] = id;
            if (path == Id + "/photos")
            {
                answer["post_id"] = Id + "_" + id;
            }
            return answer;
        }

        private Dictionary<string, object> Me(Dictionary<string, string> args, IEnumerable<string> permissions)
        {
            Dictionary<string, object> all = new Dictionary<string, object>();
            all["id"] = Id;
            foreach (string key in new[] { "first_name", "last_name", "name", "email", "locale", "gender" })
            {
                if (_profile.ContainsKey(key))
                {
                    all[key] = Text(_profile, key);
                }
            }
            all["picture"] = Picture(Text(_profile, "picture"));
            all["permissions"] = Permissions(permissions);

            string fields;
            if (!args.TryGetValue("fields", out fields) || fields.Length == 0)
            {
                Dictionary<string, object> basic = new Dictionary<string, object>();
                basic["id"] = all["id"];
                basic["name"] = all.ContainsKey("name") ? all["name"] : string.Empty;
                return basic;
            }
            Dictionary<string, object> answer = new Dictionary<string, object>();
            answer["id"] = Id;
            foreach (string field in fields.Split(','))
            {
                object value;
                if (all.TryGetValue(field.Trim(), out value))
                {
                    answer[field.Trim()] = value;
                }
            }
            return answer;
        }

        private static Dictionary<string, object> Permissions(IEnumerable<string> permissions)
        {
            List<object> data = new List<object>();
            foreach (string permission in permissions)
            {
                Dictionary<string, object> item = new Dictionary<string, object>();
                item["permission"] = permission;
                // Every permission passed in is reported as granted; the Graph API also lists
                // declined permissions with the status declined.
                item["status"] = "granted";
                data.Add(item);
            }
            Dictionary<string, object> answer = new Dictionary<string, object>();
            answer["data"] = data;
            return answer;
        }

        private static Dictionary<string, object> Picture(string url)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data["url"] = url ?? string.Empty;
            data["is_silhouette"] = string.IsNullOrEmpty(url);
            Dictionary<string, object> picture = new Dictionary<string, object>();
            picture["data"] = data;
            return picture;
        }

        private Dictionary<string, object> FindRequest(string id)
        {
            foreach (Dictionary<string, object> request in _requests)
            {
                if (Text(request, "id") == id)
                {
                    return request;
                }
            }
            return null;
        }

        private bool RemoveRequest(string id)
        {
            Dictionary<string, object> request = FindRequest(id);
            return request != null && _requests.Remove(request);
        }

        private static Dictionary<string, string> ParseQuery(string query)
        {
            Dictionary<string, string> args = new Dictionary<string, string>();
            foreach (string pair in query.Split('&'))
            {
                if (pair.Length == 0)
                {
                    continue;
                }
                int eq = pair.IndexOf('=');
                string key = Uri.UnescapeDataString(eq >= 0 ? pair.Substring(0, eq) : pair);
                string value = eq >= 0 ? Uri.UnescapeDataString(pair.Substring(eq + 1)) : string.Empty;
                args[key] = value;
            }
            return args;
        }

        private static string Text(Dictionary<string, object> obj, string key)
        {
            object value;
            if (obj == null || !obj.TryGetValue(key, out value) || value == null)
            {
                return null;
            }
            return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        private static List<Dictionary<string, object>> ObjectList(Dictionary<string, object> obj, string key)
        {
            List<Dictionary<string, object>> result = new List<Dictionary<string, object>>();
            object value;
            if (obj.TryGetValue(key, out value) && value is List<object>)
            {
                foreach (object item in (List<object>)value)
                {
                    Dictionary<string, object> entry = item as Dictionary<string, object>;
                    if (entry != null)
                    {
                        result.Add(entry);
                    }
                }
            }
            return result;
        }
    }
}
