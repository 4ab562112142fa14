/*
 * Pairs an articles-of-movement identifier, held as a string, with a quantity held as a long.
 */
namespace ZalreTia.CommonNoninjectables.Classes
{
    public class ArticleQuantityValidationResult
    {
        public string ArticlesOfMovementId { get; set; }
        public long Quantity { get; set; }
    }
}
