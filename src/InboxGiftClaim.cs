/*
 * Inbox claim reply: the claimed inbox id and two coin amounts.
 */
using UnityEngine;
namespace SytaTo
{
    public class InboxGiftClaim : BaseResponse
    {

        public int inboxid;
        public long paycoin;
        public long usercoin;
    }
}
