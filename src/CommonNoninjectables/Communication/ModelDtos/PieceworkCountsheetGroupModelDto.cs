/*
 * Holds a piecework count sheet group's label, placed by a column and an order value.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class PieceworkCountsheetGroupModelDto : BaseModelDto
    {
        public string Label { get; set; }
        public int Column { get; set; }
        public int Order { get; set; }
    }
}
