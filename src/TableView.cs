/*
 * Rows are kept in two parallel structures: _rowHeights holds one height per row the data source
 * reported, and _visibleCells maps a row to its cell. ReloadData fills both, and LayoutRows then
 * positions the cells from the summed heights. NotifyCellDimensionsChanged re-runs the same layout
 * after changing one height. The data source is called in a fixed order for each row: height
 * first, then cell.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SytaTo
{
    /// <summary>
    /// A vertical list of rows filled by an ITableViewDataSource (the gift, inbox and invite lists).
    /// ReloadData asks the data source for every row and stacks the cells top-down in the scroll
    /// rect's content (or under this object when there is none); cells of the previous load are
    /// kept, inactive, for GetReusableCell.
    /// </summary>
    public class TableView : MonoBehaviour
    {
        public ITableViewDataSource dataSource;

        private ScrollRect _scrollRect;
        /// <summary>
        /// Keyed by row index. A row whose cell came back null has no entry here, but it still has
        /// a height in _rowHeights.
        /// </summary>
        private readonly Dictionary<int, TableViewCell> _visibleCells = new Dictionary<int, TableViewCell>();
        private readonly Dictionary<string, List<TableViewCell>> _reusableCells = new Dictionary<string, List<TableViewCell>>();
        private readonly List<float> _rowHeights = new List<float>();

        public ScrollRect ScrollRect
        {
            get
            {
                if (_scrollRect == null)
                {
                    _scrollRect = GetComponent<ScrollRect>();
                }
                return _scrollRect;
            }
        }

        /// <summary>
        /// The cells on show, by row.
        /// </summary>
        public Dictionary<int, TableViewCell> VisibleCells
        {
            get { return _visibleCells; }
        }

        public void ReloadData()
        {
            // The old cells are parked before the new load asks for cells, so a data source that
            // calls GetReusableCell from GetCellForRowInTableView can get them back during this
            // same reload.
            foreach (TableViewCell cell in _visibleCells.Values)
            {
                StoreForReuse(cell);
            }
            _visibleCells.Clear();
            _rowHeights.Clear();
            // With no data source the method returns before LayoutRows, so the content keeps its
            // previous height even though every cell is now inactive.
            if (dataSource == null)
            {
                return;
            }

            int rows = dataSource.GetNumberOfRowsForTableView(this);
            Transform content = Content();
            for (int row = 0; row < rows; row++)
            {
                // The height is recorded even when the cell turns out null, so such a row leaves
                // an empty gap. Example: heights 100, 50 and 80 with row 1 null put row 0 at 0 and
                // row 2 at -150, and the content becomes 230 high.
                _rowHeights.Add(dataSource.GetHeightForRowInTableView(this, row));
                TableViewCell cell = dataSource.GetCellForRowInTableView(this, row);
                if (cell == null)
                {
                    continue;
                }
                // Passing false keeps the cell's local position and size values rather than its
                // world placement; LayoutRows overwrites the y values anyway.
                cell.transform.SetParent(content, false);
                cell.gameObject.SetActive(true);
                _visibleCells[row] = cell;
            }
            LayoutRows();
        }

        /// <summary>
        /// A cell put aside by the last ReloadData with this identifier, active again, or null.
        /// </summary>
        public TableViewCell GetReusableCell(string reuseIdentifier)
        {
            List<TableViewCell> cells;
            if (!_reusableCells.TryGetValue(reuseIdentifier, out cells))
            {
                return null;
            }
            // Cells are taken from the end of the list. Entries whose objects were destroyed
            // compare equal to null and are dropped until a live cell is found.
            while (cells.Count > 0)
            {
                TableViewCell cell = cells[cells.Count - 1];
                cells.RemoveAt(cells.Count - 1);
                if (cell != null)
                {
                    cell.gameObject.SetActive(true);
                    return cell;
                }
            }
            return null;
        }

        public TableViewCell GetCellAtRow(int row)
        {
            TableViewCell cell;
            _visibleCells.TryGetValue(row, out cell);
            return cell;
        }

        /// <summary>
        /// Asks the data source for the row's height again and moves the rows below it.
        /// </summary>
        public void NotifyCellDimensionsChanged(int row)
        {
            // Only rows counted by the last ReloadData can be updated; any other index is ignored.
            if (dataSource == null || row < 0 || row >= _rowHeights.Count)
            {
                return;
            }
            _rowHeights[row] = dataSource.GetHeightForRowInTableView(this, row);
            LayoutRows();
        }

        private Transform Content()
        {
            if (ScrollRect != null && ScrollRect.content != null)
            {
                return ScrollRect.content;
            }
            return transform;
        }

        private void StoreForReuse(TableViewCell cell)
        {
            if (cell == null)
            {
                return;
            }
            cell.gameObject.SetActive(false);
            List<TableViewCell> cells;
            if (!_reusableCells.TryGetValue(cell.reuseIdentifier, out cells))
            {
                cells = new List<TableViewCell>();
                _reusableCells[cell.reuseIdentifier] = cells;
            }
            cells.Add(cell);
        }

        private void LayoutRows()
        {
            float top = 0f;
            for (int row = 0; row < _rowHeights.Count; row++)
            {
                TableViewCell cell;
                if (_visibleCells.TryGetValue(row, out cell) && cell != null)
                {
                    RectTransform rt = cell.transform as RectTransform;
                    if (rt != null)
                    {
                        // Rows stack downward from the content's top as negative y offsets, and
                        // each cell's x position is kept.
                        rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, -top);
                        rt.sizeDelta = new Vector2(rt.sizeDelta.x, _rowHeights[row]);
                    }
                    else
                    {
                        cell.transform.localPosition = new Vector3(0f, -top, 0f);
                    }
                }
                top += _rowHeights[row];
            }
            RectTransform content = Content() as RectTransform;
            // The height is set only on a separate scroll-rect content, never on this object
            // itself.
            if (content != null && content != transform)
            {
                content.sizeDelta = new Vector2(content.sizeDelta.x, top);
            }
        }
    }
}
