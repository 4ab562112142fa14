/*
 * Builds the hours list for the current LEM, grouped by worker. OnLoading fetches the list items
 * for _lemManager.CurrentLemId, groups them by PersonId and sorts the groups by last name then
 * first name. Each group becomes a WorkGroupViewModel holding one WorkViewModel per hours entry
 * plus a summed total. Until OnLoading has run, GroupedWorkItems is empty and IsNotFilled is true.
 */
using System.Collections.ObjectModel;
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.Interfaces.Managers;
using ZalreTia.ViewModel.Common;

namespace ZalreTia.ViewModel.LEM.PeoplePage;

public class PeoplePageViewModel : ViewModelBase, IPeoplePageViewModel
{
    /// <summary>
    /// Holds one worker's entries; the header values are set once when the group is built and raise
    /// no change notifications.
    /// </summary>
    public class WorkGroupViewModel : ObservableCollection<WorkViewModel>
    {
        public string WorkerFullName { get; set; }
        public decimal WorkerTotalHours { get; set; }
        public bool WorkerIsOutsideTeam { get; set; }
    }

    public class WorkViewModel : ViewModelBase
    {
        public decimal StandardHours { get; set; }

        private decimal _overTime;

        public decimal Overtime
        {
            get => _overTime;
            set
            {
                //if the decimal places of overtime property are more than 2, the overtime time would not assign the value
                if ((value * 100) % 1 != 0) return;
                SetProperty(ref _overTime, value);
                // IsVisibleOvertime is derived from Overtime, so its change must be raised as
                // well, or bound visibility would go stale.
                OnPropertyChanged(nameof(IsVisibleOvertime));
            }
        }

        private decimal _doubleTime;

        public decimal DoubleTime
        {
            get => _doubleTime;
            set
            {
                //if the decimal places of doubletime property are more than 2, the doubletime time would not assign the value
                if ((value * 100) % 1 != 0) return;
                SetProperty(ref _doubleTime, value);
                // IsVisibleDoubleTime is derived from DoubleTime, so its change is raised too.
                OnPropertyChanged(nameof(IsVisibleDoubleTime));
            }
        }

        public string WorkPackageName { get; set; }

        public bool IsVisibleOvertime => Overtime > 0;
        public bool IsVisibleDoubleTime => DoubleTime > 0;
    }

    private ObservableCollection<WorkGroupViewModel>? _groupedWorkItems;
    private readonly ILemManager _lemManager;
    private readonly IWorkPackageManager _workPackageManager;

    public PeoplePageViewModel(
        ILemManager lemManager,
        ILoggerManager loggerManager,
        IWorkPackageManager workPackageManager
    )
        : base(loggerManager)
    {
        _lemManager = lemManager;
        _workPackageManager = workPackageManager;
    }

    /// <summary>
    /// Re-raised at the end of ConstructGroupedList, after the collection has been replaced.
    /// </summary>
    public bool IsNotFilled => GroupedWorkItems.Count == 0;

    /// <summary>
    /// Created lazily as empty. ConstructGroupedList swaps in a new instance rather than filling
    /// this one, so bindings only see the new list through the GroupedWorkItems change
    /// notification.
    /// </summary>
    public ObservableCollection<WorkGroupViewModel> GroupedWorkItems =>
        _groupedWorkItems ?? (_groupedWorkItems = []);

    public async Task OnLoading()
    {
        _loggerManager.Start();
        await ConstructGroupedList();
        _loggerManager.End();
    }

    private async Task ConstructGroupedList()
    {
        _loggerManager.Start();
        var workerItems = await _workPackageManager.GetListItemDtoList(_lemManager.CurrentLemId);
        var tempGroupedWorkItems = new List<WorkGroupViewModel>();
        var workerItemsGroupedByWorker =
            workerItems.GroupBy(x => x.PersonId).OrderBy(x => x.First().WorkerLastName + " " + x.First().WorkerFirstName);

        foreach (var grp in workerItemsGroupedByWorker)
        {
            var workGroupViewModel = new WorkGroupViewModel()
            {
                WorkerFullName = grp.First().WorkerLastName + " " + grp.First().WorkerFirstName,
                WorkerTotalHours = 0,
                WorkerIsOutsideTeam = grp.First().BelongsToLemTeam == false
            };

            foreach (var work in grp)
            {
                // Null items and items without a WorkerHoursId are skipped, and they add nothing
                // to the total.
                if (string.IsNullOrEmpty(work?.WorkerHoursId)) continue;

                var standardHours = work.StandardHours;
                var overtime = work.Overtime;
                var doubleTime = work.DoubleTime;
                var workPackageName = work.WorkType;
                WorkViewModel workViewModel = new() { WorkPackageName = workPackageName, StandardHours = standardHours, Overtime = overtime, DoubleTime = doubleTime};
                // The total sums all three kinds of hours. For example, 8 + 1.5 + 0 adds 9.5.
                workGroupViewModel.WorkerTotalHours += (standardHours + overtime + doubleTime);
                workGroupViewModel.Add(workViewModel);
            }
            // A worker whose items were all skipped gets no group at all.
            if (workGroupViewModel.Count > 0)
            {
                tempGroupedWorkItems.Add(workGroupViewModel);
            }
        }
        _groupedWorkItems = new ObservableCollection<WorkGroupViewModel>(tempGroupedWorkItems);
        OnPropertyChanged(nameof(IsNotFilled));
        OnPropertyChanged(nameof(GroupedWorkItems));
        _loggerManager.End();
    }
}
