/*
 * Reads scaffold records and the related status, status-logic, state and timeline lists from the
 * injected repository set, and writes nothing. Each method makes a single repository call between
 * the logger's Start and End. No state is held beyond the two injected dependencies. Several list
 * methods take a notDeleted flag: true adds an IsDeleted-is-false predicate, and false fetches all
 * rows, including soft-deleted ones.
 */
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Managers;

namespace ZalreTia.Services.DataServices
{
    public class ScaffoldDataService : IScaffoldDataService
    {
        private readonly ILoggerManager _loggerManager;
        private readonly IRepositorySet _repositorySet;


        public ScaffoldDataService(ILoggerManager loggerManager, IRepositorySet repositorySet)
        {
            this._loggerManager = loggerManager;
            this._repositorySet = repositorySet;
        }

        /// <summary>
        /// Looks up the record by id through the repository's GetAsync and returns whatever it
        /// yields, with no check of its own for a missing record.
        /// </summary>
        public async Task<ScaffoldModel> Get(string id)
        {
            _loggerManager.Start();
            var result = await _repositorySet.ScaffoldRepository.GetAsync(id);
            _loggerManager.End();
            return result;
        }

        /// <summary>
        /// Works like Get but selects by string equality on Label, built as an expression for the
        /// repository to evaluate.
        /// </summary>
        public async Task<ScaffoldModel> GetScaffoldByLabel(string label)
        {
            _loggerManager.Start();
            var result = await this._repositorySet.ScaffoldRepository.GetAsync(x => x.Label == label);
            _loggerManager.End();
            return result;
        }

        /// <summary>
        /// A call with no arguments binds to this overload, because the bool overload has no
        /// default value; the filter, null included, is handed to GetAllAsync unchanged.
        /// </summary>
        public async Task<List<ScaffoldModel>> GetScaffoldList(
            System.Linq.Expressions.Expression<Func<ScaffoldModel, bool>> filter = null)
        {
            _loggerManager.Start();
            var result = await _repositorySet.ScaffoldRepository.GetAllAsync(filter);
            _loggerManager.End();
            return result;
        }

        public async Task<List<ScaffoldModel>> GetScaffoldList(bool notDeleted)
        {
            _loggerManager.Start();
            // True narrows the result to rows whose IsDeleted is false; false takes every row,
            // soft-deleted ones too.
            var result = notDeleted
                ? await _repositorySet.ScaffoldRepository.GetAllAsync(x => !x.IsDeleted)
                : await _repositorySet.ScaffoldRepository.GetAllAsync();
            _loggerManager.End();
            return result;
        }

        public async Task<ScaffoldStatusModel> GetScaffoldStatus(string scaffoldStatusId)
        {
            _loggerManager.Start();
            var result = await _repositorySet.ScaffoldStatusRepository.GetAsync(scaffoldStatusId);
            _loggerManager.End();
            return result;
        }

        /// <summary>
        /// Unlike the scaffold and state lists, notDeleted defaults to false here, so a bare call
        /// also returns deleted statuses.
        /// </summary>
        public async Task<List<ScaffoldStatusModel>> GetScaffoldStatusList(bool notDeleted = false)
        {
            _loggerManager.Start();
            var result = notDeleted
                ? await _repositorySet.ScaffoldStatusRepository.GetAllAsync(x => !x.IsDeleted)
                : await _repositorySet.ScaffoldStatusRepository.GetAllAsync();
            _loggerManager.End();
            return result;
        }

        public async Task<List<ScaffoldStatusLogicModel>> GetScaffoldStatusLogicList()
        {
            _loggerManager.Start();
            // No IsDeleted filter is applied to status logic rows.
            var result = await _repositorySet.ScaffoldStatusLogicRepository.GetAllAsync();
            _loggerManager.End();
            return result;
        }

        public async Task<List<ScaffoldStateModel>> GetScaffoldStateModelList(bool notDeleted)
        {
            _loggerManager.Start();
            var result = notDeleted
                ? await _repositorySet.ScaffoldStateRepository.GetAllAsync(x => !x.IsDeleted)
                : await _repositorySet.ScaffoldStateRepository.GetAllAsync();
            _loggerManager.End();
            return result;
        }

        public async Task<List<ScaffoldTimelineModel>> GetScaffoldTimelineModelList(bool notDeleted)
        {
            _loggerManager.Start();
            var result = notDeleted
                ? await _repositorySet.ScaffoldTimelineRepository.GetAllAsync(x => !x.IsDeleted)
                : await _repositorySet.ScaffoldTimelineRepository.GetAllAsync();
            _loggerManager.End();
            return result;
        }
    }
}
