/*
 * Wraps a request model together with lists of equipment and additional-condition models to be
 * saved with it.
 */
using ZalreTia.CommonNoninjectables.Models;

namespace ZalreTia.CommonNoninjectables.DTOs;

public class SaveRequestDto
{
    /// <summary>
    /// Both lists start empty and the properties are get-only, so callers add items to the existing
    /// lists rather than replacing them.
    /// </summary>
    public SaveRequestDto(RequestModel requestModel)
    {
        RequestModel = requestModel;
        RequestEquipmentModelList = new List<RequestEquipmentModel>();
        RequestJobsiteAdditionalConditionModelList = new List<RequestJobsiteAdditionalConditionModel>();
    }

    public RequestModel RequestModel { get; }
    public List<RequestEquipmentModel> RequestEquipmentModelList { get; }
    public List<RequestJobsiteAdditionalConditionModel> RequestJobsiteAdditionalConditionModelList { get; }
}
