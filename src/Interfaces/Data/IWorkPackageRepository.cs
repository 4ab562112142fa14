/*
 * Adds a work package list query, keyed by a LEM id, to the generic repository.
 */
using ZalreTia.CommonNoninjectables.Models;

namespace ZalreTia.Interfaces.Data
{
    public interface IWorkPackageRepository : IRepository<WorkPackageModel>
    {
        Task<List<WorkPackageModel>> GetWorkPackages(string lemId);
    }
}
