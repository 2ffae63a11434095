using TalraRo.TableXplorer.Common.Infrastructure;
using TalraRo.TableXplorer.Common.UI;
using TalraRo.TableXplorer.Azure.Properties;
using DevExpress.XtraGrid;
using System;
using System.Globalization;

namespace TalraRo.TableXplorer.Azure.Infrastructure
{
    /// <summary>
    /// Shows the table form's loading state and query statistics in its status bar.
    /// </summary>
    internal class TableStatusBarManager : ContextInstance
    {
        public GridControl Grid { get; private set; }

        public void Initialize(GridControl grid)
        {
            Grid = grid;
            GetInstance<TableManager>().IsLoadingChanged += TableManager_IsLoadingChanged;
        }

        public void Refresh()
        {
            var host = Grid.FindForm() as IStatusBarHost;
            if (host == null)
            {
                return;
            }

            TableManager tableManager = GetInstance<TableManager>();
            if (tableManager.IsLoading)
            {
                host.StatusMessage = tableManager.NumberOfRows > 0
                    ? string.Format(Resources.LoadingRows, tableManager.NumberOfRows)
                    : Resources.Loading;
            }
            else if (!string.IsNullOrEmpty(tableManager.ErrorMessage))
            {
                host.StatusMessage = null;
            }
            else
            {
                // ExecutionTime is in ticks.
                TimeSpan time = new TimeSpan(tableManager.ExecutionTime);
                string format = tableManager.NextPartitionKey != null ? Resources.TableStatisticsPlus : Resources.TableStatistics;
                host.StatusMessage = string.Format(
                    format,
                    tableManager.Entities.Count,
                    time.Hours,
                    time.Minutes,
                    time.Seconds,
                    time.Milliseconds,
                    NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
            }
        }

        private void TableManager_IsLoadingChanged(object sender, EventArgs e)
        {
            Refresh();
        }
    }
}
