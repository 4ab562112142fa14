/*
 * Declares asynchronous reads of scaffold records and of scaffold status, status logic, state and
 * timeline lists. Every member returns a Task.
 */
using ZalreTia.CommonNoninjectables.Models;
using System.Linq.Expressions;

namespace ZalreTia.Interfaces.DataServices
{
    public interface IScaffoldDataService
    {
        Task<ScaffoldModel> Get(string id);
        Task<ScaffoldModel> GetScaffoldByLabel(string label);
        /// <summary>
        /// The filter is an expression tree over ScaffoldModel, not a compiled delegate, and it
        /// defaults to null. Passing a bool argument selects the overload below instead.
        /// </summary>
        Task<List<ScaffoldModel>> GetScaffoldList(Expression<Func<ScaffoldModel, bool>> filter = null);
        Task<List<ScaffoldModel>> GetScaffoldList(bool notDeleted);
        Task<ScaffoldStatusModel> GetScaffoldStatus(string scaffoldStatusId);
        Task<List<ScaffoldStatusModel>> GetScaffoldStatusList(bool notDeleted = false);
        Task<List<ScaffoldStatusLogicModel>> GetScaffoldStatusLogicList();
        Task<List<ScaffoldStateModel>> GetScaffoldStateModelList(bool notDeleted);
        Task<List<ScaffoldTimelineModel>> GetScaffoldTimelineModelList(bool notDeleted);
    }
}
