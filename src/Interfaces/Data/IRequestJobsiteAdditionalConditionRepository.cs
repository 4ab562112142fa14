using ZalreTia.CommonNoninjectables.Models;

namespace ZalreTia.Interfaces.Data
{
	/// <summary>
	/// Repository of RequestJobsiteAdditionalConditionModel; its implementation keeps the app data container in step.
	/// </summary>
	public interface IRequestJobsiteAdditionalConditionRepository : IRepository<RequestJobsiteAdditionalConditionModel>
	{
	}
}
