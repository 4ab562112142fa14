/*
 * Holds one piecework accessory's quantity and unit for binding. Setting MeasureUnit also raises a
 * change notice for Precision, so a view that formats Quantity with Precision decimals picks up
 * the new decimal count.
 */
using ZalreTia.ViewModel.Common;

namespace ZalreTia.ViewModel.LEM.PieceWork.PieceWorkListPage
{
    public class AccessoryViewModel : PairViewModel
    {
        private double _quantity;
        private string _measureUnit;

        public string PieceworkAccessoryId { get; set; }
        public string ArticleNumber { get; set; }

        public double Quantity
        {
            get => _quantity;
            set => SetProperty(ref _quantity, value);
        }

        public string MeasureUnit
        {
            get => _measureUnit;
            set
            {
                SetProperty(ref _measureUnit, value);
                OnPropertyChanged(nameof(Precision));
            }
        }

        public bool IsHarmed { get; set; }
        public bool IsNotHarmed => !IsHarmed;

        /// <summary>
        /// The unit "pieces" gives 0 decimals; any other unit, null included, gives 2.
        /// </summary>
        public int Precision => MeasureUnit == "pieces" ? 0 : 2;
    }
}
