/*
 * Sends one request with its additional-condition and equipment lists and its signature files,
 * each file pairing bytes with a label.
 */
using ZalreTia.CommonNoninjectables.Models;

namespace ZalreTia.CommonNoninjectables.DTOs;

public class UploadRequestDataDto
{
    public RequestModel RequestModel { get; set; }
    public List<RequestJobsiteAdditionalConditionModel> JobsiteAdditionalConditionModelList { get; set; }
    public List<RequestEquipmentModel> EquipmentModelList { get; set; }
    public List<UploadRequestSignatureFileDto> RequestSignatureList { get; set; }
}
