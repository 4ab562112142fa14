/*
 * Operations on the article lines of a movement, keyed either by a line's own id or by the owning
 * movementId. Save takes the movementId separately from the model, and UpdateAllQuantities writes
 * a batch of lines in one call. Reads return models, list-item DTOs or only the jobsite utilized
 * article ids.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Models;

namespace ZalreTia.Interfaces.DataServices;
public interface IArticlesOfMovementDataService
{
    Task Save(ArticlesOfMovementModel articlesOfMovementModel, string movementId);
    Task UpdateAllQuantities(List<ArticlesOfMovementModel> articlesOfMovementModelList);
    Task<List<ArticleOfMovementListItemDto>> GetListItemDtoList(string movementId);
    Task<ArticlesOfMovementModel> Get(string id);
    Task<List<ArticlesOfMovementModel>> GetAll(string movementId);
    Task<List<string>> GetJobsiteUtilizedArticleIdList(string movementId);
    Task Delete(string articlesOfMovementId);
    Task DeleteAll(string movementId);
}
