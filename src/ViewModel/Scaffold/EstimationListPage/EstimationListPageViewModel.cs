/*
 * Loads the estimations of one scaffold and shows them grouped by requisition, and opens a tapped
 * estimation in an external app. The constructor listens for a scaffold selection sent by
 * ScaffoldDetailPageViewModel. On that message it loads the scaffold's requisitions into
 * _requisitionModels and then calls ConstructGroupedList, which reads the estimations, sorts them,
 * splits them into assigned and unassigned, groups them and replaces EstimationList. Requisitions
 * must be loaded first, because group labels are looked up in _requisitionModels. The subscription
 * is removed once the first selection has been processed.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using AutoMapper;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Scaffold.ScaffoldDetailPage;

namespace ZalreTia.ViewModel.Scaffold.EstimationListPage
{
    public class EstimationListPageViewModel : PageViewModel
    {
        private readonly IAppDataContainerService _appDataContainerService;
        private readonly ILauncherService _launcherService;
        private ObservableCollection<EstimationGroupViewModel>? _estimationList;
        private ICommand? _estimationTappedCommand;

        /// <summary>
        /// Requisitions of the selected scaffold, which GetRequisitionLabel uses for lookup; while
        /// this list is empty, every requisition group gets an empty label.
        /// </summary>
        private List<RequisitionModel> _requisitionModels = new List<RequisitionModel>();

        public EstimationListPageViewModel(
            INavigationService navigationService,
            ICommandFactory commandFactory,
            IPopupHelper popupHelper,
            IMessagingHelper messagingHelper,
            ILoggerManager loggerManager,
            ITranslationService translationService,
            IAppDataContainerService appDataContainerService,
            IOperationHelper operation,
            ILauncherService launcherService)
            : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService, operation)
        {
            _launcherService = launcherService;
            _appDataContainerService = appDataContainerService;

            MessagingHelper.Subscribe<ScaffoldDetailPageViewModel, string>(
                this,
                MessagesTypes.ScaffoldSelected,
                (sender, scaffoldId) =>
                {
                    _loggerManager.Start(".ctor");
                    Operation.ExecAsync(async () =>
                    {
                        // This must run before ConstructGroupedList, since the group labels are
                        // resolved from this list.
                        _requisitionModels = _appDataContainerService.GetRequisitions(scaffoldId);
                        await ConstructGroupedList(scaffoldId);

                        // Removed inside the async operation, after the list is built, so later
                        // ScaffoldSelected messages no longer rebuild this page.
                        MessagingHelper.Unsubscribe<ScaffoldDetailPageViewModel, string>(
                            this,
                            MessagesTypes.ScaffoldSelected);
                    });
                    _loggerManager.End("7646794");
                });
        }

        public ObservableCollection<EstimationGroupViewModel> EstimationList
        {
            // Created on first read, so bindings get an empty collection rather than null before
            // any data is loaded.
            get => _estimationList ??= new ObservableCollection<EstimationGroupViewModel>();
            set
            {
                SetProperty(ref _estimationList, value);
                // ListIsEmpty is derived from this collection, so bindings are told to re-read it
                // whenever the collection is replaced.
                OnPropertyChanged(nameof(ListIsEmpty));
            }
        }

        /// <summary>
        /// Every group built by ConstructGroupedList holds at least one estimation, so this is true
        /// exactly when the scaffold has no estimations.
        /// </summary>
        public bool ListIsEmpty => EstimationList == null || !EstimationList.Any();

        public ICommand EstimationTappedCommand
        {
            get
            {
                // Created once and cached, so repeated reads return the same command instance.
                return _estimationTappedCommand ??= CommandFactory.CreateCommand(
                        (EstimationViewModel estimation) =>
                        {
                            Operation.UserActionAsync(async () =>
                            {
                                // A tap that passes no estimation does nothing.
                                if (estimation != null)
                                {
                                    try
                                    {
                                        await _launcherService.OpenInXrApp(estimation.Id);
                                    }
                                    catch (Exception)
                                    {
                                        // Any failure to launch the external app is shown to the
                                        // user as a translated information popup instead of being
                                        // propagated.
                                        await PopupHelper.ShowMessageAsync(TranslationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_Message_Information"), TranslationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_Message_ExtendedExperienceAppIsNotPossibleToRunCheckIfInstalled"), TranslationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_Message_OK"));
                                    }
                                }
                            });
                        });
            }
        }

        private async Task ConstructGroupedList(string scaffoldId)
        {
            _loggerManager.Start(nameof(ConstructGroupedList));
            List<EstimationGroupViewModel>? tmpGroupedList = new List<EstimationGroupViewModel>();

            // Sorting by requisition and then by Id fixes the final order. For example,
            // estimations (R2, 5), (R1, 3) and (no requisition, 1) end up as group R1 [3], group
            // R2 [5], then the unassigned group [1].
            var estimationListFromAppData = _appDataContainerService.GetEstimations(scaffoldId)
                                                                     .OrderBy(x => x.RequisitionId)
                                                                     .ThenBy(x => x.Id)
                                                                     .ToList();

            List<EstimationViewModel>? estimationList = new List<EstimationViewModel>();
            List<EstimationViewModel>? estimationListWithEmptyRequisition = new List<EstimationViewModel>();



            estimationListFromAppData.ForEach(x =>
            {
                // A null or empty requisition id sends the estimation to the unassigned bucket,
                // which is shown as its own group at the end.
                if (string.IsNullOrEmpty(x.RequisitionId))
                {
                    estimationListWithEmptyRequisition.Add(new EstimationViewModel()
                    {
                        Id = x.Id.ToString(),
                        Label = x.Label,
                        Description = x.Description,
                        IsDeleted = false,
                    });
                }
                else
                {
                    estimationList.Add(new EstimationViewModel()
                    {
                        Id = x.Id.ToString(),
                        Label = x.Label,
                        Description = x.Description,
                        IsDeleted = false,
                        RequisitionId = x.RequisitionId
                    });
                }
            });


            // GroupBy keeps the order in which keys first appear, so groups follow the requisition
            // sort order and each group keeps the Id order.
            List<IGrouping<string, EstimationViewModel>>? estimationGroups = estimationList
                                                                    .GroupBy(x => x.RequisitionId)
                                                                    .ToList();

            foreach (IGrouping<string, EstimationViewModel>? item in estimationGroups)
            {
                EstimationGroupViewModel? targetGroupedList = tmpGroupedList.Any(l => l.RequisitionLabel.Equals(item.Key))
                                                              ? tmpGroupedList.First(l => l.RequisitionLabel.Equals(item.Key))
                                                              : new EstimationGroupViewModel { RequisitionLabel = GetRequisitionLabel(item.Key) };

                if (!tmpGroupedList.Any(l => l.RequisitionLabel.Equals(item.Key)))
                {
                    tmpGroupedList.Add(targetGroupedList);
                }

                targetGroupedList.AddRange(item);
            }

            // The unassigned group is only created when it has items, and it is added after all
            // requisition groups.
            if (estimationListWithEmptyRequisition.Any())
            {
                var emptyRequisitionLabelValue = TranslationService.GetText("group:Mobile_Main;key:EstimationListPage_NotAssigned");
                var anotherRequisitionGroup = new EstimationGroupViewModel { RequisitionLabel = emptyRequisitionLabelValue };

                foreach (var item in estimationListWithEmptyRequisition)
                {
                    anotherRequisitionGroup.Add(item);
                }

                tmpGroupedList.Add(anotherRequisitionGroup);
            }


            // Assigning through the setter replaces the whole collection and raises change
            // notifications for both EstimationList and ListIsEmpty.
            EstimationList = new ObservableCollection<EstimationGroupViewModel>(tmpGroupedList);

            OnPropertyChanged(nameof(ListIsEmpty));
            _loggerManager.End("3536969");
        }

        /// <summary>
        /// Returns the label of the first requisition whose Id matches. It returns an empty string
        /// when the id is null or empty, or when no loaded requisition matches.
        /// </summary>
        private string GetRequisitionLabel(string requisitionId)
        {
            if (!string.IsNullOrEmpty(requisitionId))
            {
                RequisitionModel? requisitionModels = _requisitionModels.FirstOrDefault(x => x.Id == requisitionId);
                if (requisitionModels is not null)
                {
                    return requisitionModels.Label;
                }
            }

            return string.Empty;
        }
    }
}
