using System;
using System.Collections.Generic;
using TalraRo.TableXplorer.Common.Events;

namespace TalraRo.TableXplorer.Common.Infrastructure
{
    /// <summary>
    /// Saved queries, kept per provider under a cookie.
    /// </summary>
    public interface IQueryManager
    {
        void Load(string cookie);
        IList<Query> Get(string cookie);
        void Save(string cookie, IList<Query> queries);
        event EventHandler<GenericEventArgs<string>> QueriesChanged;
    }
}
