/*
 * Groups one LEM with its work packages, worker hours, nested movement and piecework uploads, and
 * signature bytes.
 */
using System.Collections.Generic;
using ZalreTia.CommonNoninjectables.Communication.ModelDtos;

namespace ZalreTia.CommonNoninjectables.Communication.ContainerDtos
{
    public class UploadLemDataDtoCommunication
    {
        public LemModelDto Lem { get; set; }
        /// <summary>
        /// IEnumerable members may hold lazy sequences, so enumerating one twice can repeat its
        /// work unless a materialized collection is assigned.
        /// </summary>
        public IEnumerable<WorkPackageModelDto> WorkPackages { get; set; }
        public IEnumerable<WorkerHoursModelDto> WorkerHours { get; set; }
        public IEnumerable<UploadMovementDataDtoCommunication> MovementDataDtoList { get; set; }
        public IEnumerable<UploadPieceworkDataDtoCommunication> PieceworkDataDtoList { get; set; }
        public List<byte[]> LemSignatureList { get; set; }
    }
}
