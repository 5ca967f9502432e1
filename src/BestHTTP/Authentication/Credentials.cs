using System;

namespace BestHTTP.Authentication
{
    /// <summary>
    /// Stores an authentication information: username, password.
    /// </summary>
    public sealed class Credentials
    {
        /// <summary>
        /// Leaves the type as Unknown, for callers that don't know the scheme.
        /// </summary>
        public Credentials(string userName, string password)
            :this(AuthenticationTypes.Unknown, userName, password)
        {
        }

        /// <summary>
        /// Values are stored as given, without checks; the private setters keep them fixed after
        /// construction.
        /// </summary>
        public Credentials(AuthenticationTypes type, string userName, string password)
        {
            this.Type = type;
            this.UserName = userName;
            this.Password = password;
        }

        /// <summary>
        /// Type of the credentials.
        /// </summary>
        public AuthenticationTypes Type { get; private set; }

        /// <summary>
        /// Optional username.
        /// </summary>
        public string UserName { get; private set; }

        /// <summary>
        /// Optional password.
        /// </summary>
        public string Password { get; private set; }
    }
}
