/*
 * Declares outflow movement persistence with the same members as the inflow contract, typed on
 * OutflowMovementPageState. It has an asynchronous Init and Save, the current MovementModel, four
 * status flags, a page-state factory and the invoke source.
 */
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.ViewModel.Enums;
using System;
using System.Threading.Tasks;
using OutflowMovementPageState = ZalreTia.ViewModel.Movement.OutflowMovementPage.OutflowMovementPageState;

namespace ZalreTia.ViewModel.Interfaces.Movement.Logic.Outflow {
    public interface IOutflowMovementPersistenceLogic : IPersistenceLogic<OutflowMovementPageState> {
        Task Init();

        MovementModel MovementModel { get; }

        bool IsLinkedToWorkPackage { get; }
        bool IsLocalOnly { get; }
        bool IsNew { get; }
        bool IsAnyArticleAssign { get; }

        /// <summary>
        /// A fresh page state is built from a caller-supplied movement type and retention date.
        /// </summary>
        OutflowMovementPageState GetNewInitialPageState( string movementType, DateTime dataRetentionDate );
        MovementInvokeSource GetInvokeSource();

        /// <summary>
        /// FillMovementModel returns nothing, so its result must show through MovementModel or
        /// other held state.
        /// </summary>
        void FillMovementModel( OutflowMovementPageState pageState );
        bool IsReadyToSyncControlEnabled( OutflowMovementPageState pageState );

        Task Save( OutflowMovementPageState pageState );
    }
}
