/*
 * Adds a marked flag, which calls OnPropertyChanged on every assignment, and a plain outside-team
 * flag to the id/label pair view model.
 */
using ZalreTia.ViewModel.Common;

namespace ZalreTia.ViewModel.LEM.WorkPackageCrewPage
{
    public class WorkerViewModel: PairViewModel
    {
        private bool _isMarked;
        public bool IsMarked { 
            get => _isMarked;
            set
            {
                _isMarked = value;
                SetProperty(ref _isMarked, value, nameof(IsMarked));
                OnPropertyChanged(nameof(IsMarked));
            }
        }
        public bool IsOutsideTeam { get; set; }
    }
}
