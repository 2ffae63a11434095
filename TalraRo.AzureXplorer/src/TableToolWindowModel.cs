/*
 * Holds a table's query state and entity lists for a tool window. Fetched entities accumulate in
 * AllEntities, and Entities is the bound list the UI sees. Entities is refilled either wholly or
 * by appending only the new tail.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services.TableService;

namespace TalraRo.AzureXplorer
{
    internal class TableToolWindowModel
    {
        private const int MaxSearchListItems = 10;

        public TableToolWindowModel(IStorageAccount account, string tableName)
        {
            this.Account = account;
            this.TableName = tableName;

            this.Entities = new BindingList<TableEntity>();
            this.SearchList = new List<string>();
            this.EditCache = new Dictionary<int, Dictionary<string, string>>();
        }

        public string TableName { get; private set; }

        public IStorageAccount Account { get; private set; }

        public long ExecutionTime { get; set; }

        public string FilterExpression { get; set; }
        public string NextPartitionKey { get; set; }
        public string NextRowKey { get; set; }

        public string SearchTerm { get; set; }
        public List<string> SearchList { get; private set; }

        private List<TableEntity> AllEntities { get; set; }
        public BindingList<TableEntity> Entities { get; private set; }
        public Dictionary<int, Dictionary<string, string>> EditCache { get; private set; }

        public void SetCurrentSearch(string value)
        {
            SearchTerm = value;
            // Keeps a most-recent-first history of distinct terms, compared case-insensitively. A
            // repeated term is not moved, and a null or empty term only updates SearchTerm.
            if (!string.IsNullOrEmpty(value) && !SearchList.Contains(value, StringComparer.CurrentCultureIgnoreCase))
            {
                SearchList.Insert(0, value);
                // Caps the list at 10: inserting an 11th term drops the one at index 10, the
                // oldest.
                if (SearchList.Count > MaxSearchListItems)
                    SearchList.RemoveAt(MaxSearchListItems);
            }
        }

        public void ApplyCriteria(int startIndex)
        {
            // A nonzero start assumes Entities already holds the first startIndex items;
            // AllEntities must be non-null here.
            if (startIndex == 0)
                this.Entities.Clear();
            
            // Per-item change events are off while adding; the finally block re-enables them and
            // raises one reset even if adding throws.
            this.Entities.RaiseListChangedEvents = false;
            try
            {
                foreach (var item in this.AllEntities.Skip(startIndex))
                {
                    this.Entities.Add(item);
                }
            }
            finally
            {
                this.Entities.RaiseListChangedEvents = true;
                this.Entities.ResetBindings();
            }
        }

        public void AppendEntities(List<TableEntity> entities)
        {
            if (entities == null || entities.Count == 0)
                return;

            var oldCount = 0;

            // The first batch becomes AllEntities itself rather than a copy, so later AddRange
            // calls grow the caller's list.
            if (this.AllEntities == null)
                this.AllEntities = entities;
            else
            {
                oldCount = this.AllEntities.Count;
                this.AllEntities.AddRange(entities);
            }

            // With 50 held plus 20 new this calls ApplyCriteria(50), which adds only items 50 to
            // 69.
            ApplyCriteria(oldCount);
        }

        public void SetEntities(List<TableEntity> entities)
        {
            this.AllEntities = entities;
            ApplyCriteria(0);
        }
    }
}
