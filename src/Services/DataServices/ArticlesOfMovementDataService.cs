/*
 * Stores and reads the article rows attached to a movement, keyed by a movement id. Single-row
 * reads, inserts and deletes go through the repository set. List reads go through the query
 * object, with the movement id as the argument. Batch updates and deletes run on one SQLite
 * connection inside the transaction wrapper, so a partial failure is rolled back as a whole. Each
 * public method calls the logger manager's Start on entry and End once its work completes.
 */
using System.Transactions;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Managers;
using Serilog;
using SQLite;

namespace ZalreTia.Services.DataServices;

public class ArticlesOfMovementDataService : IArticlesOfMovementDataService
{
    private readonly ILoggerManager _loggerManager;
    private readonly ISQLiteDbTransation _transation;
    private readonly IRepositorySet _repositorySet;
    private readonly IQueryDb _queryDb;

    public ArticlesOfMovementDataService(ILoggerManager loggerManager, IRepositorySet repositorySet, ISQLiteDbTransation transation, IQueryDb queryDb)
    {
        _loggerManager = loggerManager;
        _repositorySet = repositorySet;
        _transation = transation;
        _queryDb = queryDb;
    }

    public async Task Save(ArticlesOfMovementModel articlesOfMovementModel, string movementId)
    {
        _loggerManager.Start();

        if (articlesOfMovementModel == null)
        {
            throw new ArgumentException($"{nameof(articlesOfMovementModel)} is null");
        }

        // The new article is linked to the movement details row whose MovementId matches; First
        // throws InvalidOperationException when no row matches, so nothing is inserted in that
        // case.
        var movementDetailsModel = (await _repositorySet.MovementDetailsRepository.GetAllAsync()).First(md => md.MovementId == movementId);

        // A fresh id is generated on every save, so any Id already on the incoming model is
        // overwritten, and the row always starts as not deleted.
        articlesOfMovementModel.Id = articlesOfMovementModel.CreateNewId();
        articlesOfMovementModel.MovementDetailsId = movementDetailsModel.Id;
        articlesOfMovementModel.IsDeleted = false;

        await _repositorySet.ArticlesOfMovementRepository.InsertAsync(articlesOfMovementModel);

        _loggerManager.End();
    }

    public async Task UpdateAllQuantities(List<ArticlesOfMovementModel> articlesOfMovementModelList)
    {
        _loggerManager.Start();
        // All updates share one connection and one transaction, so the quantities are written
        // together or not at all.
        await _transation.Run((connection) =>
        {
            bool isUpdationSucceeded = true;

            foreach (ArticlesOfMovementModel articlesOfMovementModel in articlesOfMovementModelList)
            {
                // The &= operator does not short-circuit, so every model is still updated after an
                // earlier failure; an update that touches anything other than exactly one row, for
                // example an id not in the table, clears the flag.
                isUpdationSucceeded &= connection.Update(articlesOfMovementModel) == 1;
            }

            // If any update failed, all of them are rolled back and a TransactionException is
            // raised; an empty list simply commits with no changes.
            if (!isUpdationSucceeded)
            {
                connection.Rollback();
                throw new TransactionException("Transaction operation failed");
            }
            connection.Commit();
        });
        _loggerManager.End();
    }

    public async Task<List<ArticleOfMovementListItemDto>> GetListItemDtoList(string movementId)
    {
        _loggerManager.Start();

        // The movement id is the query argument; which rows and columns come back is decided by
        // the query object for this DTO type.
        var articleOfMovementDisplayDtoList = await _queryDb.Query<ArticleOfMovementListItemDto>(movementId);

        _loggerManager.End();

        return articleOfMovementDisplayDtoList;
    }

    public async Task<ArticlesOfMovementModel> Get(string id)
    {
        _loggerManager.Start();

        var articlesOfMovement = await _repositorySet.ArticlesOfMovementRepository.GetAsync(id);

        _loggerManager.End();

        return articlesOfMovement;
    }

    public async Task<List<ArticlesOfMovementModel>> GetAll(string movementId)
    {
        _loggerManager.Start();

        // Same query path as the list items but typed as the full model, which
        // GetJobsiteUtilizedArticleIdList and DeleteAll build on.
        var articlesOfMovementList = await _queryDb.Query<ArticlesOfMovementModel>(movementId);

        _loggerManager.End();

        return articlesOfMovementList;
    }

    public async Task<List<string>> GetJobsiteUtilizedArticleIdList(string movementId)
    {
        _loggerManager.Start();

        // One id per article row, in query order, with duplicates kept.
        var jobsiteUtilizedArticleIdList = (await GetAll(movementId)).Select(a => a.JobsiteUtilizedArticleId).ToList();

        _loggerManager.End();

        return jobsiteUtilizedArticleIdList;
    }

    public async Task Delete(string articlesOfMovementId)
    {
        _loggerManager.Start();

        // Null and empty ids are both rejected before the repository is called.
        if (string.IsNullOrEmpty(articlesOfMovementId))
        {
            throw new ArgumentException($"{nameof(articlesOfMovementId)} is null or empty");
        }

        await _repositorySet.ArticlesOfMovementRepository.DeleteAsync(articlesOfMovementId);

        _loggerManager.End();
    }

    public async Task DeleteAll(string movementId)
    {
        _loggerManager.Start();

        // Rows are read first, outside the transaction, then deleted one by one on the
        // transaction's connection.
        var list = await GetAll(movementId);

        List<ArticlesOfMovementModel> articlesOfMovementModelList = list;
        await _transation.Run((connection) =>
        {
            bool isDeleteSucceeded = true;

            foreach (ArticlesOfMovementModel articlesOfMovementModel in articlesOfMovementModelList)
            {
                // As in UpdateAllQuantities, every delete runs; a row already removed between the
                // read and this delete returns 0 and makes the whole batch roll back.
                isDeleteSucceeded &= connection.Delete(articlesOfMovementModel) == 1;
            }

            if (!isDeleteSucceeded)
            {
                connection.Rollback();
                throw new TransactionException("Transaction operation failed");
            }
            connection.Commit();
        });

        _loggerManager.End();
    }
}
