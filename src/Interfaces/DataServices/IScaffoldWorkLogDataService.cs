/*
 * Declares asynchronous work-log operations: saving by scaffold id, the IsAnyToUpload yes/no
 * query, listing all entries, deleting by id and counting.
 */
using ZalreTia.CommonNoninjectables.Models;
using System.Linq.Expressions;

namespace ZalreTia.Interfaces.DataServices
{
    public interface IScaffoldWorkLogDataService
    {
        Task Save(string scaffoldId);
        Task<bool> IsAnyToUpload();
        Task<List<ScaffoldWorkLogModel>> GetAll();
        Task Delete(string id);
        Task<int> Count();
    }
}
