/*
 * Returns the DefaultsModel, a mandatory additional-inspector-signature flag and a default
 * retention period in days.
 */
using ZalreTia.CommonNoninjectables.Models;

namespace ZalreTia.Interfaces.DataServices;

public interface IDefaultsDataService
{
    Task<DefaultsModel> GetDefaultsModel();
    Task<bool> IsAdditionalInspectorSignatureMandatory();
    Task<int> GetDefaultSyncDataRetentionPeriodInDays();
}
