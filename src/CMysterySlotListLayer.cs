/*
 * Builds a paged popup of the lobby's mystery slots and their missions. Init sorts the game
 * manager's slot list by trigger_value and skips slots that are neither available nor awaiting a
 * prize. It sends one request per remaining slot. Each reply either counts as skipped or adds a
 * page with up to three mission rows, a title image and, once every mission is done, an open
 * button that moves the lobby to that slot. A shared tally of pages and skipped slots decides when
 * MysteryPageViewLoadComplete sets the arrows and start page. Arrows wrap around, and a held click
 * on other colliders closes the popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace SytaTo
{
    public class CMysterySlotListLayer : CPopupLayer
    {
        /// <summary>
        /// Pager holding one cloned page per slot whose reply had missions.
        /// </summary>
        private PageView _pvmystery;

        private UnityEngine.UI.Button _btnLeft;
        private UnityEngine.UI.Button _btnRight;

        /// <summary>
        /// Page index recorded after each arrow press. It is restored on load when no fully done
        /// page was found and it is above 0. Init does not reset it.
        /// </summary>
        private int _mysterylastIndex = 0;
        /// <summary>
        /// Index of the first added page whose missions were all complete, or -1 when there is none
        /// yet.
        /// </summary>
        private int _mysteryCompletedPage = -1;

        /// <summary>
        /// Counts pages added in this Init, not finished missions. Together with the skipped-slot
        /// tally it tells when every slot has been accounted for.
        /// </summary>
        private int _mysteryCompletedCount = 0;

        private CLobbyScene _lobby;

        /// <summary>
        /// Needed before any open button is clicked, since that click handler calls
        /// GoToMysterySlotPos on this lobby.
        /// </summary>
        public void SetLobbyScene(CLobbyScene lobby)
        {
            _lobby = lobby;
        }

        /// <summary>
        /// Same wiring as the base, but here the close button is the child named CloseBT instead of
        /// BT_Close. The base OnHide removes this listener and OnInit adds it again on each Show.
        /// </summary>
        protected override void SetCloseClickListerner()
        {
            if (gameObject == null)
            {
                return;
            }
            _closeBtn = ObjectUtil.Find(gameObject, "CloseBT");
            if (_closeBtn != null)
            {
                _btnClose = _closeBtn.GetComponent<UnityEngine.UI.Button>();
                if (_btnClose != null)
                {
                    _btnClose.onClick.AddListener(OnButtonClose);
                }
            }
        }

        public void Init()
        {
            GameObject BG = ObjectUtil.Find(gameObject, "Mask");
            GameObject barrows = ObjectUtil.Find(gameObject, "Arrow");
            _btnLeft = ObjectUtil.Find(barrows, "Left").GetComponent<UnityEngine.UI.Button>();
            // Removing before adding keeps one listener per arrow button when Init runs more than
            // once.
            _btnLeft.onClick.RemoveListener(OnButtonLeftArrow);
            _btnLeft.onClick.AddListener(OnButtonLeftArrow);
            _btnRight = ObjectUtil.Find(barrows, "Right").GetComponent<UnityEngine.UI.Button>();
            _btnRight.onClick.RemoveListener(OnButtonRightArrow);
            _btnRight.onClick.AddListener(OnButtonRightArrow);

            ScrollRect scroll = BG.GetComponent<ScrollRect>();
            // Turns off the ScrollRect on Mask; page changes here are made through PageView calls.
            scroll.enabled = false;
            _pvmystery = BG.GetComponent<PageView>();
            _pvmystery.SetUseNavigation(true);
            _pvmystery.ScrollHorizonalOffset = 580;
            _pvmystery.Init();
            _pvmystery.SetNaviCallback(OnPageViewNaviButtonArrow);
            _pvmystery.SetDragCallback(OnPageViewNaviButtonArrow);
            // Clears pages from an earlier Init before the new ones are added.
            _pvmystery.RemoveAllPages();
            List<LobbyMysterySlot> MysterySlotList = CGameManager.Instance.MysterySlotList.slots;
            // Sorts in place, ascending by trigger_value: values 50, 10, 30 become 10, 30, 50.
            // Requests go out in that order, but replies may add pages in another order.
            MysterySlotList.Sort(delegate (LobbyMysterySlot A, LobbyMysterySlot B)
            {
                if (A.trigger_value > B.trigger_value) return 1;
                if (A.trigger_value < B.trigger_value) return -1;
                return 0;
            });
            // The counters restart for each Init. noMission is captured by the reply callbacks, so
            // replies that arrive after Init returns still add to this same tally.
            _mysteryCompletedCount = 0;
            _mysteryCompletedPage = -1;
            int noMission = 0;
            for (int i = 0; i < MysterySlotList.Count; i++)
            {
                LobbyMysterySlot mystery = MysterySlotList[i];
                // Both branches reduce to "not available and not awaiting a prize", whatever
                // iscompleted says. Such slots get no request and count as skipped.
                if (mystery.isavailable == false && mystery.iscompleted == true && mystery.isprizewait == false
                    || mystery.isavailable == false && mystery.iscompleted == false && mystery.isprizewait == false)
                {
                    noMission++;
                    continue;
                }
                // Sends one request per remaining slot. Each callback works on its own mystery
                // variable, which is declared inside the loop body.
                CProtocol mysterymission = CWebProtocol.MysterySlotMission(4098, mystery.slotid, 0, string.Empty, "INBOX");
                mysterymission.Call(delegate (LitJson.JsonData json)
                {
                    CTopScene.Instance.ShowWaitSpinner(false);
                    mystery.SetJsonData(json);
                    // An empty mission list or a code other than ok counts the slot as skipped. If
                    // that makes pages plus skips reach the slot count, loading finishes here.
                    if (mystery.mission.Count == 0 || mystery.code != "ok")
                    {
                        noMission++;
                        if (_mysteryCompletedCount + noMission == MysterySlotList.Count)
                        {
                            MysteryPageViewLoadComplete();
                        }
                        return;
                    }
                    // Incremented before AddPage, so _mysteryCompletedCount - 1 is this page's
                    // index when AddPage appends pages in reply order.
                    _mysteryCompletedCount++;
                    GameObject mission = _pvmystery.ClonePrefabMystery();
                    mission.name = string.Format("Mystery_{0}", mystery.slotid);
                    _pvmystery.AddPage(mission);
                    // The popup becomes visible as soon as a first page exists.
                    gameObject.SetActive(true);
                    Image img = ObjectUtil.Find(mission, "TitleImage").GetComponent<Image>();
                    string url = string.Format("{0}/images/slotimg/Mystery_{1}.png", CGameManager.Instance.CDN_URL, mystery.slotid);
                    // Fetches the title image from the CDN path for this slotid; LoadImageNormal
                    // applies it once it arrives.
                    CImageManager.Instance.LoadNormalImage(url, img, LoadImageNormal, true, true, ImageCacheType.NORMAL, string.Empty);
                    GameObject objMissionInfo = ObjectUtil.Find(mission, "Contents");
                    int MissionCompletedCount = 0;
                    // Fills at most the three rows Mission_1 to Mission_3. A fourth mission still
                    // counts in mission.Count but never in MissionCompletedCount, so such a page
                    // never shows as complete.
                    for (int missionindex = 1; missionindex <= 3; missionindex++)
                    {
                        string name = string.Format("Mission_{0}", missionindex);
                        GameObject objindex = ObjectUtil.Find(objMissionInfo, name);
                        if (objindex != null)
                        {
                            if (mystery.mission.Count >= missionindex)
                            {
                                LobbyMysteryMissionInfo info = mystery.mission.ElementAt(missionindex - 1);
                                if (info != null)
                                {
                                    // The clamp also changes the stored info, so a progress of 7
                                    // against a goal of 5 shows as 5/5.
                                    if (info.progress > info.goal)
                                    {
                                        info.progress = info.goal;
                                    }
                                    float imagefill = 0;
                                    // Fill is progress over goal, e.g. 3 of 4 gives 0.75. A row of
                                    // 0 of 0 gives NaN, which fails both the cap and the equality
                                    // test below, so that row stays not done.
                                    imagefill = (float)info.progress / (float)info.goal;
                                    if (imagefill > 1)
                                    {
                                        imagefill = 1;
                                    }
                                    Text title = ObjectUtil.Find(objindex, "Text").GetComponent<Text>();
                                    title.text = info.title;
                                    Text progress = ObjectUtil.Find(objindex, "Value").GetComponent<Text>();
                                    progress.text = string.Format("{0}/{1}", info.progress, info.goal);
                                    Image progressbar = ObjectUtil.Find(objindex, "Bar").GetComponent<Image>();
                                    progressbar.fillAmount = imagefill;
                                    GameObject objprogressEx = ObjectUtil.Find(objindex, "BarComplete");
                                    GameObject check = ObjectUtil.Find(objindex, "Check");
                                    // Only a full bar counts the mission as done and shows the
                                    // check and the complete bar.
                                    if (imagefill == 1f)
                                    {
                                        check.SetActive(true);
                                        objprogressEx.SetActive(true);
                                        MissionCompletedCount++;
                                    }
                                    else
                                    {
                                        check.SetActive(false);
                                        objprogressEx.SetActive(false);
                                    }
                                    objindex.SetActive(true);
                                }
                                else
                                {
                                    objindex.SetActive(false);
                                }
                            }
                            else
                            {
                                // An unused row is hidden together with the divider named Line0
                                // plus the index minus one. With two missions, Mission_3 and
                                // Line02 are hidden.
                                objindex.SetActive(false);
                                string name1 = string.Format("Line0{0}", missionindex - 1);
                                GameObject objline = ObjectUtil.Find(objMissionInfo, name1);
                                if (objline != null)
                                {
                                    objline.SetActive(false);
                                }
                            }
                            // Checked after every row, so it fires once all of this page's
                            // missions are done. It keeps only the first such page, which
                            // MysteryPageViewLoadComplete then uses as the start page.
                            if (mystery.mission.Count == MissionCompletedCount && _mysteryCompletedPage == -1)
                            {
                                _mysteryCompletedPage = _mysteryCompletedCount - 1;
                                if (_mysteryCompletedPage < 0)
                                {
                                    _mysteryCompletedPage = 0;
                                }
                            }
                        }
                    }
                    GameObject objButton = ObjectUtil.Find(mission, "Title");
                    GameObject title02 = ObjectUtil.Find(objButton, "02");
                    GameObject title03 = ObjectUtil.Find(objButton, "03");
                    // Exactly two missions shows title 02; any other count shows 03.
                    if (mystery.mission.Count == 2)
                    {
                        title02.SetActive(true);
                        title03.SetActive(false);
                    }
                    else
                    {
                        title02.SetActive(false);
                        title03.SetActive(true);
                    }
                    GameObject objOpenText = ObjectUtil.Find(mission, "OpenText");
                    GameObject objOpenButton = ObjectUtil.Find(mission, "OpenBT");
                    // When every mission is done, both titles give way to the open text and
                    // button. A click plays a sound, then 0.1 s later moves the lobby to this slot
                    // and hides the popup.
                    if (MissionCompletedCount == mystery.mission.Count)
                    {
                        title02.SetActive(false);
                        title03.SetActive(false);
                        objOpenText.SetActive(true);
                        objOpenButton.SetActive(true);
                        UnityEngine.UI.Button buttonOpenText = objOpenButton.GetComponent<UnityEngine.UI.Button>();
                        buttonOpenText.onClick.AddListener(() =>
                        {
                            SoundPlayer.Instance.SoundPlayByName("CommonButtonClick");
                            DOVirtual.DelayedCall(.1f, () =>
                            {
                                _lobby.GoToMysterySlotPos(mystery.slotid);
                                Hide();
                            });
                        });
                    }
                    else
                    {
                        objOpenText.SetActive(false);
                        objOpenButton.SetActive(false);
                    }
                    mission.SetActive(true);
                    // Whichever reply brings pages plus skips up to the slot count runs the
                    // load-complete step.
                    if (_mysteryCompletedCount + noMission == MysterySlotList.Count)
                    {
                        MysteryPageViewLoadComplete();
                    }
                }, delegate (string msg)
                {
                    CTopScene.Instance.ShowWaitSpinner(false);
                    Hide();
                });
            }
            // Covers the case where every slot was skipped without a request. For example, an
            // empty list gives 0 + 0 == 0, so loading finishes at once.
            if (_mysteryCompletedCount + noMission == MysterySlotList.Count)
            {
                MysteryPageViewLoadComplete();
            }
        }

        /// <summary>
        /// Each frame this finds the first camera named POPCamera and, while the left button is
        /// held, casts a physics ray from the pointer. A hit on any collider not named BG, Left or
        /// Right closes the popup; a ray that hits no collider does nothing.
        /// </summary>
        private void Update()
        {
            var cameras = Camera.allCameras;
            foreach (var cam in cameras)
            {
                if (cam.name == "POPCamera")
                {
                    Ray ray = cam.ScreenPointToRay(Input.mousePosition);
                    RaycastHit hit; hit = new RaycastHit();
                    if (Input.GetMouseButton(0) && Physics.Raycast(ray, out hit))
                    {
                        if (hit.transform.gameObject.name != "BG" && hit.transform.gameObject.name != "Left" && hit.transform.gameObject.name != "Right")
                        {
                            Hide();
                            SoundPlayer.Instance.SoundPlayByName("CommonButtonClick");
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Moves one page right and wraps from the last page to the first: with three pages, index
        /// 2 goes to 0.
        /// </summary>
        private void OnButtonRightArrow()
        {
            int curidx = _pvmystery.CurrentIndex;
            int pagecount = _pvmystery.GetPageCount();
            SoundPlayer.Instance.SoundPlayByName("CommonButtonClick");
            if (curidx == pagecount - 1)
            {
                _pvmystery.ScrollToPageArrow(0);
            }
            else
            {
                _pvmystery.ScrollToPageArrow(curidx + 1);
            }
            // Stores whatever CurrentIndex reports after the scroll request, for
            // MysteryPageViewLoadComplete to restore later.
            _mysterylastIndex = _pvmystery.CurrentIndex;
        }

        /// <summary>
        /// Mirror of the right arrow: with three pages, index 0 goes to 2.
        /// </summary>
        private void OnButtonLeftArrow()
        {
            int curidx = _pvmystery.CurrentIndex;
            int pagecount = _pvmystery.GetPageCount();
            SoundPlayer.Instance.SoundPlayByName("CommonButtonClick");
            if (curidx == 0)
            {
                _pvmystery.ScrollToPageArrow(pagecount - 1);
            }
            else
            {
                _pvmystery.ScrollToPageArrow(curidx - 1);
            }
            _mysterylastIndex = _pvmystery.CurrentIndex;
        }

        /// <summary>
        /// Registered for both PageView navigation and drag callbacks, and takes no action on
        /// either.
        /// </summary>
        private void OnPageViewNaviButtonArrow(int pageNum)
        {
        }

        /// <summary>
        /// With fewer than two pages, navigation and both arrows are turned off. Otherwise the
        /// first fully done page becomes the start page; if there is none, the last arrow index is
        /// restored when it is above 0. Every path ends with the popup sound.
        /// </summary>
        private void MysteryPageViewLoadComplete()
        {
            if (_mysteryCompletedCount < 2)
            {
                _pvmystery.SetUseNavigation(false);
                _btnLeft.gameObject.SetActive(false);
                _btnRight.gameObject.SetActive(false);
            }
            else
            {
                if (_mysteryCompletedPage >= 0)
                {
                    _pvmystery.SetUseNavigation(true);
                    _pvmystery.ScrollToPageArrow(_mysteryCompletedPage);
                    if (_mysteryCompletedCount > 1)
                    {
                        _btnLeft.gameObject.SetActive(true);
                        _btnRight.gameObject.SetActive(true);
                    }
                    else
                    {
                        _btnLeft.gameObject.SetActive(false);
                        _btnRight.gameObject.SetActive(false);
                    }
                }
                else
                {
                    _pvmystery.SetUseNavigation(true);
                    _btnLeft.gameObject.SetActive(true);
                    _btnRight.gameObject.SetActive(true);
                    if (_mysterylastIndex > 0)
                    {
                        _pvmystery.ScrollToPageArrow(_mysterylastIndex);
                    }
                }
            }
            SoundPlayer.Instance.SoundPlayByName("CommonPopup");
        }

        /// <summary>
        /// Image load callback. It keeps the image's colour but sets alpha to 255, then shows the
        /// whole texture as a centred-pivot sprite through overrideSprite. A null texture or target
        /// leaves the image unchanged.
        /// </summary>
        void LoadImageNormal(string url, Image target, Texture2D texture)
        {
            if (texture != null)
            {
                if (target != null)
                {
                    Color32 cc = target.color;
                    target.color = new Color32(cc.r, cc.g, cc.b, 255);
                    target.overrideSprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                }
            }
        }


    }
}
