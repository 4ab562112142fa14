/*
 * Holds one count sheet row with its article number, editable quantity and unit label, and derives
 * a display precision from the unit.
 */
using ZalreTia.ViewModel.Common;

namespace ZalreTia.ViewModel.LEM.PieceWork.CountSheetPage;

public class CountSheetItemViewModel : PairViewModel
{
	private double _quantity;

	private string _measureUnit;

	public string ArticleNumber { get; set; }

	public double Quantity
	{
		get { return _quantity; }
		set { SetProperty(ref _quantity, value); }
	}

	public string MeasureUnit
	{
		get => _measureUnit;
		set
		{
			SetProperty(ref _measureUnit, value);
			// Precision is computed from MeasureUnit, so bindings to it must be told to refresh
			// whenever the unit changes.
			OnPropertyChanged(nameof(Precision));
		}
	}

    public int Precision
    {
        get
        {
            // Only the exact label "pieces" gives zero decimals; any other label, null included,
            // gives 2.
            if (MeasureUnit == "pieces")
            {
                return 0;
            }
            return 2;
        }
    }
}
