/*
 * Delivery movement persistence: generic page-state loading, an async Save, and access to the base
 * delivery and return persistence logic.
 */
using ZalreTia.ViewModel.Movement.DeliveryAndReturnMovementCommon;
using System.Threading.Tasks;

namespace ZalreTia.ViewModel.Interfaces.Movement.Logic.DeliveryAndReturn;

public interface IDeliveryMovementPersistenceLogic : IPersistenceLogic<DeliveryAndReturnMovementPageState>
{
    IBaseDeliveryAndReturnMovementPersistenceLogic BaseDeliveryAndReturnMovementPersistenceLogic { get; }
    Task Save(DeliveryAndReturnMovementPageState pageState);
}
