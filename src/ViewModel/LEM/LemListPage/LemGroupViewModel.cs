/*
 * An observable collection of LemViewModel items that also carries one shared Date.
 */
using System;
using System.Collections.ObjectModel;

namespace ZalreTia.ViewModel.LEM.LemListPage
{
	public class LemGroupViewModel : ObservableCollection<LemViewModel>
	{
		public DateTime Date { get; set; }

		public LemGroupViewModel()
		{
		}
	}
}
