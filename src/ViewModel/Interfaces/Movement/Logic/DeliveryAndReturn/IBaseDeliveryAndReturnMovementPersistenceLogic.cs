/*
 * Core logic for delivery and return movement pages. It exposes the MovementModel and flags for
 * new, local-only, work-package-linked and article-assigned. It builds a fresh page state from a
 * movement type and a retention date, and writes page state back into the model through
 * FillMovementModel.
 */
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Movement.DeliveryAndReturnMovementCommon;
using System;
using System.Threading.Tasks;

namespace ZalreTia.ViewModel.Interfaces.Movement.Logic.DeliveryAndReturn;

public interface IBaseDeliveryAndReturnMovementPersistenceLogic
{
    Task Init();
    bool IsNew { get; }
    MovementModel MovementModel { get; }
    bool IsLinkedToWorkPackage { get; }
    bool IsLocalOnly { get; }
    bool IsAnyArticleAssign{ get; }
    DeliveryAndReturnMovementPageState GetNewInitialPageState(string movementType, DateTime dataRetentionDate);
    MovementInvokeSource GetInvokeSource();
    void FillMovementModel(DeliveryAndReturnMovementPageState pageState);
    bool IsReadyToSyncControlEnabled(DeliveryAndReturnMovementPageState pageState);

}
