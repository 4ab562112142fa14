/*
 * Shows the request-form templates as id and label pairs and starts a new request from the one the
 * user picks. OnLoading runs LoadPage before the base OnLoading, and LoadPage appends one
 * PairViewModel per template to TemplateList. OnUnLoading clears the list so the next load does
 * not add duplicates. Picking a template replaces the current page with the request page and then
 * sends the template id with RequestTemplateIdSet.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;

namespace ZalreTia.ViewModel.Requests.RequestTemplateListPage;

public class RequestTemplateListPageViewModel : PageViewModel
{
    // Services
    private readonly IRequestDataService _requestDataService;

    // Members
    private ObservableCollection<PairViewModel> _templateList;

    // Commands
    private ICommand _createRequestFromTemplateCommand;

    public RequestTemplateListPageViewModel(INavigationService navigationService, 
                                            ICommandFactory commandFactory,
                                            IPopupHelper popupHelper, 
                                            IMessagingHelper messagingHelper, 
                                            ILoggerManager loggerManager, 
                                            ITranslationService translationService, 
                                            IOperationHelper operation,
                                            IRequestDataService requestDataService) 
                                            : base(
                                                navigationService,
                                                commandFactory,
                                                popupHelper,
                                                messagingHelper,
                                                loggerManager,
                                                translationService,
                                                operation)
    {
        _requestDataService = requestDataService;
    }

    public ObservableCollection<PairViewModel> TemplateList
    {
        // The collection is created on first read, so LoadPage can append to it without a null
        // check.
        get => _templateList ?? (_templateList = new ObservableCollection<PairViewModel>());
        set => SetProperty(ref _templateList, value);
    }

    public ICommand CreateRequestFromTemplateCommand
    {
        get
        {
            // The command parameter is the tapped PairViewModel, and only its Id is passed on.
            return _createRequestFromTemplateCommand ??= CommandFactory.CreateCommand<PairViewModel>(requestTemplate =>
            {
                Operation.UserActionAsync(async () =>
                {
                    // ReplaceViewAsync swaps this page for the request page instead of stacking on
                    // top of it. The template id is sent only after that navigation has finished,
                    // so the request page must already be listening for RequestTemplateIdSet.
                    await NavigationService.ReplaceViewAsync(typeof(RequestPage.RequestPageViewModel));
                    MessagingHelper.SendMessage<RequestTemplateListPageViewModel, string>(this, MessagesTypes.RequestTemplateIdSet, requestTemplate.Id);
                });
            });
        }
    }

    public async override Task OnLoading()
    {
        _loggerManager.Start();
        
        await LoadPage();

        await base.OnLoading();

        _loggerManager.End();
    }

    protected async override Task LoadPage()
    {
        _loggerManager.Start();
        
        await base.LoadPage();
        // Load templates
        var templates = await _requestDataService.GetRequestFormTemplateModelList(true);

        foreach (var template in templates)
            TemplateList.Add(new PairViewModel { Id = template.Id, Label = template.Label });

        _loggerManager.End();
    }

    public async override Task OnUnLoading()
    {
        _loggerManager.Start();

        await base.OnUnLoading();
        // The list is emptied after base unloading, so the next OnLoading starts from an empty
        // collection.
        TemplateList.Clear();

        _loggerManager.End();
    }
}
