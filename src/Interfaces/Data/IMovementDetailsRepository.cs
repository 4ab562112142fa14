/*
 * Extends the generic repository for movement details with a lookup that returns one model by
 * movement id.
 */
using ZalreTia.CommonNoninjectables.Models;

namespace ZalreTia.Interfaces.Data
{
	public interface IMovementDetailsRepository : IRepository<MovementDetailsModel>
	{
		Task<MovementDetailsModel> GetByMovement(string id);
	}
}
