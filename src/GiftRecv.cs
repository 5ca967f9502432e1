/*
 * Gift receive reply holding received gifts and friend send times; the constructor allocates both
 * lists, so they start empty rather than null.
 */
using System.Collections.Generic;
using UnityEngine;
namespace SytaTo
{
    public class FriendTimeItem
    {
        public string id;
        public string name;
        public long time;
    }

    public class GiftRecv : BaseResponse
    {
        //인박스의 선물을 가지고 있는다.
        public List<SevenGift> giftList;
        public List<FriendTimeItem> giftSentList;

        public GiftRecv()
        {
            giftList = new List<SevenGift>();
            giftSentList = new List<FriendTimeItem>();
        }
    }
}
