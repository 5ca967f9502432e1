namespace SytaTo
{
    /// <summary>
    /// What a TableView asks of the object that fills it: the row count, each row's height and the
    /// cell that shows a row.
    /// </summary>
    public interface ITableViewDataSource
    {
        int GetNumberOfRowsForTableView(TableView tableView);
        float GetHeightForRowInTableView(TableView tableView, int row);
        TableViewCell GetCellForRowInTableView(TableView tableView, int row);
    }
}
