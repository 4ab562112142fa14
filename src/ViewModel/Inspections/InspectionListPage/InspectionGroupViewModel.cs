/*
 * Groups inspection view models into one observable collection tagged with a planned date, built
 * empty or from an existing list, for grouped display in the inspection list page.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.ViewModel.Common;

namespace ZalreTia.ViewModel.Inspections.InspectionListPage
{
	public class InspectionGroupViewModel : ObservableCollectionRange<InspectionViewModel>
	{
		public DateTime PlannedDate { get; set; }

		public InspectionGroupViewModel() : base()
		{
		}

		public InspectionGroupViewModel(List<InspectionViewModel> list) : base(list)
		{

		}
	}
}
