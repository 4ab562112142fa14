/*
 * Holds the bindable state of one row on the LEM list page: team, total hours, read-only, harmed
 * and sync flags. Each setter goes through SetProperty so a bound view hears of the change. The
 * harmed flag also has an inverse form, and label visibility is worked out from the inherited
 * Label.
 */
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.ViewModel.Common;

namespace ZalreTia.ViewModel.LEM.LemListPage;

public class LemViewModel : PairViewModel
{
    private bool _isReadyToSyncRequestPending;
    private bool _isReadyToSync;
    private bool _isHarmed;
    private List<HarmedCode> _harmedCodes;
    private string _teamId;
    private string _teamName;
    private decimal _totalHours;
    private bool _isReadOnly;

    public string TeamId
    {
        get => _teamId;
        set => SetProperty(ref _teamId, value);
    }

    public string TeamName
    {
        get => _teamName;
        set => SetProperty(ref _teamName, value);
    }


    public decimal TotalHours
    {
        get => _totalHours;
        set => SetProperty(ref _totalHours, value);
    }
    
    public bool IsReadOnly
    {
        get => _isReadOnly;
        set => SetProperty(ref _isReadOnly, value);
    } 
    

    public bool IsHarmed
    {
        get => _isHarmed;
        set
        {
            SetProperty(ref _isHarmed, value);
            // IsNotHarmed has no setter or backing field, so without this extra notification views
            // bound to it would keep showing the old inverse value.
            OnPropertyChanged(nameof(IsNotHarmed));
        }
    }

    public bool IsNotHarmed => !IsHarmed;

    public List<HarmedCode> HarmedCodes
    {
        get => _harmedCodes;
        set => SetProperty(ref _harmedCodes, value);
    }

    public bool IsReadyToSyncRequestPending
    {
        get => _isReadyToSyncRequestPending;
        set => SetProperty(ref _isReadyToSyncRequestPending, value);
    }

    public bool IsReadyToSync
    {
        get => _isReadyToSync;
        set => SetProperty(ref _isReadyToSync, value);
    }

    #region Derived Properties

    /// <summary>
    /// This is computed on each read and is false for both a null and an empty Label.
    /// </summary>
    public bool IsLabelVisible => !string.IsNullOrEmpty(Label);

    #endregion
}
