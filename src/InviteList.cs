/*
 * Invite list reply; inviteList starts as an empty list, never null.
 */
using System.Collections.Generic;
using UnityEngine;
namespace SytaTo
{
    public class InviteList : BaseResponse
    {
        public List<FriendTimeItem> inviteList;

        public InviteList()
        {
            inviteList = new List<FriendTimeItem>();
        }
    }
}
