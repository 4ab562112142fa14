/*
 * Shows the standing material recorded for the current movement and lets the user apply it to the
 * delivery. On loading, the page reads the current movement id from the movement data service,
 * fetches that movement's items, maps them into row view models and sets IsNotFilled when none
 * come back. ApplyCommand sends the same movement id to the standing material service and then
 * navigates back.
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

namespace ZalreTia.ViewModel.Movement.StandingMaterial;

public class StandingMaterialPageViewModel : PageViewModel
{
    private List<StandingMaterialViewModel> _standingMaterialItems;
    private readonly IStandingMaterialDataService _standingMaterialDataService;
    private readonly IMovementDataService _movementDataService;
    private readonly IMapper _mapper;
    private ICommand _applyCommand;
    /// <summary>
    /// Starts true, so the page reports no items until FillStandingMaterialItemList has run and
    /// counted the mapped list.
    /// </summary>
    private bool _isNotFilled = true;

    public StandingMaterialPageViewModel(INavigationService navigationService, ICommandFactory commandFactory, IPopupHelper popupHelper, IMessagingHelper messagingHelper, ILoggerManager loggerManager, ITranslationService translationService, IOperationHelper operation, IStandingMaterialDataService standingMaterialDataService, IMovementDataService movementDataService, IMapper mapper) : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService, operation)
    {
        _standingMaterialDataService = standingMaterialDataService;
        _movementDataService = movementDataService;
        _mapper = mapper;
    }

    public bool IsNotFilled { get => _isNotFilled; set => SetProperty(ref _isNotFilled, value); }
    public List<StandingMaterialViewModel> StandingMaterialItems
    {
        // A null backing list is replaced by an empty one on read, so the Count check after
        // mapping and any binding never see null.
        get => _standingMaterialItems ?? (_standingMaterialItems = new List<StandingMaterialViewModel>());
        set => SetProperty(ref _standingMaterialItems, value);
    }

    protected override async Task LoadPage()
    {
        _loggerManager.Start();
        await base.LoadPage();
        await FillStandingMaterialItemList();
        _loggerManager.End("1828245");
    }

    /// <summary>
    /// LoadPage runs before base.OnLoading, so the items and IsNotFilled are already set when the
    /// base loading logic continues.
    /// </summary>
    public override async Task OnLoading()
    {
        _loggerManager.Start();
        await LoadPage();
        await base.OnLoading();
        _loggerManager.End("1961870");
    }

    private async Task FillStandingMaterialItemList()
    {
        _loggerManager.Start();

        // The movement id is read at call time, so the items belong to whichever movement the
        // movement data service currently holds.
        var standingMaterialItemList = await _standingMaterialDataService.GetStandingMaterialListItemDtoListByMovementId(_movementDataService.CurrentId);
        StandingMaterialItems = _mapper.Map<List<StandingMaterialViewModel>>(standingMaterialItemList);
        IsNotFilled = StandingMaterialItems.Count == 0;

        _loggerManager.End("2321486");
    }
    /// <summary>
    /// Created on first read and cached; navigation back is awaited after the apply call, so if
    /// that call throws the navigation step is skipped.
    /// </summary>
    public ICommand ApplyCommand =>
        _applyCommand ?? (_applyCommand = CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
        {
            await _standingMaterialDataService.ApplyStandingMaterialForDelivery(_movementDataService.CurrentId);
            await NavigationService.NavigateBackAsync();
        })));
}

public class StandingMaterialViewModel : ViewModelBase
{
    public string ArticleNumber { get; set; }
    public string ArticleDescription { get; set; }
    public int Quantity { get; set; }
    public double WeightOfOneArticle { get; set; }
    /// <summary>
    /// Recomputed on each read and formatted with the UI culture; for example 2.5 per article times
    /// 3 articles gives 7.5, shown as "7,5" under a culture with a comma decimal separator.
    /// </summary>
    public string CalculatedWeightToDisplay => (WeightOfOneArticle * Quantity).ToString(CultureInfo.CurrentUICulture);
}
