namespace BestHTTP.Forms
{
    /// <summary>
    /// Automatic is first, so it is the value a default-initialized field takes. The members take
    /// the values 0 to 3 in declaration order.
    /// </summary>
    public enum HTTPFormUsage
    {
        /// <summary>
        /// The plugin will decide its type automatically.
        /// </summary>
        Automatic,

        /// <summary>
        /// It's an application/x-www-form-urlencoded UTF8 encoded string.
        /// </summary>
        UrlEncoded,

        /// <summary>
        /// multipart/form-data
        /// </summary>
        Multipart,

        /// <summary>
        /// Unit3d is a special UTF8 encoded string where the types of the values are prefixed with the follower chars:
        ///  50 - string
        ///  51 - binary
        ///  52 - int8
        ///  53 - int16
        ///  54 - int32
        ///  55 - int64
        ///  56 - boolean
        ///  57 - float
        /// </summary>
        Unity
    }
}
