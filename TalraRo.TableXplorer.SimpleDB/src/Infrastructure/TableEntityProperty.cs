/*
 * Serializable pair of a property name and its string value.
 */
using System;

namespace TalraRo.TableXplorer.SimpleDB.Infrastructure
{
    [Serializable]
    class TableEntityProperty
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
