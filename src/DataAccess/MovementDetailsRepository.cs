/*
 * Adds a lookup of movement details by movement id on top of the generic repository, querying
 * through the base class's async connection.
 */
using ZalreTia.Interfaces.Data;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using System.Linq;
using System.Threading.Tasks;

namespace ZalreTia.DataAccess
{
    public class MovementDetailsRepository : Repository<MovementDetailsModel>, IMovementDetailsRepository
    {
        public MovementDetailsRepository(IFileHelper fileHelper, IDbManager dbManager, ILoggerManager loggerManager) : base(fileHelper, dbManager, loggerManager)
        { }

        public async Task<MovementDetailsModel> GetByMovement(string id)
        {
            _loggerManager.Start();
            // Rows with a null MovementId are skipped. With no match the result is null, and with
            // several matches the first one the query returns wins.
            MovementDetailsModel movementDetailsModelData = await Connection.Table<MovementDetailsModel>().Where(o => o.MovementId != null && o.MovementId == id).FirstOrDefaultAsync();
            _loggerManager.End();
            return movementDetailsModelData;
        }
    }
}
