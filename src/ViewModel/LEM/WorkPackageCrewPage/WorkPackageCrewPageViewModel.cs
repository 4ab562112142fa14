/*
 * Shows the crew of the current work package as a label-sorted list of workers that the user can
 * mark, unmark, extend from the add-worker page and save. A full load takes a snapshot of the
 * hours already booked on the work package. It then lists the team members of the current LEM,
 * marking those with hours, and adds marked entries for people with hours who are outside the
 * team. A worker chosen on the add-worker page arrives as a message and is staged in a copy of the
 * list, which the next LoadPage shows instead of fetching again. Done sends the difference between
 * the marked ids and the startup snapshot. Back asks for confirmation when they differ.
 */
#region

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.LEM.WorkPackageCrewAddWorkerPage;

#endregion
namespace ZalreTia.ViewModel.LEM.WorkPackageCrewPage;

public class WorkPackageCrewPageViewModel : PageViewModel
{
    #region FIELDS
    private ScrollToItem _scrollToItem;
    private ICommand _workerAddCommand;
    private ICommand _markAllCommand;
    private ICommand _unmarkAllCommand;
    private ICommand _doneCommand;
    private ICommand _markUnmarkCommand;

    private readonly ILemManager _lemManager;
    private readonly IWorkPackageManager _workPackageManager;
    private readonly IPersonManager _personManager;

    private ObservableCollection<WorkerViewModel> _workers;
    /// <summary>
    /// Staged list built by AddWorker; LoadPage uses it once and then sets it back to null, so the
    /// load after that fetches from the managers again.
    /// </summary>
    private List<WorkerViewModel> _newWorkers;
    /// <summary>
    /// Id of the worker that the list scrolls to after each rebuild; it is never cleared, so later
    /// rebuilds scroll to it as well.
    /// </summary>
    private string _lastAddedWorkerId;
    private string _title;
    /// <summary>
    /// Hours records found on the work package at the last full load; it is the baseline both for
    /// detecting unsaved changes and for working out additions and removals on save.
    /// </summary>
    private List<WorkerHoursModel> _markedWorkersOnStartup = [];
    /// <summary>
    /// Team members from the last full load; GetWorkersFromOutsideTeam removes their ids so that
    /// nobody is listed twice.
    /// </summary>
    private List<PersonModel> _workersFromTeam = [];
    #endregion

    #region PROPERTIES

    public string Title
    {
        get => _title;
        set => SetProperty(ref _title, value);
    }

    public ObservableCollection<WorkerViewModel> Workers
    {
        // Created on first read, so the mark-all and unmark-all loops work on an empty list before
        // any load has run.
        get => _workers ??= [];
        set => SetProperty(ref _workers, value);
    }

    public ScrollToItem ScrollToItem
    {
        get => _scrollToItem;
        set => SetProperty(ref _scrollToItem, value);
    }

    /// <summary>
    /// A null parameter is ignored; otherwise the marked state of that one row is flipped.
    /// </summary>
    public ICommand MarkUnmarkCommand => _markUnmarkCommand ??= CommandFactory.CreateCommand<WorkerViewModel>(worker =>
        Operation.UserAction(() =>
        {
            if (worker is not null)
            {
                worker.IsMarked = !worker.IsMarked;
            }
        }));
    public ICommand WorkerAddCommand =>  _workerAddCommand ??= CommandFactory.CreateCommand(() =>
        Operation.UserActionAsync(async () =>
        {
            // The selection is not returned here; it comes back through the ListItemSelected
            // message handled by AddWorker.
            await NavigationService.PushViewAsync(typeof(AddWorkerPageViewModel), true);
        }));
    public ICommand MarkAllCommand => _markAllCommand ??= CommandFactory.CreateCommand(() =>
        Operation.UserAction(() =>
        {
            foreach (var worker in Workers)
            {
                worker.IsMarked = true;
            }
        }));
    public ICommand UnmarkAllCommand => _unmarkAllCommand ??= CommandFactory.CreateCommand(() =>
        Operation.UserAction(() =>
        {
            foreach (var worker in Workers)
            {
                worker.IsMarked = false;
            }
        }));
    public ICommand DoneCommand => _doneCommand ??= CommandFactory.CreateCommand(() => Operation.UserActionAsync(DoneAsync));
    #endregion

    #region CTOR
    public WorkPackageCrewPageViewModel(INavigationService navigationService, ICommandFactory commandFactory,
        ILemManager lemManager,
        IPopupHelper popupHelper, IMessagingHelper messagingHelper, ILoggerManager loggerManager,
        IWorkPackageManager workPackageManager, IPersonManager personManager,
        IOperationHelper operation, ITranslationService translationService)
        : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService, operation)
    {
        _lemManager = lemManager;
        _workPackageManager = workPackageManager;
        _personManager = personManager;

        // Registers AddWorker for selections published by the add-worker page; every exit path
        // through Done or Back removes this registration again.
        MessagingHelper.SubscribeOnce<AddWorkerPageViewModel, WorkPackageCrewAddWorkerPage.WorkerViewModel>(this, MessagesTypes.ListItemSelected, AddWorker);
    }
    #endregion

    #region VIEW CYCLE
    #region INIT; DESTROY
    public override async Task OnLoading()
    {
        _loggerManager.Start();

        await LoadPage();

        await base.OnLoading();

        _loggerManager.End();
    }

    public override async Task OnUnLoading()
    {
        _loggerManager.Start();

        await base.OnUnLoading();

        _loggerManager.End();
    }
    #endregion

    #region LOAD PAGE
    protected override async Task LoadPage()
    {
        _loggerManager.Start();

        var work = await _workPackageManager.GetWorkTypeFromCurrentWorkPackage();
        Title = work?.Label ?? string.Empty;

        // Coming back from the add-worker page, the staged copy keeps the marks the user has not
        // saved yet, whereas a fresh fetch would reset them to the stored state.
        if (_newWorkers is not null)
        {
            ConstructWorkers(_newWorkers);
            _newWorkers = null;
        }
        else
        {
            await ConstructWorkers();
        }

        _loggerManager.End();
    }
    #endregion

    #region BACK
    public override async Task OnBackButton()
    {
        _loggerManager.Start();

        var workers = Workers.Where(x => x.IsMarked).Select(x => x.Id).ToList();
        var oldWorkers = _markedWorkersOnStartup.Select(x => x.PersonId).ToList();

        // The count check together with Except detects any difference in the marked set, for
        // example startup {A,B} against marked {A,C}: the counts are equal, but Except yields C,
        // so the prompt is shown.
        if (workers.Count != oldWorkers.Count || workers.Except(oldWorkers).Any())
        {
            // Only a confirmed prompt leaves the page without saving; a cancelled prompt keeps the
            // user on the page with the subscription still active.
            if (await PopupHelper.ShowConfirmAsync(TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackageCrewPage_Message_Back_Confirmation"),
                    TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackageCrewPage_Message_Back_GoBackAndLooseChanges"),
                    TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackageCrewPage_Message_Back_OK"),
                    TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackageCrewPage_Message_Back_Cancel")))
            {
                await GoBackAndLooseChanges();
            }
        }
        else
        {
            MessagingHelper.Unsubscribe<AddWorkerPageViewModel, WorkPackageCrewAddWorkerPage.WorkerViewModel>(this, MessagesTypes.ListItemSelected);
            await base.OnBackButton();
        }

        _loggerManager.End();
    }
    #endregion

    #region NAV
    private async Task DoneAsync()
    {
        _loggerManager.Start();
        try
        {
            // The save runs before navigating back, and the finally block unsubscribes even when
            // the save or the navigation throws.
            await SaveWorkersAssignments();

            await NavigationService.NavigateBackAsync();
        }
        finally
        {
            MessagingHelper.Unsubscribe<AddWorkerPageViewModel, WorkPackageCrewAddWorkerPage.WorkerViewModel>(this, MessagesTypes.ListItemSelected);
        }

        _loggerManager.End();
    }

    private async Task GoBackAndLooseChanges()
    {
        _loggerManager.Start();

        MessagingHelper.Unsubscribe<AddWorkerPageViewModel, WorkPackageCrewAddWorkerPage.WorkerViewModel>(this, MessagesTypes.ListItemSelected);
        await base.OnBackButton();

        _loggerManager.End();
    }
    #endregion
    #endregion

    #region EVENTS
    private void AddWorker(AddWorkerPageViewModel sender, WorkPackageCrewAddWorkerPage.WorkerViewModel worker)
    {
        _loggerManager.Start();

        // The copy of the current rows, marks included, is taken before the id check, so even a
        // selection without an id makes the next load rebuild from this copy.
        _newWorkers = new List<WorkerViewModel>(Workers);

        if (worker.Id is null)
        {
            _loggerManager.End();
            return;
        }

        // For a duplicate, the popup is started without being awaited, and the id is still
        // recorded so that the list scrolls to the existing row.
        if (Workers.Select(x=> x.Id).Contains(worker.Id))
        {
            _lastAddedWorkerId = worker.Id;

            PopupHelper.ShowMessageAsync(TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackageCrewPage_Message_AddWorker_Information"),
                string.Format(TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackageCrewPage_Message_AddWorker_Worker{0}hasAlreadyBeenAdded"), worker.Label), "OK");
        }
        else
        {
            // The new row starts marked and flagged as outside the team; it is only in the staged
            // list until Done saves it.
            var workerViewModel = new WorkerViewModel
            {
                Id = worker.Id,
                Label = worker.Label,
                IsMarked = true,
                IsOutsideTeam = true
            };

            _newWorkers.Add(workerViewModel);

            _lastAddedWorkerId = workerViewModel.Id;
        }

        _loggerManager.End();
    }
    #endregion

    #region FUNCTIONS
    private async Task ConstructWorkers()
    {
        _loggerManager.Start();

        Workers.Clear();
        // The snapshot has to be loaded before the team workers are built, because their IsMarked
        // values are looked up in it.
        _markedWorkersOnStartup = await _personManager.GetAllHoursByWorkPackage(_workPackageManager.CurrentId);

        List<WorkerViewModel> workers = [];
        // The team has to be fetched first, because GetWorkersFromOutsideTeam reads the
        // _workersFromTeam list that this call fills in.
        workers.AddRange(await GetWorkersFromTeam());
        workers.AddRange(await GetWorkersFromOutsideTeam());

        ConstructWorkers(workers);

        _loggerManager.End();
    }

    private void ConstructWorkers(List<WorkerViewModel> newWorkers)
    {
        // A new sorted collection replaces the old one, and scrolling runs afterwards so that the
        // target row already exists.
        Workers = new ObservableCollection<WorkerViewModel>(newWorkers.OrderBy(x => x.Label));
        ScrollToLastAddedWorker();
    }

    private async Task<List<WorkerViewModel>> GetWorkersFromTeam()
    {
        _loggerManager.Start();
        var workers = new List<WorkerViewModel>();

        _workersFromTeam = await _personManager.GetAllAssignToTeam(_lemManager.CurrentLemId);

        _workersFromTeam?.ForEach(worker =>
        {
            workers.Add(new WorkerViewModel
            {
                Id = worker.Id,
                Label = $"{worker.LastName} {worker.FirstName}",
                IsMarked = _markedWorkersOnStartup.FirstOrDefault(x => x.PersonId == worker.Id) is not null,
                IsOutsideTeam = false
            });
        });

        _loggerManager.End();
        return workers;
    }

    private async Task<List<WorkerViewModel>> GetWorkersFromOutsideTeam()
    {
        _loggerManager.Start();

        var workers = new List<WorkerViewModel>();
        // Ids with hours minus team ids gives the outside workers; with hours for {A,B,C} and team
        // {A,B,D}, only C is added. Except also removes repeats, so a person with several hours
        // records appears once.
        await (_markedWorkersOnStartup?.Select(x => x.PersonId).Except(_workersFromTeam?.Select(x => x.Id)))
            .ForEachAsync(async workerId =>
            {
                workers.Add(await CreateWorkerViewModel(workerId));
            });

        _loggerManager.End();

        return workers;
    }

    private async Task<WorkerViewModel> CreateWorkerViewModel(string workerId)
    {
        _loggerManager.Start();

        WorkerViewModel worker = null;
        // Without a matching record this returns null; the ids passed in by
        // GetWorkersFromOutsideTeam come from the same snapshot, so a match is found for each of
        // them.
        var markedWorker = _markedWorkersOnStartup?.FirstOrDefault(x => x.PersonId == workerId);

        if (markedWorker is not null)
        {
            var person = await _personManager.Get(markedWorker.PersonId);
            worker = new WorkerViewModel
            {
                Id = workerId,
                Label = $"{person?.LastName} {person?.FirstName}",
                IsMarked = true,
                IsOutsideTeam = true
            };
        }

        _loggerManager.End();

        return worker;
    }

    private void ScrollToLastAddedWorker()
    {
        // Nothing scrolls when no worker has been added yet or when that id is no longer in the
        // rebuilt list.
        if (!string.IsNullOrEmpty(_lastAddedWorkerId))
        {
            var worker = Workers.FirstOrDefault(x => x.Id == _lastAddedWorkerId);

            if (worker is not null)
            {
                ScrollToItem = new ScrollToItem(worker, ScrollToPosition.MakeVisible);
            }
        }
    }

    private async Task SaveWorkersAssignments()
    {
        _loggerManager.Start();

        // Removals are the startup ids that are no longer marked, and additions are the marked ids
        // not in the startup snapshot; for startup {A,B} and marked {B,C}, A is removed, C is
        // added and B is left as it is.
        var workersFromOldList = _markedWorkersOnStartup.Select(x => x.PersonId).Except(
            Workers.Where(x => x.IsMarked).Select(x => x.Id));
        var newWorkerList = Workers.Where(x => x.IsMarked).Select(x => x.Id).Except(
            _markedWorkersOnStartup.Select(x => x.PersonId));

        await _workPackageManager.UpdateWorkerList(newWorkerList.ToList(), workersFromOldList.ToList());

        _loggerManager.End();
    }
    #endregion
}
