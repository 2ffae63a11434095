/*
 * Keeps the status bar of the grid's form in step with the TableManager. Initialize stores the
 * grid and subscribes to IsLoadingChanged, and each change of that flag calls Refresh. Refresh
 * shows a loading message, clears the message when there is an error, or shows the entity count
 * and execution time. Initialize must run before Refresh, since Refresh reads Grid.
 */
using TalraRo.TableXplorer.Common.Infrastructure;
using TalraRo.TableXplorer.Common.UI;
using TalraRo.TableXplorer.SimpleDB.Properties;
using DevExpress.XtraGrid;
using System;
using System.Globalization;

namespace TalraRo.TableXplorer.SimpleDB.Infrastructure
{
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
            // The cast throws if the form does not implement IStatusBarHost; if the grid is on no
            // form, the cast gives null and the assignments below fail.
            var controller = (IStatusBarHost)Grid.FindForm();
            TableManager tableManager = GetInstance<TableManager>();
            if (tableManager.IsLoading)
            {
                if (tableManager.NumberOfRows > 0)
                {
                    controller.StatusMessage = string.Format(Resources.LoadingRows, tableManager.NumberOfRows.ToString());
                }
                else
                {
                    controller.StatusMessage = Resources.Loading;
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(tableManager.ErrorMessage))
                {
                    // Clearing the message keeps earlier statistics from showing after a failed
                    // load.
                    controller.StatusMessage = null;
                }
                else
                {
                    // ExecutionTime is read as a tick count, so 10000000 gives one second.
                    TimeSpan tspan = new TimeSpan(tableManager.ExecutionTime);
                    // A non-null NextToken selects the Plus variant of the statistics text.
                    string str = (tableManager.NextToken != null) ? Resources.TableStatisticsPlus : Resources.TableStatistics;
                    controller.StatusMessage = string.Format(
                        str,
                        tableManager.Entities.Count,
                        tspan.Hours,
                        tspan.Minutes,
                        tspan.Seconds,
                        tspan.Milliseconds,
                        NumberFormatInfo.CurrentInfo.NumberDecimalSeparator
                    );
                }
            }
        }

        private void TableManager_IsLoadingChanged(object sender, EventArgs e)
        {
            Refresh();
        }
    }
}
