/*
 * Manages movement records in a local SQLite store. It tracks a "current" movement id held by the
 * memory service, reads movements, their details and default movement types through the repository
 * set, and creates or deletes a movement together with its dependent rows inside a single
 * connection transaction. Each list-returning read ends in FilterMovementsByPermissionAccess,
 * after optional data-retention and local-only filtering, so callers see only movement types the
 * current user has enabled. Save inserts a new movement plus a details row, or updates an existing
 * one, and then makes it current. UpdateMovementWithWorkPackage reuses Save only when the linked
 * work package's scaffold or requisition ids differ from the movement's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using SQLite;
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.CommonNoninjectables.Models;
using System.Transactions;
using System.Runtime.CompilerServices;

namespace ZalreTia.Services.DataServices
{
    public class MovementDataService : IMovementDataService
    {
        private readonly IMemoryService _memoryService;
        private readonly IConstService _consts;
        private readonly ILoggerManager _loggerManager;
        private readonly ISQLiteDbTransation _transaction;
        private readonly IRepositorySet _repositorySet;
        private readonly IArticlesOfMovementDataService _articlesOfMovementDataService;
        private readonly IUserManager _userManager;
        private readonly IDataRetentionHelper _dataRetention;
        private readonly IImageStorageService _imageStorageService;

        public MovementDataService(ILoggerManager loggerManager, ISQLiteDbTransation transaction, IRepositorySet repositorySet, IMemoryService memoryService, IConstService consts, IArticlesOfMovementDataService articlesOfMovementDataService, IUserManager userManager, IDataRetentionHelper dataRetention, IImageStorageService imageStorageService)
        {
            _loggerManager = loggerManager;
            _transaction = transaction;
            _repositorySet = repositorySet;
            _memoryService = memoryService;
            _consts = consts;
            _articlesOfMovementDataService = articlesOfMovementDataService;
            _userManager = userManager;
            _dataRetention = dataRetention;
            _imageStorageService = imageStorageService;
        }

        /// <summary>
        /// Read from the memory service on every access rather than cached here, so GetCurrent and
        /// DeleteCurrent act on whatever id was last stored there.
        /// </summary>
        public string CurrentId => _memoryService.CurrentMovementId;

        /// <summary>
        /// The caller's member name and file path are filled in by the compiler and forwarded to
        /// the logger, so the log line is attributed to the caller. The value is not validated: an
        /// empty id makes GetCurrent return null and DeleteCurrent throw.
        /// </summary>
        public void SetCurrentId(string value, [CallerMemberName] string methodName = "", [CallerFilePath] string className = "")
        {
            _loggerManager.Info($"Current lem id value: {value}", methodName, className);

            _memoryService.SetCurrentMovementId(value);
        }

        public async Task<MovementModel> GetCurrent()
        {
            _loggerManager.Start();

            // No current movement is treated as a normal state here: null is returned without
            // touching the repository.
            if (string.IsNullOrEmpty(CurrentId))
            {
                _loggerManager.End("7880662");
                return null;
            }

            var result = await _repositorySet.MovementsRepository.GetAsync(CurrentId);

            _loggerManager.End("8688230");

            return result;
        }

        public async Task<MovementDetailsModel> GetMovementDetails(string movementId)
        {
            _loggerManager.Start();

            if (string.IsNullOrEmpty(movementId))
            {
                _loggerManager.End("6374880");
                return null;
            }

            // Details rows are matched on their MovementId foreign key, not on their own Id, so
            // passing a details id here finds nothing.
            var result = await _repositorySet.MovementDetailsRepository.GetAsync(x => x.MovementId == movementId);

            _loggerManager.End("0668952");

            return result;
        }

        public async Task<string> GetDefaultMovementTypeId(string requisitionTypeId)
        {
            _loggerManager.Start();

            if (string.IsNullOrEmpty(requisitionTypeId))
            {
                _loggerManager.End("5058323");
                return null;
            }

            // Maps a requisition type to a movement type; null comes back both for an empty input
            // and when no mapping row exists, so callers cannot tell the two apart.
            var result = await _repositorySet.DefaultMovementTypeRepository.GetAsync(x => x.RequisitionTypeId == requisitionTypeId);

            if (result == null)
            {
                _loggerManager.End("3493243");
                return null;
            }

            var movementTypeId = result.MovementTypeId;

            _loggerManager.End("8376417");

            return movementTypeId;
        }

        public async Task DeleteCurrent()
        {
            _loggerManager.Start();

            // Unlike GetCurrent, a missing current id is an error here.
            if (string.IsNullOrEmpty(CurrentId))
            {
                throw new ArgumentException("Current movement id is null or empty");
            }

            // Uses Delete's default, so the movement's stored images are removed as well.
            await Delete(CurrentId);

            _loggerManager.End("8638300");
        }

        public async Task<bool> Delete(string id, bool withPictures = true)
        {
            _loggerManager.Start();

            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentException("movement id is null or empty");
            }

            // Articles are loaded before the transaction starts, through the articles service
            // rather than the transaction's connection.
            var articlesOfMovementModelList = await _articlesOfMovementDataService.GetAll(id);
            var transactionSuccess = true;
            await _transaction.Run(connection =>
            {
                foreach (var x in articlesOfMovementModelList)
                {
                    // Each delete must affect exactly one row; the flag is AND-accumulated, so a
                    // single zero result (for example three articles deleted, then the details
                    // delete returning 0) marks the whole operation as failed.
                    transactionSuccess &= connection.Delete(x) == 1;
                }

                // First needs a matching details row; when none exists it throws, so Commit is
                // never reached.
                var movementDetailsModel = connection.Table<MovementDetailsModel>().First(x => x.MovementId == id);
                transactionSuccess &= connection.Delete(movementDetailsModel) == 1;

                var movementModel = connection.Table<MovementModel>().First(x => x.Id == id);
                transactionSuccess &= connection.Delete(movementModel) == 1;

                // Images are removed from storage only when every row delete succeeded, so a
                // rolled-back movement keeps its pictures.
                if (withPictures && transactionSuccess)
                {
                    _imageStorageService.DeleteImages(ImageType.MovementImage, id);
                }

                // Failure is reported by throwing after the rollback, not by returning false.
                if (!transactionSuccess)
                {
                    connection.Rollback();
                    throw new TransactionException("Transaction operation failed");
                }

                connection.Commit();
            });

            _loggerManager.End("0148814");

            // Because every failure path throws, this is true whenever the method returns
            // normally.
            return transactionSuccess;
        }

        public async Task DeleteAllIfNoRights()
        {
            _loggerManager.Start();

            // Only local movements are considered, without the retention-date cut-off. GetAll
            // still applies the IsMovement...Enabled filter, so only movements that pass it are
            // checked against the separate HasMovement...Access rights below.
            var movementModelList = await GetAll(true, false);

            foreach (var x in movementModelList)
            {
                // A movement is deleted when the user lacks the access right for its type; types
                // outside these five never match and are kept.
                if ((x.MovementTypeId == _consts.MovementType.DELIVERY && !_userManager.HasMovementDeliveryAccess) ||
                    (x.MovementTypeId == _consts.MovementType.RETURN && !_userManager.HasMovementReturnAccess) ||
                    (x.MovementTypeId == _consts.MovementType.TRANSFER && !_userManager.HasMovementTransferAccess) ||
                    (x.MovementTypeId == _consts.MovementType.INFLOW && !_userManager.HasMovementInflowAccess) ||
                    (x.MovementTypeId == _consts.MovementType.OUTFLOW && !_userManager.HasMovementOutflowAccess))
                {
                    // Each movement is deleted in its own transaction, so movements already
                    // deleted stay deleted if a later Delete throws.
                    await Delete(x.Id);
                }
            }

            _loggerManager.End("1856772");
        }

        public async Task<MovementModel> GetByWorkpackageId(string workpackageId)
        {
            _loggerManager.Start();

            if (string.IsNullOrEmpty(workpackageId))
            {
                // An empty id throws, whereas GetCurrent returns null for the same situation.
                throw new ArgumentException("workpackageId is null");
            }

            var result = await _repositorySet.MovementsRepository.GetAsync(x => x.WorkPackageId == workpackageId);

            _loggerManager.End("5189092");

            return result;
        }

        public async Task<MovementModel> Get(string id)
        {
            _loggerManager.Start();

            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentException("id is null");
            }

            var result = await _repositorySet.MovementsRepository.GetAsync(x => x.Id == id);

            _loggerManager.End("0277912");

            return result;
        }

        public async Task<int> Count(bool localOnly = false, bool filteredByDataRetentionDate = true)
        {
            _loggerManager.Start();

            // The count is taken after the full list is loaded and permission-filtered, so it
            // matches what GetAll would return with the same flags.
            var list = await GetAll(localOnly, filteredByDataRetentionDate);

            _loggerManager.End("6581848");

            return list.Count;
        }

        public async Task<List<MovementModel>> GetAll(bool localOnly = false, bool filteredByDataRetentionDate = true)
        {
            _loggerManager.Start();

            // The retention date is fetched even when it is not used, that is, when
            // filteredByDataRetentionDate is false.
            var dataRetentionDate = await _dataRetention.GetDataRetentionDate();
            List<MovementModel> movementModels;

            if (filteredByDataRetentionDate)
            {
                // "Date" names the column the repository compares against the retention date.
                movementModels = await _repositorySet.MovementsRepository.GetAllAsyncFilteredByDataRetentionDate(dataRetentionDate, "Date");
            }
            else
            {
                movementModels = await _repositorySet.MovementsRepository.GetAllAsync();
            }

            if (localOnly)
            {
                // Applied after the retention filter and before the permission filter; the order
                // does not change the result, only how many items each step handles.
                movementModels = movementModels.Where(x => x.IsLocalOnly).ToList();
            }

            movementModels = FilterMovementsByPermissionAccess(movementModels);

            _loggerManager.End("3413939");

            return movementModels;
        }

        /// <summary>
        /// Movements are gathered with one repository query per work package of the given lem id,
        /// always retention-filtered and with no local-only option. No work packages yields an
        /// empty list.
        /// </summary>
        public async Task<List<MovementModel>> GetAll(string lemId)
        {
            _loggerManager.Start();

            var result = new List<MovementModel>();

            var workPackageModels = await _repositorySet.WorkPackageRepository.GetWorkPackages(lemId);
            var dataRetentionDate = await _dataRetention.GetDataRetentionDate();
            foreach (var workPackageModel in workPackageModels)
            {
                var movementModels = await _repositorySet.MovementsRepository.GetAllAsyncFilteredByDataRetentionDate(dataRetentionDate, "Date", x => x.WorkPackageId == workPackageModel.Id);
                // Results are appended in work-package order before permission filtering regroups
                // them by type.
                result.AddRange(movementModels);
            }
            result = FilterMovementsByPermissionAccess(result);

            _loggerManager.End("6679938");

            return result;
        }

        public async Task<List<MovementModel>> GetAllNotLinked()
        {
            _loggerManager.Start();

            var dataRetentionDate = await _dataRetention.GetDataRetentionDate();
            var movementModels = await _repositorySet.MovementsRepository.GetAllAsyncFilteredByDataRetentionDate(dataRetentionDate, "Date");
            // Keeps local movements that are ready to sync and have no work package, sorted by
            // Date ascending. The permission filter that follows concatenates by type, so the date
            // order only survives within each type: a return followed by a later delivery comes
            // out as delivery, then return.
            movementModels = movementModels.Where(x => x.IsReadyToSync && x.WorkPackageId == null && x.IsLocalOnly).OrderBy(x => x.Date).ToList();
            movementModels = FilterMovementsByPermissionAccess(movementModels);

            _loggerManager.End("9314103");

            return movementModels;
        }

        public async Task Save(MovementModel movementModel)
        {
            _loggerManager.Start();

            if (movementModel == null)
            {
                throw new ArgumentException("movementModel is null");
            }

            // An existing movement is only updated; its details row is neither created nor changed
            // on this path.
            if (await _repositorySet.MovementsRepository.ExistsAsync(movementModel.Id))
            {
                await _repositorySet.MovementsRepository.UpdateAsync(movementModel);
            }
            else
            {
                // A new movement and its details row are inserted together, so a movement is not
                // left without the details row that Delete and GetMovementDetails expect.
                await _transaction.Run(connection =>
                {
                    // Kept as an int and combined with bitwise AND, so it stays 1 only if both
                    // inserts report exactly one row.
                    var result = 1;
                    if (string.IsNullOrEmpty(movementModel.Id))
                    {
                        // An id is generated only when the caller left it empty; a caller-supplied
                        // id is kept.
                        movementModel.Id = movementModel.CreateNewId();
                    }

                    result &= connection.Insert(movementModel) == 1 ? 1 : 0;

                    var movementDetails = new MovementDetailsModel
                    {
                        Id = new MovementDetailsModel().CreateNewId(),
                        IsDeleted = false,
                        MovementId = movementModel.Id,
                        MovementReasonId = _consts.MovementReason.Manual
                    };
                    result &= connection.Insert(movementDetails) == 1 ? 1 : 0;

                    if (result == 0)
                    {
                        connection.Rollback();
                        throw new TransactionException("Transaction operation failed");
                    }

                    connection.Commit();
                });
            }

            // For a new movement with an empty id, this is the id generated inside the transaction
            // callback.
            SetCurrentId(movementModel.Id);

            _loggerManager.End("8292078");
        }

        public async Task UpdateMovementWithWorkPackage(string workPackageId)
        {
            _loggerManager.Start();

            // An empty work package id throws inside GetByWorkpackageId before anything else
            // happens.
            var movementModel = await GetByWorkpackageId(workPackageId);
            if (movementModel != null)
            {
                bool isUpdateNeeded = default;

                var workPackageModel = await _repositorySet.WorkPackageRepository.GetAsync(workPackageId);

                // For a delivery, the work package is the destination, so its scaffold and
                // requisition go into the "to" fields.
                if (movementModel.MovementTypeId == _consts.MovementType.DELIVERY)
                {
                    if (workPackageModel.ScaffoldId != movementModel.ScaffoldToId)
                    {
                        movementModel.ScaffoldToId = workPackageModel.ScaffoldId;
                        isUpdateNeeded = true;
                    }

                    if (workPackageModel.RequisitionId != movementModel.RequisitionToId)
                    {
                        movementModel.RequisitionToId = workPackageModel.RequisitionId;
                        isUpdateNeeded = true;
                    }
                }
                else if (movementModel.MovementTypeId == _consts.MovementType.RETURN)
                {
                    if (workPackageModel.ScaffoldId != movementModel.ScaffoldFromId)
                    {
                        movementModel.ScaffoldFromId = workPackageModel.ScaffoldId;
                        isUpdateNeeded = true;
                    }

                    if (workPackageModel.RequisitionId != movementModel.RequisitionFromId)
                    {
                        movementModel.RequisitionFromId = workPackageModel.RequisitionId;
                        isUpdateNeeded = true;
                    }
                }
                

                // Save takes its update path here because the movement already exists, and it also
                // makes this movement the current one.
                if (isUpdateNeeded)
                {
                    await Save(movementModel);
                }
            }

            _loggerManager.End("1531285");
        }

        /// <summary>
        /// Builds the result as type groups in a fixed order (delivery, return, transfer, inflow,
        /// outflow), each included only when the current user's matching Enabled flag is set.
        /// Movements whose type is none of these five are always dropped, and the original order is
        /// kept only within each group.
        /// </summary>
        private List<MovementModel> FilterMovementsByPermissionAccess(List<MovementModel> list)
        {
            _loggerManager.Start();

            IEnumerable<MovementModel> filteredList = new List<MovementModel>();

            var movementDelivery = list.Where(x => x.MovementTypeId == _consts.MovementType.DELIVERY);
            var movementReturn = list.Where(x => x.MovementTypeId == _consts.MovementType.RETURN);
            var movementTransfer = list.Where(x => x.MovementTypeId == _consts.MovementType.TRANSFER);
            var movementInflow = list.Where(x => x.MovementTypeId == _consts.MovementType.INFLOW);
            var movementOutflow = list.Where(x => x.MovementTypeId == _consts.MovementType.OUTFLOW);

            if (_userManager.CurrentUser.IsMovementDeliveryEnabled)
            {
                filteredList = filteredList.Concat(movementDelivery);
            }

            if (_userManager.CurrentUser.IsMovementReturnEnabled)
            {
                filteredList = filteredList.Concat(movementReturn);
            }

            if (_userManager.CurrentUser.IsMovementTransferEnabled)
            {
                filteredList = filteredList.Concat(movementTransfer);
            }

            if (_userManager.CurrentUser.IsMovementInflowEnabled)
            {
                filteredList = filteredList.Concat(movementInflow);
            }

            if (_userManager.CurrentUser.IsMovementOutflowEnabled)
            {
                filteredList = filteredList.Concat(movementOutflow);
            }

            _loggerManager.End("7642151");

            // The Where and Concat queries are deferred; ToList runs them here against the input
            // list.
            return filteredList.ToList();
        }
    }
}
