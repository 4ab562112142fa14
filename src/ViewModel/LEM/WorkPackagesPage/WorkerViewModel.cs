/*
 * Holds one worker's hours on a work package, with the three hour amounts kept as TimeSpan values
 * and no rounding check or visibility flags. The time range is nullable so it can be cleared to
 * empty, while the hour amounts clear to TimeSpan.Zero. Each clear command updates the property
 * first and then sends a message carrying this instance, so listeners see the cleared value.
 */
using System.Windows.Input;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.ViewModel.Common;

namespace ZalreTia.ViewModel.LEM.WorkPackagesPage
{
    public class WorkerViewModel : PairViewModel
    {
        private TimeSpan? _timeFrom;

        private TimeSpan? _timeTo;

        public ICommand? ClearTimeFrom { get; set; }

        public ICommand? ClearTimeTo { get; set; }

        public ICommand? ClearStandardTime { get; set; }

        public ICommand? ClearOvertime { get; set; }

        public ICommand? ClearDoubleTime { get; set; }

        private TimeSpan _standardTime;
        private TimeSpan _overTime;
        private TimeSpan _doubleTime;
        private bool _isValid;
        private readonly IMessagingHelper _messagingHelper;

        public WorkerViewModel( IMessagingHelper messagingHelper )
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
        /// Builds "last first", with "unknown" in place of a blank or whitespace-only first name.
        /// </summary>
        public string FullName => LastName + " " + ( string.IsNullOrWhiteSpace( FirstName ) ? "unknown" : FirstName );

        /// <summary>
        /// Unlike TimeFrom and TimeTo, these amounts are not nullable, so zero is their cleared
        /// state.
        /// </summary>
        public TimeSpan StandardTime
        {
            get => _standardTime;
            set => SetProperty( ref _standardTime, value );
        }

        public TimeSpan OverTime
        {
            get => _overTime;
            set => SetProperty( ref _overTime, value );
        }

        public TimeSpan DoubleTime
        {
            get => _doubleTime;
            set => SetProperty( ref _doubleTime, value );
        }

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


        /// <summary>
        /// Starts true from the constructor; nothing in this type sets it to false.
        /// </summary>
        public bool IsValid
        {
            get => _isValid;
            set => SetProperty(ref _isValid, value);
        }


        /// <summary>
        /// This instance is both sender and payload, so a listener can tell which worker's field
        /// was cleared. The property is already null when the message is sent.
        /// </summary>
        private void OnClearTimeFrom( object obj )
        {
            TimeFrom = null;
            _messagingHelper.SendMessage<WorkerViewModel, WorkerViewModel>(this, MessagesTypes
                .TimeRecordingTimeFromCleared, this);
        }

        private void OnClearTimeTo( object obj )
        {
            TimeTo = null;
            _messagingHelper.SendMessage<WorkerViewModel, WorkerViewModel>(this, MessagesTypes
                .TimeRecordingTimeToCleared, this);
        }

        private void OnClearDoubleTime( object obj )
        {
            DoubleTime = TimeSpan.Zero;
            _messagingHelper.SendMessage<WorkerViewModel, WorkerViewModel>(this, MessagesTypes
                .TimeRecordingDoubleTimeCleared, this);
        }

        private void OnClearOvertime( object obj )
        {
            OverTime = TimeSpan.Zero;
            _messagingHelper.SendMessage<WorkerViewModel, WorkerViewModel>(this, MessagesTypes
                .TimeRecordingOverTimeCleared, this);
        }

        private void OnClearStandardTime( object obj )
        {
            StandardTime = TimeSpan.Zero;
            _messagingHelper.SendMessage<WorkerViewModel, WorkerViewModel>(this, MessagesTypes
                .TimeRecordingStandardTimeCleared, this);
        }
    }
}
