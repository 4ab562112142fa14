/*
 * Reports whether one piecework work package passed validation.
 */
namespace ZalreTia.CommonNoninjectables.Communication.ResultDtos;

public class PieceworkValidationResultDto
{
    public long PieceworkWorkPackageId { get; set; }
    public bool IsValid { get; set; }
}
