/*
 * Settings for filling a whole table: how many rows, where to write them and whether to clear
 * existing data, edited through the table designer.
 */
using MyGeneratorParameters = TalraRo.TableXplorer.SimpleDB.Gen.GeneratorParameters;

namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    using System;

    internal class TableGeneratorParameters : MyGeneratorParameters
    {
        private const int DefaultRowCount = 1000;

        /// <summary>
        /// Unlike the other settings, these are auto-properties and raise no PropertyChanged.
        /// </summary>
        public int RowCount { get; set; }

        public string Destination { get; set; }

        public bool DeleteExistingData { get; set; }

        public TableGeneratorParameters()
        {
            this.RowCount = DefaultRowCount;
        }

        public override Type GetGeneratorType()
        {
            // No generator type exists for a table, so callers must not ask for one.
            throw new NotSupportedException();
        }

        public override Type GetDesignerType()
        {
            return typeof(TableDesigner);
        }
    }
}
