/*
 * A scaffold entry with its area id, completion value, project and area names, and an optional
 * status.
 */
using ZalreTia.ViewModel.Common;

namespace ZalreTia.ViewModel.Inspections.InspectionTaskPage;

public class ScaffoldViewModel : PairViewModel
{
    public string? AreaId { get; set; }
    public int? Completion { get; set; }
    public string? ProjectName { get; set; }
    public string? AreaName { get; set; }

    public ScaffoldStatusViewModel? Status { get; set; }
}
