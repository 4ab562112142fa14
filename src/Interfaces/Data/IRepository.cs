/*
 * A generic data-access contract for models derived from BaseModel that have a parameterless
 * constructor. Records are fetched by string id or by LINQ expression predicates, and a null
 * filter is the declared default on every filtered query. Writes and deletes report their outcome
 * as a bool.
 */
using ZalreTia.CommonNoninjectables.Models.Base;
using System.Linq.Expressions;

namespace ZalreTia.Interfaces.Data;

public interface IRepository<T>
    where T : BaseModel, new()
    {
        Task<T> GetAsync(string id);
        Task<T> GetAsync(Expression<Func<T, bool>> predicate);
        Task<List<T>> GetAllAsync(Expression<Func<T, bool>> filter = null);
        /// <summary>
        /// The field to filter on is passed as a plain string, not an expression, so the compiler
        /// does not check that it names a real member of T; the extra expression filter defaults to
        /// null.
        /// </summary>
        Task<List<T>> GetAllAsyncFilteredByDataRetentionDate(DateTime dataRetentionDate, string field, Expression<Func<T, bool>> additionalQueryFilter = null);
        Task<T> GetFirstOrDefault(Expression<Func<T, bool>> filter = null);
        Task<bool> DeleteAsync(string id);
        Task<bool> DeleteAsync(T model);
        Task<bool> InsertAsync(T model);
        Task<bool> UpdateAsync(T model);
        Task<bool> ExistsAsync(string id);
        Task<bool> Any(Expression<Func<T, bool>> filter = null);
        Task<int> Count(Expression<Func<T, bool>> filter = null);
        Task<bool> AnyAsyncFilteredByDataRetentionDate(DateTime dataRetentionDate, string field, Expression<Func<T, bool>> additionalQueryFilter = null);
    }
