/*
 * Runs a full-screen board of ten value panels arranged in left, centre and right columns. Show
 * goes through the static instance set in Start. It either plays the scatter alert and waits 2 s,
 * or calls init directly. For type 7, init hides the main game, shows this board, flashes the
 * panels and opens the start popup. The start button requests the next free spin from the server
 * and queues the reply. Hide restores the game and passes the stored type to CGame.OnEffectHide.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using LitJson;

namespace SytaTo.Slot
{
    /// <summary>
    /// 무조건 3분할된 숫자판이 나와야함
    /// </summary>
    public class MFFreespin : MonoBehaviour
    {
        /// <summary>
        /// Assigned only in Start, so the static Show needs Start to have run on a board instance
        /// first.
        /// </summary>
        static MFFreespin instance;
        List<GameObject> list;
        List<GameObject> Llist;
        List<GameObject> Clist;
        List<GameObject> Rlist;
        public GameObject start;
        protected Button BtnStart;
        int Type = -1;

        // Use this for initialization
        void Start()
        {
            instance = this;
            list = new List<GameObject>();
            Llist = new List<GameObject>();
            Clist = new List<GameObject>();
            Rlist = new List<GameObject>();
            // Panels are listed row by row as left, centre, right for three rows, then C1000 last;
            // Animation1_1 relies on this order.
            list.Add(ObjectUtil.Find(this.gameObject, "L20"));
            list.Add(ObjectUtil.Find(this.gameObject, "C50"));
            list.Add(ObjectUtil.Find(this.gameObject, "R100"));
            list.Add(ObjectUtil.Find(this.gameObject, "L50"));
            list.Add(ObjectUtil.Find(this.gameObject, "C10"));
            list.Add(ObjectUtil.Find(this.gameObject, "R5"));
            list.Add(ObjectUtil.Find(this.gameObject, "L5"));
            list.Add(ObjectUtil.Find(this.gameObject, "C20"));
            list.Add(ObjectUtil.Find(this.gameObject, "R10"));
            list.Add(ObjectUtil.Find(this.gameObject, "C1000"));
            // The board starts hidden until init activates it.
            gameObject.SetActive(false);
            // Columns reuse panels from list: left takes indices 0, 3, 6, centre 1, 4, 7, 9, right
            // 2, 5, 8.
            Llist.Add(list[0]);
            Llist.Add(list[3]);
            Llist.Add(list[6]);
            Clist.Add(list[1]);
            Clist.Add(list[4]);
            Clist.Add(list[7]);
            Clist.Add(list[9]);
            Rlist.Add(list[2]);
            Rlist.Add(list[5]);
            Rlist.Add(list[8]);

            BtnStart = ObjectUtil.Find(start, "BT_Start").GetComponent<Button>();
            BtnStart.onClick.AddListener(OnStart);
        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// Type 7 starts the panel flash after 0.2 s and the start popup after 2 s; any other type
        /// stops the free-game music and plays the total-win popup sound.
        /// </summary>
        public void init(int type)
        {
            Type = type;
            SingletonMonoBehaviour<CGame>.Instance.gameObject.SetActive(false);
            gameObject.SetActive(true);
            SingletonMonoBehaviour<CBottomUI>.Instance.AnimationHide();
            if (Type == 7)
            {
                DOVirtual.DelayedCall(0.2f, Animation2);
                DOVirtual.DelayedCall(2f, ShowStartPop);
                SoundPlayer.Instance.SoundPlayByName("FreeGame_Popup");
            }
            else
            {
                SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");
                SoundPlayer.Instance.SoundPlayByName("TotalWin_Popup");
            }
        }

        /// <summary>
        /// For type 7 the scatter sound and pay line play first, and init follows 2 s later.
        /// </summary>
        public void _show(int type)
        {
            if (type == 7)
            {
                SingletonMonoBehaviour<CSlot>.Instance.ScatterAlertSound();
                SingletonMonoBehaviour<CSlot>.Instance.ShowScatterPayLine();
                DOVirtual.DelayedCall(2f, () =>
                {
                    init(type);
                });
            }
            else
                init(type);

        }
        /// <summary>
        /// Reverses init and reports Type to the game; for type 7 the free-game music loops again.
        /// </summary>
        public void Hide()
        {
            SingletonMonoBehaviour<CGame>.Instance.gameObject.SetActive(true);
            gameObject.SetActive(false);

            SingletonMonoBehaviour<CGame>.Instance.OnEffectHide(Type);
            if (Type == 7)
            {
                SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 1, true);
            }
        }

        public static void Show(int type)
        {
            instance._show(type);
        }

        protected void ShowStartPop()
        {
            start.SetActive(true);
        }

        /// <summary>
        /// Requests the free spin after the current one, sending freeindx + 1 with the current bet,
        /// line and channel; the reply goes to ApplyResult.
        /// </summary>
        protected void OnStart()
        {
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            CSlotProtocol.Next(new Hashtable()
            {
                {"proto", "next"},

                {"kind", CGameManager.Instance.GameKind.ToString()},
                {"userid", GameUser.Instance.Id},
                {"chan", CGameManager.Instance.BetchansIndex},
                {"bet",SingletonMonoBehaviour<CSlot>.Instance.RealBet.ToString()},
                {"line",SingletonMonoBehaviour<CSlot>.Instance.Line.ToString()},
                {"autospin",0},
                {"next",sd.freeindx+1},
            
            }).Call(ApplyResult, null, false);
        }

        /// <summary>
        /// Parses the reply into SpinData, queues it on the game manager and advances to the next
        /// queued spin.
        /// </summary>
        public void ApplyResult(JsonData data)
        {
            SpinData sd = new SpinData(data);
            sd = JsonMapper.ToObject<SpinData>(data.ToJson());
           
            CGameManager.Instance.addSpinData(sd);


            SpinData sd2 = CGameManager.Instance.nextSpinData();

        }

        public void Animation1()
        {
            Animation1_1(Color.white, 0.05f);
            DOVirtual.DelayedCall(0.4f, ()=> {
                Animation1_1(LineColor.ToColor(LineColor.getColor(114, 114, 114)),0.05f);
            });
            DOVirtual.DelayedCall(0.8f, () => {
                Animation1_1(Color.white, 0f);
            });
            DOVirtual.DelayedCall(1.0f, () => {
                Animation1_1(LineColor.ToColor(LineColor.getColor(114, 114, 114)), 0f);
            });
        }
        /// <summary>
        /// cnt / 3 is integer division, so panels start in groups of three: indices 0-2 at once,
        /// 3-5 after delay, 6-8 after 2 * delay, C1000 after 3 * delay.
        /// </summary>
        public void Animation1_1(Color c,float delay)
        {
            int cnt = 0;
            foreach (GameObject go in list)
            {
                ObjectUtil.Find(go, "Money").GetComponent<Image>().DOColor(c, 0.1f).SetDelay(cnt/3 * delay);
                ObjectUtil.Find(go, "Label").GetComponent<Image>().DOColor(c, 0.1f ).SetDelay(cnt / 3*delay);
                cnt++;
            }
        }

        /// <summary>
        /// Flashes left, centre, right at 0, 0.1 and 0.2 s, and each round leaves a 0.1 s gap:
        /// rounds start at 0, 0.4, 0.8 and 1.2 s. At 1.8 s all three columns flash together with a
        /// 0.4 s hold.
        /// </summary>
        public void Animation2()
        {
            int time = 1;
            Animation2_1(Llist);
            DOVirtual.DelayedCall(time++ * 0.1f, ()=> { Animation2_1(Clist);});
            DOVirtual.DelayedCall(time++ * 0.1f, () => { Animation2_1(Rlist); });
            time++;
            DOVirtual.DelayedCall(time++ * 0.1f, () => { Animation2_1(Llist); });
            DOVirtual.DelayedCall(time++ * 0.1f, () => { Animation2_1(Clist); });
            DOVirtual.DelayedCall(time++ * 0.1f, () => { Animation2_1(Rlist); });
            time++;
            DOVirtual.DelayedCall(time++ * 0.1f, () => { Animation2_1(Llist); });
            DOVirtual.DelayedCall(time++ * 0.1f, () => { Animation2_1(Clist); });
            DOVirtual.DelayedCall(time++ * 0.1f, () => { Animation2_1(Rlist); });
            time++;
            DOVirtual.DelayedCall(time++ * 0.1f, () => { Animation2_1(Llist); });
            DOVirtual.DelayedCall(time++ * 0.1f, () => { Animation2_1(Clist); });
            DOVirtual.DelayedCall(time++ * 0.1f, () => { Animation2_1(Rlist); });
            time++;
            time++;
            time++;
            DOVirtual.DelayedCall(time * 0.1f , () => {
                Animation2_1(Llist, 0.4f);
            });
            DOVirtual.DelayedCall(time * 0.1f, () => {
                Animation2_1(Clist, 0.4f);
            });
            DOVirtual.DelayedCall(time * 0.1f, () => {
                Animation2_1(Rlist, 0.4f);
            });

        }
        /// <summary>
        /// Each panel in the column turns white 0.1 s after the previous one and returns to grey
        /// gap seconds later; with gap 0.2 the third panel is white from 0.2 s to 0.4 s.
        /// </summary>
        public void Animation2_1(List<GameObject> list, float gap = 0.2f)
        {
            int cnt = 0;
            float dur = 0.1f;
            foreach (GameObject go in list)
            {
                ObjectUtil.Find(go, "Money").GetComponent<Image>().DOColor(Color.white, 0.1f).SetDelay(cnt*dur);
                ObjectUtil.Find(go, "Label").GetComponent<Image>().DOColor(Color.white, 0.1f).SetDelay(cnt*dur);
                ObjectUtil.Find(go, "Money").GetComponent<Image>().DOColor(LineColor.ToColor(LineColor.getColor(114, 114, 114)), 0.1f).SetDelay(cnt * dur+gap);
                ObjectUtil.Find(go, "Label").GetComponent<Image>().DOColor(LineColor.ToColor(LineColor.getColor(114, 114, 114)), 0.1f).SetDelay(cnt*dur + gap);
                cnt++;
            }
        }
    }
}
