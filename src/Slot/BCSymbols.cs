namespace SytaTo.Slot
{
    /// <summary>
    /// BC's symbol codes by role, as BCSlot names them: the coin bonus, the wild and the scatter.
    /// </summary>
    public class SlotFactorGD
    {
        public enum eSymbol
        {
            Scatter = 1024,
            Wild = 2048,
            Hogak_Bonus = 4096
        }
    }
}
