namespace SytaTo
{
    /// <summary>
    /// Actions of CWebProtocol.MysterySlotMission beside the literal ones the callers pass (16 the
    /// list, 48 the claim, 4098 the missions, 4099 the reward). INVITE_FRIEND reports invited
    /// friends (the count goes in "fn"); its number is taken next to the mission actions.
    /// </summary>
    public enum LobbyMysterySlotMission
    {
        INVITE_FRIEND = 4097
    }
}
