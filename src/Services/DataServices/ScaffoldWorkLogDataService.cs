/*
 * Records which scaffolds had work on a given day and lets callers check for, count, list and
 * delete those work-log rows, each call bracketed by the logger's Start and End. Save inserts a
 * row for a scaffold only when none exists yet for today. It builds today's key with
 * ToSqLiteDateFormat and compares that string to the stored Day values, so the lookup and the
 * insert share one format. GetAll reshapes Day only in the objects it returns.
 */
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Managers;

namespace ZalreTia.Services.DataServices
{
    public class ScaffoldWorkLogDataService : IScaffoldWorkLogDataService
    {
        private readonly IRepositorySet _repositorySet;
        private readonly ILoggerManager _loggerManager;

        public ScaffoldWorkLogDataService(IRepositorySet repositorySet, ILoggerManager loggerManager)
        {
            this._repositorySet = repositorySet;
            this._loggerManager = loggerManager;
        }

        public async Task Save(string scaffoldId)
        {
            _loggerManager.Start();

            // Null or empty ids are rejected before any repository access.
            if (string.IsNullOrEmpty(scaffoldId))
            {
                throw new ArgumentException("scaffoldId is null");
            }

            // The lookup and the new row both use this one string. A second call for the same
            // scaffold on the same day finds the existing row and inserts nothing.
            var today = DateTime.Today.ToSqLiteDateFormat();
            var scaffoldWorkLog =
                await this._repositorySet.ScaffoldWorkLogRepository.GetFirstOrDefault(x =>
                    x.ScaffoldId == scaffoldId && x.Day == today);

            if (scaffoldWorkLog == null)
            {
                scaffoldWorkLog = new ScaffoldWorkLogModel()
                {
                    ScaffoldId = scaffoldId,
                    Day = today
                };
                // The Id is generated before the insert, so the insert receives the finished
                // model.
                scaffoldWorkLog.Id = scaffoldWorkLog.CreateNewId();
                await this._repositorySet.ScaffoldWorkLogRepository.InsertAsync(scaffoldWorkLog);
            }

            _loggerManager.End();
        }

        public async Task<bool> IsAnyToUpload()
        {
            _loggerManager.Start();
            var result = await this._repositorySet.ScaffoldWorkLogRepository.Any();
            _loggerManager.End();
            return result;
        }

        /// <summary>
        /// Loads every row and counts the list in memory.
        /// </summary>
        public async Task<int> Count()
        {
            _loggerManager.Start();
            var list = await this._repositorySet.ScaffoldWorkLogRepository.GetAllAsync();
            _loggerManager.End();
            return list.Count;
        }

        public async Task<List<ScaffoldWorkLogModel>> GetAll()
        {
            _loggerManager.Start();
            var list = await this._repositorySet.ScaffoldWorkLogRepository.GetAllAsync();
            foreach (var item in list)
            {
                // Reformats each Day to yyyy-MM-dd by parsing it with DateTime.Parse. The change
                // is made only on the returned objects and is not written back here.
                item.Day = DateTime.Parse(item.Day).ToString("yyyy-MM-dd");
            }

            _loggerManager.End();
            return list;
        }

        public async Task Delete(string id)
        {
            _loggerManager.Start();
            await this._repositorySet.ScaffoldWorkLogRepository.DeleteAsync(id);
            _loggerManager.End();
        }
    }
}
