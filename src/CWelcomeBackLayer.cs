/*
 * Popup granting a welcome-back coin reward. Init displays the balance minus the reward, the
 * reward amount and the time away in days and hours. Collecting sets the displayed balance to coin
 * plus reward, logs the reward and hides the popup.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SytaTo
{
    public class CWelcomeBackLayer : CPopupLayer
    {
        private Text _daysValue;
        private ImageFont _coin;
        private long _reward;

        public CWelcomeBackLayer()
        {
        }

        public void Init(long reward, int days, int hours)
        {
            _reward = reward;

            // Displays the balance less the reward: a coin count of 5000 with a reward of 1000
            // shows 4000.
            ulong beforeAdd = GameUser.Instance.Coin - (ulong)_reward;
            CTopScene.Instance.SetCoinBalance(beforeAdd);

            GameObject values = ObjectUtil.Find(this.gameObject, "ValueBG", true);

            _coin = ObjectUtil.Find(values, "Num", true).GetComponent<ImageFont>();
            _coin.text = string.Format("{0:##,###}", reward);

            _daysValue = ObjectUtil.Find(this.gameObject, "DaysValue", true).GetComponent<Text>();
            _daysValue.text = string.Format("{0} days {1} hours", days, hours);

            Button btnToLobby = ObjectUtil.Find(this.gameObject, "BT_Collect", true).GetComponent<Button>();
            btnToLobby.onClick.AddListener(OnButtonClose);
        }

        public override void OnButtonClose()
        {
            SoundPlayer.Instance.SoundPlayByName("CommonButtonClick", 0f, false);

            // Targets Coin plus the reward, e.g. 5000 + 1000 = 6000, passed with extra display
            // arguments to SetCoinBalance.
            ulong beforeAdd = GameUser.Instance.Coin + (ulong)_reward;

            CTopScene.Instance.SetCoinBalance(beforeAdd, 0d, 1f, true, "Default");
            AppLogEvent.Instance.FreeCoinWelcomeBackEvent(_reward);
            
            Hide(false);
        }
    }
}
