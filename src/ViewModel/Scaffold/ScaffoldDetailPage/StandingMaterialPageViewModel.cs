/*
 * Supplies the standing material tab of the scaffold detail page. The tab page calls OnLoading
 * with itself, and the stored reference gives the current ScaffoldModel. Its Id is used to fetch
 * standing material list DTOs, which AutoMapper turns into StandingMaterialViewModel items before
 * IsNotFilled is updated.
 */
using AutoMapper;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Managers;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Movement.StandingMaterial;

namespace ZalreTia.ViewModel.Scaffold.ScaffoldDetailPage
{
    public class StandingMaterialPageViewModel : ViewModelBase, IStandingMaterialPageViewModel
    {
        private List<StandingMaterialViewModel> _standingMaterialItems;
        /// <summary>
        /// Starts true, so the view model reports no items until a fill finds some.
        /// </summary>
        private bool _isNotFilled = true;
        private readonly IStandingMaterialDataService _standingMaterialDataService;
        private readonly IMapper _mapper;

        private ScaffoldDetailTabPageViewModel _scaffoldDetailTabPageViewModel;

        public StandingMaterialPageViewModel(IStandingMaterialDataService standingMaterialDataService,
                                             IMapper mapper,
                                             ILoggerManager loggerManager) 
                                            : base(loggerManager)
        {
            _standingMaterialDataService = standingMaterialDataService;
            _mapper = mapper;
        }

        public bool IsNotFilled
        {
            get => _isNotFilled;
            set => SetProperty(ref _isNotFilled, value);
        }

        public List<StandingMaterialViewModel> StandingMaterialItems
        {
            // The getter never returns null: a missing list is replaced by a new empty one without
            // raising a change notification.
            get => _standingMaterialItems ?? (_standingMaterialItems = new List<StandingMaterialViewModel>());
            set => SetProperty(ref _standingMaterialItems, value);
        }

        public async Task OnLoading(ScaffoldDetailTabPageViewModel scaffoldDetailTabPageViewModel)
        {
            _loggerManager.Start();

            _scaffoldDetailTabPageViewModel = scaffoldDetailTabPageViewModel;
            await FillStandingMaterialItemList();

            _loggerManager.End();
        }

        private async Task FillStandingMaterialItemList()
        {
            _loggerManager.Start();

            // With no resolved scaffold nothing is fetched, and the list and flag keep their
            // previous values.
            if (_scaffoldDetailTabPageViewModel.ScaffoldModel != null)
            {
                var standingMaterialListItemDtoList = await _standingMaterialDataService.GetStandingMaterialListItemDtoListByScaffoldId(_scaffoldDetailTabPageViewModel.ScaffoldModel.Id);
                StandingMaterialItems = _mapper.Map<List<StandingMaterialViewModel>>(standingMaterialListItemDtoList);

                // Example: three mapped items give false, and an empty result gives true.
                IsNotFilled = StandingMaterialItems.Count == 0;
            }

            _loggerManager.End();
        }
    }
}
