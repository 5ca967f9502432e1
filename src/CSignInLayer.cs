/*
 * Popup offering Facebook sign-in. The sign-in button initialises the Facebook manager; once that
 * succeeds, an existing session goes straight to the login callback, otherwise a login is started.
 * A successful login asks the server to merge the guest id into the Facebook id while a wait
 * spinner shows. On success the user is flagged as merged and the login scene is reloaded; on
 * error the popup closes and the protocol manager checks the error.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

namespace SytaTo
{
    public class CSignInLayer : CPopupLayer
    {
        const string LOG_TAG = "SIGNIN_LAYER";

        // Use this for initialization
        void Start()
        {
            Button btnSignin = ObjectUtil.Find(this.gameObject, "BT_SignIn", true).GetComponent<Button>();
            btnSignin.onClick.AddListener(OnButtonFBLogin);

            Button btnSkip = ObjectUtil.Find(this.gameObject, "BT_Cancel", true).GetComponent<Button>();
            btnSkip.onClick.AddListener(OnButtonClose);
        }

        protected override void OnHide()
        {
            // When the popup was shown as an initial popup with a parent, hiding tells the parent
            // layer to run its close callback.
            if (this.InitialPopup && this.ParentObject != null)
            {
                ParentLayer.HideCloseCallback();
            }

            if (_btnClose != null)
            {
                _btnClose.onClick.RemoveListener(OnButtonClose);
            }
        }


        private void OnButtonFBLogin()
        {
            FacebookManager.Instance.Init(OnFBInitCallback);
        }

        void OnFBInitCallback(bool rv, string json)
        {
            // A failed init stops here without further action.
            if (rv)
            {
                if (FacebookManager.Instance.IsLoggedIn(null))
                {
                    OnFBLoginCallback(true, json);
                }
                else
                {
                    FacebookManager.Instance.Login(OnFBLoginCallback);
                }
            }
        }

        void OnFBLoginCallback(bool rv, string json)
        {
            if (rv)
            {
                string guestid = Settings.Instance.GetGuestId();
                string fbid = FacebookManager.Instance.GetUserId();

                AppLogEvent.Instance.ActionFacebookEvent(fbid, true);

                CTopScene.Instance.ShowWaitSpinner(true);
                CWebProtocol.UserMerge(guestid, fbid).Call(okWebEnterCallback, errWebEnterCallBack, false);
            }
        }

        void okWebEnterCallback(JsonData data)
        {
            CTopScene.Instance.ShowWaitSpinner(false);
            GameUser.Instance.IsFBMerge = true;
            
            Hide(false);
            // Music and effects are stopped and the popup hidden before the login scene replaces
            // the current one.
            SoundPlayer.Instance.MusicStop();
            SoundPlayer.Instance.StopAllEffect();
            CSceneManager.Instance.ReplaceLoginScene(null);
        }

        void errWebEnterCallBack(string obj)
        {            
            CTopScene.Instance.ShowWaitSpinner(false);

            Hide(false);
            CProtocolManager.Instance.CheckProtocolStatus(obj);
        }
    }
}
