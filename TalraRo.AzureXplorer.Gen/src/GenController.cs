/*
 * Drives test-data generation for one storage table through a GenModel seeded with a
 * table-settings entry, then PartitionKey and RowKey, after which the form can add, rename and
 * remove more properties. On construction it maps each known generator's GUID to its type.
 * ValidateModel checks names and generator parameters before GenerateData runs. GenerateData
 * builds one generator per property, can first clear the table page by page, then creates rows and
 * writes them in groups of BatchSize, split by partition key. Progress and cancellation pass
 * through the hourglass dialog's worker callback.
 */
namespace TalraRo.AzureXplorer.Gen
{
    using System;
    using System.Collections.Generic;
    using System.Data.Services.Common;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Forms;
    using TalraRo.AzureXplorer.Common;
    using TalraRo.AzureXplorer.Common.UI;
    using TalraRo.AzureXplorer.Services;
    using TalraRo.AzureXplorer.Services.TableService;

    using VSXtra;
    using VSXtra.Shell;

    using Resources = TalraRo.AzureXplorer.Gen.Properties.Resources;

    internal class GenController
    {
        /// <summary>
        /// Rows per insert flush and page size for deletion; it is also the multiplier that turns
        /// the completed fraction into a percentage, so progress values only land in 0 to 100 while
        /// it equals 100.
        /// </summary>
        private const int BatchSize = 100;
        public GenModel Model { get; private set; }

        /// <summary>
        /// Seeds the model with the table-settings entry at index 0, PartitionKey at 1 and RowKey
        /// at 2; GenerateData and ValidateModel depend on that layout.
        /// </summary>
        public GenController(IStorageAccount account, string table)
        {
            this.Model = new GenModel(account, table);
            this.InitGeneratorsMap();
            this.AddStandardProperties();
        }

        /// <summary>
        /// Builds a fresh generator from the parameters at that index only to ask whether they are
        /// usable; the instance is then dropped.
        /// </summary>
        public bool IsValid(int index)
        {
            var generator = this.CreateGenerator(index);
            return generator.IsValid();
        }

        public void GenerateData()
        {
            // Index 0 holds the table-wide settings such as row count and the delete flag, not a
            // column.
            var tableParams = this.Model.Properties[0].Parameters.As<TableGeneratorParameters>();
            Cursor.Current = Cursors.WaitCursor;
            var dlg = new HourGlassForm
            {
                Text = string.Format(CultureInfo.InvariantCulture, "{0}:{1}", this.Model.Account.AccountName, this.Model.Table),
                WorkCallback = (worker, e) =>
                    {
                        // Skips the settings entry, so generators[0] and generators[1] below are
                        // PartitionKey and RowKey as long as those entries stay at positions 1 and
                        // 2.
                        var properties = this.Model.Properties.Skip(1);

                        if (tableParams.DeleteExistingData)
                        {
                            worker.ReportProgress(0, Resources.DeletingExistingData);
                            // Deletion polls the lambda before each page; a false result means a
                            // cancel was requested mid-delete, so no rows are generated.
                            if (!this.DeleteExistingData(() => !worker.CancellationPending))
                            {
                                e.Cancel = true;
                                return;
                            }
                        }

                        if (worker.CancellationPending)
                        {
                            e.Cancel = true;
                            return;
                        }

                        worker.ReportProgress(0, Resources.GeneratingData);

                        ////generate and save data
                        int rowIndex = 0;
                        var list = new List<TableEntity>();
                        // Generators are created once per run, so a sequential or stateful
                        // generator continues across rows instead of restarting for each row.
                        var generators = properties
                            .Select(it => new
                                {
                                    it.Name,
                                    it.Type,
                                    Generator = this.CreateGenerator(it.Parameters),
                                })
                            .ToArray();
                        var names = properties.Select(it => it.Name).ToArray();

                        while (rowIndex < tableParams.RowCount)
                        {
                            var tableEntity = new TableEntity();

                            // The first two generators feed the keys through ToString and are not
                            // added as ordinary properties, which is why the loop below starts at
                            // 2.
                            var generated = generators[0].Generator.Next();
                            tableEntity.PartitionKey = generated.ToString();
                            generated = generators[1].Generator.Next();
                            tableEntity.RowKey = generated.ToString();

                            for (int i = 2; i < names.Length; i++)
                            {
                                var tableProperty = new TableEntityProperty
                                    {
                                        Type = generators[i].Type,
                                        Name = generators[i].Name,
                                        Value = generators[i].Generator.Next(),
                                    };

                                tableEntity.Properties.Add(tableProperty);
                            }

                            rowIndex++;
                            list.Add(tableEntity);

                            // Throttles progress messages: every row below 100, every 10th row
                            // from 100 to 999, then every 100th; rows 57, 110 and 1300 report,
                            // while 115 and 1350 do not.
                            if ((rowIndex < BatchSize) || ((rowIndex < (10 * BatchSize)) && ((rowIndex % 10) == 0)) || ((rowIndex % BatchSize) == 0))
                            {
                                // Cancellation is checked only on reporting rows, so beyond row
                                // 1000 up to 99 more rows can be generated before a cancel takes
                                // effect.
                                if (worker.CancellationPending)
                                {
                                    e.Cancel = true;
                                    return;
                                }

                                // With BatchSize at 100, 250 of 1000 rows gives 250 * 100 / 1000 =
                                // 25 percent.
                                worker.ReportProgress(rowIndex * BatchSize / tableParams.RowCount, string.Format(Resources.GeneratingDataRows, rowIndex));
                            }

                            // Flushing each full group keeps memory bounded however large RowCount
                            // is.
                            if (list.Count == BatchSize)
                            {
                                this.InsertBatch(list);
                                list.Clear();
                            }
                        }

                        // Writes the final partial group; a cancel seen here discards it, though
                        // earlier groups are already stored.
                        if (list.Count > 0)
                        {
                            if (worker.CancellationPending)
                            {
                                e.Cancel = true;
                                return;
                            }

                            this.InsertBatch(list);
                        }

                        // rowIndex now equals the number of rows generated and inserted, which the
                        // success message shows.
                        e.Result = rowIndex;
                        worker.ReportProgress(100, Resources.Finishing);
                    },
            };

            // Blocks until the work ends; OK reports the row count, Abort shows the error held by
            // the dialog, and any other result shows no message.
            var result = dlg.RunModal(false);
            dlg.Dispose();

            Cursor.Current = Cursors.Default;
            switch (result)
            {
                case DialogResult.OK:
                    VsMessageBox.Show(string.Format(Resources.Success, dlg.Result), null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    break;

                case DialogResult.Abort:
                    VsMessageBox.Show(string.Format(Resources.Aborted, dlg.Error.Message), null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;
            }
        }

        /// <summary>
        /// Returns false with a resource message for the first rule broken; every check skips the
        /// settings entry at index 0.
        /// </summary>
        public bool ValidateModel(out string message)
        {
            // A lookup collapses duplicate names, so fewer groups than properties means a repeat:
            // A, B, A gives 2 groups against 3 properties. StringComparer.CurrentCulture is
            // case-sensitive, so Name and name both pass.
            if ((this.Model.Properties.Skip(1).ToLookup(it => it.Name, it => it, StringComparer.CurrentCulture).Count() != (this.Model.Properties.Count - 1)))
            {
                message = Resources.DuplicatePropertyNames;
                return false;
            }

            // Matched ordinally and case-sensitively, so a property named timestamp passes this
            // check.
            var timestamp = this.Model.Properties.Skip(1).FirstOrDefault(it => (string.CompareOrdinal(it.Name, "Timestamp") == 0));
            if (timestamp != null)
            {
                message = Resources.TimestampCannotBeUserDefined;
                return false;
            }

            // Each generator's own IsValid decides whether its parameters are acceptable.
            for (int i = 1; i < this.Model.Properties.Count; i++)
            {
                if (!this.IsValid(i))
                {
                    message = Resources.InvalidGeneratorParameters;
                    return false;
                }
            }

            message = null;
            return true;
        }

        public BaseGenerator CreateGenerator(int index)
        {
            return this.CreateGenerator(this.Model.Properties[index].Parameters);
        }

        /// <summary>
        /// Maps the parameters to a generator type, creates it through its public parameterless
        /// constructor, then initializes it with the same parameters.
        /// </summary>
        public BaseGenerator CreateGenerator(GeneratorParameters @params)
        {
            var type = @params.GetGeneratorType();
            var generator = (BaseGenerator)Activator.CreateInstance(type);
            generator.Initialize(@params);
            return generator;
        }

        /// <summary>
        /// The designer type needs a constructor taking the parameters object, which Activator
        /// passes through.
        /// </summary>
        public Control CreateDesigner(GeneratorParameters @params)
        {
            return (Control)Activator.CreateInstance(@params.GetDesignerType(), @params);
        }

        #region Generators map

        /// <summary>
        /// Keyed by the GUID string from each generator's GeneratorDescription attribute, compared
        /// case-insensitively.
        /// </summary>
        private Dictionary<string, Type> GeneratorsMap
        {
            get;
            set;
        }

        public GeneratorDescriptionAttribute[] GetDescriptorsForType(EntityPropertyType type)
        {
            // Reads the attribute of each registered generator, keeps those whose AppliesTo
            // matches the property type and sorts them by GeneratorName.
            return this.GeneratorsMap.Values.Select(it => this.GetGeneratorDescriptor(it)).Where(it => it.AppliesTo == type).OrderBy(it => it.GeneratorName).ToArray();
        }

        private void AddStandardProperties()
        {
            GenProperty p;

            // The settings entry has no generator, so its GeneratorGuid is the empty GUID, which
            // is not in the map.
            p = new GenProperty
            {
                Name = Resources.Table,
                Parameters = new TableGeneratorParameters(),
                GeneratorGuid = Guid.Empty.ToString(),
            };
            this.Model.Properties.Add(p);

            // The defaults pair a constant PartitionKey with a sequential formatted Int32 RowKey.
            p = new GenProperty
            {
                Name = "PartitionKey",
                Type = EntityPropertyType.String,
                Parameters = new ConstantGeneratorParameters(),
                GeneratorGuid = this.GetGeneratorGuid(typeof(ConstantGenerator)),
            };
            this.Model.Properties.Add(p);

            p = new GenProperty
            {
                Name = "RowKey",
                Type = EntityPropertyType.String,
                Parameters = new FormattedInt32GeneratorParameters { IsSequential = true, },
                GeneratorGuid = this.GetGeneratorGuid(typeof(FormattedInt32Generator)),
            };
            this.Model.Properties.Add(p);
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
                typeof(TextShuffleGenerator),
            };

            // ToDictionary throws ArgumentException if two listed types share a GUID; a generator
            // left out of this array is never offered by GetDescriptorsForType.
            this.GeneratorsMap = types.ToDictionary(it => this.GetGeneratorGuid(it), it => it, StringComparer.OrdinalIgnoreCase);
        }

        private GeneratorDescriptionAttribute GetGeneratorDescriptor(System.Type generator)
        {
            // Returns null when the type lacks the attribute, which makes GetGeneratorGuid throw
            // NullReferenceException; inherited attributes are ignored.
            var attr = generator.GetCustomAttributes(typeof(GeneratorDescriptionAttribute), false).Cast<GeneratorDescriptionAttribute>().FirstOrDefault();
            return attr;
        }

        private string GetGeneratorGuid(System.Type generator)
        {
            return this.GetGeneratorDescriptor(generator).Guid;
        }
        #endregion

        /// <summary>
        /// The form receives this controller and edits its model directly; the form is disposed
        /// when it closes.
        /// </summary>
        public void ShowDialog()
        {
            using (var dlg = new GenForm(this))
            {
                dlg.ShowDialog();
            }
        }

        public void RenameProperty(int index, string newName)
        {
            this.Model.Properties[index].Name = newName;
        }

        public void RemoveProperty(int index)
        {
            this.Model.Properties.RemoveAt(index);
        }

        /// <summary>
        /// New properties default to String type with a StringGenerator; the returned value is the
        /// appended entry's index.
        /// </summary>
        public int AddProperty()
        {
            var p = new GenProperty
                {
                    Name = Resources.NewProperty,
                    Parameters = new StringGeneratorParameters(),
                    Type = EntityPropertyType.String,
                    GeneratorGuid = this.GetGeneratorGuid(typeof(StringGenerator)),
                };
            this.Model.Properties.Add(p);
            return this.Model.Properties.Count - 1;
        }

        private TableStorageDataServiceContext CreateServiceContext()
        {
            return new TableStorageDataServiceContext(this.Model.Account);
        }

        private void InsertBatch(List<TableEntity> list)
        {
            // Groups rows by PartitionKey because an Azure Table batch transaction may only hold
            // entities of one partition; each group gets its own context and one batch save.
            var batches = list.ToLookup(it => it.PartitionKey, it => it, StringComparer.CurrentCulture);
            foreach (var batch in batches)
            {
                TableStorageDataServiceContext svcContext = this.CreateServiceContext();
                foreach (var it in batch)
                {
                    try
                    {
                        svcContext.CreateEntity(this.Model.Table, it);
                    }
                    catch (InvalidOperationException ex)
                    {
                        // Rethrown with the InvalidPrimaryKey message, keeping the original as the
                        // inner exception.
                        throw new InvalidOperationException(Resources.InvalidPrimaryKey, ex);
                    }
                }

                svcContext.SaveBatchChangesWithRetries();
            }
        }

        /// <summary>
        /// Reads the table in pages of BatchSize, passing the continuation keys by reference so
        /// each call resumes after the previous page, and stops when both come back null. Returns
        /// false as soon as the callback returns false before a page, true after the last page.
        /// </summary>
        private bool DeleteExistingData(Func<bool> callback)
        {
            string prevPk = null, prevRk = null;
            do
            {
                if (!callback())
                {
                    return false;
                }

                var items = this.CreateServiceContext().GetEntities<TableEntity>(this.Model.Table, BatchSize, ref prevPk, ref prevRk);
                var batches = items.ToLookup(it => it.PartitionKey, it => it, StringComparer.CurrentCulture);
                foreach (var batch in batches)
                {
                    TableStorageDataServiceContext svcContext = this.CreateServiceContext();
                    try
                    {
                        foreach (var it in batch)
                        {
                            svcContext.DeleteEntity(this.Model.Table, it);
                        }

                        svcContext.SaveBatchChangesWithRetries();
                    }
                    catch (Exception ex)
                    {
                        // A failed batch falls back to a non-batch save on the same context;
                        // non-critical failures of either save are swallowed so deletion moves on
                        // to the next group, while critical exceptions are rethrown.
                        if (Utils.IsExceptionCritical(ex))
                        {
                            throw;
                        }

                        try
                        {
                            svcContext.SaveChangesWithRetries();
                        }
                        catch (Exception ex1)
                        {
                            if (Utils.IsExceptionCritical(ex1))
                            {
                                throw;
                            }
                        }
                    }
                }
            }
            while ((prevPk != null) || (prevRk != null));

            return true;
        }
    }
}
