/*
 * Declares inflow movement persistence over InflowMovementPageState. It has an asynchronous Init,
 * the current MovementModel, four read-only status flags, a factory for a fresh page state, the
 * invoke source, and an asynchronous Save.
 */
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.ViewModel.Enums;
using System;
using System.Threading.Tasks;
using InflowMovementPageState = ZalreTia.ViewModel.Movement.InflowMovementPage.InflowMovementPageState;

namespace ZalreTia.ViewModel.Interfaces.Movement.Logic.Inflow {
    public interface IInflowMovementPersistenceLogic : IPersistenceLogic<InflowMovementPageState> {
        Task Init();

        MovementModel MovementModel { get; }

        bool IsLinkedToWorkPackage { get; }
        bool IsLocalOnly { get; }
        bool IsNew { get; }
        bool IsAnyArticleAssign { get; }

        /// <summary>
        /// Builds a new page state from a movement type and a retention date, so the caller
        /// supplies both rather than the persistence logic looking them up.
        /// </summary>
        InflowMovementPageState GetNewInitialPageState( string movementType, DateTime dataRetentionDate );
        MovementInvokeSource GetInvokeSource();

        /// <summary>
        /// FillMovementModel returns nothing, so its result must show through MovementModel or
        /// other held state.
        /// </summary>
        void FillMovementModel( InflowMovementPageState pageState );
        /// <summary>
        /// Whether the ready-to-sync control is enabled is decided from the page state passed in.
        /// </summary>
        bool IsReadyToSyncControlEnabled( InflowMovementPageState pageState );

        Task Save( InflowMovementPageState pageState );
    }
}
