/*
 * Shows the current work package's count sheet items in collapsible groups by group name and saves
 * quantity edits when the page unloads. On loading, pending changes are cleared, then the grouped
 * list is rebuilt and each item's PropertyChanged event is hooked. Every later Quantity change
 * updates or adds one DTO per accessory id in _changes, which the event handler and the save path
 * share. On unloading, those changes are sent with the current work package id and the list is
 * emptied.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;

namespace ZalreTia.ViewModel.LEM.PieceWork.CountSheetPage;

public class CountSheetPageViewModel: PageViewModel
{
	private ObservableCollection<CountSheetGroupViewModel> _groupedCountSheetItems;
	private readonly IPieceworkDataService _pieceworkDataService;
	private readonly IWorkPackageManager _workPackageManager;
	private readonly IConstService _consts;

	private bool _itemsAreLoaded;

	/// <summary>
	/// Pending quantity edits, at most one entry per PieceworkAccessoryId. The handler fills it,
	/// and it is emptied on loading and after a successful save.
	/// </summary>
	private List<PieceworkCountSheetItemDto> _changes = new ();

	public CountSheetPageViewModel(INavigationService navigationService, ICommandFactory commandFactory,
		IPopupHelper popupHelper, IMessagingHelper messagingHelper,
		ILoggerManager loggerManager, ITranslationService translationService, IOperationHelper operation, IPieceworkDataService pieceworkDataService, IWorkPackageManager workPackageManager, IConstService consts)
		: base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService, operation)
	{
		_pieceworkDataService = pieceworkDataService;
		_workPackageManager = workPackageManager;
		_consts = consts;
	}
	
	public ObservableCollection<CountSheetGroupViewModel> GroupedCountSheetItems
	{
		// Created lazily so bindings get an empty collection, not null, before the first load.
		get => _groupedCountSheetItems ?? (_groupedCountSheetItems = new ObservableCollection<CountSheetGroupViewModel>());
		set => SetProperty(ref _groupedCountSheetItems, value);
	}

	protected override async Task LoadPage()
	{
		_loggerManager.Start();
		await base.LoadPage();
		
		await ConstructGroupedList();
		_itemsAreLoaded = true;
		
		_loggerManager.End();
	}
	
	public override async Task OnLoading()
	{
		_loggerManager.Start();

		// Emptied before the reload so edits from an earlier visit are not kept for the next save.
		_changes.Clear();
		
		await LoadPage();
		await base.OnLoading();
		_loggerManager.End();
	}

	private async Task ConstructGroupedList()
	{
		_loggerManager.Start();
		
		var currentWorkPackage = await _workPackageManager.GetCurrent();
		var countSheetItems = await _pieceworkDataService.GetCountSheetItemDtoList(currentWorkPackage.Id);
	
		var tempListGroupedItems = new List<CountSheetGroupViewModel>();

		// Groups appear in the order in which each GroupName first occurs in the service result,
		// with items keeping their relative order inside each group.
		foreach (var singleElement in countSheetItems.GroupBy(x => x.GroupName))
		{
			CountSheetGroupViewModel group;
				
			if (tempListGroupedItems.Any(l => l.Name.Equals(singleElement.Key)))
			{
				group = tempListGroupedItems.First(l => l.Name.Equals(singleElement.Key));
			}
			else
			{
				@group = new CountSheetGroupViewModel(singleElement.Key);
				tempListGroupedItems.Add(@group);
			}

			group.AddRange(singleElement.Select(e =>
			{
				// The unit id is turned into its label here; that label later decides the item's
				// Precision.
				var measureUnit = _consts.UnitOfMeasurement.Get(e.MeasureUnitId); 
				
				return new CountSheetItemViewModel
				{
					Id = e.PieceworkAccessoryId,
					ArticleNumber = e.ArticleNumber,
					Label = e.Description,
					Quantity = e.Quantity,
					MeasureUnit = measureUnit.Label,
				};
			}));
		}

		// Handlers are attached only after every item is built, so the Quantity values set in the
		// initializers above add nothing to _changes.
		tempListGroupedItems.ForEach(group =>
		{
			foreach (var item in group)
			{
				item.PropertyChanged += OnCountSheetItemPropertyChanged;
			}
		});
		
		// The whole collection is swapped in one assignment, so bindings get a single property
		// change.
		GroupedCountSheetItems = new ObservableCollection<CountSheetGroupViewModel>(tempListGroupedItems);
		
		_loggerManager.End();
	}

	/// <summary>
	/// Reacts only to Quantity changes and keys edits by item Id, so repeated edits collapse to the
	/// latest value. For example, changing item 7 from 3 to 4 and then to 5 leaves one entry with
	/// Quantity 5.
	/// </summary>
	private void OnCountSheetItemPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		if (e.PropertyName == nameof(CountSheetItemViewModel.Quantity))
		{
			if (sender is CountSheetItemViewModel item)
			{
				var existing = _changes.FirstOrDefault(x => x.PieceworkAccessoryId == item.Id);
				if (existing != null)
				{
					existing.Quantity = item.Quantity;
				}
				else
				{
					_changes.Add(new PieceworkCountSheetItemDto
					{
						PieceworkAccessoryId = item.Id,
						Quantity = item.Quantity,
						ArticleNumber = item.ArticleNumber,
						Description = item.Label
					});
				}
			}
		}
	}

	public override async Task OnUnLoading()
	{
		_loggerManager.Start();
		// Saving runs before the base unloading and is called even when no edits were made.
		await SaveChanges();
		await base.OnUnLoading();
		_loggerManager.End();
	}

	private async Task SaveChanges()
	{
		_loggerManager.Start();
		// Uses the manager's CurrentId directly instead of awaiting GetCurrent as the loading path
		// does.
		await _pieceworkDataService.SavePieceworkCountsheet(_changes, _workPackageManager.CurrentId);
		// If the save throws, this line is not reached, so the pending edits stay in the list.
		_changes.Clear();
		_loggerManager.End();
	}
}
