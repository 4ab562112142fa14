/*
 * Returns the outcome of a LEM upload: an overall validity flag, the LEM id, three dictionaries
 * mapping long ids to long ids, and validation lists for work packages, movements and piecework.
 */
namespace ZalreTia.CommonNoninjectables.Communication.ResultDtos;

public class UploadLemResultDtoCommunication
{
    public bool IsValid { get; set; }
    public long LemId { get; set; }

    public Dictionary<long, long> WorkPackageIdsDictionary { get; set; }
    public Dictionary<long, long> MovementIdsDictionary { get; set; }
    public Dictionary<long, long> PieceworkWorkPackageIdsDictionary { get; set; }
    public List<WorkPackageValidationResultDto> WorkPackagesValidationResults { get; set; }
    public List<MovementValidationResultDto> MovementValidationResult { get; set; }
    public List<PieceworkValidationResultDto> PieceworkValidationResultList { get; set; }
}
