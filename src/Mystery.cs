/*
 * Parses the lobby mystery response into a list of slots, each with availability flags and a prize
 * list, and answers lookups by slot id and product id. SetJsonData first merges slots from
 * body.policy, then marks them from the user's available, completed and prizewait arrays, and
 * finally rebuilds the prizes. SetMysteryRewardJson rebuilds only the prizes. Each prize rebuild
 * also pushes booster, coin and multiplier state into GameUser.Instance. LobbyMysteryRewardType
 * supplies the reward type strings, classifiers for them, and deal lookups against the store's
 * "mystery_deal" product list.
 */
using LitJson;
using System.Collections.Generic;

namespace SytaTo
{
    public class LobbyMysteryRewardType
    {
        /// <summary>
        /// Linear search of the store's "mystery_deal" products for an exact, case-sensitive
        /// productid match; null entries are skipped and an empty list gives false.
        /// </summary>
        public static bool IsDeal(string proudctid)
        {
            List<productInfo> _list = CStoreManager.Instance.GetProductList("mystery_deal");

            for (int i = 0; i < _list.Count; i++)
            {
                productInfo _data = _list[i];

                if (_data != null)
                {
                    if (_data.productid == proudctid)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Runs the same search as IsDeal and returns the amount formatted with "##.##" in the
        /// current culture, so 4.5 gives "4.5" and 0.99 gives ".99"; an unknown product gives
        /// string.Empty.
        /// </summary>
        public static string GetDealPrice(string proudctid)
        {
            List<productInfo> _list = CStoreManager.Instance.GetProductList("mystery_deal");

            for (int i = 0; i < _list.Count; i++)
            {
                productInfo _data = _list[i];

                if (_data != null )
                {
                    if (_data.productid == proudctid)
                    {
                        return _data.amount.ToString("##.##");
                    }
                }
            }

            return string.Empty;
        }

        public const string REWARD_TYPE_COIN = "COIN"; // 일반 보상 없이 코인만 지급되는 경우

        public const string REWARD_TYPE_DEAL_2X_1_99 = "DEAL_2X_1.99"; // 1.99 딜을 2배로 구할 경우
        public const string REWARD_TYPE_DEAL_2X_4_99 = "DEAL_2X_4.99"; // 4.99 딜을 2배로 구할 경우
        public const string REWARD_TYPE_DEAL_2X_9_99 = "DEAL_2X_9.99"; // 9.99 딜을 2배로 구할 경우
        public const string REWARD_TYPE_DEAL_2X_19_99 = "DEAL_2X_19.99"; // 19.99 딜을 2배로 구할 경우
        public const string REWARD_TYPE_DEAL_2X_29_99 = "DEAL_2X_29.99"; // 29.99 딜을 2배로 구할 경우
        public const string REWARD_TYPE_DEAL_2X_49_99 = "DEAL_2X_49.99"; // 49.99 딜을 2배로 구할 경우

        public const string REWARD_TYPE_WHEEL_1X_1_TIMES = "WHEEL_1X_1_TIMES"; // 1배 룰렛 1회 보상일 경우
        public const string REWARD_TYPE_WHEEL_2X_1_TIMES = "WHEEL_2X_1_TIMES"; // 2배 룰렛 1회 보상일 경우
        public const string REWARD_TYPE_WHEEL_3X_1_TIMES = "WHEEL_3X_1_TIMES"; // 3배 룰렛 1회 보상일 경우

        public const string REWARD_TYPE_LEVEL_BOOST_2X_24_HOUR = "LEVEL_BOOST_2X_24_HOUR"; // 경험치 2배 부스터 일 경우
        public const string REWARD_TYPE_LEVEL_BOOST_3X_24_HOUR = "LEVEL_BOOST_3X_24_HOUR"; // 경험치 3배 부스터 일 경우

        public const string REWARD_TYPE_MULTIPLIER_20X_24_HOUR = "MULTIPLIER_20X_24_HOUR"; // 배팅머신 20% 부스터 일 경우

        /// <summary>
        /// Each classifier is an exact string comparison against the constants above, so any
        /// difference in casing or spacing returns false.
        /// </summary>
        public static bool IsWheel(string type)
        {
            if (type == REWARD_TYPE_WHEEL_1X_1_TIMES || type == REWARD_TYPE_WHEEL_2X_1_TIMES ||
                type == REWARD_TYPE_WHEEL_3X_1_TIMES)
            {
                return true;
            }

            return false;
        }

        public static bool IsLevelBooster(string type)
        {
            if (type == REWARD_TYPE_LEVEL_BOOST_2X_24_HOUR || type == REWARD_TYPE_LEVEL_BOOST_3X_24_HOUR)
            {
                return true;
            }

            return false;
        }

        public static bool IsMultiplier(string type)
        {
            if (type == REWARD_TYPE_MULTIPLIER_20X_24_HOUR)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Holds one mystery response. The slots list persists across SetJsonData calls, so a slot that
    /// is absent from a later policy stays in the list with its previous flags unless the user
    /// arrays set them.
    /// </summary>
    public class LobbyMysteryMission
    {
        public LobbyMysteryMission()
        {

        }

        public string message;
        public string status;
        public string is_valid;
        public string proto;
        public string userid;
        public string appid;
        public int ts;

        public List<LobbyMysterySlot> slots = new List<LobbyMysterySlot>();

        public void SetJsonData(JsonData json)
        {
            // The server's "code" key is stored in status; message is not read here.
            status = JsonWrapper.GetString(json, "code");
            is_valid = JsonWrapper.GetString(json, "is_valid");
            proto = JsonWrapper.GetString(json, "proto");
            userid = JsonWrapper.GetString(json, "userid");
            appid = JsonWrapper.GetString(json, "appid");
            ts = JsonWrapper.GetInt(json, "ts");

            JsonData bodyJson = JsonWrapper.GetObject(json, "body");

            // policyJson is used without a null check, so the response must carry body.policy.
            JsonData policyJson = JsonWrapper.GetObject( bodyJson, "policy");
            for(int p=0; p < policyJson.Count; p++)
            {
                JsonData policy = policyJson[p];

                // Slot ids are matched by value, so a slot already known from an earlier call is
                // reused. Only its three flags are reset; its trigger fields and prize list are
                // kept.
                bool isSameSlotId = false;
                int slotid = JsonWrapper.GetInt( policy, "slotid");

                for(int i = 0; i < slots.Count; i++)
                {
                    LobbyMysterySlot slot = slots[i];

                    if(slot.slotid == slotid)
                    {
                        isSameSlotId = true;

                        // 공통 상태를 초기화한다.
                        slot.isavailable = false;
                        slot.iscompleted = false;
                        slot.isprizewait = false;

                        break;
                    }
                }

                // New slots are appended in policy order; a slotid repeated within one policy
                // reuses the slot added earlier in the same loop.
                if(!isSameSlotId)
                {
                    LobbyMysterySlot slot = new LobbyMysterySlot();

                    slot.slotid = JsonWrapper.GetInt( policy, "slotid");
                    slot.trigger_type = JsonWrapper.GetString( policy, "trigger_type");
                    slot.trigger_value = JsonWrapper.GetInt( policy, "trigger_value");

                    slots.Add(slot);
                }
            }

            // These passes must follow the policy loop, because they can only flag slots that are
            // already in the list. An id with no matching slot is skipped, and a missing array
            // leaves that flag false on every slot named in the policy.
            JsonData userJson = JsonWrapper.GetObject(bodyJson, "user");

            JsonData availableJson = JsonWrapper.GetArray( userJson, "available");
            if (availableJson != null)
            {
                for(int i=0; i < availableJson.Count; i++)
                {
                    // The explicit cast requires each array element to hold an int.
                    int slotid = (int)availableJson[i];

                    for(int j=0; j < slots.Count; j++)
                    {
                        LobbyMysterySlot slot = slots[j];

                        if(slotid == slot.slotid)
                        {
                            slot.isavailable = true;
                            break;
                        }
                    }
                }
            }

            JsonData completedJson = JsonWrapper.GetArray( userJson, "completed");
            if(completedJson != null)
            {
                for(int i=0; i < completedJson.Count; i++)
                {
                    int slotid = (int)completedJson[i];

                    for(int j=0; j < slots.Count; j++)
                    {
                        LobbyMysterySlot slot = slots[j];

                        if(slotid == slot.slotid)
                        {
                            slot.iscompleted = true;
                            break;
                        }
                    }
                }
            }

            JsonData prizewaitJson = JsonWrapper.GetArray(userJson, "prizewait");
            if (prizewaitJson != null)
            {
                for (int i = 0; i < prizewaitJson.Count; i++)
                {
                    int slotid = (int)prizewaitJson[i];

                    for (int j = 0; j < slots.Count; j++)
                    {
                        LobbyMysterySlot slot = slots[j];

                        if (slotid == slot.slotid)
                        {
                            slot.isprizewait = true;
                            break;
                        }
                    }
                }
            }

            // When prizelist is absent, the prize lists from an earlier call are left untouched.
            JsonData prizelistJson = JsonWrapper.GetArray( userJson, "prizelist");
            if(prizelistJson != null)
            {
                SetPrizeList( prizelistJson );
            }
        }

        /// <summary>
        /// Appends to the first slot with a matching slotid without checking for duplicates; a
        /// prize whose slot is unknown is dropped.
        /// </summary>
        public void AddPrize(LobbyMysteryPrize prize)
        {
            for(int i=0; i < slots.Count; i++)
            {
                LobbyMysterySlot slot = slots[i];

                if(prize.slotid == slot.slotid)
                {
                    slot.prizelist.Add(prize);
                    break;
                }
            }
        }

        /// <summary>
        /// Clearing every slot's list first means the incoming array replaces the prizes instead of
        /// adding to them. A prize whose slotid matches no slot is not stored, but it still updates
        /// GameUser below.
        /// </summary>
        private void SetPrizeList(JsonData prizelist)
        {
            for (int i = 0; i < slots.Count; i++)
            {
                LobbyMysterySlot slot = slots[i];
                slot.prizelist.Clear();
            }

            for (int i=0; i < prizelist.Count; i++)
            {
                JsonData rewardJson = prizelist[i];

                string type = JsonWrapper.GetString(rewardJson, "type");
                int remain = JsonWrapper.GetInt(rewardJson, "remain");
                string productid = JsonWrapper.GetString(rewardJson, "productid");
                int slotid = JsonWrapper.GetInt(rewardJson, "slotid");
                string reward_key = JsonWrapper.GetString(rewardJson, "reward_key");
                string issue_target = JsonWrapper.GetString(rewardJson, "issue_target");

                for (int j = 0; j < slots.Count; j++)
                {
                    LobbyMysterySlot slot = slots[j];

                    if (slotid == slot.slotid)
                    {
                        LobbyMysteryPrize prize = new LobbyMysteryPrize();

                        prize.slotid = slotid;
                        prize.type = type;
                        prize.remain = remain;
                        prize.productid = productid;
                        prize.reward_key = reward_key;
                        prize.issue_target = issue_target;

                        slot.prizelist.Add(prize);
                        break;
                    }
                }

                // 레벨 부스터, 코인, 배팅머신 멀티플라이어는 정수로 저장한다.
                if (LobbyMysteryRewardType.IsLevelBooster(type))
                {
                    // A remain of zero or less leaves GameUser untouched. With several boosters in
                    // one list, the last positive remain wins. This method only raises the flags
                    // and never lowers them.
                    if(remain > 0)
                    {
                        GameUser.Instance.XpBoosterReamin = remain;
                        GameUser.Instance.IsXpBooster = true;
                    }
                }
                else if (type == LobbyMysteryRewardType.REWARD_TYPE_COIN)
                {
                    // A COIN prize sets the flag whatever its remain is.
                    GameUser.Instance.IsMysteryCoinReward = true;
                }
                else if (LobbyMysteryRewardType.IsMultiplier(type))
                {
                    // Follows the same rule as the level booster: only a positive remain is
                    // stored.
                    if(remain > 0) { 
                        GameUser.Instance.MultiplierRemain = remain;
                        GameUser.Instance.IsMultiplierReward = true;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the prize array directly from "body", so it rebuilds prize lists and GameUser
        /// state without touching any slot flags.
        /// </summary>
        public void SetMysteryRewardJson(JsonData json)
        {
            JsonData prizeJson = JsonWrapper.GetArray(json, "body");
            if(prizeJson != null)
            {
                SetPrizeList(prizeJson);
            }
        }

        /// <summary>
        /// Returns the slotid of the last completed slot in list order; -1 when no slot is
        /// completed.
        /// </summary>
        public int GetLastCompletedSlotKind()
        {
            for(int i = slots.Count - 1; i >= 0; i--)
            {
                LobbyMysterySlot task = slots[i];

                // Null entries are skipped. For example, slots in the order [1 completed, 2 not, 4
                // completed] give 4.
                if (task != null && task.iscompleted)
                {
                    return task.slotid;
                }
            }

            return -1;
        }

        /// <summary>
        /// Searches only the first slot with the given slotid, because the break stops there. It
        /// returns the first prize in that slot with an exact productid match, or null.
        /// </summary>
        public LobbyMysteryPrize GetMysteryDealPrize(int slotid, string productid)
        {
            for (int i = 0; i < slots.Count; i++)
            {
                LobbyMysterySlot slot = slots[i];

                if (slot.slotid == slotid)
                {
                    for (int j = 0; j < slot.prizelist.Count; j++)
                    {
                        LobbyMysteryPrize prize = slot.prizelist[j];
                        if (prize.productid == productid)
                        {
                            return prize;
                        }
                    }
                    break;
                }
            }

            return null;
        }
    }
}
