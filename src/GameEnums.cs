namespace SytaTo
{
    /// <summary>
    /// Which way the loading layer goes (CSceneManager.CreateLoadingLayer, CLoadingScene).
    /// </summary>
    public enum LoadingSceneType
    {
        EnterLobbyFromLogin,
        EnterLobby,
        EnterLobbyFromSlot,
        EnterSlotFromLobby
    }

    /// <summary>
    /// A lobby machine's state, set by the parser and the lobby (SlotData.slotState).
    /// </summary>
    public enum SlotState
    {
        LOCK,
        UNLOCK,
        COMINGSOON,
        MYSTERY,
        DOWNLOAD,
        PLAY,
        PLAYONCE
    }

    /// <summary>
    /// The device kind, sent as an int ("device_kind") and compared with the server's store and os
    /// ids. The numbers follow StoreType (the common "storeid" 2 is the Android store); os 0 means
    /// every platform, so no kind is 0.
    /// </summary>
    public enum DeviceKind
    {
        IOS = 1,
        Android = 2,
        Kindle = 3,
        Facebook = 4
    }

    /// <summary>
    /// The store a payment is checked against, sent as the int "storeid" (2 is Google Play, as in
    /// SetCommonParam).
    /// </summary>
    public enum StoreType
    {
        none = 0,
        appstore = 1,
        playstore = 2,
        amazon = 3,
        facebook = 4,
        iapppay = 5
    }

    /// <summary>
    /// Sent to the server as an int ("gender").
    /// </summary>
    public enum Gender
    {
        Unknown = 0,
        Male = 1,
        Female = 2
    }

    public enum UserKind
    {
        Unknown,
        Me,
        Friend,
        InvitableFriend
    }

    /// <summary>
    /// How a downloaded image is cached by CImageManager.
    /// </summary>
    public enum ImageCacheType
    {
        NORMAL,
        LRU
    }

    public enum SchedulerType
    {
        ONCE,
        REPEAT
    }

    /// <summary>
    /// The send state of the TCP socket (SocketManager).
    /// </summary>
    public enum SocketState
    {
        NONE,
        CONNECTING,
        SEND_WAIT,
        SENDING
    }
}
