namespace SytaTo
{
    /// <summary>
    /// Answer of a FacebookManager call: whether it worked, and the reply (JSON or a message).
    /// </summary>
    public delegate void FacebookCallback(bool ok, string json);

    /// <summary>
    /// Answer of FacebookManager.ShareFeed/ShareLink: the post id, or the error.
    /// </summary>
    public delegate void FacebookShareFeedCallback(string postId, string error);
}
