/*
 * A named observable collection of T that also records whether its group is shown expanded; it
 * starts expanded unless told otherwise.
 */
using ZalreTia.ViewModel.Interfaces;

namespace ZalreTia.ViewModel.Common
{
	public class CollapsibleGroupListViewModel<T> : ObservableCollectionRange<T>, ICollapsibleListGroup
	{
		public CollapsibleGroupListViewModel(string name, bool isExpanded = true)
		{
			Name = name;
			IsExpanded = isExpanded;
		}

		public string Name { get; }

		public bool IsExpanded { get; set; }
	}

}
