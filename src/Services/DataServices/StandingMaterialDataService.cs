/*
 * Works with the standing material of a movement. It lists that material through query methods on
 * IQueryDb, checks a single article against it, and copies its quantities into the movement's
 * articles. ApplyStandingMaterialForDelivery first reads the existing movement articles, the
 * movement details and the standing material. It then performs all updates and inserts inside one
 * _transation.Run callback on the supplied connection. The single-article checks re-query the
 * whole standing material list on each call. Every public method calls the logger's Start and End
 * around its work.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Managers;

namespace ZalreTia.Services.DataServices
{
    public class StandingMaterialDataService : IStandingMaterialDataService
    {
        private readonly ILoggerManager _loggerManager;
        private readonly ISQLiteDbTransation _transation;
        private readonly IArticlesOfMovementDataService _articlesOfMovementDataService;
        private readonly IRepositorySet _repositorySet;
        private readonly IQueryDb _queryDb;

        public StandingMaterialDataService(ILoggerManager loggerManager, ISQLiteDbTransation transation,
            IArticlesOfMovementDataService articlesOfMovementDataService, IRepositorySet repositorySet,
            IQueryDb queryDb)
        {
            _loggerManager = loggerManager;
            _transation = transation;
            _articlesOfMovementDataService = articlesOfMovementDataService;
            _repositorySet = repositorySet;
            _queryDb = queryDb;
        }

        public async Task<List<StandingMaterialListItemDto>> GetStandingMaterialListItemDtoListByMovementId(
            string movementId)
        {
            _loggerManager.Start();
            var result = await _queryDb.GetStandingMaterialListItemDtoByMovementId(movementId);
            _loggerManager.End();
            return result;
        }

        public async Task<List<StandingMaterialListItemDto>> GetStandingMaterialListItemDtoListByScaffoldId(
            string scaffoldId)
        {
            _loggerManager.Start();
            var result = await _queryDb.GetStandingMaterialListItemDtoByScaffoldId(scaffoldId);
            _loggerManager.End();
            return result;
        }

        public async Task ApplyStandingMaterialForDelivery(string movementId)
        {
            _loggerManager.Start();

            var articleOfMovementList = await _articlesOfMovementDataService.GetAll(movementId);
            var movementDetailsModel = await _repositorySet.MovementDetailsRepository.GetByMovement(movementId);
            var standingMaterialList = await GetStandingMaterialListItemDtoListByMovementId(movementId);

            // Standing material entries are matched to existing movement articles by
            // JobsiteUtilizedArticleId. Movement articles with no matching entry are left
            // untouched.
            await _transation.Run((connection) =>
            {
                foreach (var standingMaterial in standingMaterialList)
                {
                    var entity =
                        articleOfMovementList.FirstOrDefault(x =>
                            x.JobsiteUtilizedArticleId == standingMaterial.JobsiteUtilizedArticleId);

                    if (entity != null)
                    {
                        // The quantity is overwritten, not added: an existing article at 2 with a
                        // standing material entry at 5 ends up at 5.
                        entity.Quantity = standingMaterial.Quantity;
                        connection.Update(entity);
                    }
                    else
                    {
                        // New rows are linked to the movement details read before the transaction,
                        // and take their article ids and quantity from the standing material
                        // entry.
                        entity = new ArticlesOfMovementModel();
                        entity.Id = entity.CreateNewId();
                        entity.MovementDetailsId = movementDetailsModel.Id;
                        entity.Quantity = standingMaterial.Quantity;
                        entity.ArticleId = standingMaterial.ArticleId;
                        entity.JobsiteUtilizedArticleId = standingMaterial.JobsiteUtilizedArticleId;
                        entity.IsDeleted = false;
                        connection.Insert(entity);
                    }
                }
            });

            _loggerManager.End();
        }

        public async Task<int?> GetMaxQuantity(string movementId, string jobsiteUtilizedArticleId)
        {
            _loggerManager.Start();
            var list = await this.GetStandingMaterialListItemDtoListByMovementId(movementId);
            // Yields null when the list is null or no entry carries the given jobsite utilized
            // article id, so callers must treat null as absent rather than as zero.
            var result = list?.FirstOrDefault(x => x.JobsiteUtilizedArticleId == jobsiteUtilizedArticleId)?.Quantity;
            _loggerManager.End();
            return result;
        }

        public async Task<bool> ArticleExistsInStandingMaterial(string movementId, string jobsiteUtilizedArticleId)
        {
            _loggerManager.Start();
            bool result = false;

            var list = await this.GetStandingMaterialListItemDtoListByMovementId(movementId);
            if (list != null)
            {
                result = list.Any(x => x.JobsiteUtilizedArticleId == jobsiteUtilizedArticleId);
            }

            _loggerManager.End();
            return result;
        }

        public async Task<List<StandingMaterialListItemDto>> GetListOfNonUsedStandingMaterial(string movementId)
        {
            _loggerManager.Start();
            // The variable used holds the jobsite utilized article ids already on the movement's
            // articles; standing material entries whose id is in it are dropped.
            var used = await _articlesOfMovementDataService.GetJobsiteUtilizedArticleIdList(movementId);
            var list = await this.GetStandingMaterialListItemDtoListByMovementId(movementId);
            // An empty standing material list returns null, not an empty list. End is called first
            // so that Start and End stay paired.
            if (list.Count == 0)
            {
                _loggerManager.End();
                return null;
            }

            // Example: standing entries A, B and C with A already used give B and C. If every
            // entry is used, the result is an empty list, not null.
            List<StandingMaterialListItemDto> result = list.Where(x => !used.Contains(x.JobsiteUtilizedArticleId)).ToList();
            _loggerManager.End();
            return result;
        }
    }
}
