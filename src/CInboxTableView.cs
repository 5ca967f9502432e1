/*
 * Inbox list that acts as its own TableView data source, with one row per gift in
 * GiftManager.Instance.SevenGifts. SetPrefab runs once: it keeps the row prefab, builds a template
 * cell from it and sets dataSource. RefreshData takes the gift list and reloads, and each row gets
 * a reused or cloned CInboxTableCell filled with its gift. After a claim, cells call back into
 * RefreshTableView, RefreshNewBadge and CloseGiftLayer.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using LitJson;
using VelbeVex;

namespace SytaTo {
  public class CInboxTableView : TableView, ITableViewDataSource {
    private const string TABLE_CELL_NAME = "inboxTableCell";
    private const float DEFAULT_CELL_HEIGHT = 104f;

    public const string CELL_NAME = "inboxCell";
    private CInboxTableCell m_cellPrefab = null;
    private float _cellHeight;
    public int m_numRows;
    private int m_numInstancesCreated = 0;

    private List<SevenGift> _lstSevenGift = null;
    private GameObject _prefab = null;

    private bool _initialize = false;

    CGiftsLayer _giftLayer = null;
    
    public CGiftsLayer GiftLayer {
      get {
        return _giftLayer;
      }
    }

    public void CloseGiftLayer() {
      if (null != _giftLayer) {
        _giftLayer.Hide();
      }
    }

    public void RefreshNewBadge() {
      if (null != _giftLayer) {
        _giftLayer.ShowInboxCount(true);
        _giftLayer.ShowGiftCollectCount(true);
      }
    }

    public void RefreshData() {
      if (!_initialize) {
        return;
      }

      // IsChecked is reset on every gift whenever the data is refreshed.
      _lstSevenGift = GiftManager.Instance.SevenGifts;
      if (_lstSevenGift != null) {
        for(int i = 0; i < _lstSevenGift.Count; ++i) {
          _lstSevenGift[i].IsChecked = false;
        }
      }
      this.RefreshTableView();
    }

    public void SetScrollbarPostionReset() {
      if (ScrollRect != null) {
        // A vertical normalized position of 1 is the top of the ScrollRect.
        ScrollRect.verticalNormalizedPosition = 1f;
      }
    }

    public void SetGiftLayer(CGiftsLayer giftLayer) {
      _giftLayer = giftLayer;
    }

    public void SetPrefab(GameObject prefab1) {
      if (_initialize) {
        return;
      }
      _prefab = prefab1;
      InitCellPrefab();
      dataSource = this;
      RefreshData();
      _initialize = true;
    }
    
    /// <summary>
    /// Builds the template cell: a RectTransform object under the table with a CInboxTableCell
    /// component. It holds a copy of _prefab named "inboxCell", which is the child
    /// CInboxTableCell.Initialize looks for. Row height is fixed at 104.
    /// </summary>
    void InitCellPrefab() {
      if (m_cellPrefab != null) {
        return;
      }

      GameObject defaultCellObj = new GameObject(TABLE_CELL_NAME);
      defaultCellObj.AddComponent(typeof(RectTransform));
      defaultCellObj.transform.SetParent(this.gameObject.transform);

      m_cellPrefab = defaultCellObj.AddComponent(typeof(CInboxTableCell)) as CInboxTableCell;
      if (m_cellPrefab == null) {
        return;
      }
      this.AddTableCell(defaultCellObj.transform);
      _cellHeight = DEFAULT_CELL_HEIGHT;
    }  

    public bool AddTableCell(Transform parent) {
      bool result = false;
      if (_prefab != null) {
        GameObject ms = null;
        ms = GameObject.Instantiate(_prefab) as GameObject;
        if (ms == null) {
          return result;
        }
        ms.transform.SetParent(parent);
        ms.transform.localPosition = new Vector3(0f, 0f, 0f);
        ms.transform.localScale = new Vector3(1f, 1f, 1f);
        ms.name = CELL_NAME;
        result = true;
      }
      return result;
    }

    public void RefreshTableView() {
      // The row count is read from the list before ReloadData queries the data-source methods
      // below, so _lstSevenGift must already be set.
      m_numRows = _lstSevenGift.Count;
      this.ReloadData();
    }

    public int GetNumberOfRowsForTableView(TableView tableView) {
      return m_numRows;
    }

    public float GetHeightForRowInTableView(TableView tableView, int row) {
      return _cellHeight;
    }

    /// <summary>
    /// Uses a cell with the template's reuseIdentifier when the table offers one. Otherwise it
    /// clones the template, names it "inboxTableCell1", "inboxTableCell2" and so on (the prefix
    /// increment starts at 1), and initializes it, so Initialize runs once per instance. The row
    /// index is written onto the gift to drive the background stripes.
    /// </summary>
    public TableViewCell GetCellForRowInTableView(TableView tableView, int row) {
      CInboxTableCell cell = tableView.GetReusableCell(m_cellPrefab.reuseIdentifier) as CInboxTableCell;
      if(cell == null) {
        cell = GameObject.Instantiate(m_cellPrefab) as CInboxTableCell;
        cell.transform.localPosition = new Vector3(0, 0, 0);
        cell.name = TABLE_CELL_NAME + ++m_numInstancesCreated;

        cell.Initialize(this);
      }

      if (_lstSevenGift.Count > 0) {
        SevenGift inboxGift = _lstSevenGift[row];
        inboxGift.row = row;
        cell.SetData(inboxGift);
      }
      return cell;
    }

    public void TableViewCellVisibilityChanged(int row, bool isVisible) {
      if (isVisible) {
        CInboxTableCell cell = (CInboxTableCell)GetCellAtRow(row);
      }
    }

  }

}
