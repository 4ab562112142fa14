/*
 * Reports a movement's validation outcome with an error code, and nests a quantity result for each
 * article underneath it.
 */
using ZalreTia.ViewModel.Enums;

namespace ZalreTia.CommonNoninjectables.Communication.ResultDtos;

public class MovementValidationResultDto
{
    public long MovementId { get; set; }
    public long MovementDetailsId { get; set; }
    public bool IsValid { get; set; }
    public SyncMovementErrorCode ErrorCode { get; set; }

    public List<ArticleQuantityValidationResultDto> ArticleQuantityValidationResultList { get; set; }
}
