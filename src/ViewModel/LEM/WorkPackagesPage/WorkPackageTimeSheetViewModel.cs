/*
 * A worker collection for a single work package that also carries the toolbar, sync, scaffold and
 * label state the timesheet shows for that package. It derives from ObservableCollection, so
 * adding or removing workers raises collection notifications, and each custom property setter
 * raises a property notification. Every property notification, whether from the collection itself
 * or from a setter, goes through the OnPropertyChanged override. That override republishes it on
 * the public GroupPropertyChanged event. IsMobilePictureManagementOn is computed from
 * IsScaffoldAllocated and an application-wide setting taken from the injected data container.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Unity.ServiceLocation;
using ZalreTia.Interfaces.Data;

namespace ZalreTia.ViewModel.LEM.WorkPackagesPage
{
    public class WorkPackageTimeSheetViewModel : ObservableCollection<WorkerViewModel>
    {
        private readonly IAppDataContainer _appDataContainer;
        private decimal _totalHours;
        private bool _areSlidersDisconnected;
        private bool _isFullToolbarVisible;
        private bool _isPreparedToSync;
        private string? _scaffoldLabel;
        private string? _labelToDisplay;
        private bool _isPieceworkEnabled;
        private bool _isDeliveryVisible;
        private bool _isReturnVisible;
        private bool _isNewReturnVisible;
        private bool _isNewDeliveryVisible;

        /// <summary>
        /// The base constructor copies the given workers into the collection, so later changes to
        /// the passed list are not reflected here.
        /// </summary>
        public WorkPackageTimeSheetViewModel(string workPackageId, List<WorkerViewModel> workerViewModelList,
            IAppDataContainer appDataContainer) : base(workerViewModelList)
        {
            WorkPackageId = workPackageId;
            _appDataContainer = appDataContainer;
        }

        /// <summary>
        /// ObservableCollection keeps its own PropertyChanged event protected, and this event gives
        /// outside code a public way to observe the same notifications.
        /// </summary>
        public event PropertyChangedEventHandler GroupPropertyChanged;

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Raised before the base call, so these subscribers hear about a change before
            // PropertyChanged handlers do, including the Count and indexer notifications that the
            // collection raises.
            GroupPropertyChanged?.Invoke(this, e);
            base.OnPropertyChanged(e);
        }

        public string WorkPackageId { get; set; }

        /// <summary>
        /// Like the other setters below, this one raises a notification even when the new value
        /// equals the old one.
        /// </summary>
        public bool IsFullToolbarVisible
        {
            get => _isFullToolbarVisible;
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

        public string? ScaffoldLabel
        {
            get => _scaffoldLabel;
            set
            {
                _scaffoldLabel = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ScaffoldLabel)));
            }
        }

        public string? LabelToDisplay
        {
            // The raw value is stored and trimmed only on read; for example, "  Erect  " is
            // returned as "Erect".
            get => _labelToDisplay?.TrimStart().TrimEnd();
            set
            {
                _labelToDisplay = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(LabelToDisplay)));
            }
        }


        private bool _isScaffoldAllocated;

        public bool IsScaffoldAllocated
        {
            get => _isScaffoldAllocated;
            set
            {
                _isScaffoldAllocated = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsScaffoldAllocated)));
                // IsMobilePictureManagementOn is derived from this flag, so it is notified as
                // well; changes to the container setting raise no notification here.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsMobilePictureManagementOn)));
            }
        }

        public bool IsMobilePictureManagementOn =>
            IsScaffoldAllocated && _appDataContainer.IsMobilePictureManagementOn;

        public string? WorkTypeLabel { get; set; }

        /// <summary>
        /// An id that begins with an underscore, such as "_12", marks a work package that exists
        /// only locally.
        /// </summary>
        public bool IsLocalOnly => WorkPackageId.StartsWith("_");
    }
}
