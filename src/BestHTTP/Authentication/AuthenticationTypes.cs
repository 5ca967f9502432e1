namespace BestHTTP.Authentication
{
    /// <summary>
    /// Interchengable values of the "WWW-Authentication" header's first parameter.
    /// </summary>
    public enum AuthenticationTypes //: byte
    {
        /// <summary>
        /// As the first member, Unknown is 0, which is the default value of any field of this type.
        /// </summary>
        Unknown,

        /// <summary>
        /// This authentication method represents the insecure Basic method described in the https://tools.ietf.org/html/rfc2617
        /// </summary>
        Basic,

        /// <summary>
        /// Digest authenticaion method described in https://tools.ietf.org/html/rfc2617
        /// </summary>
        Digest
    }
}
