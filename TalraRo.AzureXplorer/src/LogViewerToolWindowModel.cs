/*
 * Holds the state of a log viewer: the subscription, plus either a hosted service and slot or a
 * deployment, the filter settings, the date-range choices, and the loaded log entries kept as
 * batches. AddRawData stores each incoming batch and, while any filter is active, also stores a
 * filtered copy. ReloadFiltered rebuilds every filtered batch from the raw ones, and Data picks
 * raw or filtered. SetCurrentSearch and SetIsSearchFiltered refilter on their own. Assigning
 * Source or LogLevel does not, so callers must run ReloadFiltered afterwards.
 */
namespace TalraRo.AzureXplorer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TalraRo.AzureXplorer.Common;
    using TalraRo.AzureXplorer.LogViewer;
    using TalraRo.AzureXplorer.Services.ManagementService;
    using Microsoft.WindowsAzure.Diagnostics;

    class LogViewerToolWindowModel
    {
        /// <summary>
        /// Once the search history exceeds this count, the oldest terms are dropped.
        /// </summary>
        const int MaxSearchListItems = 10;

        public ISubscriptionProperties Subscription { get; private set; }
        public Deployment Deployment { get; set; }
        /// <summary>
        /// Nullable because only the service-and-slot constructor sets it.
        /// </summary>
        public DeploymentSlot? Slot { get; private set; }
        public HostedService Service { get; private set; }
        public string Source { get; set; }
        public LogType LogType { get; set; }
        public LogLevel LogLevel { get; set; }
        public string SearchTerm { get; set; }
        public List<string> SearchList { get; private set; }
        public bool IsSearchFiltered { get; private set; }

        /// <summary>
        /// Each inner list is one non-empty batch passed to AddRawData. While a filter is active,
        /// FilteredData holds one list per raw batch, in the same order, even when that list is
        /// empty.
        /// </summary>
        public List<List<LogEntry>> RawData { get; private set; }
        public List<List<LogEntry>> FilteredData { get; private set; }

        public int FromDateCurrentIndex { get; set; }
        /// <summary>
        /// Pairs a display label with a delegate that computes a UTC time when it is called, so
        /// "hours ago" is measured from the moment of evaluation.
        /// </summary>
        public List<Tuple<string, Func<DateTime>>> FromDateList { get; private set; }

        public int ToDateCurrentIndex { get; set; }
        public List<Tuple<string, Func<DateTime>>> ToDateList { get; private set; }

        #region Constructors

        /// <summary>
        /// Shared setup for both public constructors: empty data lists, the default log type and
        /// both date choice lists.
        /// </summary>
        private LogViewerToolWindowModel(ISubscriptionProperties subscription)
        {
            this.Subscription = subscription;

            this.RawData = new List<List<LogEntry>>();
            this.FilteredData = new List<List<LogEntry>>();
            this.SearchList = new List<string>();

            this.LogType = LogType.AzureLog;

            this.FromDateList = new List<Tuple<string, Func<DateTime>>>()
            {
                new Tuple<string, Func<DateTime>>(Resources.HourAgo, () => DateTime.UtcNow.AddHours(-1)),
                new Tuple<string, Func<DateTime>>(Resources.ThreeHoursAgo, () => DateTime.UtcNow.AddHours(-3)),
                new Tuple<string, Func<DateTime>>(Resources.SixHoursAgo, () => DateTime.UtcNow.AddHours(-6)),
                new Tuple<string, Func<DateTime>>(Resources.TwelveHoursAgo, () => DateTime.UtcNow.AddHours(-12)),
                new Tuple<string, Func<DateTime>>(Resources.DayAgo, () => DateTime.UtcNow.AddDays(-1)),
                new Tuple<string, Func<DateTime>>(Resources.CustomDate, () => DateTime.UtcNow)
            };

            this.ToDateList = new List<Tuple<string, Func<DateTime>>>()
            {
                new Tuple<string, Func<DateTime>>(Resources.Now, () => DateTime.UtcNow),
                new Tuple<string, Func<DateTime>>(Resources.CustomDate, () => DateTime.UtcNow)
            };
        }

        /// <summary>
        /// Leaves Deployment null.
        /// </summary>
        public LogViewerToolWindowModel(ISubscriptionProperties subscription, HostedService service, DeploymentSlot slot) : this(subscription)
        {
            this.Service = service;
            this.Slot = slot;
        }

        /// <summary>
        /// Leaves Service and Slot null.
        /// </summary>
        public LogViewerToolWindowModel(ISubscriptionProperties subscription, Deployment deployment) : this(subscription)
        {
            this.Deployment = deployment;
        }

        #endregion

        public void SetIsSearchFiltered(bool value)
        {
            this.IsSearchFiltered = value;
            // With an empty term the search flag does not change the filter outcome, so there is
            // nothing to rebuild.
            if (!string.IsNullOrEmpty(this.SearchTerm))
                this.ReloadFiltered();
        }

        public void SetCurrentSearch(string value)
        {
            this.SearchTerm = value;
            // Terms are de-duplicated case-insensitively, and a term already in the list keeps its
            // position. With 10 terms stored, inserting a new one at index 0 gives 11, and
            // RemoveAt(10) drops the oldest.
            if (!string.IsNullOrEmpty(value) && !this.SearchList.Contains(value, StringComparer.CurrentCultureIgnoreCase))
            {
                this.SearchList.Insert(0, value);

                if (this.SearchList.Count > MaxSearchListItems)
                    this.SearchList.RemoveAt(MaxSearchListItems);
            }

            if (this.IsSearchFiltered)
                this.ReloadFiltered();
        }

        public void ClearData()
        {
            this.RawData.Clear();
            this.FilteredData.Clear();
        }

        public void AddRawData(List<LogEntry> data)
        {
            // Null or empty batches are ignored, so raw and filtered batches stay paired.
            if (data != null && data.Count > 0)
            {
                // Add raw data regardless of current filter
                this.RawData.Add(data);

                // This is the same active-filter test used by ReloadFiltered and negated in Data.
                // When no filter is active, FilteredData is left untouched and Data returns
                // RawData.
                if (!string.IsNullOrEmpty(this.Source) || this.LogLevel != LogLevel.Undefined || (this.IsSearchFiltered && !string.IsNullOrEmpty(this.SearchTerm)))
                {
                    var filteredData = (IEnumerable<LogEntry>)data;

                    // Filter by source role / source
                    if (!string.IsNullOrEmpty(this.Source))
                    {
                        var allRolesString = "(" + Resources.All + ")";
                        // A source ending in the All marker selects a whole role. The length check
                        // needs at least one character before the separator. For example, if the
                        // marker were "(All)" (length 5), then "WebRole (All)" (length 13) gives
                        // Substring(0, 13-5-1 = 7) = "WebRole". Any other source must equal the
                        // entry's Source, ignoring case.
                        if (this.Source.EndsWith(allRolesString, StringComparison.Ordinal) && this.Source.Length > allRolesString.Length + 1)
                        {
                            var roleName = this.Source.Substring(0, this.Source.Length - allRolesString.Length - 1).Trim();
                            filteredData = filteredData.Where(x => string.Equals(roleName, x.SourceRole, StringComparison.CurrentCultureIgnoreCase));
                        }
                        else
                            filteredData = filteredData.Where(x => string.Equals(this.Source, x.Source, StringComparison.CurrentCultureIgnoreCase));
                    }

                    // Filter by log level
                    if (this.LogLevel != LogLevel.Undefined)
                        filteredData = filteredData.Where(x => x.Level == (int)this.LogLevel);

                    // Filter by search term
                    if (this.IsSearchFiltered && !string.IsNullOrEmpty(this.SearchTerm))
                        filteredData = filteredData.Where(x =>
                            {
                                // A match on any of these fields keeps the entry. EventId is
                                // turned into text so that digit substrings can match.
                                foreach (var item in new string[] {x.PartitionKey, x.RowKey, x.ProviderName, x.Message, x.EventId.ToString() })
                                    if (!string.IsNullOrEmpty(item) && item.IndexOf(this.SearchTerm, StringComparison.CurrentCultureIgnoreCase) >= 0)
                                        return true;

                                return false;
                            });

                    // ToList evaluates the query now. The Where lambdas read this.Source,
                    // this.LogLevel and this.SearchTerm, so deferring evaluation would apply
                    // whatever values are current later.
                    this.FilteredData.Add(filteredData.ToList());
                }
            }
        }

        /// <summary>
        /// Rebuilds FilteredData from every raw batch using the current settings. When no filter is
        /// active it stays empty, since Data then reads RawData.
        /// </summary>
        public void ReloadFiltered()
        {
            this.FilteredData.Clear();

            if (!string.IsNullOrEmpty(this.Source) || this.LogLevel != LogLevel.Undefined || (this.IsSearchFiltered && !string.IsNullOrEmpty(this.SearchTerm)))
            {
                foreach (var entryList in this.RawData)
                {
                    var filteredEntries = (IEnumerable<LogEntry>)entryList;

                    // Filter by source role / source
                    if (!string.IsNullOrEmpty(this.Source))
                    {
                        var allRolesString = "(" + Resources.All + ")";
                        if (this.Source.EndsWith(allRolesString, StringComparison.Ordinal) && this.Source.Length > allRolesString.Length + 1)
                        {
                            var roleName = this.Source.Substring(0, this.Source.Length - allRolesString.Length - 1).Trim();
                            filteredEntries = filteredEntries.Where(x => string.Equals(roleName, x.SourceRole, StringComparison.CurrentCultureIgnoreCase));
                        }
                        else
                            filteredEntries = filteredEntries.Where(x => string.Equals(this.Source, x.Source, StringComparison.CurrentCultureIgnoreCase));
                    }

                    // Filter by log level
                    if (this.LogLevel != LogLevel.Undefined)
                        filteredEntries = filteredEntries.Where(x => x.Level == (int)this.LogLevel);

                    // Filter by search term
                    if (this.IsSearchFiltered && !string.IsNullOrEmpty(this.SearchTerm))
                        filteredEntries = filteredEntries.Where(x =>
                        {
                            foreach (var item in new string[] { x.PartitionKey, x.RowKey, x.ProviderName, x.Message, x.EventId.ToString() })
                                if (!string.IsNullOrEmpty(item) && item.IndexOf(this.SearchTerm, StringComparison.CurrentCultureIgnoreCase) >= 0)
                                    return true;

                            return false;
                        });

                    // Stores one list per raw batch, even when it is empty, which keeps the order
                    // aligned with RawData.
                    this.FilteredData.Add(filteredEntries.ToList());
                }
            }
        }

        /// <summary>
        /// To be used when displaying data (Raw or Filtered, depending on current filter)
        /// </summary>
        public List<List<LogEntry>> Data
        {
            get
            {
                // This must remain the exact negation of the active-filter test in AddRawData and
                // ReloadFiltered, or it would return a FilteredData that was never filled.
                if (string.IsNullOrEmpty(this.Source) && this.LogLevel == LogLevel.Undefined && (!this.IsSearchFiltered || string.IsNullOrEmpty(this.SearchTerm)))
                    return this.RawData;

                return this.FilteredData;
            }
        }
    }
}
