/*
 * Holds friends sent a gift with their times and the sent heart count; the list starts empty.
 */
using System.Collections.Generic;
using UnityEngine;
namespace SytaTo
{
    public class GiftSent : BaseResponse
    {

        // 선물 보낸 친구들
        public List<FriendTimeItem> giftSentList;
        // 보낸 선물 하트
        public long heartCount;

        public GiftSent()
        {
            giftSentList = new List<FriendTimeItem>();
            heartCount = 0;
        }
    }
}
