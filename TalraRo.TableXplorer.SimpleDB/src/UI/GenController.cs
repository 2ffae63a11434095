using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.SimpleDB.Gen;
using TalraRo.TableXplorer.SimpleDB.Infrastructure;
using TalraRo.TableXplorer.SimpleDB.Properties;

namespace TalraRo.TableXplorer.SimpleDB.UI
{
	/// <summary>
	/// Generator form logic.
	/// </summary>
	class GenController
	{
		#region Fields

		private Dictionary<string, Type> GeneratorsMap { get; set; }

		#endregion

		#region Properties

		public GenModel Model { get; private set; }

		#endregion

		#region Constants

		private const int BatchSize = 25;

		#endregion

		#region CTORS

		public GenController(IStorageAccount account, string table)
		{
			Model = new GenModel(account, table);
			InitGeneratorsMap();
			AddStandardProperties();
		}

		#endregion

		#region Public methods

		/// <summary>
		///  Test if this property has valid generator parameters
		/// </summary>
		public bool IsValid( int index )
		{
			var gen = CreateGenerator(index);
			return gen.IsValid();
		}

		/// <summary>
		/// Generate data.
		/// </summary>
		/// <param name="totalRowCount">Number of rows to be generated</param>
		/// <param name="props">Properties used for generation</param>
		/// <param name="clearExistingData">We must clear existing data before generating</param>
		/// <param name="useMultipleThreads">Should we use multi-threading or not</param>
		/// <param name="token">Generation cancellation token</param>
		/// <param name="logCallback">Log message if any errors occur.</param>
		/// <param name="progressCallback">Progress feedback.</param>
		/// <returns>Number of rows generated. -1 if generation task was cancelled.</returns>
		public long GenerateData(IStorageAccount account, string tableName, int totalRowCount, List<GenProperty> props, bool clearExistingData, bool useMultipleThreads, CancellationToken token, Action<string> logCallback, Action<int, string> progressCallback)
		{
			if (clearExistingData)
			{
				progressCallback(0, SimpleDB.Properties.Resources.DeletingExistingData);
				// DeleteExistingData reports false only when the token was cancelled; the throw
				// turns that into OperationCanceledException, and -1 is returned only if the token
				// state changes in between.
				if (!DeleteExistingData(account, tableName, true, token, () => token.IsCancellationRequested, logCallback, progressCallback))
				{
					token.ThrowIfCancellationRequested();
					return -1;
				}
			}

			token.ThrowIfCancellationRequested();

			//Buffered channel with max size of 1024 items
			var source = new BlockingCollection<TableEntity>(1024);

			//Long running task for entity generation
			Task.Factory.StartNew(() =>
			{
				try
				{
					progressCallback(0, Resources.GeneratingData);

					//The first property will be the item name, others go as properties
					var generators = props.Select(x => new { x.Name, Generator = CreateGenerator(x.Parameters) }).ToArray();
					var propNames = props.Select(x => x.Name).ToArray();

					int processed = 0;
					while (processed < totalRowCount)
					{
						// The first generator supplies the item name and the rest become
						// properties, so props must hold at least one entry and must line up index
						// for index with generators.
						var entity = new TableEntity { ItemName = generators[0].Generator.Next() };
						for (int i = 1; i < propNames.Length; ++i)
						{
							var prop = new TableEntityProperty { Name = generators[i].Name, Value = generators[i].Generator.Next() };
							entity.Properties.Add(prop);
						}

						++processed;
						// Add blocks while 1024 entities are waiting, so generation never runs far
						// ahead of uploading; passing the token lets a cancelled run leave the
						// wait.
						source.Add(entity, token);
					}
				}
				catch (OperationCanceledException)
				{
				}
				catch (Exception ex)
				{
					logCallback(ex.ToString());
				}
				finally
				{
					// Completing the collection is what makes Take throw InvalidOperationException
					// in the consumers, so without it they would wait forever after the last row.
					source.CompleteAdding();
				}
			});

			//These two values are accessed from within threads, so we must sync access
			long totalRows = 0;
			object lockObj = new object();

			int threadCount = useMultipleThreads ? Environment.ProcessorCount : 1;

			// With one thread the rows are uploaded in order; with several, each worker fills its
			// own batch and uploads it while the others keep taking.
			Parallel.For(0, threadCount, new ParallelOptions { CancellationToken = token, MaxDegreeOfParallelism = useMultipleThreads ? Environment.ProcessorCount : 1 }, (_, state) =>
			{
				var entities = new List<TableEntity>(128);

				progressCallback(0, Resources.GeneratingData);

				while (true)
				{
					if (token.IsCancellationRequested)
					{
						return;
					}

					//This piece of code works like a queue
					//It will usually execute at the same speed as the speed of generator threads
					//However, when insert BATCH SIZE is reached, this thread has to go to uploading
					//thus it gains the processing power temporarily
					Monitor.Enter(lockObj);
					while (true)
					{
						try
						{
							// Take throws InvalidOperationException once the collection is
							// completed and empty, and OperationCanceledException when the token
							// is cancelled.
							entities.Add(source.Take(token));

							// With BatchSize 25, 60 generated rows are uploaded as batches of 25
							// and 25, and the last 10 go up in the completion branch below.
							if (entities.Count >= BatchSize)
							{
								Monitor.Exit(lockObj);

								if (token.IsCancellationRequested)
								{
									return;
								}

								// InsertBatch returns the number of rows actually written, which
								// may be fewer than the batch when the row-by-row fallback fails
								// for some rows.
								long r = Interlocked.Add(ref totalRows, InsertBatch(account, tableName, entities, token, logCallback));
								progressCallback(0, string.Format(Resources.GeneratingDataRows, r));
								entities.Clear();
								break;
							}
						}
						catch (InvalidOperationException)
						{
							Monitor.Exit(lockObj);

							if (token.IsCancellationRequested)
							{
								return;
							}

							//Done generation
							//Upload remaning entities
							if (entities.Count > 0)
							{
								long r = Interlocked.Add(ref totalRows, InsertBatch(account, tableName, entities, token, logCallback));
								progressCallback(0, string.Format(Resources.GeneratingDataRows, r));
							}

							return;
						}
						catch (Exception)
						{
							if (Monitor.IsEntered(lockObj))
							{
								Monitor.Exit(lockObj);
							}
							return;
						}
					}
				}
			});

			// If some rows fail in the fallback, the count is the number of rows stored, not
			// totalRowCount.
			return totalRows;
		}

		/// <summary>
		/// Validate model.
		/// </summary>
		/// <returns></returns>
		public bool ValidateModel(out string message)
		{
			// Index 0 is the domain entry, so it is skipped. The other names must be unique under
			// the current culture's comparison; for example, three names with two equal give two
			// groups, not three, and validation fails.
			if (Model.Properties.Skip(1).ToLookup(x => x.Name, StringComparer.CurrentCulture).Count() != Model.Properties.Count - 1)
			{
				message = Error.DuplicatePropertyNames;
				return false;
			}

			// The loop starts at 1 because the domain entry at index 0 holds table parameters
			// rather than a generator.
			for (int i = 1; i < Model.Properties.Count; ++i)
			{
				if (!IsValid(i))
				{
					message = Error.InvalidGeneratorParameters;
					return false;
				}
			}

			message = null;
			return true;
		}

		/// <summary>
		/// Create generator.
		/// </summary>
		public BaseGenerator CreateGenerator(int index)
		{
			return CreateGenerator(Model.Properties[index].Parameters);
		}

		/// <summary>
		/// Create generator using specified parameters.
		/// </summary>
		public BaseGenerator CreateGenerator(GeneratorParameters @params)
		{
			Type genType = @params.GetGeneratorType();
			// The generator type needs a public parameterless constructor, and Initialize must run
			// before Next or IsValid is called.
			var gen = (BaseGenerator)Activator.CreateInstance(genType);
			gen.Initialize(@params);
			return gen;
		}

		public Control CreateDesigner(GeneratorParameters @params)
		{
			return (Control)Activator.CreateInstance(@params.GetDesignerType(), @params);
		}

		/// <summary>
		/// Get all generators.
		/// </summary>
		public GeneratorDescriptionAttribute[] GetDescriptors()
		{
			return GeneratorsMap.Values.Select(x => GetGeneratorDescriptor(x)).OrderBy(x => x.GeneratorName).ToArray();
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Insert a standard set of properties required, including Domain property
		/// </summary>
		private void AddStandardProperties()
		{
			// The domain entry is always added first and the item name second; ValidateModel
			// relies on this order by skipping index 0.
			var domain = new GenProperty
			{
				Name = Resources.Domain,
				Parameters = new TableGeneratorParameters
				{
					Destination = Model.Table
				},
				GeneratorGuid = Guid.Empty.ToString()
			};

			Model.Properties.Add(domain);

			var itemName = new GenProperty
			{
				Name = "Name",
				Parameters = new IdentityGeneratorParameters(),
				GeneratorGuid = GetGeneratorGuid(typeof(IdentityGenerator))
			};

			Model.Properties.Add(itemName);
		}

		/// <summary>
		/// Init generators map.
		/// </summary>
		private void InitGeneratorsMap()
		{
			Type[] generators = new[]
			{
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

			// The keys come from each type's GeneratorDescriptionAttribute Guid and are compared
			// case-insensitively. A type without the attribute fails here, and two types sharing a
			// Guid throw on the duplicate key.
			GeneratorsMap = generators.ToDictionary(x => GetGeneratorGuid(x), x => x, StringComparer.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Get generator descriptor.
		/// </summary>
		private GeneratorDescriptionAttribute GetGeneratorDescriptor(Type generator)
		{
			return generator.GetCustomAttributes(typeof(GeneratorDescriptionAttribute), false).Cast<GeneratorDescriptionAttribute>().FirstOrDefault();
		}

		/// <summary>
		/// Get generator Guid.
		/// </summary>
		private string GetGeneratorGuid(Type generator)
		{
			var desc = GetGeneratorDescriptor(generator);
			// This throws when the type has no GeneratorDescriptionAttribute, because the
			// descriptor is then null.
			return desc.Guid;
		}

		public void RenameProperty(int index, string newName)
		{
			Model.Properties[index].Name = newName;
		}

		public void RemoveProperty(int index)
		{
			Model.Properties.RemoveAt(index);
		}

		/// <summary>
		/// Add new property.
		/// </summary>
		public int AddProperty()
		{
			var prop = new GenProperty
			{
				Name = Resources.NewProperty,
				Parameters = new StringGeneratorParameters(),
				GeneratorGuid = GetGeneratorGuid(typeof(StringGenerator))
			};

			Model.Properties.Add(prop);
			return Model.Properties.Count - 1;
		}

		#endregion

		#region Internals

		/// <summary>
		/// Insert batch of entities.
		/// </summary>
		/// <param name="entities">Entities to insert</param>
		/// <param name="logCallback">Callback to which we report failures</param>
		/// <returns>Number of rows inserted</returns>
		private long InsertBatch(IStorageAccount account, string tableName, List<TableEntity> entities, CancellationToken token, Action<string> logCallback)
		{
			try
			{
				var context = new TableContext(account);
				context.InsertBatch(tableName, entities, true);
				return entities.Count;
			}
			catch (Exception)
			{
				//Batch insert has failed.
				//A possible cause is that duplicate entities have been generated.
				//We should insert rows one by one.
				//This is slower but won't fail due to the nature of generators (guid, timestamp, random etc.)
				long rows = 0;
				// Rows are written one at a time so that a single bad row fails alone, and each
				// failure is logged by item name instead of stopping the rest.
				Parallel.ForEach(entities, new ParallelOptions { CancellationToken = token, MaxDegreeOfParallelism = Environment.ProcessorCount }, entity =>
				{
					try
					{
						// Each insert creates its own context, so no context is shared between
						// parallel iterations.
						var context = new TableContext(account);
						context.InsertEntity(tableName, entity);
						Interlocked.Increment(ref rows);
					}
					catch (Exception)
					{
						logCallback(string.Format(Error.FailedToImportRow, entity.ItemName));
					}
				});
				
				return rows;
			}
		}

		/// <summary>
		/// Delete batch of entities.
		/// </summary>
		/// <param name="entities">Entities to delete</param>
		/// <param name="logCallback">Callback to which we report failures</param>
		/// <returns>Number of rows deleted</returns>
		private long DeleteBatch(IStorageAccount account, string tableName, List<TableEntity> entities, CancellationToken token, Action<string> logCallback)
		{
			try
			{
				var context = new TableContext(account);
				context.DeleteBatch(tableName, entities);
				return entities.Count;
			}
			catch (Exception)
			{
				//Batch delete has failed.
				//We should delete rows one by one.
				long rows = 0;
				Parallel.ForEach(entities, new ParallelOptions { CancellationToken = token, MaxDegreeOfParallelism = Environment.ProcessorCount }, entity =>
				{
					try
					{
						var context = new TableContext(account);
						context.DeleteEntity(tableName, entity);
						Interlocked.Increment(ref rows);
					}
					catch (Exception)
					{
						logCallback(string.Format(Error.FailedToDeleteRow, entity.ItemName));
					}
				});

				return rows;
			}
		}

		/// <summary>
		/// Delete existing data.
		/// </summary>
		private bool DeleteExistingData(IStorageAccount account, string tableName, bool useMultipleThreads, CancellationToken token, Func<bool> cancelCallback, Action<string> logCallback, Action<int, string> progressCallback)
		{
			//Concurrent queue for data exchange between tasks
			var source = new BlockingCollection<TableEntity>(1024);

			//Long running task for entity fetch
			Task.Factory.StartNew(() =>
			{
				string continuationToken = null;
				try
				{
					do
					{
						if (token.IsCancellationRequested)
						{
							source.CompleteAdding();
							return;
						}
						
						var context = new TableContext(account);
						// Only the item name is requested, because that is all a delete needs. The
						// continuation token is updated by reference, and a null token ends the
						// paging.
						var res = context.GetEntities(tableName, null, new[] { "itemName()" }, null, ref continuationToken);
						foreach (var entity in res)
						{
							source.Add(entity, token);
						}
					} while (continuationToken != null);

					source.CompleteAdding();
				}
				catch (Exception ex)
				{
					if (!(ex is OperationCanceledException))
					{
						logCallback(ex.ToString());
					}
					source.CompleteAdding();
				}
			}, token);

			//These two values are accessed from within threads, so we must sync access
			long totalRows = 0;
			object lockObj = new object();

			int threadCount = useMultipleThreads ? Environment.ProcessorCount : 1;

			Parallel.For(0, threadCount, new ParallelOptions { CancellationToken = token, MaxDegreeOfParallelism = useMultipleThreads ? Environment.ProcessorCount : 1 }, (_, state) =>
			{
				var entities = new List<TableEntity>(32);

				while (true)
				{
					if (token.IsCancellationRequested)
					{
						return;
					}

					//This piece of code works like a queue
					//It will usually execute at the same speed as the speed of fetching threads
					//However, when delete BATCH SIZE is reached, this thread has to go to deleting
					//thus it gains the processing power temporarily
					Monitor.Enter(lockObj);
					while (true)
					{
						try
						{
							entities.Add(source.Take(token));

							if (entities.Count >= BatchSize)
							{
								Monitor.Exit(lockObj);

								if (token.IsCancellationRequested)
								{
									return;
								}

								long r = Interlocked.Add(ref totalRows, DeleteBatch(account, tableName, entities, token, logCallback));
								progressCallback(0, string.Format(Resources.DeletingExistingDataRows, r));
								entities.Clear();
								break;
							}
						}
						catch (InvalidOperationException)
						{
							Monitor.Exit(lockObj);

							if (token.IsCancellationRequested)
							{
								return;
							}

							//Done deletion
							//Delete remaning entities
							if (entities.Count > 0)
							{
								long r = Interlocked.Add(ref totalRows, DeleteBatch(account, tableName, entities, token, logCallback));
								progressCallback(0, string.Format(Resources.DeletingExistingDataRows, r));
							}

							return;
						}
						catch (Exception)
						{
							if (Monitor.IsEntered(lockObj))
							{
								Monitor.Exit(lockObj);
							}
							return;
						}
					}
				}
			});

			// Rows whose delete failed have already been logged, so the result only tells whether
			// the run was cancelled.
			return !token.IsCancellationRequested;
		}

		#endregion
	}
}
