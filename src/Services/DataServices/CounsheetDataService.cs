/*
 * Reads and writes a movement's count sheet, whose items map onto article-of-movement rows. Save
 * first loads the existing article rows through the articles data service and the movement details
 * row. It then opens a transaction and, for each count sheet item, deletes, updates or inserts an
 * article row on the transaction's connection. Items are matched to rows by jobsite utilized
 * article id.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Managers;
using Serilog;
using SQLite;

namespace ZalreTia.Services.DataServices;

public class CounsheetDataService : ICountsheetDataService
{
    private readonly ILoggerManager _loggerManager;
    private readonly ISQLiteDbTransation _transation;
    private readonly IRepositorySet _repositorySet;
    private readonly IQueryDb _queryDb;
    private readonly IArticlesOfMovementDataService _articlesOfMovementDataService;

    public CounsheetDataService(ILoggerManager loggerManager, ISQLiteDbTransation transation, IRepositorySet repositorySet, IQueryDb queryDb, IArticlesOfMovementDataService articlesOfMovementDataService)
    {
        _loggerManager = loggerManager;
        _transation = transation;
        _repositorySet = repositorySet;
        _queryDb = queryDb;
        _articlesOfMovementDataService = articlesOfMovementDataService;
    }

    public async Task<List<CountSheetItemDto>> GetCountSheetItemDtoList(string movementId)
    {
        _loggerManager.Start();

        // Rows come from the query object with the movement id as argument.
        var countsheetItemDtoList = await _queryDb.Query<CountSheetItemDto>(movementId);

        _loggerManager.End();

        return countsheetItemDtoList;
    }

    public async Task Save(List<CountSheetItemDto> countsheetItemDtoList, string movementId)
    {
        _loggerManager.Start();

        // Both lookups happen before the transaction opens; First throws InvalidOperationException
        // if the movement has no details row, so nothing is written.
        var articleOfMovementList = await _articlesOfMovementDataService.GetAll(movementId);

        var movementDetailsList = await _repositorySet.MovementDetailsRepository.GetAllAsync();
        var movementDetailsModel = movementDetailsList.First(md => md.MovementId == movementId);

        await _transation.Run((connection) =>
        {
            foreach (var countsheetItem in countsheetItemDtoList)
            {
                // Matching is by JobsiteUtilizedArticleId; if several existing rows share that id,
                // only the first is touched.
                ArticlesOfMovementModel? article = articleOfMovementList.FirstOrDefault(x => x.JobsiteUtilizedArticleId == countsheetItem.JobsiteUtilizedArticleId);

                if (article is not null)
                {
                    // A count of 0 removes the existing row by its id instead of storing a zero
                    // quantity.
                    if (countsheetItem.Quantity == 0)
                    {
                        connection.Delete<ArticlesOfMovementModel>(article.Id);
                    }
                    else
                    {
                        // The model from the earlier read is changed in place and written back, so
                        // a later item matching the same row sees the new quantity.
                        article.Quantity = countsheetItem.Quantity;
                        connection.Update(article);
                    }
                }
                else
                {
                    // An item with no existing row becomes a new row linked to the movement's
                    // details row, with a generated id and the item's article and jobsite utilized
                    // article ids.
                    article = new();
                    article.Id = article.CreateNewId();
                    article.MovementDetailsId = movementDetailsModel.Id;
                    article.Quantity = countsheetItem.Quantity;
                    article.ArticleId = countsheetItem.ArticleId;
                    article.JobsiteUtilizedArticleId = countsheetItem.JobsiteUtilizedArticleId;
                    article.IsDeleted = false;
                    connection.Insert(article);
                }

            }
        });

        _loggerManager.End();
    }
}
