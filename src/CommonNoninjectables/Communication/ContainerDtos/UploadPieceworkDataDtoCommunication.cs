/*
 * Groups one piecework work package with its detail rows and a single signature as raw bytes;
 * UploadLemDataDtoCommunication nests these.
 */
using System.Collections.Generic;
using ZalreTia.CommonNoninjectables.Communication.ModelDtos;

namespace ZalreTia.CommonNoninjectables.Communication.ContainerDtos
{
    public class UploadPieceworkDataDtoCommunication
    {
        public PieceworkWorkPackageModelDto PieceworkWorkPackageModel { get; set; }
        public List<PieceworkWorkPackageDetailsModelDto> PieceworkWorkPackageDetailsModelList { get; set; }
        public byte[] PieceworkWorkPackageSignature { get; set; }
    }
}
