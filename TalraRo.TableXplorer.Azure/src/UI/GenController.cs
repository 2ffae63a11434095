using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.TableXplorer.Azure.Gen;
using TalraRo.TableXplorer.Azure.Helpers;
using TalraRo.TableXplorer.Azure.Infrastructure;
using TalraRo.TableXplorer.Azure.Properties;
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.Azure.UI
{
    /// <summary>
    /// The test data generator's logic: the list of generated properties (index 0 holds the table
    /// settings, 1 the PartitionKey and 2 the RowKey) and the run that writes the rows.
    /// </summary>
    internal class GenController
    {
        private const int BatchSize = 100;

        public GenController(IStorageAccount account, string table)
        {
            Model = new GenModel(account, table);
            InitGeneratorsMap();
            AddStandardProperties();
        }

        public GenModel Model { get; private set; }

        private Dictionary<string, Type> GeneratorsMap { get; set; }

        public bool IsValid(int index)
        {
            return CreateGenerator(index).IsValid();
        }

        /// <summary>
        /// Generates the rows and inserts them in batches of one partition key; a failed batch is
        /// logged and counts no rows. Returns the number of rows written.
        /// </summary>
        public long GenerateData(IStorageAccount account, string tableName, int totalRowCount, List<GenProperty> props, bool clearExistingData, bool useMultipleThreads,
            CancellationToken token, Action<string> logCallback, Action<int, string> progressCallback)
        {
            if (clearExistingData)
            {
                progressCallback(0, Resources.DeletingExistingData);
                ImportController.DeleteExistingData(account, tableName, token, progressCallback);
            }

            progressCallback(0, Resources.GeneratingData);

            // props[0] gives the PartitionKey, props[1] the RowKey, the rest the properties.
            var generators = props.Select(x => new { x.Name, x.Type, Generator = CreateGenerator(x.Parameters) }).ToArray();
            var options = new ParallelOptions { MaxDegreeOfParallelism = useMultipleThreads ? Environment.ProcessorCount : 1, CancellationToken = token };
            long written = 0;
            var pending = new List<TableEntity>();

            for (int row = 0; row < totalRowCount || pending.Count > 0; )
            {
                token.ThrowIfCancellationRequested();
                if (row < totalRowCount)
                {
                    var entity = new TableEntity(
                        Convert.ToString(generators[0].Generator.Next(), CultureInfo.InvariantCulture),
                        Convert.ToString(generators[1].Generator.Next(), CultureInfo.InvariantCulture));
                    for (int i = 2; i < generators.Length; i++)
                    {
                        entity.AddProperty(new TableEntityProperty(generators[i].Name) { Type = generators[i].Type, Value = generators[i].Generator.Next() });
                    }
                    pending.Add(entity);
                    row++;
                }

                if (pending.Count >= BatchSize * 10 || (row >= totalRowCount && pending.Count > 0))
                {
                    // The same keys may come out twice in a batch; the later entity wins.
                    var batches = pending.GroupBy(x => x.PartitionKey, StringComparer.Ordinal)
                        .SelectMany(g => g.GroupBy(x => x.RowKey, StringComparer.Ordinal).Select(x => x.Last())
                            .Select((e, i) => new { e, i }).GroupBy(x => x.i / BatchSize, x => x.e))
                        .Select(g => g.ToList())
                        .ToList();
                    Parallel.ForEach(batches, options, batch =>
                    {
                        try
                        {
                            new TableContext(account).InsertBatch(tableName, batch);
                            Interlocked.Add(ref written, batch.Count);
                        }
                        catch (Exception exc)
                        {
                            logCallback(string.Format(CultureInfo.CurrentCulture, "{0}: {1}", batch[0].PartitionKey, exc.GetExceptionMessage()));
                        }
                    });
                    pending.Clear();
                    progressCallback(totalRowCount > 0 ? (int)(100L * row / totalRowCount) : 100, string.Format(Resources.GeneratingDataRows, written));
                }
            }

            progressCallback(100, Resources.Finishing);
            return written;
        }

        /// <summary>
        /// Property names must be unique and every generator's parameters valid; the table
        /// settings at index 0 are not checked.
        /// </summary>
        public bool ValidateModel(out string message)
        {
            var duplicates = Model.Properties.Skip(1).GroupBy(x => x.Name, StringComparer.Ordinal).Where(x => x.Count() > 1).Select(x => x.Key).ToList();
            if (duplicates.Count > 0)
            {
                message = string.Format(Error.DuplicatePropertyNames, string.Join(", ", duplicates));
                return false;
            }

            for (int i = 1; i < Model.Properties.Count; ++i)
            {
                var generator = CreateGenerator(i);
                if (!generator.IsValid())
                {
                    message = Model.Properties[i].Name + ": " + (generator.Error ?? Error.InvalidGeneratorParameters);
                    return false;
                }
            }

            message = null;
            return true;
        }

        public BaseGenerator CreateGenerator(int index)
        {
            return CreateGenerator(Model.Properties[index].Parameters);
        }

        public BaseGenerator CreateGenerator(GeneratorParameters @params)
        {
            var generator = (BaseGenerator)Activator.CreateInstance(@params.GetGeneratorType());
            generator.Initialize(@params);
            return generator;
        }

        public Control CreateDesigner(GeneratorParameters @params)
        {
            return (Control)Activator.CreateInstance(@params.GetDesignerType(), @params);
        }

        public GeneratorDescriptionAttribute[] GetDescriptorsForType(EntityPropertyType type)
        {
            return GeneratorsMap.Values.Select(GetGeneratorDescriptor).Where(x => x.AppliesTo == type).OrderBy(x => x.GeneratorName).ToArray();
        }

        public void RenameProperty(int index, string newName)
        {
            Model.Properties[index].Name = newName;
        }

        public void RemoveProperty(int index)
        {
            Model.Properties.RemoveAt(index);
        }

        public int AddProperty()
        {
            Model.Properties.Add(new GenProperty
            {
                Name = Resources.NewProperty,
                Type = EntityPropertyType.String,
                Parameters = new StringGeneratorParameters(),
                GeneratorGuid = GetGeneratorGuid(typeof(StringGenerator))
            });
            return Model.Properties.Count - 1;
        }

        private void AddStandardProperties()
        {
            Model.Properties.Add(new GenProperty
            {
                Name = Resources.Table,
                Parameters = new TableGeneratorParameters { Destination = Model.Table },
                GeneratorGuid = Guid.Empty.ToString()
            });
            Model.Properties.Add(new GenProperty
            {
                Name = Resources.PartitionKey,
                Type = EntityPropertyType.String,
                Parameters = new ConstantGeneratorParameters(),
                GeneratorGuid = GetGeneratorGuid(typeof(ConstantGenerator))
            });
            Model.Properties.Add(new GenProperty
            {
                Name = Resources.RowKey,
                Type = EntityPropertyType.String,
                Parameters = new FormattedInt32GeneratorParameters { IsSequential = true },
                GeneratorGuid = GetGeneratorGuid(typeof(FormattedInt32Generator))
            });
        }

        private void InitGeneratorsMap()
        {
            var types = new[]
            {
                typeof(BinaryGenerator),
                typeof(BooleanGenerator),
                typeof(ConstantGenerator),
                typeof(DateTimeGenerator),
                typeof(DoubleGenerator),
                typeof(GuidGenerator),
                typeof(IdentityGenerator),
                typeof(Int32Generator),
                typeof(FormattedInt32Generator),
                typeof(FormattedInt64Generator),
                typeof(Int64Generator),
                typeof(RegexpGenerator),
                typeof(StringGenerator),
                typeof(TextLinesGenerator),
                typeof(TextShuffleGenerator)
            };
            GeneratorsMap = types.ToDictionary(GetGeneratorGuid, x => x, StringComparer.OrdinalIgnoreCase);
        }

        private static GeneratorDescriptionAttribute GetGeneratorDescriptor(Type generator)
        {
            return generator.GetCustomAttributes(typeof(GeneratorDescriptionAttribute), false).Cast<GeneratorDescriptionAttribute>().FirstOrDefault();
        }

        private static string GetGeneratorGuid(Type generator)
        {
            return GetGeneratorDescriptor(generator).Guid;
        }
    }
}
