/*
 * Buffers edited worker hour values per worker-hours id and later writes them through the person
 * manager, with one dictionary per kind: standard, over and double time as hours, and start and
 * end times as seconds. Track calls overwrite any pending value for the same id, so only the
 * latest edit is saved. Each Save call first awaits a shared completion gate that
 * CanBeSaved(false) closes and CanBeSaved(true) opens. It then sends every pending entry and
 * removes each one once its update finishes.
 */
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;

namespace ZalreTia.Services.Helpers
{
    public class WorkPackageSavingHoursHelper : IWorkPackageSavingHoursHelper
    {
        private readonly ILoggerManager _loggerManager;
        private readonly IPersonManager _personManager;
        private readonly Dictionary<string, TimeSpan> _workersStandardTimeToUpdate;
        private readonly Dictionary<string, TimeSpan> _workersOverTimeToUpdate;
        private readonly Dictionary<string, TimeSpan> _workersDoubleTimeToUpdate;
        private readonly Dictionary<string, TimeSpan?> _workersTimeFromToUpdate;
        private readonly Dictionary<string, TimeSpan?> _workersTimeToToUpdate;
        /// <summary>
        /// Gate awaited by every Save method; it is replaced rather than reset because a completed
        /// TaskCompletionSource cannot be reverted.
        /// </summary>
        private TaskCompletionSource<bool> _canBeSaved;

        public WorkPackageSavingHoursHelper(
            ILoggerManager loggerManager,
            IPersonManager personManager)
        {
            _loggerManager = loggerManager;
            _personManager = personManager;
            _workersStandardTimeToUpdate = new Dictionary<string, TimeSpan>();
            _workersOverTimeToUpdate = new Dictionary<string, TimeSpan>();
            _workersDoubleTimeToUpdate = new Dictionary<string, TimeSpan>();
            _workersTimeFromToUpdate = new Dictionary<string, TimeSpan?>();
            _workersTimeToToUpdate = new Dictionary<string, TimeSpan?>();
            _canBeSaved = new TaskCompletionSource<bool>();
            // Open until an edit closes it: a time confirmed unchanged saves at once.
            _canBeSaved.TrySetResult(true);
        }

        public void CanBeSaved(bool value)
        {
            if (!value)
            {
                // A Save that has already passed its await keeps running; only Save calls made
                // after this wait until CanBeSaved(true).
                _canBeSaved = new TaskCompletionSource<bool>();
            }
            else
            {
                // TrySetResult rather than SetResult, so repeated true calls on an already open
                // gate do not throw.
                _canBeSaved.TrySetResult(true);
            }
        }

        public void TrackStItem(string workerHoursId, TimeSpan standardTime)
        {
            _loggerManager.Start(nameof(TrackStItem));
            // Add-or-replace: tracking 2 h and then 3 h for the same id leaves one pending entry
            // of 3 h.
            if (_workersStandardTimeToUpdate.ContainsKey(workerHoursId))
            {
                _workersStandardTimeToUpdate[workerHoursId] = standardTime;
            }
            else
            {
                _workersStandardTimeToUpdate.Add(workerHoursId, standardTime);
            }
            _loggerManager.End("6900390");
        }

        public void TrackOtItem(string workerHoursId, TimeSpan overTime)
        {
            _loggerManager.Start(nameof(TrackOtItem));
            if (_workersOverTimeToUpdate.ContainsKey(workerHoursId))
            {
                _workersOverTimeToUpdate[workerHoursId] = overTime;
            }
            else
            {
                _workersOverTimeToUpdate.Add(workerHoursId, overTime);
            }
            _loggerManager.End("6900392");
        }

        public void TrackDtItem(string workerHoursId, TimeSpan doubleTime)
        {
            _loggerManager.Start(nameof(TrackDtItem));
            if (_workersDoubleTimeToUpdate.ContainsKey(workerHoursId))
            {
                _workersDoubleTimeToUpdate[workerHoursId] = doubleTime;
            }
            else
            {
                _workersDoubleTimeToUpdate.Add(workerHoursId, doubleTime);
            }
            _loggerManager.End("6900391");
        }

        /// <summary>
        /// A null time is stored as a pending value too, and is later saved as null rather than
        /// skipped.
        /// </summary>
        public void TrackTimeFromItem(string workerHoursId, TimeSpan? time)
        {
            _loggerManager.Start(nameof(TrackTimeFromItem));
            if (_workersTimeFromToUpdate.ContainsKey(workerHoursId))
            {
                _workersTimeFromToUpdate[workerHoursId] = time;
            }
            else
            {
                _workersTimeFromToUpdate.Add(workerHoursId, time);
            }
            _loggerManager.End("6900390");
        }

        public void TrackTimeToItem(string workerHoursId, TimeSpan? time)
        {
            _loggerManager.Start(nameof(TrackTimeToItem));
            if (_workersTimeToToUpdate.ContainsKey(workerHoursId))
            {
                _workersTimeToToUpdate[workerHoursId] = time;
            }
            else
            {
                _workersTimeToToUpdate.Add(workerHoursId, time);
            }
            _loggerManager.End("6900390");
        }

        public async Task SaveStandardTime()
        {
            _loggerManager.Start(nameof(SaveStandardTime));
            // Awaiting the gate suspends the save while an edit has it closed; since only true is
            // ever set, the branch runs once the gate opens.
            if (await _canBeSaved.Task)
            {
                // Iterates a snapshot so entries can be removed from the live dictionary, and new
                // ones tracked, while the awaits are in flight.
                var copy = new Dictionary<string, TimeSpan>(_workersStandardTimeToUpdate);
                foreach (var elem in copy)
                {
                    // TotalHours is converted to decimal, so 1 h 30 min is sent as 1.5. The
                    // collection Remove that follows drops the entry only if key and value both
                    // still match, so a value re-tracked during this await stays pending for the
                    // next save. If the update throws, this entry and all later ones stay pending.
                    await _personManager.UpdateStandardTime(elem.Key, (decimal)elem.Value.TotalHours);
                    ((ICollection<KeyValuePair<string, TimeSpan>>)_workersStandardTimeToUpdate).Remove(elem);
                }
            }
            _loggerManager.End("6834088");
        }

        public async Task SaveOverTime()
        {
            _loggerManager.Start(nameof(SaveOverTime));
            if (await _canBeSaved.Task)
            {
                var copy = new Dictionary<string, TimeSpan>(_workersOverTimeToUpdate);
                foreach (var elem in copy)
                {
                    await _personManager.UpdateOverTime(elem.Key, (decimal)elem.Value.TotalHours);
                    ((ICollection<KeyValuePair<string, TimeSpan>>)_workersOverTimeToUpdate).Remove(elem);
                }
            }
            _loggerManager.End("6834080");
        }

        public async Task SaveDoubleTime()
        {
            _loggerManager.Start(nameof(SaveDoubleTime));
            if (await _canBeSaved.Task)
            {
                var copy = new Dictionary<string, TimeSpan>(_workersDoubleTimeToUpdate);
                foreach (var elem in copy)
                {
                    // Double time goes through the same snapshot, convert and conditional-remove
                    // steps, and is sent as decimal hours.
                    await _personManager.UpdateDoubleTime(elem.Key, (decimal)elem.Value.TotalHours);
                    ((ICollection<KeyValuePair<string, TimeSpan>>)_workersDoubleTimeToUpdate).Remove(elem);
                }
            }
            _loggerManager.End("6834081");
        }

        public async Task SaveTimeFrom()
        {
            _loggerManager.Start(nameof(SaveTimeFrom));
            if (await _canBeSaved.Task)
            {
                var copy = new Dictionary<string, TimeSpan?>(_workersTimeFromToUpdate);
                foreach (var elem in copy)
                {
                    // The cast truncates fractional seconds, so 08:15:30.9 gives 29730; a null
                    // time stays null and is passed on as such.
                    int? seconds = elem.Value.HasValue ? (int?)elem.Value.Value.TotalSeconds : null;
                    await _personManager.UpdateTimeFrom(elem.Key, seconds);
                    ((ICollection<KeyValuePair<string, TimeSpan?>>)_workersTimeFromToUpdate).Remove(elem);
                }
            }
            _loggerManager.End("6834081");
        }

        public async Task SaveTimeTo()
        {
            _loggerManager.Start(nameof(SaveTimeTo));
            if (await _canBeSaved.Task)
            {
                var copy = new Dictionary<string, TimeSpan?>(_workersTimeToToUpdate);
                foreach (var elem in copy)
                {
                    int? seconds = elem.Value.HasValue ? (int?)elem.Value.Value.TotalSeconds : null;
                    // Same conversion as SaveTimeFrom: an end time is sent in seconds, so 17:00
                    // becomes 61200.
                    await _personManager.UpdateTimeTo(elem.Key, seconds);
                    ((ICollection<KeyValuePair<string, TimeSpan?>>)_workersTimeToToUpdate).Remove(elem);
                }
            }
            _loggerManager.End("6834081");
        }
    }
}
