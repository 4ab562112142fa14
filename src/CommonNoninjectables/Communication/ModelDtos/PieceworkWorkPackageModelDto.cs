/*
 * Carries a piecework work package: its work package id, an int label and an optional mobile id.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos 
{
    public class PieceworkWorkPackageModelDto : BaseModelDto
    {
        public long WorkPackageId { get; set; }
        public int Label { get; set; }
        public long? MobileId { get; set; }
    }
}
