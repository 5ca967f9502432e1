/*
 * Offers a mystery multiplier reward for one slot, either used now or sent to the inbox. OK sends
 * an INSTANT mission request; a positive ttl in the reply's body turns the multiplier on in
 * GameUser, and then time bonus and daily spin data are requested and parsed again. The inbox
 * button, and closing from outside the inbox, send an INBOX request and an inbox collect. From the
 * inbox, closing reopens the lobby's inbox view. The spinner is shown for each mission request and
 * cleared in both of its callbacks.
 */
namespace SytaTo
{
    using UnityEngine;
    using UnityEngine.UI;
    using DG.Tweening;
    using DG.Tweening.Plugins.Options;
    using UnityEngine.SceneManagement;

    public class CMysteryMultiplierLayer : CPopupLayer
    {
        private int _slotid;
        private string _type;
        private long _remain;

        private bool _isInbox;
        private CLobbyScene _lobby;

        public CMysteryMultiplierLayer()
        {
        }

        public void SetLobbyScene(CLobbyScene scene)
        {
            _lobby = scene;
        }

        /// <summary>
        /// Adds a listener on each call. Inside the inbox, the inbox button is hidden and gets no
        /// listener.
        /// </summary>
        public void Init(int slotid, string type, long remain, bool isInbox = false)
        {
            _slotid = slotid;
            _type = type;
            _remain = remain;
            _isInbox = isInbox;

            Button okBt = ObjectUtil.Find(gameObject, "BT_OK", true).GetComponent<Button>();
            okBt.onClick.AddListener(OnButtonOk);

            Button inboxBt = ObjectUtil.Find(gameObject, "BT_Inbox", true).GetComponent<Button>();
            if (_isInbox)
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
                    // A missing or non-positive ttl keeps the multiplier state as it was, and the
                    // refresh below runs regardless.
                    if (remain > 0)
                    {
                        GameUser.Instance.IsMultiplierReward = true;
                        GameUser.Instance.MultiplierRemain = remain;
                    }


                    // 웹DB
                    System.Collections.Generic.List<string> lists = new System.Collections.Generic.List<string>();
                    // 타임보너스
                    lists.Add("time_bonus");

                    // 데일리 스핀
                    lists.Add("daily_bonus2");

                    // Asks for time bonus and daily spin data in one call. A missing section in
                    // the reply is skipped, and the error callback does nothing.
                    CProtocolManager.Instance.RequestAPI(
                        lists,
                        delegate (LitJson.JsonData data)
                        {
                            LitJson.JsonData sub = null;

                            sub = JsonWrapper.GetObject(data, "time_bonus");
                            if (sub != null)
                            {
                                CWebProtocolParser.ParseTimeBonus(sub);
                            }

                            sub = JsonWrapper.GetObject(data, "daily_bonus2");
                            if (sub != null)
                            {
                                CWebProtocolParser.ParseDailySpinBonus(sub);
                            }
                        },
                        delegate (string data)
                        {
                        }
                    );

                    // Hide is called after the refresh request is issued, not inside its callback.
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

        /// <summary>
        /// From the inbox, close reopens the lobby's inbox view if a lobby was set. Otherwise it
        /// sends the INBOX request first.
        /// </summary>
        public override void OnButtonClose()
        {
            if (_isInbox)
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

                    // Calls base.OnButtonClose directly, because this class's override would send
                    // the INBOX request again.
                    base.OnButtonClose();
                }
                ,
                delegate (string msg)
                {
                    CTopScene.Instance.ShowWaitSpinner(false);
                    // On failure the popup also closes, after the spinner is cleared.
                    base.OnButtonClose();
                }
            );
        }
    }
}
