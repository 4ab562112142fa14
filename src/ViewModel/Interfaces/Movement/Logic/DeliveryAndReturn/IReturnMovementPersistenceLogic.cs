/*
 * Declares return-movement persistence over the shared delivery-and-return page state, extending
 * IPersistenceLogic for that state type and exposing the base delivery-and-return persistence
 * logic as a read-only property.
 */
using ZalreTia.ViewModel.Interfaces.Movement.Logic;
using System.Threading.Tasks;
using DeliveryAndReturnMovementPageState = ZalreTia.ViewModel.Movement.DeliveryAndReturnMovementCommon.DeliveryAndReturnMovementPageState;

namespace ZalreTia.ViewModel.Interfaces.Movement.Logic.DeliveryAndReturn {
    public interface IReturnMovementPersistenceLogic : IPersistenceLogic<DeliveryAndReturnMovementPageState> {
        IBaseDeliveryAndReturnMovementPersistenceLogic BaseDeliveryAndReturnMovementPersistenceLogic { get; }

        /// <summary>
        /// Save returns a Task, so callers must await it to see completion or failure.
        /// </summary>
        Task Save( DeliveryAndReturnMovementPageState pageState );
    }
}
