/*
 * Runs the win celebration overlay of a slot game as one scene-wide component, reached through the
 * static instance that Start assigns. ShowCoin first hides every overlay object. It then starts a
 * looping coin particle burst sized by the coin type, sends the pay to the shared WinText counter,
 * and schedules a tier or jackpot popup after PopupDelay seconds. When the counter finishes,
 * EffectWinOnComplete stops the particle loops and shows the close button plus the share or OK
 * button, and half a second later it allows the space bar to collect. Collecting or closing runs
 * Hide, which stops the win music, turns the overlay off and passes Type to CGame.onEndEffect.
 * Skip opens the popup at once and cuts the count short.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.UI;
using DG.Tweening;

using LitJson;

namespace SytaTo.Slot
{
    public class CEffect : MonoBehaviour
    {
        // Effect slots and coin types DF passes (DFWHEEL is the slot DFSlot.CheckWin raises)
        public enum EffectID { BIGWIN = 2, SLOTMACHINEWIN = 3, JACKPOT_WIN = 4, JACKPOT = 5, DFWHEEL = 7, JACKPOT_EVENT = 8 }
        /// <summary>
        /// Assigned in Start. Every static wrapper below dereferences it, so calling one before
        /// this component's Start throws a NullReferenceException.
        /// </summary>
        public static CEffect instance;
        public GameObject Bigwin;
        public GameObject Megawin;
        public GameObject Greatwin;
        /// <summary>
        /// Passed to CSlot.BigwinType, CSlot.getBigWinPay and CGame.onEndEffect. Nothing in this
        /// class assigns it, so it must be set from outside before a show.
        /// </summary>
        public int Type = -1;
        public GameObject Jackpot;
        public GameObject CoinEffect;
        public GameObject PopupEffect;
        public Image BGImg;
        public Text CountText;
        public GameObject GrandJackpot;
        public GameObject MegaJackpot;
        public GameObject MajorJackpot;
        public GameObject MinorJackpot;

        /// <summary>
        /// Reset when the coin effect starts and again when a popup opens. Update hides the overlay
        /// once it exceeds fLife, which is 60 seconds by default.
        /// </summary>
        float fAge = 0.0f;          // 생존 시간
        float fLife = 60.0f;        // 수명
        float fCoinEffAge = 0.0f;   // 코인 연출 생존 시간
        /// <summary>
        /// Space-bar collect needs fAge above this value, one second, and isCollect to be true.
        /// </summary>
        float fSpcae = 1.0f;        // 스페이스바로 스킵 가능한 시간
        float fadeTime = 0;

        Text JackPotText = null;

        /// <summary>
        /// Static counter built in Start with the format #,##0 and registered to call
        /// EffectWinOnComplete on this object, so every show shares one counter and one completion
        /// receiver.
        /// </summary>
        public static BENumber WinText;			// 빅 윈 표기

        Button shareBtn;
        Button okBtn;
        Button closeBtn;

        public GameObject shareBtnObject;
        public GameObject okBtnObject;
        public GameObject closeBtnObject;
        public GameObject skipBtnObject;

        /// <summary>
        /// Last type given to ShowCoin. _CoinHide reports it to CSlot, and _skip passes it to
        /// _Show.
        /// </summary>
        int coinType = 0;
        /// <summary>
        /// -1 means an ordinary win popup. Any value of 0 or more makes the scheduled or skipped
        /// popup go through _ShowJackpotPopup instead.
        /// </summary>
        int _jackpotType = -1;

        GameObject CoinHigh;
        GameObject CoinMid;
        GameObject CoinLow;

        /// <summary>
        /// Handle of the DOTween delayed call that opens the popup. _skip kills it so the popup is
        /// not opened a second time.
        /// </summary>
        Tween EffectPopupDelay;
        /// <summary>
        /// Tier popup whose Animator _skip restarts. It is null after ShowCoin and stays null for
        /// jackpot popups and for tier 4.
        /// </summary>
        GameObject CurrentPopup;

        /// <summary>
        /// Pay fetched in _setText. It is the counter's target and is also sent by SendOG and with
        /// the Open Graph share.
        /// </summary>
        ulong ogPay;
        /// <summary>
        /// False from ShowCoin until 0.5 s after the count completes, so a space press during the
        /// count cannot collect.
        /// </summary>
        bool isCollect;

        /// <summary>
        /// Seconds between the start of the coin effect and the popup, changed through
        /// setPopupDelay.
        /// </summary>
        public float PopupDelay;

        #region MonoBehaviour 상속

        // Use this for initialization
        void Start()
        {
            CEffect.instance = this;

            shareBtn = ObjectUtil.Find(this.PopupEffect, "Share", true).GetComponent<Button>();
            closeBtn = ObjectUtil.Find(this.PopupEffect, "Close", true).GetComponent<Button>();
            okBtn = ObjectUtil.Find(this.PopupEffect, "OK", true).GetComponent<Button>();

            // Coin tiers are looked up once here because _ShowCoin, _CoinHide and setCoinLoopin
            // toggle them on every show.
            this.CoinHigh = ObjectUtil.Find(this.CoinEffect, "CoinHigh", true);
            this.CoinMid = ObjectUtil.Find(this.CoinEffect, "CoinMid", true);
            this.CoinLow = ObjectUtil.Find(this.CoinEffect, "CoinLow", true);

            this.PopupEffect.SetActive(false);
            shareBtnObject.SetActive(false);
            okBtnObject.SetActive(false);
            closeBtnObject.SetActive(false);

            // WinText exists only after this line, so ShowCoin or setText must not run before
            // Start.
            CEffect.WinText = new BENumber(BENumber.IncType.VALUE, "#,##0", 0, 10000000000000, 0);
            CEffect.WinText.AddUIText(this.CountText);
            CEffect.WinText.SetReceiver(this.gameObject, "EffectWinOnComplete");

            GrandJackpot.SetActive(false);
            MegaJackpot.SetActive(false);
            MajorJackpot.SetActive(false);
            MinorJackpot.SetActive(false);

            // Start runs once, so this hides the overlay only at load. Update stays idle until
            // _ShowCoin activates the object.
            this.gameObject.SetActive(false);
        }

        // Update is called once per frame
        void Update()
        {
            // Both timers advance only while the object is active, so the 60 s limit counts from
            // the latest ShowCoin or popup opening.
            this.fAge += Time.deltaTime;
            this.fCoinEffAge += Time.deltaTime;

            if (this.fAge > this.fLife)
            {
                this.Hide();
            }

            // isCollect also has to be true, and it only becomes true half a second after the
            // count completes.
            if (Input.GetKeyUp(KeyCode.Space))
            {
                // 생존 시간이 스페이스바로 스킵 가능한 시간을 넘은 경우에만 넘어감
                if (this.fAge > this.fSpcae && this.isCollect)
                {
                    this.OnCollect();
                }
            }
        }
        #endregion
        #region 일반 메소드
        /// <summary>
        /// Stops every win track, including the EffectBGM that _ShowCoin starts, and hides all tier
        /// and jackpot objects before telling CGame the effect ended. CoinEffect and PopupEffect
        /// keep their state here; _ShowCoin resets them on the next show.
        /// </summary>
        public void Hide()
        {
            SoundPlayer.Instance.SoundStopByName("Win_BGM");
            SoundPlayer.Instance.SoundStopByName("Big Win BGM");
            SoundPlayer.Instance.SoundStopByName("Mega Win BGM");
            SoundPlayer.Instance.SoundStopByName("Great Win BGM");
            SoundPlayer.Instance.SoundStopByName("Jackpot BGM");
            SoundPlayer.Instance.SoundStopByName("EffectBGM");
            SoundPlayer.Instance.SoundPlayByName("CommonButtonClick");

            this.Bigwin.SetActive(false);
            this.Megawin.SetActive(false);
            this.Greatwin.SetActive(false);
            this.GrandJackpot.SetActive(false);
            this.MegaJackpot.SetActive(false);
            this.MajorJackpot.SetActive(false);
            this.MinorJackpot.SetActive(false);
            this.Jackpot.SetActive(false);

            CEffect.WinText.HideText();

            this.gameObject.SetActive(false);

            // Runs last, so CGame is notified only after the overlay is already inactive.
            CGame.Instance.onEndEffect(Type);
        }

        public void OnClose()
        {
            this.Hide();
        }

        /// <summary>
        /// The space-bar path in Update ends here. It reports the current tier's win through
        /// SendOG, then closes the overlay the same way OnClose does.
        /// </summary>
        public void OnCollect()
        {
            int bigwintype = CSlot.Instance.BigwinType(Type);
            this.SendOG(bigwintype);
            this.Hide();
        }

        public void SendOG(int type)
        {
            int game_kind = CGameManager.Instance.GameKind;
            string guid = Guid.NewGuid().ToString();
            string pay = ogPay.ToString();
            CWebProtocol.FiveClicker("bigwin", guid, pay).Call(okWebFeedCallback, errWebCallBack);
        }

        private void okWebFeedCallback(JsonData data)
        {
            string proto = JsonWrapper.GetString(data, "proto");
            string is_valid = JsonWrapper.GetString(data, "is_valid");

            // Returns only when both checks fail. A reply with is_valid "ok" continues whatever
            // its proto is, and one with proto "daily_bonus" continues whatever is_valid is.
            if (proto != "daily_bonus" && is_valid != "ok")
                return;

            string reward_key = JsonWrapper.GetString(data, "reward_key");
            long reward_pay = JsonWrapper.GetLong(data, "reward_pay");
            int person = JsonWrapper.GetInt(data, "person");

            // Derived from Type when the reply arrives, not when the request was sent. Tier 4 is
            // shared as "Jackpot" and every other tier as "Big Win".
            int bigwin_type = CSlot.Instance.BigwinType(Type);
            int game_kind = CGameManager.Instance.GameKind;

            if (bigwin_type == 4)
            {
                ShareOG.SendOpenGraph("Jackpot", game_kind, this.ogPay, bigwin_type, person, reward_pay, reward_key);
            }
            else
            {
                ShareOG.SendOpenGraph("Big Win", game_kind, this.ogPay, bigwin_type, person, reward_pay, reward_key);
            }
        }

        private void errWebCallBack(string obj)
        {
            // Passes the error text to CProtocolManager; nothing is retried here.
            CProtocolManager.Instance.CheckProtocolStatus(obj);
            return;
        }
        #endregion
        #region 파일 내부 메소드
        /// <summary>
        /// Unlike Hide, it leaves EffectBGM playing and also stops BigWinCount, so the coin music
        /// continues under the popup.
        /// </summary>
        void StopBGM()
        {
            SoundPlayer.Instance.SoundStopByName("Win_BGM");
            SoundPlayer.Instance.SoundStopByName("Big Win BGM");
            SoundPlayer.Instance.SoundStopByName("Mega Win BGM");
            SoundPlayer.Instance.SoundStopByName("Great Win BGM");
            SoundPlayer.Instance.SoundStopByName("Jackpot BGM");
            SoundPlayer.Instance.SoundStopByName("BigWinCount");
        }

        /// <summary>
        /// Opens a jackpot popup: 1 shows Minor, 2 Major, 3 Mega and 4 Grand, and any other value
        /// shows the generic Jackpot object. CurrentPopup is not set here.
        /// </summary>
        void _ShowJackpotPopup(int type)
        {
            StopBGM();

            // Restarting fAge makes the 60 s auto-hide and the 1 s space guard count from the
            // moment the popup opens.
            this.fAge = 0.0f;

            // Fades the background up from the clear colour that _ShowCoin set.
            StartCoroutine("PlayFadeOut");
            
            this.skipBtnObject.SetActive(true);
            this.PopupEffect.SetActive(true);

            if (type == 1)
            {
                this.MinorJackpot.SetActive(true);
            }
            else if (type == 2)
            {
                this.MajorJackpot.SetActive(true);
            }
            else if (type == 3)
            {
                this.MegaJackpot.SetActive(true);
            }
            else if (type == 4)
            {
                this.GrandJackpot.SetActive(true);
            }
            else
            {
                this.Jackpot.SetActive(true);
            }
        }

        /// <summary>
        /// Chooses the popup from CSlot.BigwinType(-1), not from its argument: 1 shows Bigwin, 2
        /// Megawin, 3 Greatwin and 4 Jackpot. Any other value opens PopupEffect with no tier
        /// object.
        /// </summary>
        public virtual void _Show(int type)
        {
            StopBGM();
            StartCoroutine("PlayFadeOut");
            
            this.skipBtnObject.SetActive(true);

            // Re-centres the overlay each time a tier popup opens.
            this.gameObject.transform.localPosition = Vector3.zero;
            this.PopupEffect.SetActive(true);

            this.fAge = 0.0f;

            int bigWinType = CSlot.Instance.BigwinType(-1);
            if (bigWinType == 1)
            {
                this.Bigwin.SetActive(true);
                this.Megawin.SetActive(false);
                this.Greatwin.SetActive(false);
                this.Jackpot.SetActive(false);
                
                CurrentPopup = Bigwin;
            }
            else if (bigWinType == 2)
            {
                this.Bigwin.SetActive(false);
                this.Megawin.SetActive(true);
                this.Greatwin.SetActive(false);
                this.Jackpot.SetActive(false);
                
                CurrentPopup = Megawin;
            }
            else if (bigWinType == 3)
            {
                this.Bigwin.SetActive(false);
                this.Megawin.SetActive(false);
                this.Greatwin.SetActive(true);
                this.Jackpot.SetActive(false);
                CurrentPopup = Greatwin;
            }
            else if (bigWinType == 4)
            {
                // Tier 4 leaves CurrentPopup null, so _skip has no Animator to restart for it.
                this.Bigwin.SetActive(false);
                this.Megawin.SetActive(false);
                this.Greatwin.SetActive(false);
                this.Jackpot.SetActive(true);
            }
        }

        /// <summary>
        /// Stores the pay for Type in ogPay, then passes it and time to WinText.ChangeTo. The
        /// counter's completion then calls EffectWinOnComplete.
        /// </summary>
        public void _setText(float time)
        {
            this.ogPay = CSlot.Instance.getBigWinPay(this.Type);
            CEffect.WinText.ChangeTo(this.ogPay, time);
        }

        #endregion
        #region 외부 메소드 ===
        /// <summary>
        /// Static wrappers forward to instance and depend on Start having run.
        /// </summary>
        public static void setText(float time)
        {
            CEffect.instance._setText(time);
        }

        public static void Skip()
        {
            CEffect.instance._skip();
        }

        public enum WinType { NONE = 0, BIG = 1, SGREAT = 2, HUGE = 3 } // the tiers _Show reads from BigwinType (LF)
        public static void Show(int type)
        {
            CEffect.instance._Show(type);
        }

        /// <summary>
        /// Pass jackpotType -1 for an ordinary tier popup, or 0 and above for a jackpot popup.
        /// </summary>
        public static void ShowCoin(int type, float time = 0.0f, int jackpotType = -1)
        {
            CEffect.instance._ShowCoin(type, time, jackpotType);
        }

        public static void HideCoin(bool isbigwin = true)
        {
            CEffect.instance._CoinHide(isbigwin);
        }

        /// <summary>
        /// Cleared on each ShowCoin. CEffectCallbacks sets them so each popup sound plays once per
        /// show.
        /// </summary>
        public bool isBigWinLoopSound = false;
        public bool isMegaWinLoopSound = false;
        public bool isGreatWinLoopSound = false;

        private void _ShowCoin(int type, float time = 0.0f, int jackpotType = -1)
        {
            isBigWinLoopSound = false;
            isMegaWinLoopSound = false;
            isGreatWinLoopSound = false;

            isCollect = false;

            // Everything is switched off first, including PopupEffect, which Hide leaves on, so
            // nothing from a previous show lingers.
            CoinHigh.SetActive(false);
            CoinMid.SetActive(false);
            CoinLow.SetActive(false);
            Bigwin.SetActive(false);
            Megawin.SetActive(false);
            Greatwin.SetActive(false);
            GrandJackpot.SetActive(false);
            MegaJackpot.SetActive(false);
            MajorJackpot.SetActive(false);
            MinorJackpot.SetActive(false);
            PopupEffect.SetActive(false);
            shareBtnObject.SetActive(false);
            okBtnObject.SetActive(false);
            closeBtnObject.SetActive(false);
            Jackpot.SetActive(false);

            // Particles loop until the count completes and EffectWinOnComplete turns looping off.
            setCoinLoopin(true);

            coinType = type;
            _jackpotType = jackpotType;

            skipBtnObject.SetActive(false);

            // The background starts transparent and only darkens when PlayFadeOut runs as the
            // popup opens.
            BGImg.color = Color.clear;
            fadeTime = 0;
            
            SoundPlayer.Instance.SoundPlayByName("EffectBGM", 0.0f, true);

            CurrentPopup = null;

            // Coin tier: 1 is low, 2 or 3 is mid, and any other value, such as 0 or 4, is high.
            if (type == 1)
            {
                CoinLow.SetActive(true);
            }
            else if (type == 2 || type == 3)
            {
                CoinMid.SetActive(true);
            }
            else
            {
                CoinHigh.SetActive(true);
            }

            _setText(time);

            // The delayed call is kept so that _skip can kill it and open the same popup
            // immediately.
            if (jackpotType > -1)
            {
                EffectPopupDelay = DOVirtual.DelayedCall(PopupDelay, () =>
                {
                    _ShowJackpotPopup(jackpotType);
                });
            }
            else
            {
                EffectPopupDelay = DOVirtual.DelayedCall(PopupDelay, () =>
                {
                    _Show(type);
                });
            }

            this.CoinEffect.SetActive(true);

            // Activation comes after all setup, so Update starts with the timers reset just below.
            this.gameObject.SetActive(true);

            this.fCoinEffAge = 0.0f;
            this.fAge = 0.0f;
        }

        public static void setPopupDelay(float value)
        {
            // Affects only later ShowCoin calls; a popup already scheduled keeps its old delay.
            instance._setPopupDelay(value);
        }

        public void _setPopupDelay(float value)
        {
            this.PopupDelay = value;
        }

        /// <summary>
        /// Hides every coin tier and reports to CSlot the coinType stored by the last ShowCoin.
        /// </summary>
        public void _CoinHide(bool isbigwin = true)
        {
            CoinHigh.SetActive(false);
            CoinMid.SetActive(false);
            CoinLow.SetActive(false);

            this.CoinEffect.SetActive(false);

            CSlot.Instance.onEndCoinEffect(coinType);
        }

        #endregion
        #region 스킵 처리
        // 코인 연출 스킵 설정
        public void onSkip()
        {
            // Forwards the skip to CSlot.SkipResult and plays a click.
            CSlot.Instance.SkipResult();

            SoundPlayer.Instance.SoundPlayByName("Click");
        }

        public void _skip()
        {
            // Does nothing while the overlay is inactive. If the popup has not opened yet, the
            // pending timer is killed and the popup opens now, so it cannot appear twice.
            if (this.gameObject.activeSelf)
            {
                // 팝업이 켜지지 않았다면
                if (PopupEffect.activeSelf == false)
                {
                    EffectPopupDelay.Kill();

                    if (_jackpotType > -1)
                    {
                        _ShowJackpotPopup(_jackpotType);
                    }
                    else
                    {
                        _Show(coinType);
                    }
                }

                CEffect.WinText.SkipCount();

                if (CurrentPopup != null)
                {
                    Animator anim = CurrentPopup.GetComponent<Animator>();
                    // Plays the Loop state from normalized time 0 on layer 0 of the tier popup's
                    // Animator.
                    anim.Play("Loop", 0, 0.0f);
                }
            }
        }

        #endregion

        #region 루프 설정
        private void setCoinLoopin(bool isLoop)
        {
            // ParticleSystem.main is a struct, but its property setters write through to the
            // particle system, so assigning to these locals is enough. Low has one system, mid two
            // and high three.
            var main_low = ObjectUtil.Find(CoinLow, "CoinGold", true).GetComponent<ParticleSystem>().main;
            main_low.loop = isLoop;

            var main_mid_1 = ObjectUtil.Find(CoinMid, "CoinGold", true).GetComponent<ParticleSystem>().main;
            main_mid_1.loop = isLoop;
            var main_mid_2 = ObjectUtil.Find(CoinMid, "CoinDia01", true).GetComponent<ParticleSystem>().main;
            main_mid_2.loop = isLoop;

            var main_high_1 = ObjectUtil.Find(CoinHigh, "CoinGold", true).GetComponent<ParticleSystem>().main;
            main_high_1.loop = isLoop;
            var main_high_2 = ObjectUtil.Find(CoinHigh, "CoinDia01", true).GetComponent<ParticleSystem>().main;
            main_high_2.loop = isLoop;
            var main_high_3 = ObjectUtil.Find(CoinHigh, "CoinDia02", true).GetComponent<ParticleSystem>().main;
            main_high_3.loop = isLoop;
        }
        #endregion

        #region 코인 애니메이션 완료 시 호출되는 이벤트
        /// <summary>
        /// 코인 숫자가 카운트업 완료 시 호출됨
        /// </summary>
        public void EffectWinOnComplete()
        {
            // With looping off, coins already emitted finish their cycle instead of being cut off.
            setCoinLoopin(false);
            
            closeBtnObject.SetActive(true);
            skipBtnObject.SetActive(false);

            // 게스트일 경우 숫자가 카운트업 완료되면 OK버튼 표시
            if (GameUser.Instance.IsGuest())
            {
                okBtnObject.SetActive(true);
            }
            else
            {
                shareBtnObject.SetActive(true);
            }
            
            // The half-second wait means a space press made just as the count ends does not also
            // collect.
            DOVirtual.DelayedCall(0.5f, setCollect);
        }

        private void setCollect()
        {
            isCollect = true;
        }
        #endregion

        #region 프로모기판표시 이후 배경 페이드아웃 애니메이션
        /// <summary>
        /// 프로모기판표시 이후 배경 페이드아웃 애니메이션
        /// </summary>
        IEnumerator PlayFadeOut()
        {
            // fadeTime grows by Time.deltaTime each frame, so alpha goes 0 to 1 over one second,
            // and the loop stops once alpha reaches 0.7. At 60 fps each frame adds about 0.0167,
            // so it ends after about 42 frames.
            Color color = BGImg.color;

			fadeTime = 0;
            color.a = Mathf.Lerp(0, 1, fadeTime);

            while(color.a < 0.7f)
            {
                fadeTime += Time.deltaTime / 1f;
                color.a = Mathf.Lerp(0, 1, fadeTime);
                BGImg.color = color;
                yield return null;
            }
        }
        #endregion
        
        public void BigWinSound()
        {
            
        }

        public void BigWinLoopSound()
        {
            
        }
    }
}
