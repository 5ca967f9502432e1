/*
 * Lists received Facebook gifts, one per row, for the gift inbox. SetPrefab runs once: it builds
 * the cell template and makes the view its own data source. For a logged-in player, it also asks
 * Facebook for pending gift requests. RefreshData takes the gift list from GiftManager, and
 * RefreshTableView reloads the rows from it. Cells call back through RefreshNewBadge, SendGiftBack
 * and GiftLayer, which all go to the CGiftsLayer set by SetGiftLayer.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SytaTo
{
	public class CGiftCollectTableView : TableView, ITableViewDataSource {
		private const string TABLE_CELL_NAME = "collectTableCell";
		private const float DEFAULT_CELL_HEIGHT = 104f;

		public const string CELL_NAME = "collectCell";

		private CGiftCollectTableCell m_cellPrefab;
		private float _cellHeight;

		public int m_numRows;
		private int m_numInstancesCreated;

		private List<SevenGift> _lstFBGift;
		private GameObject _prefab;
		private bool _initialize;
		private CGiftsLayer _giftLayer;

		public CGiftsLayer GiftLayer { get { return _giftLayer; } }
		/// <summary>
		/// Does nothing until SetGiftLayer has been called; the same holds for SendGiftBack.
		/// </summary>
		public void RefreshNewBadge() {
			if (_giftLayer != null) {
				_giftLayer.ShowGiftCollectCount (true);
			}
		}

		public void SetScrollbarPostionReset()
		{       
			if (this.ScrollRect != null)
				this.ScrollRect.verticalNormalizedPosition = 1.0f;
		}

		public void SendGiftBack(string userId) {
			if (_giftLayer != null) {
				_giftLayer.SendGiftBack (userId);
			}
		}

		public void RefreshData()
		{
            if (!_initialize || GameUser.Instance.IsGuest())
				return;

			//fb gift list
			_lstFBGift = GiftManager.Instance.FBGifts;
			RefreshTableView ();
		}

		public void SetGiftLayer(CGiftsLayer giftLayer) 
		{
			_giftLayer = giftLayer;
		}

		public void SetPrefab(GameObject prefab1) 
		{
			if (_initialize)
				return;

			_prefab = prefab1;

			InitCellPrefab ();

			dataSource = this;
            if (FacebookManager.Instance.IsLoggedIn())
            {
                FacebookManager.Instance.GetGifts(OnFBGiftCallback);
            }
			// This call returns at its guard, because _initialize is set only afterward.
			RefreshData ();

			_initialize = true;
		}


		//CCell Prefab 생성 및 초기화 
		private void InitCellPrefab() 
		{
			if (m_cellPrefab != null)
				return;

			GameObject obj = new GameObject(TABLE_CELL_NAME);
			obj.AddComponent< RectTransform >();
			obj.transform.SetParent(this.gameObject.transform);

			m_cellPrefab = (CGiftCollectTableCell)obj.AddComponent(typeof(CGiftCollectTableCell));
			if (m_cellPrefab == null)
				return;

			// The prefab instance nested under the template is named collectCell, which is the
			// name CGiftCollectTableCell.Initialize searches for.
			AddCollectCell (obj.transform);

			_cellHeight = DEFAULT_CELL_HEIGHT;
		}

		public bool AddCollectCell(Transform parent)
		{
			bool ret = false;
			if (_prefab != null)
			{
				GameObject obj = null;
				obj = GameObject.Instantiate(_prefab) as GameObject;

				if (obj == null) 
					return ret;

				obj.transform.SetParent (parent);
				obj.transform.localPosition = new Vector3 (0f, 0f, 0f);
				obj.transform.localScale = new Vector3 (1f, 1f, 1f);

				obj.name = CELL_NAME;
				
				ret = true;
			}
			return ret;
		}

		#region FLOLIST
		//페이스북 선물 수신시. request : remove 날려서 '버튼'들을 없앤다
		public void OnFBGiftCallback(bool rv, string json)
		{		
			if (rv) {
				List<FBGift> friendGifts = FacebookManager.Instance.FriendGifts;

				List<string> requestArray = new List<string> ();
				for( int i =0; i<friendGifts.Count; i++) {
					FBGift gift = friendGifts[i];
					requestArray.Add( gift.id );
				}

				// All pending gift request ids are sent for deletion in one call, and the local
				// list is emptied right after.
				FacebookManager.Instance.DeleteRequests (requestArray, OnFBGiftDeleteCallback);
				friendGifts.Clear ();
			}
		}

		public void OnFBGiftDeleteCallback(bool rv, string json)
		{
			if (rv) {
			}
		}
		#endregion

		public void RefreshTableView() {
			// There is one gift per row, so the row count equals the list size.
			m_numRows = _lstFBGift.Count;
			this.ReloadData ();
		}
		//COIN받기 동작 : 받기 버튼처리 후 (cell 전체 초기화후 재설정)
		public void SetOpenedGift(GiftClaim giftClaim) 
		{
			long paycoinPerFriend = 0;
			if (giftClaim.friends.Count > 0) {
				// The payout is split evenly and truncated: 1000 coins over 3 friends gives 333
				// each, and with no friends it stays 0. Every visible cell gets the same amount.
				paycoinPerFriend = (long)(giftClaim.payCoin / giftClaim.friends.Count);
			}
			foreach (KeyValuePair<int, TableViewCell> cell in this.VisibleCells) {
				CGiftCollectTableCell giftCell = cell.Value as CGiftCollectTableCell;
				if (giftCell != null) {
					giftCell.SetOpenedGift (paycoinPerFriend);
				}
			}
		}

		#region TABLE_VIEW_DATA_SOURCE
		public int GetNumberOfRowsForTableView(TableView tableView) 
		{
			return m_numRows;
		}

		public float GetHeightForRowInTableView(TableView tableView, int row) 
		{
			return _cellHeight;
		}

		public TableViewCell GetCellForRowInTableView(TableView tableView, int row) 
		{
			CGiftCollectTableCell cell = tableView.GetReusableCell(m_cellPrefab.reuseIdentifier) as CGiftCollectTableCell;
			if (cell == null)
			{
				cell = Instantiate(m_cellPrefab) as CGiftCollectTableCell;
				cell.transform.localPosition = new Vector3(0f, 0f, 0f);
				// Clones are numbered collectTableCell1, collectTableCell2, and so on.
				cell.name = TABLE_CELL_NAME + (++m_numInstancesCreated).ToString();
				cell.Initialize(this);
			}
			
			// With an empty list the cell is returned without new data.
			if (_lstFBGift.Count > 0) 
			{
				SevenGift gift = _lstFBGift [row];
				// The row is stored on the gift so the cell can pick its alternating background
				// colour.
				gift.row = row;
				cell.SetData (gift);
			}
			return cell;
		}

		public void TableViewCellVisibilityChanged(int row, bool isVisible) 
		{
			if (isVisible) {
				CGiftCollectTableCell cell = (CGiftCollectTableCell)this.GetCellAtRow (row);
			} 
		}
		#endregion 
	}
}
