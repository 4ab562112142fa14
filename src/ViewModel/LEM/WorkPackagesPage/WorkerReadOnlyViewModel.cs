/*
 * Holds one worker's hours on a work package as decimal values for display. Each clear command
 * resets one value and then sends a message through the messaging helper, with this instance as
 * both sender and payload, so a listener can apply the change to the matching worker-hours record.
 * OverTime and DoubleTime accept only values with at most two decimal places. They also raise
 * change notices for their visibility flags.
 */
using System.Windows.Input;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.ViewModel.Common;

namespace ZalreTia.ViewModel.LEM.WorkPackagesPage
{
    public class WorkerReadOnlyViewModel : PairViewModel
    {
        private TimeSpan? _timeFrom;

        private TimeSpan? _timeTo;

        public ICommand? ClearTimeFrom { get; set; }

        public ICommand? ClearTimeTo { get; set; }

        public ICommand? ClearStandardTime { get; set; }

        public ICommand? ClearOvertime { get; set; }

        public ICommand? ClearDoubleTime { get; set; }

        private decimal _standardTime;
        private decimal _overTime;
        private decimal _doubleTime;
        private bool _isValid;
        private readonly IMessagingHelper _messagingHelper;

        public WorkerReadOnlyViewModel( IMessagingHelper messagingHelper )
        {
            _messagingHelper = messagingHelper;
            ClearTimeFrom = new Command(OnClearTimeFrom);
            ClearTimeTo = new Command(OnClearTimeTo);
            ClearStandardTime = new Command(OnClearStandardTime);
            ClearOvertime = new Command(OnClearOvertime);
            ClearDoubleTime = new Command(OnClearDoubleTime);
            IsValid = true;
        }

        public string WorkerHoursId { get; set; }

        public string WorkPackageId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        /// <summary>
        /// Puts the last name first. A blank or whitespace-only first name becomes "unknown", so a
        /// null last name with a blank first name yields " unknown".
        /// </summary>
        public string FullName => LastName + " " + ( string.IsNullOrWhiteSpace( FirstName ) ? "unknown" : FirstName );

        public decimal StandardTime
        {
            get => _standardTime;
            set => SetProperty( ref _standardTime, value );
        }

        public decimal OverTime
        {
            get => _overTime;
            set
            {
                // Silently rejects values with more than two decimal places. For example, 1.25 ×
                // 100 = 125 has no fraction and is stored, while 1.255 × 100 = 125.5 leaves
                // OverTime unchanged and raises no notice.
                if ( value * 100 % 1 != 0 )
                {
                    return;
                }

                SetProperty( ref _overTime, value );
                // IsVisibleOvertime is computed from OverTime, so it needs its own notice to
                // refresh its bindings.
                OnPropertyChanged(nameof(IsVisibleOvertime));
            }
        }

        public decimal DoubleTime
        {
            get => _doubleTime;
            set
            {
                // Same two-decimal rule as OverTime: 0.5 is stored, but 0.505 is ignored.
                if ( value * 100 % 1 != 0 )
                {
                    return;
                }

                SetProperty( ref _doubleTime, value );
                OnPropertyChanged(nameof(IsVisibleDoubleTime));
            }
        }

        /// <summary>
        /// The overtime and double-time rows show only for positive values, so clearing either one
        /// to zero hides its row.
        /// </summary>
        public bool IsVisibleOvertime => OverTime > 0;

        public bool IsVisibleDoubleTime => DoubleTime > 0;

        public bool IsOutsideTeam { get; set; }

        public TimeSpan? TimeFrom
        {
            get => _timeFrom;
            set => SetProperty( ref _timeFrom, value );
        }

        public TimeSpan? TimeTo
        {
            get => _timeTo;
            set => SetProperty( ref _timeTo, value );
        }


        public bool IsValid
        {
            get => _isValid;
            set => SetProperty(ref _isValid, value);
        }


        /// <summary>
        /// The field is cleared before the message goes out, so a listener reading the payload sees
        /// the null value.
        /// </summary>
        private void OnClearTimeFrom( object obj )
        {
            TimeFrom = null;
            _messagingHelper.SendMessage<WorkerReadOnlyViewModel, WorkerReadOnlyViewModel>(this, MessagesTypes
                .TimeRecordingTimeFromCleared, this);
        }

        private void OnClearTimeTo( object obj )
        {
            TimeTo = null;
            _messagingHelper.SendMessage<WorkerReadOnlyViewModel, WorkerReadOnlyViewModel>(this, MessagesTypes
                .TimeRecordingTimeToCleared, this);
        }

        private void OnClearDoubleTime( object obj )
        {
            DoubleTime = 0;
            _messagingHelper.SendMessage<WorkerReadOnlyViewModel, WorkerReadOnlyViewModel>(this, MessagesTypes
                .TimeRecordingDoubleTimeCleared, this);
        }

        private void OnClearOvertime( object obj )
        {
            OverTime = 0;
            _messagingHelper.SendMessage<WorkerReadOnlyViewModel, WorkerReadOnlyViewModel>(this, MessagesTypes
                .TimeRecordingOverTimeCleared, this);
        }

        private void OnClearStandardTime( object obj )
        {
            StandardTime = 0;
            _messagingHelper.SendMessage<WorkerReadOnlyViewModel, WorkerReadOnlyViewModel>(this, MessagesTypes
                .TimeRecordingStandardTimeCleared, this);
        }
    }
}
