/*
 * Adds a jobsite utilized article id to the drop-down entry view model, set after parameterless
 * construction.
 */
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.ViewModel.Common;

namespace ZalreTia.ViewModel.Movement.ArticleOfMovementPage
{
    public class ArticleDropDownViewModel : DropDownViewModel
    {

        public string JobsiteUtilizedArticleId { get; set; }

        public ArticleDropDownViewModel()
        {
             
        }
    }
}
