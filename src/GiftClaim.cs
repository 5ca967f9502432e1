using System.Collections.Generic;
using UnityEngine;
namespace SytaTo
{
    /// <summary>
    /// Reply to claiming Facebook friend gifts; the parser also pushes giftRecv and giftLimit into
    /// GiftManager.
    /// </summary>
    public class GiftClaim : BaseResponse
    {
        public GiftType kind;
        public int giftNum;
        public int giftRecv;
        public int giftLimit;
        public long payCoin;
        public long userCoin;

        //Facebook a list of the ID claimed.
        public List<string> friends;
    }
}
