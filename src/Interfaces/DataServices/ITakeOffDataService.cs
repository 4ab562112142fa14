/*
 * Declares two asynchronous take-off calls for one movement id: one lists TakeOffListItemDto items
 * and one is an apply step that returns no value.
 */
using ZalreTia.CommonNoninjectables.DTOs;

namespace ZalreTia.Interfaces.DataServices
{
    public interface ITakeOffDataService
    {
        Task<List<TakeOffListItemDto>> GetTakeOffListItemDtoList(string movementId);
        Task ApplyTakeOffForDelivery(string movementId);
    }
}
