using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using EnsureThat;
using brataVik.Constants;
using brataVik.Enum;
using brataVik.Exceptions;
using brataVik.Helpers;
using brataVik.Models;
using brataVik.Services.Interfaces;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using SQLite;
using SQLiteNetExtensionsAsync.Extensions;

namespace brataVik.Services
{
    /// <summary>
    /// Class LocalDatabaseService.
    /// Implements the <see cref="ILocalDatabaseService" />
    /// </summary>
    /// <seealso cref="ILocalDatabaseService" />
    public class LocalDatabaseService : ILocalDatabaseService
    {
        /// <summary>
        /// The logger
        /// </summary>
        private readonly ILogger _logger;
        /// <summary>
        /// The lazy connection
        /// </summary>
        private static readonly Lazy<SQLiteAsyncConnection> LazyConnection = new Lazy<SQLiteAsyncConnection>(() => {
            var connection = new SQLiteAsyncConnection(new SQLiteConnectionString(LocalStorageConstants.DatabasePath, SQLiteOpenFlags.Create |SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.SharedCache, true, "DATABASE_KEY_PLACEHOLDER"));
            var optimeTask = connection.ExecuteScalarAsync<int>("PRAGMA cipher_license = 'CIPHER_LICENSE_PLACEHOLDER';");
            // Normal synchronous mode pairs with write-ahead logging: fewer disk syncs per commit
            // while the file stays consistent.
            var sync = connection.ExecuteScalarAsync<int>("pragma synchronous = normal;");
            var physicalLocation = connection.ExecuteScalarAsync<int>("pragma temp_store = memory;");
            var encryptedMemory = connection.ExecuteScalarAsync<int>("PRAGMA cipher_memory_security = ON;");
            var logging = connection.EnableWriteAheadLoggingAsync();
            Task.WaitAll(new[] { optimeTask, sync, physicalLocation, encryptedMemory, logging });
            return connection;
        });

        /// <summary>
        /// Whether the environment is Development
        /// </summary>
        private readonly bool _isDevelopment;

        /// <summary>
        /// The enable tracing
        /// </summary>
        private readonly bool _enableTracing;

        /// <summary>
        /// Whether the drop-and-recreate recovery has run
        /// </summary>
        private bool _hasRecreatedTables;

        /// <summary>
        /// Returns the connection for execution or builds one if it doesn't exit yet
        /// </summary>
        /// <value>The connection.</value>
        private SQLiteAsyncConnection Connection
        {
            // The connection is static, so all instances of this service share one database
            // handle.
            get
            {
                try
                {
                    // The first access runs the factory above. Every failing access is logged and
                    // rethrown, because the cached exception repeats on each call.
                    return LazyConnection.Value;
                }
                catch (Exception ex)
                {
                    ErrorManagementService.LogException(_logger, ex, LogLevel.Error);
                    throw;
                }
            }
        }

        /// <summary>
        /// The is database initialized
        /// </summary>
        private static bool _isDbInitialized = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="LocalDatabaseService" /> class.
        /// </summary>
        /// <param name="appSettings">The application settings.</param>
        public LocalDatabaseService(IOptions<AppSettings> appSettings)
        {
            EnsureArg.IsNotNull(appSettings, nameof(appSettings));
            _logger = LoggingHelper.Log();
            // Drop-and-recreate recovery in CreateTablesAsync only happens when the configured
            // environment string matches Development exactly.
            _isDevelopment = appSettings.Value.Environment == EnvironmentType.Development.ToString();
            _enableTracing = appSettings.Value.DatabaseDebugTracing;
        }

        /// <summary>
        /// Creates the tables asynchronously.
        /// </summary>
        public async Task CreateTablesAsync()
        {
            _logger.LogInformation(LoggingConstants.FunctionEntry, nameof(CreateTablesAsync));
            // The flag is static, so tables are created once per process, not once per instance.
            if (!_isDbInitialized)
            {
                // This reads Value directly, so a factory failure here skips the Connection
                // getter's logging.
                var version = await LazyConnection.Value.ExecuteScalarAsync<string>("PRAGMA cipher_version;");
                _logger.LogInformation("Database Encryption Version: {0}", version);
                foreach (Type type in GetModelTypes())
                {
                    try
                    {
                        // Each model type gets its own try, so one failing table doesn't stop the
                        // rest outside Development.
                        await Connection.CreateTableAsync(type);
                    }
                    catch (Exception ex)
                    {
                        ErrorManagementService.LogException(_logger, ex, LogLevel.Warning);
                        _logger.LogWarning($"Failed to create tables due to '{ex.Message}' Checking for recovery options...");
                        if (_isDevelopment && !_hasRecreatedTables)
                        {
                            _logger.LogInformation("Dropping and re-creating tables.");
                            // In Development a failed table drops every model table, losing all
                            // local data, then rebuilds them all by recursion, once: a table that
                            // fails again is only logged. After that the outer loop continues with
                            // the remaining types against tables that now exist.
                            _hasRecreatedTables = true;
                            await DropAllTables();
                            await CreateTablesAsync();
                        }
                    }
                }
            }

            // This is set even when a table failed outside Development, so a later call won't
            // retry.
            _isDbInitialized = true;
        }

        /// <summary>
        /// Deletes all data asynchronously.
        /// </summary>
        public async Task DeleteAllDataAsync()
        {
            _logger.LogInformation(LoggingConstants.FunctionEntry, nameof(DeleteAllDataAsync));
            // Mappings come from the model types, so only tables for the current models are
            // emptied; the tables themselves remain.
            foreach (TableMapping map in GetModelTypes().Select(type => new TableMapping(type)))
            {
                await Connection.DeleteAllAsync(map);
            }
        }

        /// <summary>
        /// Drops all tables asynchronously.
        /// </summary>
        public async Task DropAllTables()
        {
            _logger.LogInformation(LoggingConstants.FunctionEntry, nameof(DropAllTables));
            foreach (TableMapping map in GetModelTypes().Select(type => new TableMapping(type)))
            {
                await Connection.DropTableAsync(map);
            }

            // Clearing the flag lets the next CreateTablesAsync build the tables again.
            _isDbInitialized = false;
        }

        /// <summary>
        /// Saves the item asynchronously.
        /// </summary>
        /// <typeparam name="T">The type of the t.</typeparam>
        /// <param name="model">The model.</param>
        public async Task InsertAsync<T>(T model)
            where T : BaseModel, new()
        {
            Ensure.That(model, nameof(model)).IsNotNull();
            try
            {
                // A plain insert, so a row whose primary key already exists raises a constraint
                // error, which is logged and rethrown.
                await ExecuteWithDebugTimer(nameof(InsertAsync), typeof(T),
                        async () => await Connection.InsertAsync(model));
            }
            catch (Exception ex)
            {
                ErrorManagementService.LogException(_logger, ex, LogLevel.Error);
                throw;
            }
        }

        /// <summary>
        /// Insert range asynchronous.
        /// </summary>
        /// <typeparam name="T">Type of map entry input.</typeparam>
        /// <param name="models">The models.</param>
        public async Task InsertRangeAsync<T>(IEnumerable<T> models)
            where T : BaseModel, new()
        {
            // A null sequence is rejected, while an empty one inserts nothing.
            Ensure.That(models, nameof(models)).IsNotNull();
            try
            {
                // OR REPLACE makes this an upsert: a row with an existing primary key overwrites
                // the stored one. If the input repeats a key, the last occurrence wins.
                await ExecuteWithDebugTimer(nameof(InsertRangeAsync), typeof(T),
                        async () => await Connection.InsertAllAsync(models, "OR REPLACE"));
            }
            catch (Exception ex)
            {
                ErrorManagementService.LogException(_logger, ex, LogLevel.Error);
                throw;
            }
        }

        /// <summary>
        /// Deletes the item asynchronously.
        /// </summary>
        /// <typeparam name="T">The type of the t.</typeparam>
        /// <param name="model">The model.</param>
        public async Task RemoveAsync<T>(T model)
            where T : BaseModel, new()
        {
            Ensure.That(model, nameof(model)).IsNotNull();
            try
            {
                // The row is matched by the model's primary key.
                await ExecuteWithDebugTimer(nameof(RemoveAsync), typeof(T),
                        async () => await Connection.DeleteAsync(model));
            }
            catch (Exception ex)
            {
                ErrorManagementService.LogException(_logger, ex, LogLevel.Error);
                throw;
            }
        }

        /// <summary>
        /// Deletes all items asynchronously.
        /// </summary>
        /// <typeparam name="T">The type of the t.</typeparam>
        public async Task RemoveAllAsync<T>()
            where T : BaseModel, new()
        {
            try
            {
                // This empties only T's table; the table stays.
                await ExecuteWithDebugTimer(nameof(RemoveAllAsync), typeof(T), async () => await Connection.DeleteAllAsync<T>());
            }
            catch (Exception ex)
            {
                ErrorManagementService.LogException(_logger, ex, LogLevel.Error);
                throw;
            }
        }

        /// <summary>
        /// Updates the item asynchronously.
        /// </summary>
        /// <typeparam name="T">The type of the t.</typeparam>
        /// <param name="model">The model.</param>
        public async Task UpdateAsync<T>(T model)
            where T : BaseModel, new()
        {
            Ensure.That(model, nameof(model)).IsNotNull();
            try
            {
                // The row is matched by primary key. A model with no stored row updates nothing
                // rather than inserting it.
                await ExecuteWithDebugTimer(nameof(UpdateAsync), typeof(T),
                        async () => await Connection.UpdateAsync(model));
            }
            catch (Exception ex)
            {
                ErrorManagementService.LogException(_logger, ex, LogLevel.Error);
                throw;
            }
        }

        /// <summary>
        /// Returns the specified filter asynchronous.
        /// </summary>
        /// <typeparam name="T">The type of the t.</typeparam>
        /// <param name="filter">The filter.</param>
        /// <returns>List&lt;T&gt;.</returns>
        public async Task<List<T>> GetAsync<T>(Expression<Func<T, bool>> filter)
            where T : BaseModel, new()
        {
            try
            {
                // sqlite-net translates the filter to SQL. An expression it cannot translate fails
                // when the query runs and is logged here.
                return await ExecuteWithDebugTimer("Get", typeof(T), async () => await Connection.Table<T>().Where(filter).ToListAsync());
            }
            catch (Exception ex)
            {
                ErrorManagementService.LogException(_logger, ex, LogLevel.Error);
                throw;
            }
        }

        /// <summary>
        /// Returns all items asynchronously.
        /// </summary>
        /// <typeparam name="T">The type of the t.</typeparam>
        /// <returns>List&lt;T&gt;.</returns>
        public async Task<List<T>> GetAllAsync<T>()
            where T : BaseModel, new()
        {
            try
            {
                return await ExecuteWithDebugTimer(nameof(GetAllAsync), typeof(T), async () => await Connection.Table<T>().ToListAsync());
            }
            catch (Exception ex)
            {
                ErrorManagementService.LogException(_logger, ex, LogLevel.Error);
                throw;
            }
        }

        /// <summary>
        /// Gets the with children by identifier asynchronous.
        /// </summary>
        /// <typeparam name="T">The type of the t.</typeparam>
        /// <param name="id">The identifier.</param>
        /// <returns>T.</returns>
        public async Task<T> GetWithChildrenByIdAsync<T>(Guid id)
            where T : BaseModel, new()
        {
            // An empty Guid is rejected before any query runs.
            Ensure.That(id, nameof(id)).IsNotDefault();
            try
            {
                // Recursive loading follows every relationship of the children as well, so a wide
                // graph can read many tables.
                return await ExecuteWithDebugTimer(nameof(GetWithChildrenByIdAsync), typeof(T), async () => await Connection.GetWithChildrenAsync<T>(id, recursive: true));
            }
            catch (Exception ex)
            {
                ErrorManagementService.LogException(_logger, ex, LogLevel.Error);
                throw;
            }
        }

        /// <summary>
        /// Count asynchronous.
        /// </summary>
        /// <typeparam name="T">The type of the t.</typeparam>
        /// <param name="filter">The filter.</param>
        /// <returns>System.Int32.</returns>
        public async Task<int> CountAsync<T>(Expression<Func<T, bool>> filter)
            where T : BaseModel, new()
        {
            try
            {
                return await ExecuteWithDebugTimer("Count", typeof(T), async () => await Connection.Table<T>().Where(filter).CountAsync());
            }
            catch (Exception ex)
            {
                ErrorManagementService.LogException(_logger, ex, LogLevel.Error);
                throw;
            }
        }

        /// <summary>
        /// Count all asynchronous.
        /// </summary>
        /// <typeparam name="T">Type representation for model.</typeparam>
        /// <returns>Task&lt;System.Int32&gt;.</returns>
        public async Task<int> CountAllAsync<T>()
            where T : BaseModel, new()
        {
            try
            {
                // This shares the "Count" label with the filtered count, so traces do not tell the
                // two apart.
                return await ExecuteWithDebugTimer("Count", typeof(T), async () => await Connection.Table<T>().CountAsync());
            }
            catch (Exception ex)
            {
                ErrorManagementService.LogException(_logger, ex, LogLevel.Error);
                throw;
            }
        }

        /// <summary>
        /// Performs the maintenance asynchronous.
        /// </summary>
        public async Task PerformMaintenance()
        {
            // There is no type to name, so traces show "unknown model type". This method has no
            // catch, so failures reach the caller without being logged here.
            await ExecuteWithDebugTimer(nameof(PerformMaintenance), null, async () => await Connection.ExecuteScalarAsync<int>("pragma optimize;"));
        }

        /// <summary>
        /// Gets the find all model types.
        /// </summary>
        /// <returns>List&lt;Type&gt;.</returns>
        private List<Type> GetModelTypes() => AppDomain.CurrentDomain.GetAssemblies().SelectMany(x => x.GetTypes()).Where(x => x.Namespace == "brataVik.Models" && typeof(BaseModel).IsAssignableFrom(x) && x.Name != nameof(BaseModel) && x.IsClass).ToList();

        /// <summary>
        /// Execute an action with a stopwatch.
        /// </summary>
        /// <typeparam name="T">Result type of the action.</typeparam>
        /// <param name="functionName">The function Name.</param>
        /// <param name="modelType">The model Type.</param>
        /// <param name="action">The action.</param>
        /// <returns>The result of the action.</returns>
        private async Task<T> ExecuteWithDebugTimer<T>(string functionName, Type modelType, Func<Task<T>> action)
        {
            // Timing needs both Debug logging and the DatabaseDebugTracing setting. Otherwise the
            // action runs with no extra work.
            if (_logger.IsEnabled(LogLevel.Debug) && _enableTracing)
            {
                _logger.LogDebug($"Entering into {functionName} for {modelType?.Name ?? "unknown model type"}");
                var sw = new Stopwatch();
                sw.Start();
                // The action is awaited, so the elapsed time covers the whole database operation.
                var result = await action();
                sw.Stop();
                _logger.LogDebug(string.Format("Finished {0} for {1} in {2} ms", functionName, modelType?.Name ?? "unknown model type", sw.ElapsedMilliseconds));
                return result;
            }
            else
            {
                return await action();
            }
        }
    }
}
