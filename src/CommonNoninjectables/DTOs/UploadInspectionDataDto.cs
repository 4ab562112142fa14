/*
 * Sends one inspection task with its criteria list and any signatures as raw byte arrays.
 */
using ZalreTia.CommonNoninjectables.Models;

namespace ZalreTia.CommonNoninjectables.DTOs;
public class UploadInspectionDataDto
{
    public InspectionTaskModel InspectionTaskModel { get; set; }
    public List<InspectionTaskCriteriaModel> CriteriaModelList { get; set; }
    public List<byte[]> InspectionSignatureList { get; set; }
}
