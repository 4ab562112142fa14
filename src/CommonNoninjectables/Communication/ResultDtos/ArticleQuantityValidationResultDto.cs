/*
 * Reports a quantity result for one articles-of-movement record.
 */
namespace ZalreTia.CommonNoninjectables.Communication.ResultDtos;

public class ArticleQuantityValidationResultDto
{
    public long ArticlesOfMovementId { get; set; }
    public long Quantity { get; set; }
}
