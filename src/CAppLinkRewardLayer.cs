using UnityEngine;
using UnityEngine.UI;

namespace SytaTo
{
    /// <summary>
    /// The popup ("FacebookRewards" prefab) that shows the coins the server granted for an app
    /// link (the "reward" reply: GameUser.RewardBonus, RewardPopupEnable).
    /// </summary>
    public class CAppLinkRewardLayer : CPopupLayer
    {
        private long _reward;

        /// <summary>
        /// Takes the granted reward and clears the pending flag, so each reward is shown once.
        /// </summary>
        public void Init()
        {
            _reward = GameUser.Instance.RewardBonus;
            GameUser.Instance.ClearRewardPopupEnable();

            Text coin = ObjectUtil.Find(this.gameObject, "Coin", true).GetComponent<Text>();
            coin.text = string.Format("{0:##,##0}", _reward);

            Button btnCollect = ObjectUtil.Find(this.gameObject, "BT_Collect", true).GetComponent<Button>();
            btnCollect.onClick.AddListener(OnButtonClose);
        }
    }
}
