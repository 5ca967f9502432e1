namespace SytaTo
{
    /// <summary>
    /// A listener that EventDispatcher calls with the event it dispatches.
    /// </summary>
    public delegate void EventListener(CustomEvent evt);
}
