using ZalreTia.CommonNoninjectables.Models;

namespace ZalreTia.Interfaces.Data
{
	/// <summary>
	/// Repository of LemModel; its implementation keeps the app data container in step.
	/// </summary>
	public interface ILemRepository : IRepository<LemModel>
	{
	}
}
