/*
 * Holds the display values for one row of the request list, with read-only properties derived from
 * the settable ones for the view to bind to.
 */
using Microsoft.Maui;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.ViewModel.Common;

namespace ZalreTia.ViewModel.Requests.RequestListPage;

public class RequestListItemViewModel : PairViewModel
{
    public string ScaffoldLabel { get; set; }
    public string AreaLabel { get; set; }
    public string ProjectLabel { get; set; }
    /// <summary>
    /// Joins project and area with a space; if both are null the result is a single space.
    /// </summary>
    public string ProjectAreaLabel => $"{ProjectLabel} {AreaLabel}";
    public string Status { get; set; }
    public string StatusLabel { get; set; }
    public bool IsHarmed { get; set; }
    public bool IsNotHarmed => !IsHarmed;
    public List<HarmedCode> HarmedCodes { get; set; }
    public bool IsLocalOnly { get; set; }
    public bool IsReadyToSync { get; set; }
    public bool ScaffoldLabelIsVisible { get; set; }

    /// <summary>
    /// The request id label is shifted 4 units left only when the scaffold label is shown beside
    /// it.
    /// </summary>
    public Thickness RequestLabelIdMargin =>
        ScaffoldLabelIsVisible
            ? new Thickness(4, 0, 0, 0)
            : new Thickness(0, 0, 0, 0);

    public bool IsFirstRemoteItem { get; set; }
    public string RequisitionStatusLabel { get; set; }
    /// <summary>
    /// Shown only when the requisition status text is non-null and non-empty.
    /// </summary>
    public bool RequisitionStatusLabelIsVisible => !string.IsNullOrEmpty(RequisitionStatusLabel);
}
