/*
 * Invite claim reply with claimed friend ids, invite counters and unsigned coin totals; friends
 * starts as an empty list.
 */
using System.Collections.Generic;
using UnityEngine;
namespace SytaTo
{
    public class InviteClaim : BaseResponse
    {
        //Facebook a list of the ID claimed.
        public List<string> friends;

        public int inviteNum;
        public int inviteSent;
        public int inviteLimit;
        public ulong payCoin;
        public ulong userCoin;

        public InviteClaim()
        {
            friends = new List<string>();
        }
    }
}
