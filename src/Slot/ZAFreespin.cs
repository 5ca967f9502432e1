/*
 * Runs the bonus and free-spin popups for the slot, driven by a numeric type passed to the static
 * Show. Type 8 runs a pick bonus: the server's pick results are read from the spin data's extras,
 * mixed with random filler symbols into 15 shuffled slots and laid out over the reels. Gold boxes
 * are then opened one at a time by a chain of delayed DOTween callbacks, each step scheduling the
 * next, until every real pick is shown and Hide restores the free-spin state. Type 9 shows the
 * retrigger count; other types show the total-win or fail popup. Non-bonus popups close themselves
 * when the Update timer passes fLife.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

namespace SytaTo.Slot
{
    public class ZAFreespin : MonoBehaviour
    {

        /// <summary>
        /// Popup kind from the last init call; stays -1 until the first one, and Hide branches on
        /// it.
        /// </summary>
        private int Type = -1;

        public GameObject intro;
        public GameObject totalwin;
        public GameObject fail;
        public GameObject more;
        public GameObject totalwin1X;

        /// <summary>
        /// fAge counts seconds since init; when it passes fLife, Update calls Hide. init sets fLife
        /// to 60, 3, 4 or 5 depending on the popup.
        /// </summary>
        private float fAge;
        private float fLife = 5f;

        /// <summary>
        /// Assigned in Start, so the static Show can only be used after this component's Start has
        /// run.
        /// </summary>
        private static ZAFreespin instance = null;

        private ImageFont ScoreText;
        private ImageFont ScoreText1;
        private ImageFont moreCnt;
        private GameObject pickLayer;

        /// <summary>
        /// Indexed by the 1-based symbol number from the server minus one, in step with
        /// spinValueArray, mulValueArray and lineValueArray. The random filler symbols pick from
        /// the whole array.
        /// </summary>
        public GameObject[] spinSymbolsArray;
        public GameObject[] mulSymbolsArray;
        public GameObject[] lineSymbolsArray;

        /// <summary>
        /// Read with the same index as PickSymbolArray, so box i covers the pick symbol placed at
        /// grid slot i.
        /// </summary>
        public GameObject[] goldBoxArray;


        public GameObject lightingSpark;
        public GameObject MoveLayer;
        public GameObject[] moveEffect;

        /// <summary>
        /// Award per symbol number, e.g. spin symbol 3 adds 3 free spins, line symbol 2 sets a line
        /// bet of 50.
        /// </summary>
        private int[] spinValueArray;
        private int[] mulValueArray;
        private int[] lineValueArray;

        private int totalSpinValue;
        private int totalMulValue;
        private int totalLineValue;

        /// <summary>
        /// pickIndex is the order number of the next real pick to reveal. pickEndIndex is how many
        /// real picks the server sent; the sequence ends when they match.
        /// </summary>
        private int pickIndex;
        private int pickEndIndex;

        /// <summary>
        /// Values shown while the pick bonus counts up: free spins start at 3 and the multiplier
        /// starts at 1.
        /// </summary>
        private int currentFree;
        private int currentMul;
        private int currentLineBet;


        /// <summary>
        /// Caches the number fonts inside the popups and hides the whole component until Show is
        /// called.
        /// </summary>
        void Start()
        {
            instance = this;
            this.ScoreText = ObjectUtil.Find(this.totalwin, "ImageFont", true).GetComponent<ImageFont>();
            this.ScoreText1 = ObjectUtil.Find(this.totalwin1X, "ImageFont", true).GetComponent<ImageFont>();
            this.moreCnt = ObjectUtil.Find(this.more, "ImageFont", true).GetComponent<ImageFont>();
            this.gameObject.SetActive(false);
            intro.SetActive(false);
            totalwin.SetActive(false);
            more.SetActive(false);
            totalwin1X.SetActive(false);

            // 15 slots fill a 5-column by 3-row grid matching the reel window.
            PickSymbolArray = new PickSymbolValue[15];

            pickLayer = (SingletonMonoBehaviour<CSlot>.Instance as ZASlot).PickLayer;

            spinValueArray = new int[] { 1, 2, 3, 4, 5 };
            mulValueArray = new int[] { 1, 2, 3 };
            lineValueArray = new int[] { 25, 50, 75, 100, 150 };
        }

        /// <summary>
        /// Only ticks while the GameObject is active, since Unity skips Update on inactive objects.
        /// </summary>
        void Update()
        {
            this.fAge += Time.deltaTime;
            if (this.fAge > fLife)
            {
                this.Hide();
            }
        }



        /// <summary>
        /// For type 8 the scatter alert and pay line play first, and init waits 2 seconds so they
        /// can be seen.
        /// </summary>
        public static void Show(int type)
        {
            if (type == 8)
            {
                SingletonMonoBehaviour<CSlot>.Instance.ScatterAlertSound();
                SingletonMonoBehaviour<CSlot>.Instance.ShowScatterPayLine();
                DOVirtual.DelayedCall(2f, () =>
                {
                    instance.init(type);
                });
            }
            else
            {
                instance.init(type);
            }
        }


        /// <summary>
        /// Resets the auto-hide timer, then sets up the popup chosen by type.
        /// </summary>
        public void init(int type)
        {




            this.fAge = 0;
            this.Type = type;
            this.gameObject.SetActive(true);


            if (this.Type == 8)
            {

                SpinData currentGameData = CGameManager.Instance.CurrentSpinData;

                pickIndex = 0;
                pickEndIndex = 0;

                totalSpinValue = 0;
                // The multiplier total starts at 1 because picked multipliers add onto a base of
                // 1.
                totalMulValue = 1;
                totalLineValue = 0;

                currentFree = 3;
                currentMul = 1;
                currentLineBet = 0;



                // The object is deactivated at the end of this branch, so this timer does not end
                // the bonus; pickEnd calls Hide when the last box is done.
                fLife = 60f;

                (SingletonMonoBehaviour<CSlot>.Instance as ZASlot).mulValue.SetActive(true);
                SingletonMonoBehaviour<CSlot>.Instance.FreeSpinFrame.SetActive(true);
                (SingletonMonoBehaviour<CSlot>.Instance as ZASlot).mulValue.GetComponent<Text>().text = "1";

                (SingletonMonoBehaviour<CSlot>.Instance as ZASlot).stopAllSymbolAni();

                SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "0/" + 3;
                SingletonMonoBehaviour<CBottomUI>.Instance.AnimationShow();


                SoundPlayer.Instance.SoundPlayByName("PickIntor", 0, false);
                SoundPlayer.Instance.SoundPlayByName("PickBgm", 0, true);
                SoundPlayer.Instance.SoundStopByName("Main_BGM");

                // The symbols must be built before the 0.3 second delayed addPickSymbol
                // instantiates them, and before pickStart reads them.
                initPickSymbols();


                DOVirtual.DelayedCall(0.3f, () =>
                {
                    addPickSymbol();
                    
                });
                initPick();



                (SingletonMonoBehaviour<CSlot>.Instance as ZASlot).removeWildHigh1Layer();

                totalwin.SetActive(false);
                fail.SetActive(false);
                more.SetActive(false);

                // The popup object is hidden again here. The pick sequence keeps going through the
                // DOTween callbacks queued above.
                this.gameObject.SetActive(false);
            }
            else if (this.Type == 9)
            {
                SoundPlayer.Instance.SoundPlayByName("MoreGame_Popup", 0, false);
                SpinData currentGameData = CGameManager.Instance.CurrentSpinData;

                // The retrigger popup closes by itself after 3 seconds, showing the server's
                // rependingcnt.
                this.fLife = 3;

                intro.SetActive(false);
                totalwin.SetActive(false);
                totalwin1X.SetActive(false);
                fail.SetActive(false);
                more.SetActive(true);
                
                moreCnt.text = currentGameData.rependingcnt.ToString();
            
            }
            else
            {
                // Wins and fail popups default to 5 seconds; a win bigger than the total bet
                // lowers it to 4 below.
                this.fLife = 5;
                SingletonMonoBehaviour<CBottomUI>.Instance.AnimationHide();


                // Clears a stored free-spin index once the round's result popup appears.
                if (PlayerPrefs.HasKey("FreespinIndex"))
                {
                    PlayerPrefs.DeleteKey("FreespinIndex");
                }
                intro.SetActive(false);

                if (SingletonMonoBehaviour<CSlot>.Instance.FreeSpinTotalWins > 0)
                {
                    SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");
                    // Compares the free-spin total with TotalBet: a total above one bet gets the
                    // totalwin popup, a smaller positive total gets totalwin1X.
                    if (SingletonMonoBehaviour<CSlot>.Instance.FreeSpinTotalWins > SingletonMonoBehaviour<CSlot>.Instance.TotalBet)
                    {
                        this.fLife = 4;
                        SoundPlayer.Instance.SoundPlayByName("TotalWin_Popup", 0, false);
                        totalwin.SetActive(true);
                        totalwin1X.SetActive(false);
                        fail.SetActive(false);
                        more.SetActive(false);
                        // The "#,##0" format adds group separators and no decimals, e.g. 1234567
                        // shows as "1,234,567" under an English culture.
                        var amt = "#,##0";
                        this.ScoreText.text = SingletonMonoBehaviour<CSlot>.Instance.FreeSpinTotalWins.ToString(amt);
                    }
                    else
                    {
                        SoundPlayer.Instance.SoundPlayByName("TotalWin_Popup1", 0, false);
                        totalwin1X.SetActive(true);
                        totalwin.SetActive(false);
                        fail.SetActive(false);
                        more.SetActive(false);
                        var amt = "#,##0";
                        this.ScoreText1.text = SingletonMonoBehaviour<CSlot>.Instance.FreeSpinTotalWins.ToString(amt);
                    }

                }
                else
                {

                    totalwin1X.SetActive(false);
                    totalwin.SetActive(false);
                    fail.SetActive(true);
                    more.SetActive(false);
                }

            }

        }

        /// <summary>
        /// Called by the Update timer or by pickEnd. Each branch deactivates the object and reports
        /// the type to CGame.OnEffectHide so the game can go on.
        /// </summary>
        public void Hide()
        {
            intro.SetActive(false);
            totalwin.SetActive(false);
            fail.SetActive(false);
            more.SetActive(false);



            // After the pick bonus, the free-game music comes back, the reels reappear and the
            // counter shows free spin 1 of the server's total.
            if (this.Type == 8)
            {
                SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0, true);
                SoundPlayer.Instance.SoundStopByName("PickBgm");

                intro.SetActive(false);
                this.gameObject.SetActive(false);
                SpinData currentGameData = CGameManager.Instance.CurrentSpinData;

                SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1" + "/" + currentGameData.freespin;
                (SingletonMonoBehaviour<CSlot>.Instance as ZASlot).setReelVisible(true);
                SingletonMonoBehaviour<CGame>.Instance.OnEffectHide(this.Type);
            }
            else if (this.Type == 9)
            {
                SpinData currentGameData = CGameManager.Instance.CurrentSpinData;
                // Shows the free-spin progress as current index over total.
                SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = currentGameData.freeindx + "/" + currentGameData.freespin;
                this.gameObject.SetActive(false);

                SingletonMonoBehaviour<CGame>.Instance.OnEffectHide(this.Type);
            }
            else
            {
                (SingletonMonoBehaviour<CSlot>.Instance as ZASlot).mulValue.SetActive(false);
                SpinData currentGameData = CGameManager.Instance.CurrentSpinData;

                // Only type 4 also removes the free-spin frame; other result types leave it as it
                // is.
                if (this.Type == 4)
                {
                    SingletonMonoBehaviour<CSlot>.Instance.FreeSpinFrame.SetActive(false);
                }

                this.gameObject.SetActive(false);
                SingletonMonoBehaviour<CGame>.Instance.OnEffectHide(this.Type);
            }

        }




        public PickSymbolValue[] PickSymbolArray;

        /// <summary>
        /// index is the pick's order (0, 1, 2 …) for real picks or -1 for filler. value is the
        /// award, sym is the server's type code, random is the shuffle key and go is the prefab to
        /// instantiate.
        /// </summary>
        public struct PickSymbolValue
        {
            public int index;
            public int value;
            public int sym;
            public int random;
            public GameObject go;
        }

        /// <summary>
        /// Builds the 15 grid slots from the server result, adds the awards to the running totals
        /// and shuffles the order.
        /// </summary>
        private void initPickSymbols()
        {
            int i = 0;
            int count = 0;

            long symNum = 0;
            PickSymbolValue temp;
            System.Array.Clear(PickSymbolArray, 0, PickSymbolArray.Length);

            SpinData currentGameData = CGameManager.Instance.CurrentSpinData;

            // Pick data starts at extras[15] as pairs: a type code at an odd index and a 1-based
            // symbol number right after it. For example, extras[15]=61440 and extras[16]=2 give
            // spin symbol 2 worth 2 spins.
            i = 15;

            for (; i < currentGameData.extras.Length; i++)
            {
                // Only odd indices start a pair, so the even index holding the symbol number is
                // skipped as a loop step.
                if (i % 2 != 0)
                {
                    temp = new PickSymbolValue();
                    // The symbol number is 1-based, hence the -1 on every array access below.
                    symNum = currentGameData.extras[i + 1];
                    if (currentGameData.extras[i] == 61440)
                    {
                        temp.go = spinSymbolsArray[symNum - 1];
                        totalSpinValue += spinValueArray[symNum - 1];
                        temp.value = spinValueArray[symNum - 1];
                    }
                    else if (currentGameData.extras[i] == 61441)
                    {
                        temp.go = mulSymbolsArray[symNum - 1];
                        totalMulValue += mulValueArray[symNum - 1];
                        temp.value = mulValueArray[symNum - 1];
                    }
                    else
                    {
                        temp.go = lineSymbolsArray[symNum - 1];
                        totalLineValue += lineValueArray[symNum - 1];
                        temp.value = lineValueArray[symNum - 1];
                    }

                    // Random shuffle key; the sort at the end puts the slots in order of this key.
                    temp.random = Random.Range(0, 10000);
                    temp.index = count;
                    temp.sym = (int)currentGameData.extras[i];

                    PickSymbolArray[count] = temp;
                    count++;
                    pickEndIndex++;
                }
            }

            // The rest of the 15 slots are decorative filler of a random kind and symbol. They
            // have no value, and index -1 keeps getPickIndex from choosing them.
            i = count;
            for (; i < PickSymbolArray.Length; i++)
            {
                temp = new PickSymbolValue();
                int randType = Random.Range(0, 3);
                if (randType == 0)
                {
                    temp.go = spinSymbolsArray[Random.Range(0, spinSymbolsArray.Length)];
                }
                else if (randType == 1)
                {
                    temp.go = mulSymbolsArray[Random.Range(0, mulSymbolsArray.Length)];
                }
                else
                {
                    temp.go = lineSymbolsArray[Random.Range(0, lineSymbolsArray.Length)];
                }
                
                temp.random = Random.Range(0, 10000);
                temp.index = -1;

                PickSymbolArray[i] = temp;

            }
            // Sorting by the random keys shuffles the grid. Real picks keep their index field, so
            // their reveal order stays the server's order wherever they land.
            System.Array.Sort<PickSymbolValue>(
                PickSymbolArray,
                delegate (PickSymbolValue x, PickSymbolValue y)
                {
                    return x.random.CompareTo(y.random);
                }
            );
        }

        /// <summary>
        /// Deactivates the GameObject of every Animator under go, including ones already inactive.
        /// </summary>
        private void stopAllAni(GameObject go)
        {
            List<Animator> clipBoundControllersArray = new List<Animator>();

            go.GetComponentsInChildren<Animator>(true, clipBoundControllersArray);

            foreach (Animator tempAni in clipBoundControllersArray)
            {
                tempAni.gameObject.SetActive(false);
               
            }
        }

       /// <summary>
       /// Hides the reels and puts each slot's symbol at its grid spot on the pick layer, under the
       /// gold boxes.
       /// </summary>
       private void addPickSymbol()
        {
            int i = 0;
            int x = 0;
            int y = 0;
            (SingletonMonoBehaviour<CSlot>.Instance as ZASlot).setReelVisible(false);

            for (i = 0; i < PickSymbolArray.Length; i++)
            {
                GameObject symbolObj = GameObject.Instantiate(PickSymbolArray[i].go);
                // Slot i goes to column i % 5 and row i / 5, e.g. slot 7 is column 2, row 1.
                x = i % 5;
                y = i / 5;
                
                // Rows are flipped against SymbolPos, so row 0 takes SymbolPos[2] and row 2 takes
                // SymbolPos[0]. x comes from the reel's own ReelXpos.
                Vector2 pos = new Vector2((SingletonMonoBehaviour<CSlot>.Instance.Reels[x] as ZAReel).ReelXpos, SingletonMonoBehaviour<CSlot>.Instance.Reels[x].SymbolPos[2 - y].y);

                symbolObj.transform.parent = this.pickLayer.transform;
                symbolObj.transform.localPosition = pos;
                symbolObj.GetComponent<SpriteRenderer>().sortingLayerName = "UI";
                symbolObj.GetComponent<SpriteRenderer>().sortingOrder = 39;
                symbolObj.layer = 15;
                // Filler symbols are named "end" so endOpenAllBox can find and grey them when the
                // bonus finishes.
                if (PickSymbolArray[i].index == -1)
                {
                    symbolObj.name = "end";
                }
            }


        }

        /// <summary>
        /// Sets every gold box to its closed look, shows the intro and starts the first reveal
        /// after 2 seconds.
        /// </summary>
        private void initPick()
        {
            int i = 0;

            for (i = 0; i < goldBoxArray.Length; i++)
            {
                goldBoxArray[i].SetActive(true);
                goldBoxArray[i].GetComponent<SpriteRenderer>().enabled = false;
                ObjectUtil.Find(goldBoxArray[i], "GoldBoxON", true).SetActive(true);
                ObjectUtil.Find(goldBoxArray[i], "GoldBoxOpen", true).SetActive(false);
            }

            intro.SetActive(true);

            DOVirtual.DelayedCall(2,()=>
            {
                pickStart();
                
            });
        }
        /// <summary>
        /// Starts one reveal: a spark on the box of the current pick, then openBox after 0.3
        /// seconds.
        /// </summary>
        void pickStart()
        {
            int index = -1;

            // Requires a slot whose index equals pickIndex; the result is used directly as a
            // subscript of goldBoxArray.
            index = getPickIndex();

            GameObject lighting = GameObject.Instantiate(lightingSpark);
            SoundPlayer.Instance.SoundPlayByName("PickOpen", 0, false);

            lighting.transform.parent = this.goldBoxArray[index].transform;
            lighting.GetComponent<SpriteRenderer>().sortingLayerName = "Slot";
            lighting.GetComponent<SpriteRenderer>().sortingOrder = 40;
            lighting.layer = 9;
            lighting.transform.localPosition = new Vector2(0, 0);

            DOVirtual.DelayedCall(0.3f, () =>
             {
                 this.openBox(lighting, index);
               
             });

        }



        /// <summary>
        /// Removes the spark, switches the box to its open look, then calls moveSymbol after 0.5
        /// seconds.
        /// </summary>
        void openBox(GameObject go, int index)
        {
           
                GameObject.Destroy(go);
            this.goldBoxArray[index].GetComponent<SpriteRenderer>().enabled = false;
            ObjectUtil.Find(this.goldBoxArray[index], "GoldBoxON", true).SetActive(false);
            ObjectUtil.Find(this.goldBoxArray[index], "GoldBoxOpen", true).SetActive(true);

            DOVirtual.DelayedCall(0.5f, () =>
             {
                 moveSymbol();
                 
             });



        }
        /// <summary>
        /// Shows the reward symbol that comes out of the opened box; after 1 second endMoveSym
        /// applies its value.
        /// </summary>
        void moveSymbol()
        {

            this.MoveLayer.SetActive(true);

              int index = -1;

                // pickIndex has not moved yet, so this finds the same slot that pickStart lit.
                index = getPickIndex();
                int value = PickSymbolArray[index].value;
                int symNum = PickSymbolArray[index].sym;

                GameObject sym = null;
                if (symNum == 61440)
                {
                    // The three type codes map to the prefabs of symbol codes 20000, 20001 and
                    // 20002; any other code gets the line-bet prefab.
                    sym = GameObject.Instantiate(SingletonMonoBehaviour<CSlot>.Instance.GetSymbolByCode(20000).prfab);
                }
                else if (symNum == 61441)
                {
                    sym = GameObject.Instantiate(SingletonMonoBehaviour<CSlot>.Instance.GetSymbolByCode(20001).prfab);
                }
                else
                {
                    sym = GameObject.Instantiate(SingletonMonoBehaviour<CSlot>.Instance.GetSymbolByCode(20002).prfab);
                }

                 sym.transform.parent = this.MoveLayer.transform;
                sym.GetComponent<SpriteRenderer>().sortingLayerName = "Slot";
                sym.GetComponent<SpriteRenderer>().sortingOrder = 42;
                // Starts the reward at the opened box's local position within MoveLayer.
                sym.transform.localPosition = new Vector2(this.goldBoxArray[index].transform.localPosition.x, this.goldBoxArray[index].transform.localPosition.y);


                DOVirtual.DelayedCall(1f, () =>
                {
                    endMoveSym(sym, symNum, value, true);

                });
        }

        /// <summary>
        /// Destroys the moving symbol and, when end is true, moves on to the next pick and applies
        /// the award by type.
        /// </summary>
        void endMoveSym(GameObject sym, int symNum, int value, bool end = false)
        {
            GameObject.Destroy(sym);
            if (end)
            {

                this.MoveLayer.SetActive(false);
                pickIndex++;

                if (symNum == 61440)
                {
                    int count = currentFree + value;
                    // Counts the free spins up over 1 second, refreshing the bottom text each
                    // frame. For example, 3 plus a value of 2 shows 3, 4, 5 and ends as "0/5".
                    DOTween.To(() => currentFree, x => currentFree = x, count, 1f).OnUpdate(() =>
                    {
                        setFreeCount(currentFree);

                    }).OnComplete(() =>
                    {
                        endFreeCount(value);


                    });
                }
                else if (symNum == 61441)
                {
                    int count = currentMul + value;
                    DOTween.To(() => currentMul, x => currentMul = x, count, 1f).OnUpdate(() =>
                    {
                        setMulCount(currentMul);

                    }).OnComplete(() =>
                    {
                        endMulCount(value);
                    });
                }
                else
                {
                    // A line pick replaces the line bet instead of adding to it, then waits 1
                    // second to match the count-up tweens.
                    currentLineBet = value;
                    (SingletonMonoBehaviour<CGame>.Instance as ZAGame).updatePickCoin(currentLineBet);
                    DOVirtual.DelayedCall(1f, () =>
                    {
                        endPickCheck();

                    });
                }
            }
        }
        /// <summary>
        /// Reads the field that the tween has just written, not the value parameter.
        /// </summary>
        public void setFreeCount(int value)
        {
            SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "0/" + currentFree;

        }
        public void endFreeCount(int value)
        {

            endPickCheck();
        }
        public void setMulCount(int value)
        {
            (SingletonMonoBehaviour<CSlot>.Instance as ZASlot).mulValue.GetComponent<Text>().text = currentMul.ToString();

        }

        public void endMulCount(int value)
        {
            endPickCheck();
        }

        /// <summary>
        /// Decides what follows each reveal, so the whole bonus is one chain of delayed calls.
        /// </summary>
        private void endPickCheck()
        {
            // All real picks are revealed: wait 3 seconds, then open the rest. Otherwise the next
            // reveal starts after 1.2 seconds.
            if (pickIndex == pickEndIndex)
            {

                DOVirtual.DelayedCall(3f, () =>
                {
                    endOpenAllBox();

                });
            }
            else
            {

                DOVirtual.DelayedCall(1.2f, () =>
                {
                    
                        pickStart();

                });

            }
        }

        /// <summary>
        /// Opens every box still closed and dims the filler symbols so the real rewards stand out,
        /// then closes the bonus after 2.5 seconds in total.
        /// </summary>
        private void endOpenAllBox()
        {
            int i = 0;
            SoundPlayer.Instance.SoundPlayByName("PickOutro", 0f, false);


            for (i = 0; i < goldBoxArray.Length; i++)
            {

                // Boxes already opened by a pick are left alone.
                if (!ObjectUtil.Find(this.goldBoxArray[i], "GoldBoxOpen", true).activeSelf)
                {
                    this.goldBoxArray[i].GetComponent<SpriteRenderer>().enabled = false;
                    ObjectUtil.Find(this.goldBoxArray[i], "GoldBoxON", true).SetActive(false);
                    ObjectUtil.Find(this.goldBoxArray[i], "GoldBoxOpen", true).SetActive(true);
                }
            }

            int j = 0;

            // Only the children of the filler objects get the grey colour, each through its own
            // material.
            for (i = 0; i < this.pickLayer.transform.childCount; i++)
            {
                if (this.pickLayer.transform.GetChild(i).name == "end")
                {
                    GameObject tempGo = this.pickLayer.transform.GetChild(i).gameObject.transform.gameObject;
                    for (j = 0; j < tempGo.transform.childCount; j++)
                    {
                        if (tempGo.transform.GetChild(j).GetComponent<SpriteRenderer>())
                            tempGo.transform.GetChild(j).GetComponent<SpriteRenderer>().material.color = new Color(0.4f, 0.4f, 0.4f, 1f);
                    }
                }
            }
            DOVirtual.DelayedCall(1.5f, () =>
             {
                 setTotalCount();

             });
            
        }


        /// <summary>
        /// Adds a further 1 second pause before pickEnd.
        /// </summary>
        private void setTotalCount()
        {
           DOVirtual.DelayedCall(1f, () =>
            {
                pickEnd();

            });
        }

        /// <summary>
        /// Stops the win-count sound, destroys every pick-layer symbol and hands over to Hide,
        /// which resumes the free spins.
        /// </summary>
        private void pickEnd()
        {
            SoundPlayer.Instance.SoundStopByName("WinCount");
            int i = 0;


            // Goes from the last child to the first, so the indices of children not yet visited
            // stay the same during the loop.
            for (i = this.pickLayer.transform.childCount - 1; i >= 0; i--)
            {

                GameObject.Destroy(this.pickLayer.transform.GetChild(i).gameObject.transform.gameObject);
            }

            Hide();
        }

        /// <summary>
        /// Linear search for the slot whose order number equals pickIndex. It returns -1 when none
        /// matches, which is always the case for filler slots.
        /// </summary>
        private int getPickIndex()
        {
            int i = 0;
            int retIndex = -1;

            for (i = 0; i < this.PickSymbolArray.Length; i++)
            {
                if (this.PickSymbolArray[i].index == this.pickIndex)
                {
                    retIndex = i;
                    break;
                }
            }
            return retIndex;

        }
    }
}
