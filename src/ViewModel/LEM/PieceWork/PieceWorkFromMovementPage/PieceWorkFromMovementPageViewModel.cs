/*
 * Lists the accessories that the data service derives from movements for the current work package
 * and lets the user apply them as piecework. Each load fetches the list again, maps each DTO to an
 * AccessoryViewModel with its unit label, and sets IsNotFilled when the list is empty.
 * ApplyCommand asks the service to apply the list for the current work package and then navigates
 * back.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.LEM.PieceWork.PieceWorkListPage;

namespace ZalreTia.ViewModel.LEM.PieceWork.PieceWorkFromMovementPage;
public class PieceWorkFromMovementPageViewModel : PageViewModel
{
    private ObservableCollection<AccessoryViewModel> _items;
    private readonly IPieceworkDataService _pieceworkDataService;
    private readonly IWorkPackageManager _workPackageManager;
    private ICommand _applyCommand;
    private readonly IConstService _consts;
    /// <summary>
    /// Starts true, so the empty state shows until the first load has filled the list.
    /// </summary>
    private bool _isNotFilled = true;

    public PieceWorkFromMovementPageViewModel(INavigationService navigationService, ICommandFactory commandFactory,
        IPopupHelper popupHelper, IMessagingHelper messagingHelper,
        ILoggerManager loggerManager, ITranslationService translationService, IOperationHelper operation, IPieceworkDataService pieceworkDataService, IWorkPackageManager workPackageManager, IConstService consts)
        : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService, operation)
    {
        _pieceworkDataService = pieceworkDataService;
        _workPackageManager = workPackageManager;
        _consts = consts;
    }

    public bool IsNotFilled
    {
        get { return _isNotFilled; }
        set { SetProperty(ref _isNotFilled, value); }
    }

    public ObservableCollection<AccessoryViewModel> Items
    {
        get => _items ?? (_items = new ObservableCollection<AccessoryViewModel>());
        set => SetProperty(ref _items, value);
    }

    protected override async Task LoadPage()
    {
        _loggerManager.Start();
        await base.LoadPage();

        await FillItemList();
        
        _loggerManager.End();
    }

    public override async Task OnLoading()
    {
        _loggerManager.Start();
        await LoadPage();
        await base.OnLoading();
        _loggerManager.End();
    }

    private async Task FillItemList()
    {
        _loggerManager.Start();
        
        // Empties the bound list at once so old rows disappear while the fetch is awaited; the
        // collection is replaced with a new one afterwards.
        Items.Clear();

        var currentWorkPackage = await _workPackageManager.GetCurrent();
        var list = await _pieceworkDataService.GetPieceworkFromMovementListItemDtoList(currentWorkPackage.Id);
        var tmpList = new List<AccessoryViewModel>();
        foreach (var e in list)
        {
            // The unit id is resolved to its label for display.
            MeasureUnit measureUnit = _consts.UnitOfMeasurement.Get(e.MeasureUnitId);

            AccessoryViewModel temp = new AccessoryViewModel()
            {
                PieceworkAccessoryId = e.PieceworkAccessoryId,
                Label = e.Label,
                ArticleNumber = e.ArticleNumber,
                Quantity = e.Quantity,
                MeasureUnit = measureUnit.Label,
            };
                

            tmpList.Add(temp);
        }

        Items = new ObservableCollection<AccessoryViewModel>(tmpList);
        // Set after Items is replaced so it matches the new list; for example, zero DTOs from the
        // service gives true.
        IsNotFilled = Items.Count == 0;

        _loggerManager.End();
    }

    public ICommand ApplyCommand
    {
        get
        {
            // The command is created on first access and then cached.
            return _applyCommand ?? (_applyCommand = CommandFactory.CreateCommand(() =>
            {
                // The action is passed to Operation.UserActionAsync without an await here, so the
                // command returns before the apply and the navigation finish.
                Operation.UserActionAsync(async () =>
                {
                    var currentWorkPackage = await _workPackageManager.GetCurrent();
                    await _pieceworkDataService.ApplyPieceworkListFromMovement(currentWorkPackage.Id);
                    // Navigation back happens only after the apply call completes; if that call
                    // throws, this line is not reached and the page stays open.
                    await NavigationService.NavigateBackAsync();
                });
            }));
        }
    }
}
