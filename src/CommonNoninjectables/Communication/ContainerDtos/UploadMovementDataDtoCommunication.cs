/*
 * Groups one movement with a single details record and that movement's articles;
 * UploadLemDataDtoCommunication nests these.
 */
using System.Collections.Generic;
using ZalreTia.CommonNoninjectables.Communication.ModelDtos;

namespace ZalreTia.CommonNoninjectables.Communication.ContainerDtos
{
    public class UploadMovementDataDtoCommunication
    {
        public MovementModelDto MovementModel { get; set; }
        public MovementDetailsModelDto MovementDetails { get; set; }
        public IEnumerable<ArticlesOfMovementModelDto> ArticlesOfMovementList { get; set; }
    }
}
