/*
 * Declares transfer movement persistence with the same members as the inflow and outflow
 * contracts, typed on TransferMovementPageState. It has an asynchronous Init and Save, the current
 * MovementModel, four status flags, a page-state factory and the invoke source.
 */
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.ViewModel.Enums;
using System;
using System.Threading.Tasks;
using TransferMovementPageState = ZalreTia.ViewModel.Movement.TransferMovementPage.TransferMovementPageState;

namespace ZalreTia.ViewModel.Interfaces.Movement.Logic.Transfer {
    public interface ITransferMovementPersistenceLogic : IPersistenceLogic<TransferMovementPageState> {

        Task Init();

        MovementModel MovementModel { get; }

        bool IsLinkedToWorkPackage { get; }
        bool IsLocalOnly { get; }
        bool IsNew { get; }
        bool IsAnyArticleAssign { get; }

        /// <summary>
        /// A fresh page state is built from a caller-supplied movement type and retention date.
        /// </summary>
        TransferMovementPageState GetNewInitialPageState( string movementType, DateTime dataRetentionDate );
        MovementInvokeSource GetInvokeSource();

        /// <summary>
        /// FillMovementModel returns nothing, so its result must show through MovementModel or
        /// other held state.
        /// </summary>
        void FillMovementModel( TransferMovementPageState pageState );
        bool IsReadyToSyncControlEnabled( TransferMovementPageState pageState );

        Task Save( TransferMovementPageState pageState );
    }
}
