/*
 * Shows up to 50 of the player's invitable Facebook friends, two per row, and tracks which of them
 * are checked for an invite. SetPrefab runs once: it builds a cell template from the given prefab
 * and makes the view its own data source. RefreshData samples friends into _lstInvite, and
 * RefreshTableView turns that list into a row count before reloading. GetCellForRowInTableView
 * then maps each row to a pair of list entries. Check state lives on the friend objects, so
 * GetCheckedList reads back whatever SetCheckList or the cells wrote.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SytaTo
{
	public class CFriendInviteTableView : TableView, ITableViewDataSource {
		private const string TABLE_CELL_NAME = "FriendInviteCell";
		private const float DEFAULT_CELL_HEIGHT = 76f;

		public const string LEFT_CELL_NAME = "Left";
		public const string RIGHT_CELL_NAME = "Right";

		private CFriendInviteTableCell m_cellPrefab;
		private float _cellHeight;

		public int m_numRows;
		private int m_numInstancesCreated;

		private List<FBInvitableFriend> _lstInvite;
		private CGiftsLayer _giftLayer;
      
		private GameObject _prefab;
		private bool _initialize;

		public CGiftsLayer GiftLayer { get { return _giftLayer; } }

		public void SetScrollbarPostionReset()
		{       
			if (this.ScrollRect != null)
				this.ScrollRect.verticalNormalizedPosition = 1.0f;
		}

		public void RefreshData()
		{
			if (!_initialize || GameUser.Instance.IsGuest())
				return;

			_lstInvite.Clear();

			int rowcount = 0;
			int cnt = 0;

            // Range on ints excludes the upper bound, so the step is 1 to 8. With more than 50
            // friends the step is kept only if it still leaves at least 50 picks. For example, 200
            // friends and a step of 3 give 200/3 = 66, so every third friend is taken. With 120
            // friends and a step of 4 the result is 30, so the step falls back to 1 and the first
            // 50 are taken.
            int randIndex = UnityEngine.Random.Range(1,9); // 1~8

			int totCnt = FacebookManager.Instance.InvitableFriends.Count;
			if( totCnt > 50 ) {
				int gap = totCnt / randIndex;
				if (gap < 50)
					randIndex = 1;
			} else {
				randIndex = 1;
			}
				
            foreach (KeyValuePair<string, FBInvitableFriend> item in FacebookManager.Instance.InvitableFriends) {
                FBInvitableFriend friend = item.Value;
                // Every friend, picked or not, loses its check mark, so a refresh starts with
                // nothing selected.
                friend.IsChecked = false;
				
                cnt++;
                if ( (cnt % randIndex) == 0 ) {
					// The list is capped at 50 entries whatever the step.
					if(rowcount < 50) {
						_lstInvite.Add (friend);
						rowcount++;
					}
                }
            }
			RefreshTableView ();
		}

		public void SetGiftLayer(CGiftsLayer giftLayer) 
		{
			_giftLayer = giftLayer;
		}

		/// <summary>
		/// Runs once. _initialize is set only after the first RefreshData, so that call returns at
		/// its guard; CGiftsLayer.Init fills the table with Refresh right after.
		/// </summary>
		public void SetPrefab(GameObject prefab1) 
        {
			if (_initialize)
				return;

			_prefab = prefab1;

			// The template must exist before the view becomes its own data source, because
			// GetCellForRowInTableView clones it.
			InitCellPrefab ();

			dataSource = this;
			_lstInvite = new List<FBInvitableFriend> ();
			RefreshData ();

			_initialize = true;
		}

		//CCell Prefab 생성 및 초기화 
		private void InitCellPrefab() 
		{
			if (m_cellPrefab != null)
				return;

			// The template is a bare object under this table that carries the cell component, with
			// an instance of _prefab nested inside it. Each row cell is a clone of this whole
			// object.
			GameObject obj = new GameObject(TABLE_CELL_NAME);
			obj.AddComponent< RectTransform >();
			obj.transform.SetParent(this.gameObject.transform);
	       
			m_cellPrefab = (CFriendInviteTableCell)obj.AddComponent(typeof(CFriendInviteTableCell));
			if (m_cellPrefab == null)
				return;

	       AddTableCell(obj.transform);
	       _cellHeight = DEFAULT_CELL_HEIGHT;
		}

	    private bool AddTableCell(Transform parent)
	    {
	        bool ret = false;
	        if (_prefab != null)
	        {
				GameObject obj = null;
				obj = GameObject.Instantiate(_prefab) as GameObject;

				if (obj == null) 
					return ret;
				
	            obj.transform.SetParent(parent);
				obj.transform.localPosition = new Vector3 (0f, -50f, 0f);
				obj.transform.localScale = new Vector3 (1f, 1f, 1f);
	            ret = true;
	        }
	        return ret;
	    }

	    public void RefreshTableView() {
			// Two friends share a row, so the count rounds up: 5 friends give 3 rows, and 0
			// friends give 0 rows.
			m_numRows = Mathf.CeilToInt (_lstInvite.Count / 2f);
			if (_lstInvite.Count == 1 || _lstInvite.Count == 2) {
				m_numRows = 1;
			}
			this.ReloadData ();
        }

		public void SetCheckAll(bool active)
		{
            if (_giftLayer != null) {
                _giftLayer.SetInviteCheckAll(active);
            }
		}

		private void SetCheckList(bool check)
		{
			if (_lstInvite == null)
				return;

			for (int i = 0; i < _lstInvite.Count; i++) {
                FBInvitableFriend friend = _lstInvite[i];
				if (check) {
					// Checking marks only the first 50 entries, while unchecking clears every
					// entry.
					if (i < 50) {
						friend.IsChecked = check;
					}
				} else {
					friend.IsChecked = check;
				}
			}	

			// Only cells currently on screen are updated directly here; ClearCheckList also
			// reloads the table afterward.
			foreach (KeyValuePair<int, TableViewCell> cell in this.VisibleCells) {
				CFriendInviteTableCell inviteCell = cell.Value as CFriendInviteTableCell;
				if (inviteCell != null) {
					inviteCell.SetCheck (check);
				}
            }
		}
			
		//선택된 목록 리턴 
		public List<FBInvitableFriend> GetCheckedList()
		{
			List<FBInvitableFriend> list = new List<FBInvitableFriend> ();

			if (_lstInvite == null)
				return list;

			for (int i = 0; i < _lstInvite.Count; i++) {
                FBInvitableFriend friend = _lstInvite[i];
                if (friend.IsChecked) {
					list.Add(friend);
				}
			}	
			return list;
		}

		//리스트 초기화 
		public void ClearCheckList()
		{
			SetCheckList (false);
			// Reloading makes every row, including recycled cells, bind again from the now
			// unchecked list.
			RefreshTableView ();
		}

		//리스트 전체 선택 
		public void SetCheckAllList(bool active)
		{
			SetCheckList (active);
		}

		//페이스북 초대 완료 
		public void OnFBInviteCompleteDelegate()
		{
			// After an invite the list is sampled again, which may pick a different set of friends
			// and clears all checks.
			RefreshData ();
		}

		//페이스북 초대 실패 
		public void OnFBInviteErrorDelegate(string status, string message)
		{
			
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
			CFriendInviteTableCell cell = tableView.GetReusableCell(m_cellPrefab.reuseIdentifier) as CFriendInviteTableCell;
			if (cell == null)
			{
				// No recycled cell was available, so a new clone of the template is made and
				// numbered FriendInviteCell1, FriendInviteCell2, and so on.
				cell = Instantiate(m_cellPrefab) as CFriendInviteTableCell;
				cell.transform.localPosition = new Vector3(0f, 0f, 0f);
				cell.name = TABLE_CELL_NAME + (++m_numInstancesCreated).ToString();
				cell.Initialize(this);
			}

            FBInvitableFriend leftFriend = null;
			FBInvitableFriend rightFriend = null;
			// Row r shows entries 2r and 2r+1. With 5 friends, row 2 gets entry 4 on the left and
			// null on the right.
			int leftIndex = 2 * row;
			int rightIndex = leftIndex + 1;

			if (leftIndex < _lstInvite.Count) {
				leftFriend = _lstInvite[leftIndex];
			}
			if (rightIndex < _lstInvite.Count) {
				rightFriend = _lstInvite[rightIndex];
			}
			cell.SetData (row, leftFriend, rightFriend);
			return cell;
		}

		public void TableViewCellVisibilityChanged(int row, bool isVisible) 
		{
			if (isVisible) {
				CFriendInviteTableCell cell = (CFriendInviteTableCell)this.GetCellAtRow (row);
				this.NotifyCellDimensionsChanged (row);
			} 
		}
		#endregion 
	}
}
