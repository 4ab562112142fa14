/*
 * Lets the user search for people outside the current LEM's team and pick one, which is handed
 * back to the previous page by message. OnLoading stores the current LEM, whose TeamId scopes
 * every search, and sets Title from the current work package's work type. Typing into Pattern runs
 * SearchCommand, which empties Workers and refills it with one entry per person. Tapping an entry
 * sends it as a ListItemSelected message and navigates back. The back button sends an empty
 * WorkerViewModel the same way. WorkersAreEmpty is re-announced from the collection's own change
 * events rather than from the Workers setter.
 */
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.DataAccess;
using ZalreTia.ViewModel.Common;
using ZalreTia.Interfaces.Managers;
using ZalreTia.ViewModel.Interfaces;
using System.Windows.Input;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Services;
using ZalreTia.CommonNoninjectables.Enums;

namespace ZalreTia.ViewModel.LEM.WorkPackageCrewAddWorkerPage;

public class AddWorkerPageViewModel : PageViewModel
{
    #region Fields

    private readonly ILemManager _lemManager;
    private readonly IWorkPackageManager _workPackageManager;
    private readonly IPersonManager _personManager;

    /// <summary>
    /// Stays null until OnLoading has run, and searches add nothing while it or its TeamId is null.
    /// </summary>
    private LemModel _lem;
    private ObservableCollection<WorkerViewModel> _workers;
    private string _pattern;
    private ICommand _itemTappedCommand;
    private ICommand _searchCommand;
    private string _title;

    #endregion



    #region Constructors

    public AddWorkerPageViewModel(
        INavigationService navigationService, 
        ICommandFactory commandFactory, 
        ILemManager lemManager, 
        IWorkPackageManager workPackageManager,
        IPersonManager personManager,
        IPopupHelper popupHelper, 
        IMessagingHelper messagingHelper, 
        ILoggerManager loggerManager,
        IOperationHelper operation,
        ITranslationService translationService) 
        : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager,translationService,operation)
    {

        this._lemManager = lemManager;
        this._workPackageManager = workPackageManager;
        this._personManager = personManager;

        // Reading Workers here creates the collection, so the handler is bound to that instance;
        // adds, removes and Clear all re-announce WorkersAreEmpty.
        Workers.CollectionChanged += (sender, args) => OnPropertyChanged(nameof(WorkersAreEmpty));
    }

    #endregion

    #region Properties

    public string Title
    {
        get
        {
            return this._title;
        }

        set
        {
            this.SetProperty(ref this._title, value);
        }
    }

    public bool WorkersAreEmpty
    {
        get
        {
            // Reads the field rather than Workers so the check never creates the collection.
            return _workers == null || _workers.Count == 0;
        }
    }

    public ObservableCollection<WorkerViewModel> Workers
    {
        get => _workers ?? (_workers = new ObservableCollection<WorkerViewModel>());
        set => SetProperty(ref _workers, value);
    }
    public string Pattern
    {
        get => _pattern;
        set
        {
            SetProperty(ref _pattern, value);
            // An empty pattern clears the list immediately; the search below also finds nothing to
            // add for it.
            if (string.IsNullOrEmpty(value))
                Workers.Clear();

            // Every keystroke starts a new search; the shared busy guard refuses one typed while
            // another runs, so two searches never add to Workers at once.
            SearchCommand.Execute(null);
        }
    }

    #endregion

    #region Commands

    public ICommand ItemTappedCommand
    {
        // Created once and cached; the tapped WorkerViewModel is passed as the command parameter.
        get => _itemTappedCommand ?? (_itemTappedCommand = CommandFactory.CreateCommand<WorkerViewModel>(worker =>
        {
            Operation.UserActionAsync(async () =>
            {
                // The selection message is sent before navigating back.
                this.MessagingHelper.SendMessage(this, MessagesTypes.ListItemSelected, worker);
                await this.NavigationService.NavigateBackAsync(true);
            });
        }));
    }

    public ICommand SearchCommand
    {
        get => _searchCommand ?? (_searchCommand = CommandFactory.CreateCommand(() =>
        {
            Operation.UserActionAsync(async () =>
            {
                Workers.Clear();

                if (!string.IsNullOrEmpty(Pattern))
                {
                    if (_lem?.TeamId != null)
                    {
                        // Search rows are grouped by PersonId, so one person listed with several
                        // teams becomes a single entry.
                        foreach (var group in (await this._personManager.GetAllExceptTeam(_lem?.TeamId, Pattern))
                            .GroupBy(x => x.PersonId))
                        {
                            // Joins the team labels of the person's rows not flagged
                            // IsDeletedTeamWorker; for teams "A" (active) and "B" (deleted) this
                            // gives "A", and it is empty if every row is deleted.
                            var teamLabel = group.Any()
                                ? string.Join(", ", group.Where(x => !x.IsDeletedTeamWorker).Select(x => x.TeamLabel))
                                : string.Empty;

                            // Id and name come from the group's first row, and the label reads
                            // last name, a space, then first name; the joined teams fill the {0}
                            // of the translated template.
                            Workers.Add(new WorkerViewModel()
                            {
                                Id = group.First().PersonId,
                                Label = group.First().WorkerLastName + " " + group.First().WorkerFirstName,
                                TeamName = string.Format(
                                    TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackageCrewAddWorkerPage_Team{0}"),
                                    teamLabel)
                            });
                        }
                    }
                    
                }
            });
        }));
    }
    
    #endregion

    #region Overrides

    public override async Task OnBackButton()
    {
        _loggerManager.Start();
        
        // A blank WorkerViewModel is sent as the selection before leaving.
        this.MessagingHelper.SendMessage(this, MessagesTypes.ListItemSelected, new WorkerViewModel());
        await base.OnBackButton();

        _loggerManager.End("9264474");
    }

    public override async Task OnLoading()
    {
        _loggerManager.Start();

        this._lem = await this._lemManager.GetCurrent();
        var workType = await this._workPackageManager.GetWorkTypeFromCurrentWorkPackage();
        // A missing work type leaves the title empty instead of null.
        this.Title = workType?.Label ?? string.Empty;

        await base.OnLoading();

        _loggerManager.End("0132813");
    }

    #endregion


}
