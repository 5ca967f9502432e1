using UnityEngine;

/// <summary>
/// BEImgNumber whose receiver may also be set without a parameter (the free-game popups' counters).
/// </summary>
public class BEImgNumber2 : BEImgNumber
{
    public BEImgNumber2(IncType type, string _strFormat, ulong min, ulong max, ulong current)
        : base(type, _strFormat, min, max, current)
    {
    }
    public void SetReceiver(GameObject target, string functionName)
    {
        SetReceiver(target, functionName, null);
    }
}
