/*
 * Adds the TeamName text to the Id and Label pair shown for each search result.
 */
using ZalreTia.ViewModel.Common;

namespace ZalreTia.ViewModel.LEM.WorkPackageCrewAddWorkerPage;

public class WorkerViewModel : PairViewModel
{
    public string TeamName { get; set; }
}
