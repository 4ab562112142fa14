/*
 * Lists the take-off items of a movement through the query layer and folds them into that
 * movement's article records. ApplyTakeOffForDelivery first loads the existing articles, the
 * movement details and the take-off list. Then, inside one transaction, it adds each take-off
 * quantity to the article with the same JobsiteUtilizedArticleId, or inserts a new article linked
 * to the movement details.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Managers;

namespace ZalreTia.Services.DataServices;

public class TakeOffDataService : ITakeOffDataService
{
    private readonly ILoggerManager _loggerManager;
    private readonly ISQLiteDbTransation _transation;
    private readonly IArticlesOfMovementDataService _articlesOfMovementDataService;
    private readonly IRepositorySet _repositorySet;
    private readonly IQueryDb _queryDb;

    public TakeOffDataService(
        IRepositorySet repositorySet,
        ILoggerManager loggerManager,
        ISQLiteDbTransation transation,
        IArticlesOfMovementDataService articlesOfMovementDataService,
        IQueryDb queryDb
    )
    {
        _repositorySet = repositorySet;
        _loggerManager = loggerManager;
        _transation = transation;
        _articlesOfMovementDataService = articlesOfMovementDataService;
        _queryDb = queryDb;
    }

    /// <summary>
    /// Hands the work to the query layer and wraps the call in start and end logging.
    /// ApplyTakeOffForDelivery also uses it.
    /// </summary>
    public async Task<List<TakeOffListItemDto>> GetTakeOffListItemDtoList(string movementId)
    {
        _loggerManager.Start(nameof(GetTakeOffListItemDtoList));
        var res = await _queryDb.GetTakeOffListItemDto(movementId);
        _loggerManager.End("2435546");
        return res;
    }

    public async Task ApplyTakeOffForDelivery(string movementId)
    {
        _loggerManager.Start(nameof(ApplyTakeOffForDelivery));
        // All three reads run before the transaction starts, so the transaction body only writes.
        var articleOfMovementList = await _articlesOfMovementDataService.GetAll(movementId);
        var movementDetailsModel = await _repositorySet.MovementDetailsRepository.GetByMovement(movementId);
        var takeOffList = await GetTakeOffListItemDtoList(movementId);

        await _transation.Run(connection =>
        {
            foreach (var takeOff in takeOffList)
            {
                // Matching uses JobsiteUtilizedArticleId alone. If several articles share that id,
                // FirstOrDefault takes the first one.
                var articleOfMovementModel =
                    articleOfMovementList.FirstOrDefault(x => x.JobsiteUtilizedArticleId == takeOff.JobsiteUtilizedArticleId);
                if (articleOfMovementModel != null)
                {
                    // Quantities add up: an article with quantity 3 and a take-off of 2 becomes 5.
                    // Running the method again for the same movement adds the take-off quantities
                    // a second time.
                    articleOfMovementModel.Quantity += takeOff.Quantity;
                    connection.Update(articleOfMovementModel);
                }
                else
                {
                    // New rows point at the movement details loaded before the transaction. A null
                    // movementDetailsModel would throw here when its Id is read.
                    articleOfMovementModel = new ArticlesOfMovementModel
                    {
                        Id = new ArticlesOfMovementModel().CreateNewId(),
                        MovementDetailsId = movementDetailsModel.Id,
                        Quantity = takeOff.Quantity,
                        ArticleId = takeOff.ArticleId,
                        JobsiteUtilizedArticleId = takeOff.JobsiteUtilizedArticleId,
                        IsDeleted = false
                    };
                    connection.Insert(articleOfMovementModel);
                }
            }
        });
        _loggerManager.End("0963319");
    }
}
