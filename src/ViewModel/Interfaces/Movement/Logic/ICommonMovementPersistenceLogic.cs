/*
 * Holds the same Init, MovementModel, flag and invoke-source members as
 * IBaseDeliveryAndReturnMovementPersistenceLogic, but without its page-state methods.
 */
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.ViewModel.Enums;
using System.Threading.Tasks;

namespace ZalreTia.ViewModel.Interfaces.Movement.Logic;

public interface ICommonMovementPersistenceLogic
{
    Task Init();
    MovementModel MovementModel { get; }
    bool IsLinkedToWorkPackage { get; }
    bool IsLocalOnly { get; }
    bool IsNew { get; }
    bool IsAnyArticleAssign { get; }
    MovementInvokeSource GetInvokeSource();
}
