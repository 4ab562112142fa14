/*
 * Keeps the shared in-memory LemModels list in step with the database for LEM records. Each write
 * goes to the base repository first and touches the list only when that write reports success.
 * Update and delete find the cached item with Single, which throws if the list holds no item or
 * more than one with that id, so an item must be cached before it is updated or deleted.
 */
using ZalreTia.Interfaces.Data;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using System.Linq;
using System.Threading.Tasks;

namespace ZalreTia.DataAccess
{
    public class LemRepository : Repository<LemModel>, ILemRepository
    {
        readonly IAppDataContainer _appDataContainer;

        public LemRepository(IFileHelper fileHelper, IDbManager dbManager, ILoggerManager loggerManager, IAppDataContainer appDataContainer) : base(fileHelper, dbManager, loggerManager)
        {
            _appDataContainer = appDataContainer;
        }

        public override async Task<bool> InsertAsync(LemModel model)
        {
            _loggerManager.Start();
            bool success = await base.InsertAsync(model);
            if (success)
            {
                _appDataContainer.LemModels.Add(model);
            }
            _loggerManager.End();
            return success;
        }
        
        public override async Task<bool> UpdateAsync(LemModel model)
        {
            _loggerManager.Start();
            bool success = await base.UpdateAsync(model);
            if (success)
            {
                // Fields are copied onto the cached instance rather than replacing it, so code
                // already holding that instance sees the new values.
                LemModel oldLemModel = _appDataContainer.LemModels.Single(lemModel => lemModel.Id.Equals(model.Id));
                // An update that marks the model deleted drops it from the cache instead of
                // copying its fields.
                if (model.IsDeleted)
                {
                    _appDataContainer.LemModels.Remove(oldLemModel);
                }
                else
                {
                    oldLemModel.Comments = model.Comments;
                    oldLemModel.Date = model.Date;
                    oldLemModel.Label = model.Label;
                    oldLemModel.NightShift = model.NightShift;
                    oldLemModel.TeamId = model.TeamId;
                    oldLemModel.Temperature = model.Temperature;
                    oldLemModel.Weather = model.Weather;
                    oldLemModel.IsDeleted = model.IsDeleted;
                }
            }
            _loggerManager.End();
            return success;
        }

        public override async Task<bool> DeleteAsync(string id)
        {
            _loggerManager.Start();
            bool success = await base.DeleteAsync(id);
            if (success)
            {
                LemModel lemModelToRemove = _appDataContainer.LemModels.Single(lemModel => lemModel.Id.Equals(id));
                // The result also turns false if removal from the list fails, even though the
                // database delete succeeded.
                success &= _appDataContainer.LemModels.Remove(lemModelToRemove);
            }
            _loggerManager.End();
            return success;
        }
    }
}
