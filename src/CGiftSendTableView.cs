using System;
using System.Collections.Generic;
using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
#if USE_FB
using Facebook.Unity;
#endif

namespace SytaTo
{
    public class CGiftSendTableView : TableView, ITableViewDataSource
    {
        //------------------------------------------------------------------------------------------
        //                               Prefab  .
        //------------------------------------------------------------------------------------------
        private const string HEART_GIFT_ID = "-1004";
        private const string TABLE_CELL_NAME = "SendCell";
        private const float DEFAULT_CELL_HEIGHT = 76f;
        public const string LEFT_CELL_NAME = "Left";
        public const string RIGHT_CELL_NAME = "Right";

        private CGiftSendTableCell m_cellPrefab;
        private float _cellHeight = DEFAULT_CELL_HEIGHT;
        public int m_numRows = 0;
        private int m_numInstancesCreated = 0;
        private List<FBFriend> _lstSend = null;
        private GameObject _hgPrefab = null;
        private GameObject _prefab = null;
        private CGiftsLayer _giftLayer;
        private bool _initialize = false;

        public void SetGiftLayer (CGiftsLayer giftLayer)
        {
            _giftLayer = giftLayer;
        }

        public void SetScrollbarPostionReset ()
        {
            if (ScrollRect != null) {
                ScrollRect.verticalNormalizedPosition = 1f;
            }
        }

        private FBFriend CreateHeartGiftBar ()
        {
            FBFriend fb = new FBFriend ();

            fb.Id = HEART_GIFT_ID;
            fb.Name = "Heart Gift";
            fb.FirstName = "Heart";
            fb.LastName = "Gift";

            return fb;
        }

        public void RefreshData ()
        {
            if (!_initialize || GameUser.Instance.IsGuest ()) {
                return;
            }

            List<FBFriend> friends = FacebookManager.Instance.Friends;

            _lstSend.Clear ();

            FBFriend heartGiftBar = CreateHeartGiftBar ();
            _lstSend.Add (heartGiftBar);

            for (int i = 0; i < friends.Count; i++) {
                FBFriend f = friends [i];
                f.IsChecked = false;
                if(!f.IsGiftExpired() && i < 50)  // 친구 50명만 표시
                    _lstSend.Add (f);
            }

            RefreshTableView ();
        }

        public void ClearData ()
        {
            _lstSend.Clear ();

            if (_initialize) {
                RefreshTableView ();
            }
        }

        //////////////////////////////////////////////////////////////////////////////////////
        //                    Prefab 
        //////////////////////////////////////////////////////////////////////////////////////
        public void SetPrefab (GameObject prefab1)
        {
            if (_initialize) {
                return;
            }
            _prefab = prefab1;

            _lstSend = new List<FBFriend> ();

            _hgPrefab = CSceneManager.Instance.LoadAssetPrefab ("inbox", "GiftHeart");

            InitCellPrefab ();

            dataSource = this;
            RefreshData ();

            _initialize = true;
        }

        private void InitCellPrefab ()
        {
            if (m_cellPrefab != null) {
                return;
            }

            GameObject goCell = new GameObject (TABLE_CELL_NAME);
            goCell.AddComponent<RectTransform> ();
            goCell.transform.SetParent (this.gameObject.transform);

#pragma warning disable 414
            m_cellPrefab = goCell.AddComponent (typeof(CGiftSendTableCell)) as CGiftSendTableCell;
#pragma warning restore 414
            if (m_cellPrefab == null) {
                return;
            }

            AddHeartGiftCell (goCell.transform);
            AddTableCell (goCell.transform);
            _cellHeight = DEFAULT_CELL_HEIGHT;
        }

        private void AddHeartGiftCell (Transform parent)
        {
            if (_hgPrefab != null) {
                _hgPrefab.transform.SetParent (parent);
                _hgPrefab.name = "HeartGift";
                _hgPrefab.transform.localPosition = new Vector3 (0f, 0f, 0f);
                _hgPrefab.transform.localScale = new Vector3 (1f, 1f, 1f);
                _hgPrefab.SetActive (false);
            }
        }

        private bool AddTableCell (Transform parent)
        {
            bool ret = false;

            if (_prefab != null) {
                GameObject prefab = null;
                prefab = GameObject.Instantiate (_prefab) as GameObject;
                prefab.transform.SetParent (parent);
                prefab.name = "SendGift";
                prefab.transform.localPosition = new Vector3 (0f, 0f, 0f);
                prefab.transform.localScale = new Vector3 (1f, 1f, 1f);
                ret = true;
            }
            return ret;
        }

        private void RefreshTableView ()
        {
            if (_lstSend.Count > 1) {
                int cnt1 = (_lstSend.Count - 1) / 2;
                int cnt2 = (_lstSend.Count - 1) % 2;
                m_numRows = cnt1 + cnt2 + 1;
            } else {
                m_numRows = _lstSend.Count > 0 ? 1 : 0;
            }

            ReloadData ();
        }

        public void SetCheckAll (bool active)
        {
            if (_giftLayer != null) {
                _giftLayer.SetSendCheckAll (active);
            }
        }

        public List<string> GetCheckedList ()
        {
            List<string> lstAll = new List<string> ();
            for (int i = 0; i < _lstSend.Count; i++) {
                FBFriend f = _lstSend [i];
                if (f.IsChecked) {
                    if (f.Id != HEART_GIFT_ID) {
                        lstAll.Add (f.Id);
                    }
                }
            }

            return lstAll;
        }

        public void SetCheckAllList (bool check)
        {
            if (_lstSend == null) {
                return;
            }

            for (int i = 0; i < _lstSend.Count; i++) {
                FBFriend fb = _lstSend [i];
                if (fb.Id != HEART_GIFT_ID) {
                    fb.IsChecked = check;
                }
            }

            foreach (KeyValuePair<int, TableViewCell> cellPair in VisibleCells)
            {
                CGiftSendTableCell cell = cellPair.Value as CGiftSendTableCell;
                if (cell != null) {
                    cell.SetCheck (check);
                }
            }
        }

        public bool IsCheckedAllData ()
        {
            List<string> lstAll = GetCheckedList ();
            return (_lstSend.Count - 1) == lstAll.Count;
        }

        //////////////////////////////////////////////////////////////////////////////////////
        //                    TableView 
        //////////////////////////////////////////////////////////////////////////////////////
        public int GetNumberOfRowsForTableView (TableView tableView)
        {
            return m_numRows;
        }

        public float GetHeightForRowInTableView (TableView tableView, int row)
        {
            return _cellHeight;
        }

        public TableViewCell GetCellForRowInTableView (TableView tableView, int row)
        {
            CGiftSendTableCell cell = tableView.GetReusableCell (m_cellPrefab.reuseIdentifier) as CGiftSendTableCell;

            if (cell == null) {
                cell = GameObject.Instantiate (m_cellPrefab) as CGiftSendTableCell;
                cell.transform.localPosition = new Vector3 (0f, 0f, 0f);
                cell.name = TABLE_CELL_NAME + ++m_numInstancesCreated;
                cell.Initialize(this);
            }

            if (row == 0) {
                FBFriend heartGiftBar = _lstSend [row];
                cell.SetData (row, heartGiftBar);
            } else {
                FBFriend leftFriend = null;
                FBFriend rightFriend = null;
                int j = 2 * row - 1;
                int k = 2 * row;
                if (j < _lstSend.Count) {
                    leftFriend = _lstSend [j];
                }
                if (k < _lstSend.Count) {
                    rightFriend = _lstSend [k];
                }
                cell.SetData (row, leftFriend, rightFriend);
            }

            return cell;
        }

        /*///////////////////////////////////////////////////////////////////////////////////////
        //                   Cell  .
        ///////////////////////////////////////////////////////////////////////////////////////*/
        public void TableViewCellVisibilityChanged (int row, bool isVisible)
        {
            if (isVisible) {

#pragma warning disable 219
                CGiftSendTableCell cell = (CGiftSendTableCell)this.GetCellAtRow (row);

                NotifyCellDimensionsChanged (row);
#pragma warning restore 219
            }
        }

    }
}
