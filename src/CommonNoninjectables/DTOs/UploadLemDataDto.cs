/*
 * Sends one LEM with its work packages and worker hours, the nested movement and piecework upload
 * bundles, and its signatures as byte arrays.
 */
using ZalreTia.CommonNoninjectables.Models;

namespace ZalreTia.CommonNoninjectables.DTOs;

public class UploadLemDataDto
{
    public LemModel Lem { get; set; }
    public IEnumerable<WorkPackageModel> WorkPackages { get; set; }
    public IEnumerable<WorkerHoursModel> WorkerHours { get; set; }
    
    public IEnumerable<UploadMovementDataDto> MovementDataDtoList { get; set; }

    public IEnumerable<UploadPieceworkDataDto> PieceworkDataDtoList { get; set; }

    public List<byte[]> LemSignatureList { get; set; }
}
