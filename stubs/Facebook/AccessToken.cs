// Stand-in for Facebook.Unity.AccessToken: the token of the local account that FB.LogIn* made
// current (FacebookManager.cs reads UserId, TokenString and Permissions).
using System.Collections.Generic;

namespace Facebook.Unity
{
    public class AccessToken
    {
        internal AccessToken(string tokenString, string userId, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            Permissions = new List<string>(permissions);
        }

        /// <summary>
        /// The token of the logged-in account, or null when no one is logged in.
        /// </summary>
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }

        public string UserId { get; private set; }

        public IEnumerable<string> Permissions { get; private set; }
    }
}
