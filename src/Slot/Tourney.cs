/*
 * Drives the tournament panel. Once a second UpdateTimer adds a seconds counter to the server time
 * in TourneyList and decides whether a tournament is upcoming, running or turned off in settings.
 * It switches among the Start, End and Play children only when that state changes. Every ten
 * seconds, and only while one is running, GetData fills the prize pool, a three-row window around
 * the player's rank and the top-three More panel from TourneyData. While More is open, holding the
 * mouse over another collider closes it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using System;
using System.Linq;

namespace SytaTo.Slot
{
    public class Tourney : MonoBehaviour
    {
        /// <summary>
        /// Values are stored as ints in _tourneyState. SetTourneyUI has no branch for None, so
        /// passing it only records the state.
        /// </summary>
        private enum TourneyType
        {
            None = -1,
            Ready = 0,
            Progress = 1,
            Result = 2,
            NotSetting = 3
        }

        private float fAge = 0f;
        /// <summary>
        /// GetData runs every fLife seconds, and UpdateTimer every timeLife seconds.
        /// </summary>
        private float fLife = 10f;
        private float timeAge = 0f;
        private float timeLife = 1f;

        private GameObject start;
        private GameObject end;
        private GameObject play;
        private GameObject more;
        private GameObject Player0;
        private GameObject Player1;
        private GameObject Player2;
        private GameObject PriceValue;
        private ImageFont PrizeImageFont;
        private Text _timeLimit;
        private int _tourneyState = -1;
        private TourneyUser[] _playerData;
        private Text _readyTimeLimit;
        /// <summary>
        /// Row count of the player window; it sizes _playerData and matches the Player0 to Player2
        /// objects that displayPlayer looks up.
        /// </summary>
        private const int DISPLAY_COUNT = 3;
        /// <summary>
        /// Update increments this once a second, and UpdateTimer adds it to list.now to get the
        /// current time. Apart from that, only the Timer setter changes it.
        /// </summary>
        private int _timer = 0;

        public int Timer
        {
            set { _timer = value; }
            get { return _timer; }
        }

        public int TourneyState
        {
            set { _tourneyState = value; }
            get { return _tourneyState; }
        }

        void Start()
        {
            TourneyState = -1;
            start = ObjectUtil.Find(gameObject, "Start", true);
            end = ObjectUtil.Find(gameObject, "End", true);
            play = ObjectUtil.Find(gameObject, "Play", true);
            more = ObjectUtil.Find(gameObject, "More", true);
            Player0 = ObjectUtil.Find(gameObject, "Player0", true);
            Player1 = ObjectUtil.Find(gameObject, "Player1", true);
            Player2 = ObjectUtil.Find(gameObject, "Player2", true);
            PriceValue = ObjectUtil.Find(gameObject, "PriceValue", true);

            PrizeImageFont = PriceValue.GetComponent<ImageFont>();
            _timeLimit = ObjectUtil.Find(play, "TimeLimit", true).GetComponent<Text>();
            _readyTimeLimit = ObjectUtil.Find(end, "TimeLimit", true).GetComponent<Text>();
            _playerData = new TourneyUser[DISPLAY_COUNT];

            // Both the End panel's BT_Go and the More panel's BT_Info go to ShowInfomation.
            ObjectUtil.Find(end, "BT_Go", true).GetComponent<Button>().onClick.AddListener(ShowInfomation);
            ObjectUtil.Find(more, "BT_Info", true).GetComponent<Button>().onClick.AddListener(ShowInfomation);
            
        }

        void Update()
        {
            fAge += Time.deltaTime;
            timeAge += Time.deltaTime;
            if (timeAge > timeLife)
            {
                timeAge = 0f;
                _timer++;
                UpdateTimer();
            }
            if (fAge > fLife)
            {
                fAge = 0f;
                GetData();
            }

            // Only the camera named SlotCamera is used. Holding the left button while its ray hits
            // a collider not named More calls toggleMore, which can only close here because more
            // is active. A ray that hits nothing leaves the panel open.
            if (more.activeSelf)
            {
                Camera[] cameras = Camera.allCameras;
                foreach (Camera camera in cameras)
                {
                    if (camera.name == "SlotCamera")
                    {
                        Ray ray = camera.ScreenPointToRay(Input.mousePosition);
                        RaycastHit hit = new RaycastHit();
                        if (Input.GetMouseButton(0) && Physics.Raycast(ray, out hit))
                        {
                            if (hit.transform.gameObject.name != "More")
                            {
                                toggleMore();
                            }
                        }
                        break;
                    }
                }
            }
        }

        void UpdateTimer()
        {
            TourneyList list = CGameManager.Instance.TourneyList;
            int id = 0;
            int state = -1;
            // One day in seconds. min only shrinks from here, so any countdown longer than a day
            // shows 86400, and that value is shown as is when no list exists.
            int min = 86400;
            if (list != null && list.tourneys != null)
            {
                // Example: list.now 1000 and _timer 30 give now 1030. A tourney starting at 1000
                // with duration "10" runs to 1600 and shows 570 s left. One starting at 2000 is
                // upcoming with 970 s.
                int now = list.now + _timer;

                foreach (Tourneys t in list.tourneys)
                {
                    // Upcoming entries keep the smallest gap seen so far. The text is rewritten on
                    // each one, so it ends at the nearest start among entries read before any
                    // running one.
                    if (t.start_unix > now)
                    {
                        state = (int)TourneyType.Ready;
                        id = 0;
                        if (min > t.start_unix - now)
                        {
                            min = t.start_unix - now;
                        }
                        _readyTimeLimit.text = TimeUtil.GetSecondString(min);
                    }
                    else if (t.start_unix < now && t.start_unix + int.Parse(t.duration) * 60 > now)
                    {
                        state = (int)TourneyType.Progress;
                        id = int.Parse(t.tourney_id);
                        _timeLimit.text = TimeUtil.GetSecondString(t.start_unix + int.Parse(t.duration) * 60 - now);
                        // The first running entry decides the state and ends the loop.
                        break;
                    }
                }
            }
            else
            {
                state = (int)TourneyType.Ready;
                id = 0;
                _readyTimeLimit.text = TimeUtil.GetSecondString(min);
            }

            // TourneyId is only overwritten when a running tourney with a positive id was found.
            if (id > 0)
            {
                CGameManager.Instance.TourneyId = id;
            }

            // The settings switch overrides whatever state the list produced.
            if (Settings.Instance.GetTourneyEnable() == 0)
            {
                state = (int)TourneyType.NotSetting;
            }

            // Layouts change only on a new state. A list whose tourneys have all ended yields -1,
            // which leaves the panels as they were.
            if (TourneyState != state)
            {
                SetTourneyUI(state);
            }

        }

        public void SetTourneyUI(int state)
        {
            TourneyState = state;
            // NotSetting shows start, Ready shows end (which holds the countdown text), and
            // Progress shows play (which holds the time-left text).
            if (TourneyState == (int)TourneyType.NotSetting)
            {
                start.SetActive(true);
                play.SetActive(false);
                end.SetActive(false);
            }
            else if (TourneyState == (int)TourneyType.Ready)
            {
                start.SetActive(false);
                play.SetActive(false);
                end.SetActive(true);
            }
            else if (TourneyState == (int)TourneyType.Progress)
            {
                start.SetActive(false);
                play.SetActive(true);
                end.SetActive(false);
            }
        }

        public void GetData()
        {
            // Only a running tourney is shown; null TourneyData leaves the panel unchanged.
            if (TourneyState != (int)TourneyType.Progress)
            {
                return;
            }
            TourneyData data = CGameManager.Instance.TourneyData;

            if (data != null)
            {
                start.SetActive(false);
                play.SetActive(true);
                // setPlayerRank must run before displayPlayer, which reads the _playerData it
                // fills.
                setPrizePool(data);
                setPlayerRank(data);
                displayPlayer(data);

                displayMore(data);
                
            }
        }

        void setPrizePool(TourneyData data)
        {
            PrizeImageFont.text = data.PrizePool.ToString();
        }

        /// <summary>
        /// Returns null past the end, and callers hide that row. A negative index never reaches
        /// here, because index - 1 is only used when index is at least 1.
        /// </summary>
        TourneyUser getUserData(List<TourneyUser> list, int index)
        {
            if (index >= list.Count)
            {
                return null;
            }
            return list[index];
        }

        /// <summary>
        /// Finds the player's position in Ranks and fills a three-row window, writing Rank and IsMe
        /// onto the shared TourneyUser objects. Ranks come from Myrank, not from the users. With
        /// Myrank 7 at index 2, indexes 1, 2 and 3 show as ranks 6, 7 and 8; at index 0, indexes 0,
        /// 1 and 2 show as Myrank, Myrank + 1 and Myrank + 2. If the player is absent, index ends
        /// at Ranks.Count and only the last user appears, as Myrank - 1. An empty list hides all
        /// three rows.
        /// </summary>
        void setPlayerRank(TourneyData data)
        {
            int index = 0;
            foreach (TourneyUser user in data.Ranks)
            {
                if (user.Id == CGameManager.Instance.GetMe().Id)
                {
                    break;
                }
                ++index;
            }

            if (index == 0)
            {
                _playerData[0] = getUserData(data.Ranks, index + 0);
                if (_playerData[0] != null)
                {
                    _playerData[0].Rank = data.Myrank;
                    _playerData[0].IsMe = true;
                }
                _playerData[1] = getUserData(data.Ranks, index + 1);
                if (_playerData[1] != null)
                {
                    _playerData[1].Rank = data.Myrank + 1;
                    _playerData[1].IsMe = false;
                }
                _playerData[2] = getUserData(data.Ranks, index + 2);
                if (_playerData[2] != null)
                {
                    _playerData[2].Rank = data.Myrank + 2;
                    _playerData[2].IsMe = false;
                }
            }
            else
            {
                _playerData[0] = getUserData(data.Ranks, index - 1);
                if (_playerData[0] != null)
                {
                    _playerData[0].Rank = data.Myrank - 1;
                    _playerData[0].IsMe = false;
                }
                _playerData[1] = getUserData(data.Ranks, index + 0);
                if (_playerData[1] != null)
                {
                    _playerData[1].Rank = data.Myrank;
                    _playerData[1].IsMe = true;
                }
                _playerData[2] = getUserData(data.Ranks, index + 1);
                if (_playerData[2] != null)
                {
                    _playerData[2].Rank = data.Myrank + 1;
                    _playerData[2].IsMe = false;
                }
            }

        }

        void displayPlayer(TourneyData data)
        {
            for (int i = 0; i < DISPLAY_COUNT; i++)
            {
                TourneyUser user = _playerData[i];

                GameObject unit = ObjectUtil.Find(gameObject, "Player" + i, true);

                if (user == null)
                {
                    unit.SetActive(false);
                    continue;
                }

                unit.SetActive(true);

                // Ids need at least seven characters or Substring throws. Ids starting with
                // 8999999 get no picture load, and neither does a null picture URL. The load
                // itself is keyed by the id, not the URL.
                if (user.Id.Substring(0, 7) != "8999999")
                {
                    GameObject pic = ObjectUtil.Find(unit, "Pic", true);
                    UnityEngine.UI.Image image = pic.GetComponent<UnityEngine.UI.Image>();
                    string url = FacebookManager.Instance.GetPictureURL(user.Id);
                    if (url != null)
                    {
                        CImageManager.Instance.LoadTournamentImage(user.Id, image, LoadImage);
                    }
                }

                GameObject frame = ObjectUtil.Find(unit, "Frame", true);
                Image frame_image = frame.GetComponent<Image>();

                // A red frame and red rank text mark the player's own row.
                if (user.IsMe)
                {
                    frame_image.color = Color.red;
                }
                else
                {
                    frame_image.color = Color.white;
                }

                GameObject[] row = new GameObject[4];
                row[0] = ObjectUtil.Find(unit, "01ScoreValue", true);
                row[1] = ObjectUtil.Find(unit, "01Winup", true);
                row[2] = ObjectUtil.Find(unit, "02MiddleRank", true);
                row[3] = ObjectUtil.Find(unit, "03MedalRank", true);

                GameObject point = ObjectUtil.Find(unit, "PointValue", true);
                Text t_point = point.GetComponent<Text>();
                t_point.text = user.Point.ToString();

                // Rank picks one of three rows. Below 4 it is the medal row: 1 gold, 2 silver,
                // anything else bronze. Below PrizePoolList.Length it is the middle-rank row, and
                // otherwise the plain score row, whose Text holds the rank. 01Winup is always
                // hidden. With 20 prize entries, rank 5 uses the middle row and rank 25 the score
                // row.
                if (user.Rank < 4)
                {
                    row[0].SetActive(false);
                    row[1].SetActive(false);
                    row[2].SetActive(false);
                    row[3].SetActive(true);
                    Text t_rank = ObjectUtil.Find(row[3], "MedalValue", true).GetComponent<Text>();
                    t_rank.text = user.Rank.ToString();
                    setTextColor(t_rank, user.IsMe);
                    if (user.Rank == 1)
                    {
                        ObjectUtil.Find(row[3], "Gold", true).SetActive(true);
                        ObjectUtil.Find(row[3], "Silver", true).SetActive(false);
                        ObjectUtil.Find(row[3], "Bronze", true).SetActive(false);
                    }
                    else if (user.Rank == 2)
                    {
                        ObjectUtil.Find(row[3], "Gold", true).SetActive(false);
                        ObjectUtil.Find(row[3], "Silver", true).SetActive(true);
                        ObjectUtil.Find(row[3], "Bronze", true).SetActive(false);
                    }
                    else
                    {
                        ObjectUtil.Find(row[3], "Gold", true).SetActive(false);
                        ObjectUtil.Find(row[3], "Silver", true).SetActive(false);
                        ObjectUtil.Find(row[3], "Bronze", true).SetActive(true);
                    }
                }
                else if (user.Rank < data.PrizePoolList.Length)
                {
                    row[0].SetActive(false);
                    row[1].SetActive(false);
                    row[2].SetActive(true);
                    row[3].SetActive(false);
                    Text t_rank = ObjectUtil.Find(row[2], "RankValue", true).GetComponent<Text>();
                    t_rank.text = user.Rank.ToString();
                    setTextColor(t_rank, user.IsMe);

                }
                else
                {
                    row[0].SetActive(true);
                    row[1].SetActive(false);
                    row[2].SetActive(false);
                    row[3].SetActive(false);
                    Text t_rank = row[0].GetComponent<Text>();
                    t_rank.text = user.Rank.ToString();
                    setTextColor(t_rank, user.IsMe);
                }

            }
        }

        /// <summary>
        /// Callback for LoadTournamentImage. A null texture leaves the image as it was; otherwise
        /// the whole texture becomes a centred sprite.
        /// </summary>
        void LoadImage(string url, Image target, Texture2D texture)
        {
            if (texture != null)
            {
                target.overrideSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
        }

        void displayMore(TourneyData data)
        {
            // Takes the top three from data.Tops. Names come from data.Users keyed by user id, and
            // each prize is PrizePool times that place's PrizePoolList entry.
            for (int i = 0; i < 3; i++)
            {
                TourneyUser user = getUserData(data.Tops, i);

                GameObject unit = ObjectUtil.Find(more, "Top3Grid" + (i + 1), true);

                if (user == null)
                {
                    unit.SetActive(false);
                    continue;
                }

                unit.SetActive(true);

                if (user.Id.Substring(0, 7) != "8999999")
                {
                    GameObject pic = ObjectUtil.Find(unit, "Top" + (i + 1) + "Pic", true);
                    UnityEngine.UI.Image image = pic.GetComponent<UnityEngine.UI.Image>();
                    string url = FacebookManager.Instance.GetPictureURL(user.Id);
                    if (url != null)
                    {
                        CImageManager.Instance.LoadTournamentImage(user.Id, image, LoadImage);
                    }
                }

                Text name = ObjectUtil.Find(more, "Top" + (i + 1) + "Name", true).GetComponent<Text>();
                name.text = data.Users[user.Id];

                Text point = ObjectUtil.Find(more, "Top" + (i + 1) + "PointValue", true).GetComponent<Text>();
                point.text = user.Point.ToString();

                Text prize = ObjectUtil.Find(more, "Top" + (i + 1) + "PrizeValue", true).GetComponent<Text>();
                float percent = data.PrizePoolList[i];
                prize.text = (data.PrizePool * percent).ToString();
            }

            // The AllPrize labels read PrizePoolList entries 0, 1, 2, 3, 5 and 15, so the list
            // needs at least 16 entries or the index throws.
            Text prize01 = ObjectUtil.Find(more, "AllPrize01", true).GetComponent<Text>();
            float percent01 = data.PrizePoolList[0];
            prize01.text = (data.PrizePool * percent01).ToString();

            Text prize02 = ObjectUtil.Find(more, "AllPrize02", true).GetComponent<Text>();
            percent01 = data.PrizePoolList[1];
            prize02.text = (data.PrizePool * percent01).ToString();

            Text prize03 = ObjectUtil.Find(more, "AllPrize03", true).GetComponent<Text>();
            percent01 = data.PrizePoolList[2];
            prize03.text = (data.PrizePool * percent01).ToString();

            Text prize04 = ObjectUtil.Find(more, "AllPrize04", true).GetComponent<Text>();
            percent01 = data.PrizePoolList[3];
            prize04.text = (data.PrizePool * percent01).ToString();

            Text prize05 = ObjectUtil.Find(more, "AllPrize05", true).GetComponent<Text>();
            percent01 = data.PrizePoolList[5];
            prize05.text = (data.PrizePool * percent01).ToString();

            Text prize06 = ObjectUtil.Find(more, "AllPrize06", true).GetComponent<Text>();
            percent01 = data.PrizePoolList[15];
            prize06.text = (data.PrizePool * percent01).ToString();
        }

        void setTextColor(Text text, bool isMe)
        {
            if (isMe)
            {
                text.color = Color.red;
            }
            else
            {
                text.color = Color.white;
            }
        }

        public void setTourneyEnable()
        {
            // UpdateTimer reads this setting every second, so the panel leaves NotSetting at the
            // next tick.
            Settings.Instance.SetTourneyEnable(1);
        }

        public void toggleMore()
        {
            if (more.activeSelf)
            {
                more.SetActive(false);
            }
            else
            {
                more.SetActive(true);
            }
        }

        public void ShowInfomation()
        {
            if (more.activeSelf)
            {
                more.SetActive(false);
            }

            CGame.Instance.ShowTourneyInfo();
        }
    }
}
