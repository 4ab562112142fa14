/*
 * Holds one counted article row on the count sheet and shows its total weight, derived from the
 * single-article weight and the quantity.
 */
using ZalreTia.ViewModel.Common;
using System.Globalization;

namespace ZalreTia.ViewModel.Movement.CountSheetPage
{
    public class CountSheetItemViewModel : PairViewModel
    {
        private int _quantity;

        public string? JobsiteUtilizedArticleId { get; set; }
        public string? ArticleNumber { get; set; }
        public string? ArticleDescription { get; set; }

        public int Quantity
        {
            get => _quantity;
            set
            {
                SetProperty(ref _quantity, value);
                // Raised on every set, even when the value is unchanged, because the displayed
                // weight is computed from Quantity.
                OnPropertyChanged(nameof(CalculatedWeightToDisplay));
            }
        }

        public double WeightOfOneArticle { get; set; }
        /// <summary>
        /// Example: a weight of 2.5 and a quantity of 4 give 10, formatted with the current UI
        /// culture.
        /// </summary>
        public string CalculatedWeightToDisplay => (WeightOfOneArticle * Quantity).ToString(CultureInfo.CurrentUICulture);

        public CountSheetItemViewModel()
        {
        }
    }
}
