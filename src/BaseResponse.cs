/*
 * Common header fields shared by server replies; IS_VALID_OK is the valid marker.
 */
using UnityEngine;
namespace SytaTo
{
    public class BaseResponse
    {
        public string userId;
        public string protocol;
        public bool valid;
        public string appId;
        public long timeStamp;

        public const string IS_VALID_OK = "ok";
    }
}
