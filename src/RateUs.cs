/*
 * Rate-us reply holding kind, state, bonus and coin values.
 */
using UnityEngine;
namespace SytaTo
{
    public class RateUs : BaseResponse
    {
        public string kind;
        public string state;
        public long bonus;
        public long coin;

    }
}
