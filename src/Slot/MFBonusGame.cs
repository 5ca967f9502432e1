/*
 * Runs a three-offer bonus round that hides the main game while it plays and, for type 7, flashes
 * a grid of value tiles and waits for the player to start. Each start sends a "next" request, and
 * the reply's extras are mapped onto tiles, revealed one by one, then summed and multiplied into
 * the bet multiplier and win shown on the save panel. After each reveal the player may take the
 * win or try again until the offers run out, when the result panel shows and the round hides
 * itself. A static instance set in Start lets Show and ClickSpinBtn reach the component, and
 * BonusState decides which inputs act.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

namespace SytaTo.Slot
{
    public class MFBonusGame : MonoBehaviour
    {
        /// <summary>
        /// Stages of the round, stored as an int in BonusState; None is -1, so the numbered stages
        /// run from Ready at 0 to Result at 5.
        /// </summary>
        private enum BonusType
        {
            None = -1,
            Ready,
            Start,
            StartEnd,
            SaveOrResult,
            Select,
            Result,
        }

        /// <summary>
        /// Set in Start, so Show and ClickSpinBtn work only after this component's Start has run.
        /// </summary>
        private static MFBonusGame instance;
        /// <summary>
        /// The type given to init; Hide restores the free-game music and the main game only when it
        /// is 7.
        /// </summary>
        private int Type = -1;
        private int BonusState = -1;

        /// <summary>
        /// Ten value tiles in row order (L, C, R per row, with C1000 last); each tile's name is its
        /// column letter plus its value, which FindMoneyUnit matches against.
        /// </summary>
        private List<GameObject> list;
        /// <summary>
        /// Column groups of list used by the sweep animation: L and R hold three tiles, C holds
        /// four.
        /// </summary>
        private List<GameObject> Llist, Clist, Rlist;
        /// <summary>
        /// The two x2 tiles, which are tinted directly instead of through Money and Label children.
        /// </summary>
        private List<GameObject> X2list;

        public GameObject ObjStart, ObjSave, ObjSelect, ObjResult;
        public Animator aniSelect;

        protected Button BtnStart, BtnAgain, BtnTake;

        protected Text OfferText, OfferValue, WinValue, TotalWinValue, BetValue;

        /// <summary>
        /// Tiles already picked for the current reply, so two values never land on the same tile.
        /// </summary>
        private List<GameObject> ResultList;

        private GameObject R2, L2;

        // Use this for initialization
        private void Start()
        {
            BonusState = -1;
            instance = this;
            list = new List<GameObject>();
            Llist = new List<GameObject>();
            Clist = new List<GameObject>();
            Rlist = new List<GameObject>();

            X2list = new List<GameObject>();

            ResultList = new List<GameObject>();

            R2 = ObjectUtil.Find(gameObject, "R2");
            L2 = ObjectUtil.Find(gameObject, "L2");

            list.Add(ObjectUtil.Find(gameObject, "L20")); // 0
            list.Add(ObjectUtil.Find(gameObject, "C50")); // 1
            list.Add(ObjectUtil.Find(gameObject, "R100")); // 2
            list.Add(ObjectUtil.Find(gameObject, "L50")); // 3
            list.Add(ObjectUtil.Find(gameObject, "C10")); // 4
            list.Add(ObjectUtil.Find(gameObject, "R5")); // 5
            list.Add(ObjectUtil.Find(gameObject, "L5")); // 6
            list.Add(ObjectUtil.Find(gameObject, "C20")); // 7
            list.Add(ObjectUtil.Find(gameObject, "R10")); // 8
            list.Add(ObjectUtil.Find(gameObject, "C1000")); // 9

            X2list.Add(R2);
            X2list.Add(L2);
            // Hidden right after setup; init activates it again.
            gameObject.SetActive(false);

            // Column lists reuse list indices: L gets 0, 3, 6, C gets 1, 4, 7, 9 and R gets 2, 5,
            // 8.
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

            // BtnStart's listener is attached in init rather than here, so OnStart can remove it
            // once pressed.
            BtnStart = ObjectUtil.Find(ObjStart, "BT_Start").GetComponent<Button>();

            BtnAgain = ObjectUtil.Find(ObjSave, "BT_Again").GetComponent<Button>();
            BtnAgain.onClick.AddListener(OnAgain);

            BtnTake = ObjectUtil.Find(ObjSave, "BT_Take").GetComponent<Button>();
            BtnTake.onClick.AddListener(OnTake);

            OfferText = ObjectUtil.Find(ObjSave, "OfferText").GetComponent<Text>();
            WinValue = ObjectUtil.Find(ObjSave, "WinValue").GetComponent<Text>();
            OfferValue = ObjectUtil.Find(ObjSave, "OfferValue").GetComponent<Text>();
            BetValue = ObjectUtil.Find(ObjSave, "BetValue").GetComponent<Text>();
            TotalWinValue = ObjectUtil.Find(ObjResult, "TotalWinValue").GetComponent<Text>();



            aniSelect = ObjSelect.GetComponent<Animator>();
        }

        private void Update()
        {
            // Releasing Space acts like the start button, but only while the start popup is
            // waiting.
            if (Input.GetKeyUp(KeyCode.Space))
            {
                ClickSpinBtn();
            }
        }


        /// <summary>
        /// Enters the round: marks it Ready, wires the start button, and hides the main game, the
        /// bottom UI and every sub-panel. Only type 7 runs the intro, with tiles dimmed at once,
        /// the sweep at 0.2s and the start popup at 3.5s, which moves the state to Start. Other
        /// types stop the free-game music and play the total-win popup sound, leaving the panel
        /// visible with no sub-panel.
        /// </summary>
        public void init(int type)
        {
            BonusState = (int)BonusType.Ready;
            BtnStart.onClick.AddListener(OnStart);
            SoundPlayer.Instance.SoundPlayByName("BonusIntroBGM", 0, true);

            Type = type;
            CGame.Instance.gameObject.SetActive(false);

            gameObject.SetActive(true);
            ObjStart.gameObject.SetActive(false);
            ObjSave.gameObject.SetActive(false);
            ObjSelect.gameObject.SetActive(false);
            ObjResult.gameObject.SetActive(false);

            CBottomUI.Instance.AnimationHide();
            if (Type == 7)
            {
                initMoney();
                DOVirtual.DelayedCall(0.2f, Animation2);
                DOVirtual.DelayedCall(3.5f, ShowStartPop);

                SoundPlayer.Instance.SoundPlayByName("FreeGame_Popup", 0, false);

            }
            else
            {
                SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");
                SoundPlayer.Instance.SoundPlayByName("TotalWin_Popup", 0, false);
            }

        }

        /// <summary>
        /// Type 7 first plays the scatter alert and paylines and waits 3s; type 9 enters at once as
        /// type 7; any other type enters directly.
        /// </summary>
        public void _show(int type)
        {
            if (type == 7)
            {
                CSlot.Instance.ScatterAlertSound();
                CSlot.Instance.ShowScatterPayLine();
                DOVirtual.DelayedCall(3f, () =>
                {
                    init(type);
                });
            }
            else if (type == 9)
            {
                init(7);
            }
            else
            {
                init(type);
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            if (Type == 7)
            {
                SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 1, true);
                CGame.Instance.gameObject.SetActive(true);
            }
            // Called for every type, not only 7.
            CGame.Instance.OnEffectHide(7);
        }

        public static void Show(int type)
        {
            instance._show(type);
        }

        /// <summary>
        /// Ignored in every state but Start, so Space cannot send a request during a reveal.
        /// </summary>
        public static void ClickSpinBtn()
        {
            if (instance.BonusState == (int)BonusType.Start)
            {
                instance.OnStart();
            }
        }


        protected void ShowStartPop()
        {
            SoundPlayer.Instance.SoundPlayByName("BonusStartPop", 0, false);
            BonusState = (int)BonusType.Start;
            ObjStart.SetActive(true);
        }


        /// <summary>
        /// Sets all ten tiles and both x2 tiles to gray (114, 114, 114) with no stagger, which is
        /// the dimmed starting look.
        /// </summary>
        protected void initMoney()
        {
            Animation1_1(LineColor.ToColor(LineColor.getColor(114, 114, 114, 255)), 0);
            Animation1_2();
        }


        /// <summary>
        /// Requests the next offer and passes the reply to ApplyResult. Moving to StartEnd and
        /// dropping the listener stop a second press or Space from sending another request while
        /// this one is pending. OnAgain reuses this method through a delayed call.
        /// </summary>
        protected void OnStart()
        {
            BonusState = (int)BonusType.StartEnd;
            BtnStart.onClick.RemoveListener(OnStart);
            SoundPlayer.Instance.SoundStopByName("BonusIntroBGM");
            ObjStart.SetActive(false);
            SpinData Current = CGameManager.Instance.CurrentSpinData;

            // freeindx 0 means no offer has been played yet.
            if (Current.freeindx == 0)
            {
                SoundPlayer.Instance.SoundPlayByName("FirstOffer", 0, false);
            }

            Hashtable PkOpt = new Hashtable();
            PkOpt.Add("proto", "next");
            PkOpt.Add("kind", CGameManager.Instance.GameKind.ToString());
            PkOpt.Add("userid", GameUser.Instance.Id);
            PkOpt.Add("chan", CGameManager.Instance.BetchansIndex);
            PkOpt.Add("lob", CSlot.Instance.Bet + 1);
            PkOpt.Add("bet", CSlot.Instance.RealBet.ToString());
            PkOpt.Add("line", CSlot.Instance.Line.ToString());
            PkOpt.Add("autospin", 0);

            // Asks for offer freeindx + 1, e.g. 1 on the first start.
            PkOpt.Add("next", Current.freeindx + 1);

            // The debug field is sent only when a debug string is set.
            if (CGameManager.Instance.SlotDebugStr != string.Empty)
            {
                PkOpt.Add("debug", CGameManager.Instance.SlotDebugStr);
            }

            CSlotProtocol.Next(PkOpt).Call(ApplyResult);

        }



        /// <summary>
        /// Stores the reply, takes the next queued spin from CGameManager and builds the reveal.
        /// Every extras entry but the last is a picked value, and the last is the win. Values of 2
        /// double the multiplier and others add to the total, so extras {20, 2, 50, 1500} gives
        /// total 70 and xval 2, showing "TOTAL BET X 140" with a win of 1,500.
        /// </summary>
        public void ApplyResult(JsonData data)
        {
            SpinData Current = new SpinData(data);
            Current = JsonMapper.ToObject<SpinData>(data.ToJson());
            Current.GetLevelInfo(data);
            Current.GetMysteryInfo(data);
            Current.GetEventStatusInfo(data);

            CGameManager.Instance.addSpinData(Current);
            SpinData Next = CGameManager.Instance.nextSpinData();


            // Cleared for each reply so tiles from the previous offer can be picked again.
            ResultList.Clear();
            Sequence playing = DOTween.Sequence();

            int total = 0;
            int xval = 1;
            for (int i = 0; i < Next.extras.Length - 1; i++)
            {
                var obj = FindMoneyObject((int)Next.extras[i]);
                if (Next.extras[i] != 2)
                {
                    total += (int)Next.extras[i];
                }
                else
                {
                    xval *= 2;
                }

                ResultList.Add(obj);

                // An x2 tile is a single image; other tiles light their Money and Label images
                // together.
                if (Next.extras[i] == 2)
                {
                    playing.Append(obj.GetComponent<Image>().DOColor(Color.white, 0.5f).OnStart(
                        () =>
                        {
                            ResultSound(2);
                        }
                    ));
                }
                else
                {
                    // Copied into a local so each OnStart callback plays the sound for its own
                    // value.
                    var val = (int)Next.extras[i];
                    playing.Append(ObjectUtil.Find(obj, "Money").GetComponent<Image>().DOColor(Color.white, 0.5f).OnStart(
                        () =>
                        {
                            ResultSound(val);
                        }
                    ));
                    playing.Join(ObjectUtil.Find(obj, "Label").GetComponent<Image>().DOColor(Color.white, 0.5f));
                }
            }
            // Each tile reveal lasts 0.5s, in order, after a 1s lead-in, and the save or result
            // panel appears 2s after the last one; with two picks that is 1 + 0.5 + 0.5 + 2 = 4s.
            playing.PrependInterval(1.0f).OnComplete(
                () =>
                {
                    DOVirtual.DelayedCall(2f, () => { SaveOrResult(false); });
                }
            ).OnStart(null);


            // Group separators and no decimals.
            string s_ = "#,##0";
            WinValue.text = "$ " + Next.extras[Next.extras.Length - 1].ToString(s_);

            TotalWinValue.text = "$ " + Next.extras[Next.extras.Length - 1].ToString(s_);

            // Remaining offers of 3, 2 and 1 map to the first, second and third offer titles; any
            // other count leaves the title unchanged.
            OfferValue.text = (Next.freespin - Next.freeindx).ToString();
            if (Next.freespin - Next.freeindx == 3)
            {
                OfferText.text = "FIRST OFFER";
            }
            else if (Next.freespin - Next.freeindx == 2)
            {
                OfferText.text = "SECOND OFFER";
            }
            else if (Next.freespin - Next.freeindx == 1)
            {
                OfferText.text = "THIRD OFFER";
            }

            BetValue.text = "TOTAL BET X " + total * xval;
        }

        /// <summary>
        /// The sound name is "BonusWin" plus the value, e.g. "BonusWin50", or "BonusWin2" for an x2
        /// tile.
        /// </summary>
        private void ResultSound(int val)
        {
            SoundPlayer.Instance.SoundPlayByName("BonusWin" + val.ToString(), 0, false);
        }

        /// <summary>
        /// Ends the round when the player takes the win or freeindx has reached freespin; otherwise
        /// shows the save panel and offers the choice 3s later.
        /// </summary>
        public void SaveOrResult(bool isTake = false)
        {
            SpinData Current = CGameManager.Instance.CurrentSpinData;
            if (isTake || Current.freeindx == Current.freespin)
            {
                SoundPlayer.Instance.SoundPlayByName("TotalPopup", 0, false);
                BonusState = (int)BonusType.Result;

                // Overwrites the offer counters on the shared current spin record, so later reads
                // of CurrentSpinData see both at 4 with freegame 0.
                Current.freeindx = 4;
                Current.freespin = 4;
                Current.freegame = 0;

                ObjSave.SetActive(false);
                ObjResult.SetActive(true);
                DOVirtual.DelayedCall(3.0f, () =>
                {
                    Hide();
                });
            }
            else
            {
                SoundPlayer.Instance.SoundPlayByName("BonusIntroBGM", 0, true);
                BonusState = (int)BonusType.SaveOrResult;
                ObjSave.SetActive(true);
                // OnSelect checks the state, so if Again or Take was pressed within these 3s the
                // choice popup stays closed.
                DOVirtual.DelayedCall(3.0f, () =>
                {
                    OnSelect();
                });

            }
        }


        public void OnSelect()
        {
            if (BonusState != (int)BonusType.SaveOrResult)
            {
                return;
            }
            SoundPlayer.Instance.SoundPlayByName("ChooseButton", 0, false);
            ObjSelect.SetActive(true);
            aniSelect.enabled = true;
        }

        public void OffSelect()
        {
            ObjSelect.SetActive(false);
            aniSelect.enabled = false;
        }

        /// <summary>
        /// Plays the sound for the upcoming offer based on freeindx (1 for second, 2 for third, 3
        /// for final), returns to Ready and closes the choice and save panels. At 0.5s it flashes
        /// the grid and re-dims the x2 tiles, and at 2s it requests the next offer.
        /// </summary>
        public void OnAgain()
        {
            SoundPlayer.Instance.SoundStopByName("BonusIntroBGM");
            SpinData Current = CGameManager.Instance.CurrentSpinData;

            if (Current.freeindx == 1)
            {
                SoundPlayer.Instance.SoundPlayByName("SecondOffer", 0, false);
            }
            else if (Current.freeindx == 2)
            {
                SoundPlayer.Instance.SoundPlayByName("ThirdOffer", 0, false);
            }
            else if (Current.freeindx == 3)
            {
                SoundPlayer.Instance.SoundPlayByName("FinalOffer", 0, false);
            }


            // 0 is Ready, which ClickSpinBtn ignores.
            BonusState = 0;
            OffSelect();
            ObjSave.SetActive(false);
            DOVirtual.DelayedCall(0.5f, Animation1);
            DOVirtual.DelayedCall(0.5f, Animation1_2);
            DOVirtual.DelayedCall(2f, OnStart);
        }

        /// <summary>
        /// Takes the current win by closing the choice and going straight to the result panel.
        /// </summary>
        public void OnTake()
        {
            SoundPlayer.Instance.SoundStopByName("BonusIntroBGM");
            OffSelect();
            SaveOrResult(true);
        }

        /// <summary>
        /// Picks a tile for one value, starting from a random column and wrapping through the
        /// others; a start of 2 tries R, then L (3 % 3), then C (4 % 3). Returns null if no column
        /// has an unused tile with that value.
        /// </summary>
        public GameObject FindMoneyObject(int val)
        {
            GameObject obj = null;
            int posStart = Random.Range(0, 3);

            string r = GetPosStr(posStart);
            obj = FindMoneyUnit(r, val);
            if (obj == null)
            {
                posStart++;
                r = GetPosStr(posStart % 3);
                obj = FindMoneyUnit(r, val);
            }
            if (obj == null)
            {
                posStart++;
                r = GetPosStr(posStart % 3);
                obj = FindMoneyUnit(r, val);
            }
            return obj;
        }

        /// <summary>
        /// Maps 0, 1 and 2 to the column letters L, C and R; any other number gives an empty
        /// string.
        /// </summary>
        private string GetPosStr(int r)
        {
            string col = string.Empty;
            if (r == 0) { col = "L"; }
            else if (r == 1) { col = "C"; }
            else if (r == 2) { col = "R"; }
            return col;
        }

        /// <summary>
        /// For value 2, chooses R2 or L2 at random and switches to the other one if the first is
        /// already in ResultList. For any other value, returns the tile named pos plus val (for
        /// example "C" with 50 gives "C50"), or null if that tile is used or no tile has that name.
        /// </summary>
        private GameObject FindMoneyUnit(string pos, int val)
        {
            if (val == 2)
            {
                int r = Random.Range(0, 2);
                if (r == 0)
                {
                    if (ResultList.Contains(R2))
                    {
                        return L2;
                    }
                    else
                    {
                        return R2;
                    }
                }
                else
                {
                    if (ResultList.Contains(L2))
                    {
                        return R2;
                    }
                    else
                    {
                        return L2;
                    }
                }
            }
            else
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (pos + val == list[i].transform.name)
                    {
                        if (ResultList.Contains(list[i]))
                        {
                            // Tile names are unique, so a used match ends the search in this
                            // column.
                            return null;
                        }
                        else
                        {
                            return list[i];
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Flashes the whole grid twice: white at 0, gray at 0.4s, white at 0.8s and gray at 1.0s.
        /// The first pair is staggered by row and the second pair changes all at once.
        /// </summary>
        public void Animation1()
        {
            SoundPlayer.Instance.SoundPlayByName("BonusReset", 0, false);

            Animation1_1(Color.white, 0.05f);
            DOVirtual.DelayedCall(0.4f, () =>
            {
                Animation1_1(LineColor.ToColor(LineColor.getColor(114, 114, 114, 255)), 0.05f);
            });
            DOVirtual.DelayedCall(0.8f, () =>
            {
                Animation1_1(Color.white, 0f);
            });
            DOVirtual.DelayedCall(1.0f, () =>
            {
                Animation1_1(LineColor.ToColor(LineColor.getColor(114, 114, 114, 255)), 0f);
            });
        }

        /// <summary>
        /// Tints every tile's Money and Label images to c over 0.1s. Integer division i / 3 groups
        /// tiles into rows, so with delay 0.05 indices 0-2 start at 0, 3-5 at 0.05, 6-8 at 0.1 and
        /// index 9 at 0.15.
        /// </summary>
        public void Animation1_1(Color c, float delay)
        {
            for (int i = 0; i < list.Count; i++)
            {
                var obj = list[i];
                ObjectUtil.Find(obj, "Money").GetComponent<Image>().DOColor(c, 0.1f).SetDelay((i / 3) * delay);
                ObjectUtil.Find(obj, "Label").GetComponent<Image>().DOColor(c, 0.1f).SetDelay((i / 3) * delay);

            }
        }

        /// <summary>
        /// Both x2 tiles get i / 3 = 0, so they turn gray together with no delay.
        /// </summary>
        public void Animation1_2()
        {
            Color c = LineColor.ToColor(LineColor.getColor(114, 114, 114, 255));
            float delay = 0.05f;

            for (int i = 0; i < X2list.Count; i++)
            {
                var obj = X2list[i];
                obj.GetComponent<Image>().DOColor(c, 0.1f).SetDelay((i / 3) * delay);
            }
        }

        /// <summary>
        /// Sweeps the columns left to right four times, with L, C and R starting 0.1s apart and a
        /// 0.1s pause between passes (starts at 0, 0.1, 0.2, then 0.4, 0.5, 0.6, then 0.8, 0.9,
        /// 1.0, then 1.2, 1.3, 1.4). It then lights all three columns at 1.8s and holds them twice
        /// as long.
        /// </summary>
        public void Animation2()
        {
            int gap = 1;
            float g2 = 0.2f;

            Animation2_1(Llist, g2);
            // gap++ uses the current value before incrementing, so this call waits 0.1s and the
            // next one 0.2s.
            DOVirtual.DelayedCall(gap++ * 0.1f, () =>
            {
                Animation2_1(Clist, g2);
            });
            DOVirtual.DelayedCall(gap++ * 0.1f, () =>
            {
                Animation2_1(Rlist, g2);
            });

            gap += 1;

            DOVirtual.DelayedCall(gap++ * 0.1f, () =>
            {
                Animation2_1(Llist, g2);
            });
            DOVirtual.DelayedCall(gap++ * 0.1f, () =>
            {
                Animation2_1(Clist, g2);
            });
            DOVirtual.DelayedCall(gap++ * 0.1f, () =>
            {
                Animation2_1(Rlist, g2);
            });

            gap += 1;

            DOVirtual.DelayedCall(gap++ * 0.1f, () =>
            {
                Animation2_1(Llist, g2);
            });
            DOVirtual.DelayedCall(gap++ * 0.1f, () =>
            {
                Animation2_1(Clist, g2);
            });
            DOVirtual.DelayedCall(gap++ * 0.1f, () =>
            {
                Animation2_1(Rlist, g2);
            });

            gap += 1;

            DOVirtual.DelayedCall(gap++ * 0.1f, () =>
            {
                Animation2_1(Llist, g2);
            });
            DOVirtual.DelayedCall(gap++ * 0.1f, () =>
            {
                Animation2_1(Clist, g2);
            });
            DOVirtual.DelayedCall(gap++ * 0.1f, () =>
            {
                Animation2_1(Rlist, g2);
            });

            // The three extra steps leave a 0.4s pause before the final flash at 1.8s.
            gap += 1;
            gap += 1;
            gap += 1;

            DOVirtual.DelayedCall(gap * 0.1f, () =>
            {
                Animation2_1(Llist, g2 * 2);
            });
            DOVirtual.DelayedCall(gap * 0.1f, () =>
            {
                Animation2_1(Clist, g2 * 2);
            });
            DOVirtual.DelayedCall(gap * 0.1f, () =>
            {
                Animation2_1(Rlist, g2 * 2);
            });
        }

        /// <summary>
        /// Lights each tile of one column white in turn, 0.1s apart by index, and dims it back to
        /// gray gap seconds after its own start. For the three-tile L column with gap 0.2, the
        /// tiles light at 0, 0.1 and 0.2 and dim at 0.2, 0.3 and 0.4. The list parameter hides the
        /// field of the same name.
        /// </summary>
        public void Animation2_1(List<GameObject> list, float gap = 0.2f)
        {
            float g1 = 0.1f;
            for (int i = 0; i < list.Count; i++)
            {
                var obj = list[i];
                ObjectUtil.Find(obj, "Money").GetComponent<Image>().DOColor(Color.white, 0.1f).SetDelay(i * g1);
                ObjectUtil.Find(obj, "Label").GetComponent<Image>().DOColor(Color.white, 0.1f).SetDelay(i * g1);

                ObjectUtil.Find(obj, "Money").GetComponent<Image>().DOColor(LineColor.ToColor(LineColor.getColor(114, 114, 114, 255)), 0.1f).SetDelay(i * g1 + gap);
                ObjectUtil.Find(obj, "Label").GetComponent<Image>().DOColor(LineColor.ToColor(LineColor.getColor(114, 114, 114, 255)), 0.1f).SetDelay(i * g1 + gap);

            }
        }
    }
}
