using UnityEngine;

/// <summary>
/// The BEImgNumber twin that the slot popups use (ALLS, FP, GS, Gold, TC): the same roll on an
/// ImageFont, with SetReceiver taking the message parameter or not.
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
