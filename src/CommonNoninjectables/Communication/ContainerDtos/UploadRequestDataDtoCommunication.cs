/*
 * Groups one request with its jobsite additional conditions, equipment and signature files. Unlike
 * the other uploads, the signatures come as UploadRequestSignatureFileDto objects rather than raw
 * byte arrays.
 */
using System.Collections.Generic;
using ZalreTia.CommonNoninjectables.Communication.ModelDtos;
using ZalreTia.CommonNoninjectables.DTOs;

namespace ZalreTia.CommonNoninjectables.Communication.ContainerDtos
{
    public class UploadRequestDataDtoCommunication
    {
        public RequestModelDto RequestModel { get; set; }
        public List<RequestJobsiteAdditionalConditionModelDto> JobsiteAdditionalConditionModelList { get; set; }
        public List<RequestEquipmentModelDto> EquipmentModelList { get; set; }
        public List<UploadRequestSignatureFileDto> RequestSignatureList { get; set; }
    }
}
