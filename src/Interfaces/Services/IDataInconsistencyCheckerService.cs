/*
 * Asynchronous checks that each take one entity id and return a HarmedResult. They cover LEMs,
 * work packages, movements, articles, jobsite utilized articles, inspections, piecework
 * accessories and requests.
 */
using ZalreTia.CommonNoninjectables.Classes;

namespace ZalreTia.Interfaces.Services;

public interface IDataInconsistencyCheckerService
{
    Task<HarmedResult> IsLemHarmed(string id);
    Task<HarmedResult> IsWorkPackageHarmed(string id);
    Task<HarmedResult> IsMovementHarmed(string id);
    Task<HarmedResult> IsArticleHarmed(string id);
    Task<HarmedResult> IsJobsiteUtilizedArticleHarmed(string id);
    Task<HarmedResult> IsInspectionHarmed(string id);
    Task<HarmedResult> IsPieceworkAccessoryHarmed(string id);
    Task<HarmedResult> IsRequestHarmed(string id);
}
