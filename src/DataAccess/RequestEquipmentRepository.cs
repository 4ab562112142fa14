/*
 * Stores request-equipment records through the base Repository and mirrors each successful insert,
 * update and delete in the shared _appDataContainer.RequestEquipmentModels collection. Readers of
 * that collection see these changes without reloading. The collection is touched only after the
 * base call returns true.
 */
namespace ZalreTia.DataAccess
{
    using System.Linq;
    using System.Threading.Tasks;
    using AutoMapper;
    using ZalreTia.CommonNoninjectables.Models;
    using ZalreTia.Interfaces.Data;
    using ZalreTia.Interfaces.Helpers;
    using ZalreTia.Interfaces.Managers;

    public class RequestEquipmentRepository : Repository<RequestEquipmentModel>, IRequestEquipmentRepository
    {
        private readonly IAppDataContainer _appDataContainer;
        private readonly IMapper _mapper;

        public RequestEquipmentRepository(IFileHelper fileHelper, IDbManager dbManager, ILoggerManager loggerManager, IAppDataContainer appDataContainer, IMapper mapper)
            : base(fileHelper, dbManager, loggerManager)
        {
            _appDataContainer = appDataContainer;
            _mapper = mapper;
        }

        public override async Task<bool> InsertAsync(RequestEquipmentModel model)
        {
            var inserted = await base.InsertAsync(model);

            if (inserted)
            {
                _appDataContainer.RequestEquipmentModels.Add(model);
            }

            return inserted;
        }

        public override async Task<bool> UpdateAsync(RequestEquipmentModel model)
        {
            var updated = await base.UpdateAsync(model);
            if (updated)
            {
                // Single throws if the collection holds no entry or more than one entry with this
                // Id, and by then the base update has already run.
                var item = _appDataContainer.RequestEquipmentModels.Single(x => x.Id.Equals(model.Id));

                // A model flagged IsDeleted is dropped from the collection instead of being copied
                // into it.
                if (model.IsDeleted)
                {
                    _appDataContainer.RequestEquipmentModels.Remove(item);
                }
                else
                {
                    // AutoMapper copies the model's values onto the existing cached object, so
                    // code already holding that object sees the new values.
                    _mapper.Map(model, item);
                }
            }

            return updated;
        }

        public override async Task<bool> DeleteAsync(string id)
        {
            var deleted = await base.DeleteAsync(id);
            if (deleted)
            {
                var item = _appDataContainer.RequestEquipmentModels.Single(x => x.Id.Equals(id));

                // With &=, the method returns false when the base delete succeeded but the
                // collection removal did not.
                deleted &= _appDataContainer.RequestEquipmentModels.Remove(item);
            }

            return deleted;
        }
    }
}
