/*
 * Holds the workers of one work package as an observable list, along with display flags, labels
 * and total hours for that group. Every property setter stores its value and then raises a
 * property-change notice through OnPropertyChanged. That notice goes out both on the public
 * GroupPropertyChanged event and on the base class's own event. IsMobilePictureManagementOn
 * combines the group's scaffold allocation with an app-wide flag read from the injected data
 * container.
 */
#nullable enable
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using ZalreTia.Interfaces.Data;

namespace ZalreTia.ViewModel.LEM.WorkPackagesPage;

/// <summary>
/// The base constructor copies the given list's items, so adding to or removing from that list
/// later does not change this collection.
/// </summary>
public class WorkPackageGroupViewModel : ObservableCollection<WorkerReadOnlyViewModel>
{
    private readonly IAppDataContainer _appDataContainer;
    /// <summary>
    /// Starts at zero until a caller assigns a total.
    /// </summary>
    private decimal _totalHours = 0;
    private bool _areSlidersDisconnected;
    private bool _isFullToolbarVisible;
    private bool _isPreparedToSync;
    private string _scaffoldLabel = null!;
    private string? _labelToDisplay;
    private bool _isPieceworkEnabled;
    private bool _isDeliveryVisible;
    private bool _isReturnVisible;
    private bool _isNewReturnVisible;
    private bool _isNewDeliveryVisible;
    private bool _isScaffoldAllocated;

    public WorkPackageGroupViewModel(string workPackageId, List<WorkerReadOnlyViewModel> workerViewModelList,
        IAppDataContainer appDataContainer) : base(
        workerViewModelList)
    {
        WorkPackageId = workPackageId;
        _appDataContainer = appDataContainer;
    }

    /// <summary>
    /// Public event that repeats every notice passed through OnPropertyChanged, including the Count
    /// and indexer notices the base collection raises when items are added, removed or replaced.
    /// </summary>
    public event PropertyChangedEventHandler? GroupPropertyChanged;

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        // Group subscribers are invoked before the base event's subscribers.
        GroupPropertyChanged?.Invoke(this, e);
        base.OnPropertyChanged(e);
    }

    public string WorkPackageId { get; set; }

    public bool IsFullToolbarVisible
    {
        get => _isFullToolbarVisible;
        // Like every setter here, this raises a notice on each assignment, even when the new value
        // equals the old one.
        set
        {
            _isFullToolbarVisible = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsFullToolbarVisible)));
        }
    }

    public decimal TotalHours
    {
        get => _totalHours;
        set
        {
            _totalHours = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(TotalHours)));
        }
    }

    public bool AreSlidersDisconnected
    {
        get => _areSlidersDisconnected;
        set
        {
            _areSlidersDisconnected = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(AreSlidersDisconnected)));
        }
    }

    public bool IsPreparedToSync
    {
        get => _isPreparedToSync;
        set
        {
            _isPreparedToSync = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsPreparedToSync)));
        }
    }
    
    public string ScaffoldLabel
    {
        get => _scaffoldLabel;
        set
        {
            // The null-forgiving operator only silences the nullable warning; a null value is
            // stored as given.
            _scaffoldLabel = value!;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(ScaffoldLabel)));
        }
    }
    
    public string? LabelToDisplay
    {
        // The raw value is kept and trimmed only when read, so "  A1 " reads back as "A1", and
        // null stays null.
        get => _labelToDisplay?.TrimStart().TrimEnd();
        set
        {
            _labelToDisplay = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(LabelToDisplay)));
        }
    }

    public bool IsPieceworkEnabled
    {
        get => _isPieceworkEnabled;
        set
        {
            _isPieceworkEnabled = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsPieceworkEnabled)));
        }
    }
    
    public bool IsDeliveryVisible
    {
        get => _isDeliveryVisible;
        set
        {
            _isDeliveryVisible = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsDeliveryVisible)));
        }
    }

    public bool IsReturnVisible
    {
        get => _isReturnVisible;
        set
        {
            _isReturnVisible = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsReturnVisible)));
        }
    }
    
    public bool IsNewReturnVisible
    {
        get => _isNewReturnVisible;
        set
        {
            _isNewReturnVisible = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsNewReturnVisible)));
        }
    }
    
    public bool IsNewDeliveryVisible
    {
        get => _isNewDeliveryVisible;
        set
        {
            _isNewDeliveryVisible = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsNewDeliveryVisible)));
        }
    }
    
    public bool IsScaffoldAllocated
    {
        get => _isScaffoldAllocated;
        set
        {
            _isScaffoldAllocated = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsScaffoldAllocated)));
            // IsMobilePictureManagementOn depends on this flag, so its notice is raised here as
            // well.
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsMobilePictureManagementOn)));
        }
    }

    /// <summary>
    /// True only when both flags are true; the app-wide flag is read on every get, and within this
    /// class only the IsScaffoldAllocated setter announces a change.
    /// </summary>
    public bool IsMobilePictureManagementOn => IsScaffoldAllocated && _appDataContainer.IsMobilePictureManagementOn;
    
    public string WorkTypeLabel { get; set; } = null!;

    /// <summary>
    /// An id such as "_12" counts as local only, while "12" does not.
    /// </summary>
    public bool IsLocalOnly => WorkPackageId.StartsWith("_");
}
