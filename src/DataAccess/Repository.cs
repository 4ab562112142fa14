using System.Linq.Expressions;
using ZalreTia.CommonNoninjectables.Models.Base;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using SQLite;

namespace ZalreTia.DataAccess
{
    /// <summary>
    /// Implement repository pattern to sqlite db in SQLite.Net.Async library
    /// For more about repository pattern:
    /// http://deviq.com/repository-pattern/
    /// http://msdn.microsoft.com/en-us/library/ff649690.aspx
    /// </summary>
    /// <typeparam name="T">Entity</typeparam>
    public class Repository<T> : IRepository<T> where T : BaseModel, new()
    {
        /// <summary>
        /// <see cref="IFileHelper"/>
        /// </summary>
        protected readonly IFileHelper _fileHelper;

        /// <summary>
        /// <see cref="IDbManager"/>
        /// </summary>
        protected readonly IDbManager _dbManager;

        /// <summary>
        /// <see cref="ILoggerManager"/>
        /// </summary>
        protected readonly ILoggerManager _loggerManager;

        protected ILoggerManager LoggerManager => _loggerManager;

        public Repository(IFileHelper fileHelper, IDbManager dbManager, ILoggerManager loggerManager)
        {
            _fileHelper = fileHelper;
            _dbManager = dbManager;
            _loggerManager = loggerManager;
        }

        /// <summary>
        /// Create a connection
        /// </summary>
        public SQLiteAsyncConnection Connection => new SQLiteAsyncConnection(_fileHelper.ResolvePath(_fileHelper.GetLocalDbPath()), storeDateTimeAsTicks: true);

        /// <summary>
        /// Delete item async
        /// </summary>
        /// <param name="id">id record</param>
        /// <returns></returns>
        public virtual async Task<bool> DeleteAsync(string id)
        {
            // Every method pairs Start with End. Each return path passes its own code to End, so
            // the log shows which exit was taken.
            _loggerManager.Start();
            // If no row has this id, item is null and the overload below returns false.
            var item = await Connection.Table<T>().Where(m => m.Id == id).FirstOrDefaultAsync();
            var result = await DeleteAsync(item);

            _loggerManager.End("4537680");
            return result;
        }

        /// <summary>
        /// Delete item async
        /// </summary>
        /// <param name="model">The model to delete</param>
        /// <returns></returns>
        public virtual async Task<bool> DeleteAsync(T model)
        {
            _loggerManager.Start();
            if (model == null)
            {
                _loggerManager.End("6402258");
                return false;
            }
            // True only when exactly one row was removed. SQLite-net finds the row by the model's
            // primary key.
            var result = (await Connection.DeleteAsync(model) == 1);
            _loggerManager.End("8064263");
            return result;
        }

        /// <summary>
        /// Has record
        /// </summary>
        /// <param name="id">The id of the record to look for.</param>
        /// <returns>A flag that contains if the record exists</returns>
        public async Task<bool> ExistsAsync(string id)
        {
            _loggerManager.Start();
            // FindAsync returns null when no row has this primary key, so the method never throws
            // for an unknown id.
            var exists = (await Connection.FindAsync<T>(id) != null);
            _loggerManager.End("9230024");
            return exists;
        }

        /// <summary>
        /// Get all record by filter
        /// </summary>
        /// <param name="filter">The filter of records to return.</param>
        /// <returns></returns>
        public async Task<List<T>> GetAllAsync(Expression<Func<T, bool>> filter = null)
        {
            _loggerManager.Start();
            var result = filter == null ? await Connection.Table<T>().ToListAsync()
                                        : await Connection.Table<T>().Where(filter).ToListAsync();
            _loggerManager.End("1307309");
            return result;
        }

        /// <summary>
        /// Get all saved rows by a given filter
        /// </summary>
        /// <param name="dataRetentionDate">Data retention date</param>
        /// <param name="field">Field</param>
        /// <param name="additionalQueryFilter">Additional expression filtering</param>
        /// <returns>Collection of the sync items</returns>
        public async Task<List<T>> GetAllAsyncFilteredByDataRetentionDate(DateTime dataRetentionDate, string field, Expression<Func<T, bool>> additionalQueryFilter = null)
        {
            _loggerManager.Start();
            // Data retention query
            var list = additionalQueryFilter == null ? await Connection.Table<T>().ToListAsync()
                                                     : await Connection.Table<T>().Where(additionalQueryFilter).ToListAsync();

            // Returns before the field name is checked.
            if (list == null)
            {
                _loggerManager.End("0980682");
                return null;
            }

            // GetProperty matches the name exactly and is case-sensitive, and it only finds public
            // instance properties; any other name reaches the throw below.
            var property = typeof(T).GetProperty(field);

            // This check runs only after the query, so a wrong field name still costs a full table
            // read, and when it throws, End is never logged for this call.
            if(property == null)
            {
                throw new ArgumentException("field is wrong");
            }

            // The field is read by reflection after the whole result set is loaded, so the date
            // cut-off runs in memory, not in SQL. Convert.ToDateTime turns a null value into
            // DateTime.MinValue, which drops that row; a value that is not a date throws. Example:
            // with a cut-off of 1 March, a row dated 1 March is kept (>=) and one dated 28
            // February is dropped.
            var filteredList = list.Where(x => Convert.ToDateTime(property.GetValue(x)) >= dataRetentionDate).ToList();

            _loggerManager.End("4917989");

            return filteredList;
        }

        /// <summary>
        /// get item
        /// </summary>
        /// <param name="id">Id record</param>
        /// <returns></returns>
        public async Task<T> GetAsync(string id)
        {
            _loggerManager.Start();
            var result = await Connection.FindAsync<T>(id);
            _loggerManager.End("6468794");
            return result;
        }


        /// <summary>
        /// Get a record that matches a given filter through the specified expression. If no
        /// filter is supplied, simply return the first record.
        /// </summary>
        /// <param name="filter">The filter for the user. If supplied, this will be used in a
        /// Where statement; if no filter is supplied, just return the first item out from the
        /// database.</param>
        /// <returns></returns>
        public async Task<T> GetFirstOrDefault(Expression<Func<T, bool>> filter = null)
        {
            _loggerManager.Start();
            var result = filter == null ? await Connection.Table<T>().FirstOrDefaultAsync()
                                        : await Connection.Table<T>().Where(filter).FirstOrDefaultAsync();
            _loggerManager.End("0175206");
            return result;
        }

        /// <summary>
        /// get item
        /// </summary>
        /// <param name="predicate">Predicate with expression rule</param>
        /// <returns></returns>
        public async Task<T> GetAsync(Expression<Func<T, bool>> predicate)
        {
            _loggerManager.Start();
            // Returns the first row matching the predicate, or null if none matches.
            var result = await Connection.FindAsync<T>(predicate);
            _loggerManager.End("7441466");
            return result;
        }

        /// <summary>
        /// Insert item
        /// </summary>
        /// <param name="model">The model to insert</param>
        /// <returns></returns>
        public virtual async Task<bool> InsertAsync(T model)
        {
            _loggerManager.Start();
            if (model == null)
            {
                // Unlike DeleteAsync(T), a null model throws here instead of returning false, and
                // End is not logged for this call.
                throw new ArgumentNullException(nameof(model), "The model should not be null.");
            }
            // True only when exactly one row was inserted.
            var result = (await Connection.InsertAsync(model) == 1);
            _loggerManager.End("9556795");

            return result;
        }

        /// <summary>
        /// Update item
        /// </summary>
        /// <param name="model">The model to update</param>
        /// <returns>the update item</returns>
        public virtual async Task<bool> UpdateAsync(T model)
        {
            _loggerManager.Start();
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model), "The model should not be null.");
            }
            // Returns false when no row has the model's primary key, so a missing record is not
            // inserted.
            var result = (await Connection.UpdateAsync(model) == 1);
            _loggerManager.End("4006590");
            return result;
        }

        /// <summary>
        /// Determines whether any record satisfies a condition.
        /// </summary>
        /// <param name="filter">A function to test each element for a condition.</param>
        /// <returns>true if any record passes the test in the specified predicate, or if no predicate is supplied and the table is not empty; otherwise, false.</returns>
        public virtual async Task<bool> Any(Expression<Func<T, bool>> filter = null)
        {
            _loggerManager.Start();
            // Only the first row is fetched, not the full table, which keeps this cheap on large
            // tables.
            var result = filter == null ? await Connection.Table<T>().FirstOrDefaultAsync()
                                        : await Connection.Table<T>().Where(filter).FirstOrDefaultAsync();
            _loggerManager.End("8348524");
            
            return result != null;
        }

        /// <summary>
        /// Gets the number of records that are filtered by the optional sqlite statement. If no
        /// statement is supplied, just return the count of all records in the database.
        /// </summary>
        /// <param name="filter">The filter for the number of records to count. If supplied,
        /// this is the SQLite where clause.</param>
        /// <returns>An integer count of the number of records in the database.</returns>
        public virtual async Task<int> Count(Expression<Func<T, bool>> filter = null)
        {
            _loggerManager.Start();
            // The count runs in SQL, so no rows are loaded into memory.
            var result = filter == null ? await Connection.Table<T>().CountAsync()
                                        : await Connection.Table<T>().CountAsync(filter);
            _loggerManager.End("0549040");
            return result;
        }

        /// <summary>
        /// Verify if exists in filtering by date parameter
        /// </summary>
        /// <param name="dataRetentionDate">Data retention date</param>
        /// <param name="field">Field</param>
        /// <param name="additionalQueryFilter">Additional expression filtering</param>
        /// <returns>Boolean value</returns>
        public async Task<bool> AnyAsyncFilteredByDataRetentionDate(DateTime dataRetentionDate, string field, Expression<Func<T, bool>> additionalQueryFilter = null)
        {
            _loggerManager.Start();
            // Data retention query
            var list = additionalQueryFilter == null ? await Connection.Table<T>().ToListAsync()
                                                     : await Connection.Table<T>().Where(additionalQueryFilter).ToListAsync();
            // An empty table or no filter match returns false before the field name is checked, so
            // a wrong field name does not throw here.
            if (list == null || list.Count == 0)
            {
                _loggerManager.End("8453054");
                return false;
            }

            var property = typeof(T).GetProperty(field);

            if (property == null)
            {
                throw new ArgumentException("field is wrong");
            }

            // Same in-memory test as GetAllAsyncFilteredByDataRetentionDate, but Any stops at the
            // first row on or after the cut-off date.
            var any = list.Any(x => Convert.ToDateTime(property.GetValue(x)) >= dataRetentionDate);
            _loggerManager.End("5646487");

            return any;
        }
    }
}
