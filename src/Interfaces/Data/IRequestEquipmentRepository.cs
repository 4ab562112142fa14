using ZalreTia.CommonNoninjectables.Models;

namespace ZalreTia.Interfaces.Data
{
	/// <summary>
	/// Repository of RequestEquipmentModel; its implementation keeps the app data container in step.
	/// </summary>
	public interface IRequestEquipmentRepository : IRepository<RequestEquipmentModel>
	{
	}
}
