/*
 * Reads and writes the piecework rows that hang off a work package: one piecework package per work
 * package, holding detail rows that pair an accessory with a quantity. Read methods go through
 * repositories or IQueryDb and hand back lists. Multi-row writes run inside _transaction.Run, and
 * every read and write in that callback uses the connection it receives. Other writes reuse this
 * class's own public methods, each of which runs its own transaction. Every method brackets its
 * work with _loggerManager.Start and End, and early returns call End before leaving.
 */
using System.Transactions;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Managers;
using SQLite;

namespace ZalreTia.Services.DataServices
{
    public class PieceworkDataService : IPieceworkDataService
    {
        private readonly IRepositorySet _repositorySet;
        private readonly ILoggerManager _loggerManager;
        /// <summary>
        /// Write callbacks given to Run end with Commit, or with Rollback followed by a
        /// TransactionException when a row count check fails.
        /// </summary>
        private readonly ISQLiteDbTransation _transaction;
        private readonly IQueryDb _queryDb;
        private readonly IUserManager _userManager;

        public PieceworkDataService(IRepositorySet repositorySet, ILoggerManager loggerManager, ISQLiteDbTransation transaction, IQueryDb queryDb, IUserManager userManager)
        {
            _repositorySet = repositorySet;
            _loggerManager = loggerManager;
            _transaction = transaction;
            _queryDb = queryDb;
            _userManager = userManager;
        }

        /// <summary>
        /// Finds the piecework package by the work package id it belongs to, not by its own Id, and
        /// skips packages marked deleted. Returns null when none matches.
        /// </summary>
        public async Task<PieceworkWorkPackageModel?> GetPieceworkWorkPackage(string workpackageId)
        {
            _loggerManager.Start(nameof(GetPieceworkWorkPackage));

            // Both a null and an empty id throw an ArgumentException here, before any lookup runs.
            if (String.IsNullOrEmpty(workpackageId))
            {
                throw new ArgumentException($"{nameof(workpackageId)} is null");
            }

            var result = await _repositorySet.PieceworkWorkPackageRepository.GetFirstOrDefault(p => p.WorkPackageId == workpackageId && !p.IsDeleted);
            
            _loggerManager.End();
            
            return result;
        }

        public async Task<List<PieceworkWorkPackageModel>> GetAllByLem(string lemId)
        {
            _loggerManager.Start(nameof(GetAllByLem));

            var result = await _queryDb.GetPieceworkWorkPackagesList(lemId);
            
            _loggerManager.End();
            
            return result;
        }

        /// <summary>
        /// Takes a work package id and resolves it to the piecework package first. A work package
        /// with no live piecework package yields an empty list rather than null.
        /// </summary>
        public async Task<List<PieceworkWorkPackageDetailsModel>> GetAllPieceworkWorkPackageDetails(string workPackageId)
        {
            _loggerManager.Start(nameof(GetAllPieceworkWorkPackageDetails));

            var pieceworkWorkPackage = await GetPieceworkWorkPackage(workPackageId);
            if (pieceworkWorkPackage == null)
            {
                _loggerManager.End();
                return new List<PieceworkWorkPackageDetailsModel>();
            }

            // Details are matched on the piecework package's own Id, and this filter does not test
            // the detail's IsDeleted flag.
            var result = await _repositorySet.PieceworkWorkPackageDetailsRepository.GetAllAsync(p => p.PieceworkWorkPackageId == pieceworkWorkPackage.Id);
            
            _loggerManager.End();
            
            return result;
        }

        public async Task<List<PieceworkWorkPackageDetailsModel>> GetAllPieceworkWorkPackageDetailsFromLem(string lemId)
        {
            _loggerManager.Start(nameof(GetAllPieceworkWorkPackageDetailsFromLem));

            var pieceworkWorkPackageDetailsModelList = new List<PieceworkWorkPackageDetailsModel>();

            // Each work package of the lem is resolved and queried in turn, one awaited call after
            // another. Work packages without a piecework package add nothing to the list.
            foreach (var workPackageModel in await _repositorySet.WorkPackageRepository.GetWorkPackages(lemId))
            {
                pieceworkWorkPackageDetailsModelList.AddRange(await GetAllPieceworkWorkPackageDetails(workPackageModel.Id));
            }
            
            _loggerManager.End();

            return pieceworkWorkPackageDetailsModelList;
        }

        /// <summary>
        /// It gets a list from query by workPackageId.
        /// </summary>
        /// <param name="workPackageId">Used as a filter; In this case it's being used as "WorkPackage.Id"</param>
        /// <returns>It returns a List of PieceworkAccessoryListItemDto</returns>
        public async Task<List<PieceworkAccessoryListItemDto>> GetPieceworkAccessoryDtoList(string workPackageId)
        {
            _loggerManager.Start(nameof(GetPieceworkAccessoryDtoList));

            var result = await _queryDb.Query<PieceworkAccessoryListItemDto>(workPackageId);
            
            _loggerManager.End();
            
            return result;
        }

        /// <summary>
        /// Delegates to the overload with no exclusions, so logging for that overload nests inside
        /// this one.
        /// </summary>
        public async Task<List<PieceworkAccessoryModel>> GetPieceworkAccessoryList(bool activeOnly)
        {
            _loggerManager.Start(nameof(GetPieceworkAccessoryList));

            var result = await GetPieceworkAccessoryList(null, activeOnly);
            
            _loggerManager.End();
            
            return result;
        }

        public async Task<List<PieceworkAccessoryModel>> GetPieceworkAccessoryList(List<string>? excludedIdList, bool activeOnly)
        {
            _loggerManager.Start(nameof(GetPieceworkAccessoryList));

            List<PieceworkAccessoryModel> result;
            // With activeOnly false the result also includes inactive accessories.
            if (activeOnly)
            {
                result = await _repositorySet.PieceworkAccessoryRepository.GetAllAsync(x => x.IsActive);
            }
            else
            {
                result = await _repositorySet.PieceworkAccessoryRepository.GetAllAsync();
            }

            // The exclusion runs in memory after the fetch. For example, if the fetch returns ids
            // A, B and C and excludedIdList is [B], the result is A and C.
            if (result != null && excludedIdList != null)
            {
                result = result.Where(x => !excludedIdList.Contains(x.Id)).ToList();
            }

            _loggerManager.End();

            return result;
        }
        
        public async Task<List<PieceworkAccessoryJobsiteUtilizedArticleModel>> GetPieceworkAccessoryJobsiteUtilizedArticleList()
        {
            _loggerManager.Start(nameof(GetPieceworkAccessoryJobsiteUtilizedArticleList));

            var result = await _repositorySet.PieceworkAccessoryJobsiteUtilizedArticleRepository.GetAllAsync(x => !x.IsDeleted);
            
            _loggerManager.End();

            return result;
        }

        /// <summary>
        /// With the default false, rows marked deleted are returned too. Only true filters them
        /// out.
        /// </summary>
        public async Task<List<PieceworkCountsheetGroupModel>> GetPieceworkCountsheetGroupList(bool notDeleted = false)
        {
            _loggerManager.Start(nameof(GetPieceworkCountsheetGroupList));

            List<PieceworkCountsheetGroupModel> result;
            if (notDeleted)
            {
                result = await _repositorySet.PieceworkCountsheetGroupRepository.GetAllAsync(x => !x.IsDeleted);
            }
            else
            {
                result = await _repositorySet.PieceworkCountsheetGroupRepository.GetAllAsync();
            }
            
            _loggerManager.End();
            
            return result;
        }

        public async Task<List<PieceworkCountsheetGroupPieceworkAccessoryModel>> GetPieceworkCountsheetGroupPieceworkAccessoryList()
        {
            _loggerManager.Start(nameof(GetPieceworkCountsheetGroupPieceworkAccessoryList));

            var result = await _repositorySet.PieceworkCountsheetGroupPieceworkAccessoryRepository.GetAllAsync(x => !x.IsDeleted);
            
            _loggerManager.End();
            
            return result;
        }

        /// <summary>
        /// Looks up a single detail by its own Id and does not check IsDeleted.
        /// </summary>
        public async Task<PieceworkWorkPackageDetailsModel?> GetPieceworkWorkPackageDetails(string id)
        {
            _loggerManager.Start(nameof(GetPieceworkWorkPackageDetails));

            var result = await _repositorySet.PieceworkWorkPackageDetailsRepository.GetFirstOrDefault(x => x.Id == id);
            
            _loggerManager.End();
            
            return result;
        }

        /// <summary>
        /// Always inserts a new detail row and never merges with an existing detail for the same
        /// accessory. SavePieceworkCountsheet does that matching before calling here. If the work
        /// package has no live piecework package yet, one is created in the same transaction.
        /// </summary>
        public async Task SavePieceworkWorkPackageDetails(string workPackageId, string pieceworkAccessoryId, double quantity)
        {
            _loggerManager.Start(nameof(SavePieceworkWorkPackageDetails));
            
            await _transaction.Run(connection =>
            {
                var transactionSuccess = true;
                
                string? pieceworkWorkPackageId;
                // The lookup uses the transaction's connection, so a package created here and the
                // detail that points to it commit or roll back together.
                var pieceworkWorkPackage = connection.Table<PieceworkWorkPackageModel>().FirstOrDefault(p => p.WorkPackageId == workPackageId && p.IsDeleted == false);
                if (pieceworkWorkPackage == null)
                {
                    var pieceworkWorkPackageModel = new PieceworkWorkPackageModel();
                    pieceworkWorkPackageModel.Id = pieceworkWorkPackageModel.CreateNewId();
                    pieceworkWorkPackageModel.IsDeleted = false;
                    pieceworkWorkPackageModel.WorkPackageId = workPackageId;
                    // Insert must report exactly one row. Any other count clears the flag, and the
                    // check below then rolls both inserts back.
                    transactionSuccess &= connection.Insert(pieceworkWorkPackageModel) == 1;
                    pieceworkWorkPackageId = pieceworkWorkPackageModel.Id;
                }
                else
                {
                    pieceworkWorkPackageId = pieceworkWorkPackage.Id;
                }
                
                var pieceworkWorkPackageDetailsModel = new PieceworkWorkPackageDetailsModel();
                pieceworkWorkPackageDetailsModel.Id = pieceworkWorkPackageDetailsModel.CreateNewId();
                pieceworkWorkPackageDetailsModel.IsDeleted = false;
                pieceworkWorkPackageDetailsModel.PieceworkWorkPackageId = pieceworkWorkPackageId;
                pieceworkWorkPackageDetailsModel.PieceworkAccessoryId = pieceworkAccessoryId;
                pieceworkWorkPackageDetailsModel.Quantity = quantity;
                transactionSuccess &= connection.Insert(pieceworkWorkPackageDetailsModel) == 1;
                
                if (!transactionSuccess)
                {
                    connection.Rollback();
                    throw new TransactionException("Transaction operation failed");
                }

                connection.Commit();
            });
            
            _loggerManager.End();
        }

        /// <summary>
        /// Projects each detail to its PieceworkAccessoryId, so the list holds accessory ids rather
        /// than detail ids. An unknown work package gives an empty list.
        /// </summary>
        public async Task<List<string>> GetPieceworkWorkPackageDetailsIdList(string workPackageId)
        {
            _loggerManager.Start(nameof(GetPieceworkWorkPackageDetailsIdList));

            var result = (await GetAllPieceworkWorkPackageDetails(workPackageId))
                .Select(d => d.PieceworkAccessoryId)
                .ToList();
            
            _loggerManager.End();
            
            return result;
        }

        /// <summary>
        /// The id here is the piecework package's own Id. Every detail row pointing to it is
        /// deleted first, whatever its IsDeleted flag, and then the package row itself. The flag is
        /// shared with the callback, and the value returned is the one the callback left.
        /// </summary>
        public async Task<bool> DeletePieceworkWorkPackage(string id)
        {
            _loggerManager.Start(nameof(DeletePieceworkWorkPackage));
            
            var transactionSuccess = true;
            
            await _transaction.Run(connection =>
            {
                foreach (var pieceworkWorkPackageDetailsModel in connection.Table<PieceworkWorkPackageDetailsModel>()
                             .Where(p => p.PieceworkWorkPackageId == id))
                {
                    // Each detail is deleted by its own Id and must remove exactly one row.
                    transactionSuccess &= connection
                        .Table<PieceworkWorkPackageDetailsModel>()
                        .Delete(x => x.Id == pieceworkWorkPackageDetailsModel.Id) == 1;
                }
                
                // The package delete must also remove exactly one row. An id with no package row
                // therefore rolls back any detail deletes made before it.
                transactionSuccess &= connection
                    .Table<PieceworkWorkPackageModel>()
                    .Delete(x => x.Id == id) == 1;

                if (!transactionSuccess)
                {
                    connection.Rollback();
                    throw new TransactionException("Transaction operation failed");
                }

                connection.Commit();
            });
            
            _loggerManager.End();
            
            return transactionSuccess;
        }
        
        /// <summary>
        /// When the work package has no live piecework package, nothing is deleted and true is
        /// returned.
        /// </summary>
        public async Task<bool> DeletePieceworkWorkPackageByWorkPackageId(string workPackageId)
        {
            _loggerManager.Start(nameof(DeletePieceworkWorkPackageByWorkPackageId));
            
            var transactionSuccess = true;

            var pieceworkWorkPackage = await GetPieceworkWorkPackage(workPackageId);
            if (pieceworkWorkPackage != null)
            {
                transactionSuccess = await DeletePieceworkWorkPackage(pieceworkWorkPackage.Id);
            }
            
            _loggerManager.End();

            return transactionSuccess;
        }
        
        /// <summary>
        /// Deletes one detail by its Id. If that leaves its piecework package with no details, the
        /// package is deleted in the same transaction. For example, removing the last of two
        /// details deletes the package as well, while removing one of three does not.
        /// </summary>
        public async Task<bool> DeletePieceworkWorkPackageDetail(string id)
        {
            _loggerManager.Start(nameof(DeletePieceworkWorkPackageDetail));
            
            var transactionSuccess = true;

            await _transaction.Run(connection =>
            {
                // The parent id is read before the delete, because the row is gone afterwards.
                // LINQ Single throws when no row, or more than one row, has this id.
                var pieceworkWorkPackageId = connection.Table<PieceworkWorkPackageDetailsModel>()
                    .Single(x => x.Id == id).PieceworkWorkPackageId;
                
                transactionSuccess &= connection.Table<PieceworkWorkPackageDetailsModel>()
                    .Delete(x => x.Id == id) == 1;
                // This Any runs after the delete on the same connection, so it sees the detail as
                // already removed.
                if (!connection.Table<PieceworkWorkPackageDetailsModel>()
                    .Any(x => x.PieceworkWorkPackageId == pieceworkWorkPackageId))
                {
                    transactionSuccess &= connection.Table<PieceworkWorkPackageModel>()
                        .Delete(x => x.Id == pieceworkWorkPackageId) == 1;
                }
                
                if (!transactionSuccess)
                {
                    connection.Rollback();
                    throw new TransactionException("Transaction operation failed");
                }

                connection.Commit();
            });
            
            _loggerManager.End();

            return transactionSuccess;
        }

        /// <summary>
        /// Only acts when the user lacks piecework access. It then removes the packages that are
        /// not deleted and are flagged IsLocalOnly, together with their details.
        /// </summary>
        public async Task DeleteAllIfNoRights()
        {
            _loggerManager.Start(nameof(DeleteAllIfNoRights));

            if (!_userManager.HasPieceworkAccess)
            {
                var workPackageModels = (await _repositorySet.PieceworkWorkPackageRepository.GetAllAsync(x => !x.IsDeleted))
                    .Where(x => x.IsLocalOnly);
                foreach (var workPackageModel in workPackageModels)
                {
                    // The delete goes by WorkPackageId, so it finds the package through
                    // GetPieceworkWorkPackage again, and that lookup skips deleted packages.
                    await DeletePieceworkWorkPackageByWorkPackageId(workPackageModel.WorkPackageId);
                }
            }

            _loggerManager.End();
        }

        /// <summary>
        /// Writes each given model back as a whole row in one transaction. Every update must affect
        /// exactly one row, or all of them roll back. An empty list runs no updates and commits.
        /// </summary>
        public async Task UpdateAllQuantities(List<PieceworkWorkPackageDetailsModel> items)
        {
            _loggerManager.Start(nameof(UpdateAllQuantities));

            await _transaction.Run(connection =>
            {
                var transactionSuccess = true;
                foreach (var item in items)
                {
                    transactionSuccess &= connection.Update(item) == 1;
                }
                
                if (!transactionSuccess)
                {
                    connection.Rollback();
                    throw new TransactionException("Transaction operation failed");
                }

                connection.Commit();
            });
            
            _loggerManager.End();
        }

        /// <param name="workPackageId">Used as a filter.</param>
        /// <returns>It returns a List of PieceworkCountSheetItemDto.</returns>
        public async Task<List<PieceworkCountSheetItemDto>> GetCountSheetItemDtoList(string workPackageId)
        {
            _loggerManager.Start(nameof(GetCountSheetItemDtoList));

            var result = await _queryDb.Query<PieceworkCountSheetItemDto>(workPackageId);
            
            _loggerManager.End();

            return result;
        }

        /// <summary>
        /// Syncs the count sheet into the stored details, matching each item to an existing detail
        /// by accessory id. A zero quantity deletes the detail, and another quantity overwrites it.
        /// An item with no matching detail is inserted with its quantity as given. Each change runs
        /// through its own call and transaction, so an exception partway through leaves the earlier
        /// items saved.
        /// </summary>
        public async Task SavePieceworkCountsheet(List<PieceworkCountSheetItemDto> pieceworkCountsheetItemDtoList, string workPackageId)
        {
            _loggerManager.Start(nameof(SavePieceworkCountsheet));
            
            // The detail list is read once, before the loop. Later items are matched against this
            // snapshot, not against rows changed during the loop.
            var pieceworkWorkPackageDetailsList = await GetAllPieceworkWorkPackageDetails(workPackageId);

            foreach (var countsheetItem in pieceworkCountsheetItemDtoList)
            {
                var modelToUpdate = pieceworkWorkPackageDetailsList.FirstOrDefault(x => x.PieceworkAccessoryId == countsheetItem.PieceworkAccessoryId);
                if (modelToUpdate != null)
                {
                    if (countsheetItem.Quantity == 0)
                    {
                        // Deleting the last detail also deletes the piecework package, through
                        // DeletePieceworkWorkPackageDetail.
                        await DeletePieceworkWorkPackageDetail(modelToUpdate.Id);
                    }
                    else
                    {
                        modelToUpdate.Quantity = countsheetItem.Quantity;
                        await _repositorySet.PieceworkWorkPackageDetailsRepository.UpdateAsync(modelToUpdate);
                    }
                }
                else
                {
                    // This call creates the piecework package if it is missing, for example after
                    // a zero quantity above removed the package's last detail.
                    await SavePieceworkWorkPackageDetails(workPackageId, countsheetItem.PieceworkAccessoryId, countsheetItem.Quantity);
                }
            }
            
            _loggerManager.End();
        }

        /// <summary>
        /// Gets a list of materials from query by workPackageId.
        /// </summary>
        /// <param name="workPackageId">Used as a filter; In this case it's being used as "WorkPackage.Id"</param>
        /// <returns>It returns a list of PieceworkFromMovementListItemDto.</returns>
        public async Task<List<PieceworkFromMovementListItemDto>> GetPieceworkFromMovementListItemDtoList(string workPackageId)
        {
            _loggerManager.Start(nameof(GetPieceworkFromMovementListItemDtoList));

            var result = await _queryDb.GetPieceworkAccessoryListFromMovement(workPackageId);
            
            _loggerManager.End();

            return result;
        }

        /// <summary>
        /// Adds the movement quantities for a work package onto its piecework details, then sets
        /// MaterialBookingIsApplied on the package. Both lists are read before the transaction
        /// starts, through repository and query calls rather than through the transaction's
        /// connection.
        /// </summary>
        public async Task ApplyPieceworkListFromMovement(string workPackageId)
        {
            _loggerManager.Start(nameof(ApplyPieceworkListFromMovement));
            
            var pieceworkWorkPackageDetailsModels = await GetPieceworkWorkPackageDetailsList(workPackageId);
            var pieceworkFromMovementListItemDtoList = await GetPieceworkFromMovementListItemDtoList(workPackageId);
            
            await _transaction.Run(connection =>
            {
                // If no live package exists, one is created on this connection so new details have
                // an Id to point to.
                var pieceworkWorkPackage = connection.Table<PieceworkWorkPackageModel>()
                    .FirstOrDefault(p => p.WorkPackageId == workPackageId && p.IsDeleted == false);
                if (pieceworkWorkPackage == null)
                {
                    var pieceworkWorkPackageModel = new PieceworkWorkPackageModel();
                    pieceworkWorkPackageModel.Id = pieceworkWorkPackageModel.CreateNewId();
                    pieceworkWorkPackageModel.IsDeleted = false;
                    pieceworkWorkPackageModel.WorkPackageId = workPackageId;
                    connection.Insert(pieceworkWorkPackageModel);
                    pieceworkWorkPackage = pieceworkWorkPackageModel;
                }
                
                foreach (var pieceworkFromMovementListItemDto in pieceworkFromMovementListItemDtoList)
                {
                    // Matching is by accessory id against the list read beforehand. For example, a
                    // stored quantity of 3 plus a movement quantity of 2 is updated to 5. An
                    // accessory with no stored detail gets a new row holding the movement
                    // quantity.
                    var existingModel = pieceworkWorkPackageDetailsModels
                        .FirstOrDefault(x => x.PieceworkAccessoryId == pieceworkFromMovementListItemDto.PieceworkAccessoryId);
                    if (existingModel != null)
                    {
                        existingModel.Quantity += pieceworkFromMovementListItemDto.Quantity;
                        connection.Update(existingModel);
                    }
                    else
                    {
                        existingModel = new PieceworkWorkPackageDetailsModel();
                        existingModel.Id = existingModel.CreateNewId();
                        existingModel.PieceworkAccessoryId = pieceworkFromMovementListItemDto.PieceworkAccessoryId;
                        existingModel.Quantity = pieceworkFromMovementListItemDto.Quantity;
                        existingModel.PieceworkWorkPackageId = pieceworkWorkPackage.Id;
                        existingModel.IsDeleted = false;
                        connection.Insert(existingModel);
                    }
                }

                // MaterialBookingIsApplied is set to 1 on the package, whether it was found or
                // created above.
                pieceworkWorkPackage.MaterialBookingIsApplied = 1;
                connection.Update(pieceworkWorkPackage);
            });
            
            _loggerManager.End();
        }

        /// <summary>
        /// Returns the same rows as GetAllPieceworkWorkPackageDetails: the details of the work
        /// package's live piecework package, or an empty list when it has none.
        /// </summary>
        private async Task<List<PieceworkWorkPackageDetailsModel>> GetPieceworkWorkPackageDetailsList(string workPackageId)
        {
            _loggerManager.Start(nameof(GetPieceworkWorkPackageDetailsList));

            var pieceworkWorkPackage = await GetPieceworkWorkPackage(workPackageId);
            if (pieceworkWorkPackage == null)
            {
                _loggerManager.End();
                return new List<PieceworkWorkPackageDetailsModel>();
            }

            var result = await _repositorySet.PieceworkWorkPackageDetailsRepository.GetAllAsync(p => p.PieceworkWorkPackageId == pieceworkWorkPackage.Id);
            
            _loggerManager.End();
            
            return result;
        }
    }
}
