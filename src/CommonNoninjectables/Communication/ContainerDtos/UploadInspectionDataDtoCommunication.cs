/*
 * Groups one inspection task with its criteria and its signatures, each signature carried as a raw
 * byte array.
 */
using System.Collections.Generic;
using ZalreTia.CommonNoninjectables.Communication.ModelDtos;

namespace ZalreTia.CommonNoninjectables.Communication.ContainerDtos
{
    public class UploadInspectionDataDtoCommunication
    {
        public InspectionTaskModelDto InspectionTaskModel { get; set; }
        public List<InspectionTaskCriteriaModelDto> CriteriaModelList { get; set; }
        public List<byte[]> InspectionSignatureList { get; set; }
    }
}
