/*
 * Shows one article line of a movement, with its quantity and the total weight derived from it.
 */
using System.Globalization;
using ZalreTia.ViewModel.Common;

namespace ZalreTia.ViewModel.Movement.ArticleListPage
{
    public class ArticleOfMovementViewModel : PairViewModel
    {
        private int _quantity;

        public string ArticleId { get; set; }

        public string Number { get; set; }

        /// <summary>
        /// Changing Quantity also raises a notice for CalculatedWeightToDisplay, because that value
        /// is computed from it.
        /// </summary>
        public int Quantity
        {
            get => _quantity;
            set
            {
                SetProperty( ref _quantity, value );
                OnPropertyChanged( nameof( CalculatedWeightToDisplay ) );
            }
        }

        /// <summary>
        /// Per-unit weight; setting it raises no notice, so the displayed total refreshes only on
        /// Quantity changes. For example, 2.5 × 4 shows "10", formatted with the current UI
        /// culture.
        /// </summary>
        public double WeightOfOneArticle { get; set; }

        /// <summary>
        ///     WeightOfOneArticle * Quantity
        /// </summary>
        public string CalculatedWeightToDisplay => ( WeightOfOneArticle * Quantity ).ToString( CultureInfo.CurrentUICulture );

        public bool IsHarmed { get; set; }

        public bool IsNotHarmed => !IsHarmed;
    }
}
