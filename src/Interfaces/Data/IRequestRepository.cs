/*
 * Extends the generic RequestModel repository with an UpdateAsync overload that takes a
 * possibleNullInAppDataContainer flag.
 */
using ZalreTia.CommonNoninjectables.Models;

namespace ZalreTia.Interfaces.Data
{
    public interface IRequestRepository : IRepository<RequestModel>
    {
        Task<bool> UpdateAsync(RequestModel model, bool possibleNullInAppDataContainer);
    }
}
