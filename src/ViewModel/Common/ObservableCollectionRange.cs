/*
 * ObservableCollection that adds or replaces many items while raising one set of notifications.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace ZalreTia.ViewModel.Common
{
    public class ObservableCollectionRange<T> : ObservableCollection<T>
    {
        public ObservableCollectionRange() : base() { }
        public ObservableCollectionRange(IEnumerable<T> collection) : base(collection) { }
        public ObservableCollectionRange(List<T> list) : base(list) { }



        /// <summary>
        /// Items are added to the inner Items list, which raises no per-item events. Count, Item[]
        /// and a single Reset change are then raised once, even when the range is empty.
        /// </summary>
        public void AddRange(IEnumerable<T> range)
        {
            foreach (var item in range)
            {
                Items.Add(item);
            }

            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Clears the list and then reuses AddRange, so listeners get one Reset and rebuild from
        /// the new contents.
        /// </summary>
        public void Reset(IEnumerable<T> range)
        {
            Items.Clear();
            AddRange(range);
        }
    }
}
