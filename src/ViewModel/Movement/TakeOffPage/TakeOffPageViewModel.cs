/*
 * Lists the take-off articles of the current movement and applies them to the delivery. Loading
 * calls the take-off data service with the movement data service's current id, maps the returned
 * items into TakeOffViewModel rows and flags an empty result through IsNotFilled. ApplyCommand
 * submits the take-off for that same movement, then returns to the previous page.
 */
using AutoMapper;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;
using System.Globalization;
using System.Windows.Input;

namespace ZalreTia.ViewModel.Movement.TakeOffPage;

public class TakeOffPageViewModel : PageViewModel
{
    private List<TakeOffViewModel> _takeOffItems;
    private readonly ITakeOffDataService _takeOffDataService;
    private readonly IMovementDataService _movementDataService;
    private readonly IMapper _mapper;
    private ICommand _applyCommand;
    /// <summary>
    /// True until the first fill, so an unloaded page is treated as having no take-off items.
    /// </summary>
    private bool _isNotFilled = true;

    public TakeOffPageViewModel(INavigationService navigationService, ICommandFactory commandFactory, IPopupHelper popupHelper, IMessagingHelper messagingHelper, ILoggerManager loggerManager, ITranslationService translationService, IOperationHelper operation, ITakeOffDataService takeOffDataService, IMovementDataService movementDataService, IMapper mapper) : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService, operation)
    {
        _takeOffDataService = takeOffDataService;
        _movementDataService = movementDataService;
        _mapper = mapper;
    }

    public bool IsNotFilled { get => _isNotFilled; set => SetProperty(ref _isNotFilled, value); }
    public List<TakeOffViewModel> TakeOffItems
    {
        // Never returns null: a missing list is created empty on first read, which keeps the Count
        // check in FillTakeOffItemList safe.
        get => _takeOffItems ?? (_takeOffItems = new List<TakeOffViewModel>());
        set => SetProperty(ref _takeOffItems, value);
    }

    protected override async Task LoadPage()
    {
        _loggerManager.Start();
        await base.LoadPage();
        await FillTakeOffItemList();
        _loggerManager.End("9619011");
    }

    /// <summary>
    /// The list is filled by LoadPage before base.OnLoading runs.
    /// </summary>
    public override async Task OnLoading()
    {
        _loggerManager.Start();
        await LoadPage();
        await base.OnLoading();
        _loggerManager.End("2073238");
    }

    private async Task FillTakeOffItemList()
    {
        _loggerManager.Start();

        var takeOffItemList = await _takeOffDataService.GetTakeOffListItemDtoList(_movementDataService.CurrentId);
        TakeOffItems = _mapper.Map<List<TakeOffViewModel>>(takeOffItemList);
        // True exactly when mapping produced zero rows.
        IsNotFilled = TakeOffItems.Count == 0;

        _loggerManager.End("8706474");
    }

    /// <summary>
    /// Built once and reused; navigating back waits for ApplyTakeOffForDelivery, so a failing apply
    /// skips the navigation.
    /// </summary>
    public ICommand ApplyCommand =>
        _applyCommand ?? (_applyCommand = CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
        {
            await _takeOffDataService.ApplyTakeOffForDelivery(_movementDataService.CurrentId);
            await NavigationService.NavigateBackAsync();
        })));
}

public class TakeOffViewModel : ViewModelBase
{
    public string ArticleNumber { get; set; }
    public string ArticleDescription { get; set; }
    public int Quantity { get; set; }
    public double WeightOfOneArticle { get; set; }
    /// <summary>
    /// Weight is unit weight times quantity, e.g. 1.2 × 5 = 6, rendered with the current UI culture
    /// each time it is read.
    /// </summary>
    public string CalculatedWeightToDisplay => (WeightOfOneArticle * Quantity).ToString(CultureInfo.CurrentUICulture);
}
