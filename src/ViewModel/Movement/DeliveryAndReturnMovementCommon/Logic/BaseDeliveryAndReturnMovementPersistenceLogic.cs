/*
 * Builds the starting page state for a new delivery or return movement, copies the page's common
 * fields back into the movement model, and decides whether the ready-to-sync control may be turned
 * on. It relies on state inherited from CommonMovementPersistenceLogic: the work package, the lem
 * model, the movement model, the article assignment flag and the invoke source. Type-specific
 * logic such as DeliveryMovementPersistenceLogic calls FillMovementModel and then adds its own
 * fields to the same model before saving.
 */
using GalaSoft.MvvmLight;
using ZalreTia.CommonNoninjectables;
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Managers;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Interfaces.Movement.Logic.DeliveryAndReturn;
using ZalreTia.ViewModel.Common;
using System;
using System.Linq;

namespace ZalreTia.ViewModel.Movement.DeliveryAndReturnMovementCommon.Logic
{
    public class BaseDeliveryAndReturnMovementPersistenceLogic : CommonMovementPersistenceLogic, IBaseDeliveryAndReturnMovementPersistenceLogic
    {
        #region Fields

        private readonly IAppDataContainer _data;

        #endregion

        public BaseDeliveryAndReturnMovementPersistenceLogic(
            IMovementDataService movementDataService,
            IWorkPackageManager workPackageManager,
            IAppDataContainer data,
            ILemManager lemManager,
            IArticlesOfMovementDataService articlesOfMovementDataService
        ) : base(movementDataService, workPackageManager, data, lemManager, articlesOfMovementDataService)
        {
            _data = data;
        }

        public DeliveryAndReturnMovementPageState GetNewInitialPageState(
            string movementType,
            DateTime dateRetentionDate
        )
        {
            // With a work package, its scaffold and requisition are preselected and the date comes
            // from the lem model. Without one, the page starts with no selections on today's date,
            // with an unset invoke source.
            if (_workPackageModel != null)
            {
                DropDownViewModel selectedScaffold = null;
                RequisitionViewModel selectedRequisition = null;
                if (!string.IsNullOrEmpty(_workPackageModel.ScaffoldId))
                {
                    // First throws if the work package points to a scaffold id that is absent from
                    // the app data.
                    ScaffoldModel tempScaffoldModel = _data.ScaffoldModels.First(x => x.Id == _workPackageModel.ScaffoldId);
                    selectedScaffold = new DropDownViewModel
                    {
                        Id = tempScaffoldModel.Id,
                        Label = tempScaffoldModel.Label,
                        IsDeleted = tempScaffoldModel.IsDeleted
                    };
                }

                if (!string.IsNullOrEmpty(_workPackageModel.RequisitionId))
                {
                    RequisitionModel tempRequisitionModel =
                        _data.RequisitionModels.First(x => x.Id == _workPackageModel.RequisitionId);

                    // The requisition's Scaffold is the work package's scaffold, which is null
                    // when the work package has no scaffold id.
                    selectedRequisition = new RequisitionViewModel()
                    {
                        Id = tempRequisitionModel.Id,
                        Label = tempRequisitionModel.Label,
                        IsDeleted = tempRequisitionModel.IsDeleted,
                        Scaffold = selectedScaffold
                    };
                }

                // DateTime.Parse throws if the lem date is null or cannot be parsed.
                var movementDate = System.DateTime.Parse(_lemModel.Date);

                return new DeliveryAndReturnMovementPageState(
                    dateRetentionDate, movementType, null, null, null,
                    null, selectedScaffold, selectedRequisition, movementDate, null,
                    true, true, true, true, true, true,
                    true, true, true,
                    false, false, false, false,
                    false, PageMode.None, MovementChangeSource.NotSet, GetInvokeSource());
            }

            return new DeliveryAndReturnMovementPageState(
                dateRetentionDate, movementType, null, null, null,
                null, null, null, System.DateTime.Today , null,
                true, true, true, true, true, true,
                true, true, true,
                false, false, false, false,
                false, PageMode.None, MovementChangeSource.NotSet, MovementInvokeSource.NotSet);
        }

        public void FillMovementModel(
            DeliveryAndReturnMovementPageState pageState
        )
        {
            // Only fields common to both movement types are written here; the movement type and
            // the yard, scaffold and requisition ids are left to the caller. WorkPackageId becomes
            // null when no work package is loaded.
            MovementModel.Date = pageState.Date.ToSqLiteDateFormat();
            MovementModel.Comment = pageState.Comment;
            MovementModel.WorkPackageId = _workPackageModel?.Id;
            MovementModel.IsReadyToSync = pageState.IsReadyToSync;
        }

        public bool IsReadyToSyncControlEnabled(DeliveryAndReturnMovementPageState pageState)
        {
            // All three must hold: the page is in Edit mode, at least one article is assigned, and
            // every mandatory yard, scaffold and requisition selection is present.
            return pageState.PageMode == PageMode.Edit && IsAnyArticleAssign && AreMovementMetadataValid(pageState);
        }

        private bool AreMovementMetadataValid(DeliveryAndReturnMovementPageState pageState)
        {
            // A check fails only when a field is both mandatory and unselected. With the all-false
            // mandatory flags that GetNewInitialPageState passes, this returns true.
            if (pageState.YardIsMandatory && pageState.SelectedYard == null)
            {
                return false;
            }

            if (pageState.ScaffoldIsMandatory && pageState.SelectedScaffold == null)
            {
                return false;
            }

            if (pageState.RequisitionIsMandatory && pageState.SelectedRequisition == null)
            {
                return false;
            }

            return true;
        }
    }
}
