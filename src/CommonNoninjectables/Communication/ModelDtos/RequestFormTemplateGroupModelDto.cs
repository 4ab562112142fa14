/*
 * Describes a labelled group inside a request form template, positioned by column and order.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class RequestFormTemplateGroupModelDto : BaseModelDto
    {
        public long RequestFormTemplateId { get; set; }
        public string Label { get; set; }
        public int Column { get; set; }
        public int Order { get; set; }
    }
}
