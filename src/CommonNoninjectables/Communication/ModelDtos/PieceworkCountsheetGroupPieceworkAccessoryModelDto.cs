/*
 * Places a piecework accessory at an order position within a count sheet group; the accessory id
 * may be null.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class PieceworkCountsheetGroupPieceworkAccessoryModelDto : BaseModelDto
    {
        public long PieceworkCountsheetGroupId { get; set; }
        public long? PieceworkAccessoryId { get; set; }
        public int Order { get; set; }
    }
}
