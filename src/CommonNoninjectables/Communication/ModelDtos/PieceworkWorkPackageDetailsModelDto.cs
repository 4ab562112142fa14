/*
 * Holds a decimal quantity of one piecework accessory within one piecework work package.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class PieceworkWorkPackageDetailsModelDto : BaseModelDto
    {
        public long PieceworkWorkPackageId { get; set; }
        public long PieceworkAccessoryId { get; set; }
        public decimal Quantity { get; set; }
    }
}
