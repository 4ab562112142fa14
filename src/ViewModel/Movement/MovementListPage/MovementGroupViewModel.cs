/*
 * A collection of movement view models, built empty or from a list, carrying the Date the group is
 * shown under.
 */
using ZalreTia.ViewModel.Common;

namespace ZalreTia.ViewModel.Movement.MovementListPage
{
    public class MovementGroupViewModel : ObservableCollectionRange<MovementViewModel>
    {
        public MovementGroupViewModel()
        {
        }

        public MovementGroupViewModel(List<MovementViewModel> list)
            : base(list)
        {
        }

        public DateTime Date { get; set; }
    }
}
