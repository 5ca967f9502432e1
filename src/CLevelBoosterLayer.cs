/*
 * Offers a mystery mission reward for one slot, either as an XP booster used now or sent to the
 * inbox. Init stores the slot id, type and inbox mode and wires the OK and inbox buttons. OK sends
 * an INSTANT request, and a positive ttl in the reply's body turns the booster on in GameUser and
 * the top bar. The inbox path sends an INBOX request and then asks for an inbox collect. Closing
 * from outside the inbox goes through the inbox request, so the reward is sent there instead of
 * being lost.
 */
namespace SytaTo
{
    using UnityEngine;
    using UnityEngine.UI;
    using DG.Tweening;
    using DG.Tweening.Plugins.Options;
    using UnityEngine.SceneManagement;

    public class CLevelBoosterLayer : CPopupLayer
    {
        private int _slotid;
        private string _type;
        private long _remain;
        private bool _isInbox;
        private CLobbyScene _lobby;

        public CLevelBoosterLayer()
        {
        }

        public void SetLobbyScene(CLobbyScene scene)
        {
            _lobby = scene;
        }

        public void Init(int slotid, string type, long remain, bool isInbox = false)
        {
            _slotid = slotid;
            _type = type;
            _remain = remain;
            _isInbox = isInbox;

            // Buttons are found by the child names BT_OK and BT_Inbox, and a listener is added on
            // each Init call.
            Button okBt = ObjectUtil.Find(gameObject, "BT_OK", true).GetComponent<Button>();
            okBt.onClick.AddListener(OnButtonOk);

            Button inboxBt = ObjectUtil.Find(gameObject, "BT_Inbox", true).GetComponent<Button>();
            // When the popup is opened from the inbox, the inbox button is hidden and gets no
            // listener.
            if(_isInbox)
            {
                inboxBt.gameObject.SetActive(false);
            }
            else
            {
                inboxBt.onClick.AddListener(OnButtonInbox);
            }
        }

        protected override void OnShow()
        {
            SoundPlayer.Instance.SoundPlayByName("2XBoosterPop");
        }

        /// <summary>
        /// From the inbox, closing reopens the lobby's inbox view if a lobby was set. Otherwise
        /// closing sends the reward to the inbox first.
        /// </summary>
        public override void OnButtonClose()
        {
            if(_isInbox)
            {
                if (_lobby != null)
                {
                    _lobby.OnButtonInbox();
                }

                base.OnButtonClose();
            }
            else
            {
                OnButtonInbox();
            } 
        }

        private void OnButtonInbox()
        {
            // 미스테리 > 수령
            CTopScene.Instance.ShowWaitSpinner(true);
            CWebProtocol.MysterySlotMission(4099, _slotid, 0, _type, "INBOX").Call(
                delegate (LitJson.JsonData json)
                {
                    CTopScene.Instance.ShowWaitSpinner(false);

                    CProtocolManager.Instance.RequestInboxCollect(
                        delegate (bool result)
                        {

                        }
                    );

                    // Calls base.OnButtonClose directly, because this class's override would route
                    // back into OnButtonInbox.
                    base.OnButtonClose();
                }
                ,
                delegate (string msg)
                {
                    CTopScene.Instance.ShowWaitSpinner(false);
                    // On failure the popup still closes, after the spinner is cleared.
                    base.OnButtonClose();
                }
            );
        }

        private void OnButtonOk()
        {
            SoundPlayer.Instance.SoundPlayByName("CommonTimebonus");

            // 미스테리 > 즉시사용
            CTopScene.Instance.ShowWaitSpinner(true);
            CWebProtocol.MysterySlotMission(4099, _slotid, 0, _type, "INSTANT").Call(
                delegate (LitJson.JsonData json)
                {
                    CTopScene.Instance.ShowWaitSpinner(false);

                    LitJson.JsonData bodyJson = JsonWrapper.GetObject(json, "body");

                    // 추가 지급
                    long remain = JsonWrapper.GetLong(bodyJson, "ttl");
                    // A missing or non-positive ttl leaves the booster state unchanged, and the
                    // popup hides either way.
                    if (remain > 0)
                    {
                        GameUser.Instance.XpBoosterReamin = remain;
                        GameUser.Instance.IsXpBooster = true;

                        CTopScene.Instance.SetLevelBooster(GameUser.Instance.IsXpBooster);
                    }

                    Hide(false);
                }
                ,
                delegate (string msg)
                {
                    CTopScene.Instance.ShowWaitSpinner(false);
                    Hide(false);
                }
            );
        }
    }
}
