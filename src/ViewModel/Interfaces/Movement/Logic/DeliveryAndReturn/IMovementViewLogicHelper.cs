/*
 * Declares a helper contract for the shared delivery-and-return movement page. It has predicates
 * over the page state, a lookup from that state to a ScaffoldModel, two read-only flags, and
 * retention checks and date bounds for requisitions and scaffolds.
 */
using ZalreTia.CommonNoninjectables.Models;
using System;
using DeliveryAndReturnMovementPageState = ZalreTia.ViewModel.Movement.DeliveryAndReturnMovementCommon.DeliveryAndReturnMovementPageState;

namespace ZalreTia.ViewModel.Interfaces.Movement.Logic.DeliveryAndReturn {
    public interface IMovementViewLogicHelper {
        /// <summary>
        /// Each of the four ChangeSource predicates takes only the page state and answers with a
        /// bool.
        /// </summary>
        bool IsDateChangeSource( DeliveryAndReturnMovementPageState pageState );
        bool IsRequisitionChangeSource( DeliveryAndReturnMovementPageState pageState );
        bool IsScaffoldChangeSource( DeliveryAndReturnMovementPageState pageState );
        bool IsLoadPageChangeSource( DeliveryAndReturnMovementPageState pageState );

        ScaffoldModel GetScaffoldModelByRequisition( DeliveryAndReturnMovementPageState pageState );

        bool IsRequisitionOnJobsiteEnabled { get; }
        bool IsRequisitionForUserEnabled { get; }

        /// <summary>
        /// Both retention checks receive their minimum and maximum dates as arguments instead of
        /// reading them from the page state.
        /// </summary>
        bool IsRequisitionInRetentionPeriod( RequisitionModel requisitionModel, string movementType, DateTime minRetentionDate, DateTime maxRetentionDate );
        bool IsScaffoldInRetentionPeriod( string scaffoldId, string movementType, DateTime minRetentionDate, DateTime maxRetentionDate );

        DateTime GetRequisitionMinDate( RequisitionModel requisitionViewModel );
        DateTime GetRequisitionMaxDate( RequisitionModel requisitionViewModel );
        /// <summary>
        /// Scaffold date bounds are keyed by scaffold id and movement type, while requisition
        /// bounds take the whole RequisitionModel.
        /// </summary>
        DateTime GetScaffoldMinDate( string scaffoldId, string movementType );
        DateTime GetScaffoldMaxDate( string scaffoldId, string movementType );
    }
}
