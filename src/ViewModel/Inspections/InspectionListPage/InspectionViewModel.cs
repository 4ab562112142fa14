/*
 * Carries one inspection's display data for the inspection list, plus a few computed properties
 * for binding.
 */
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.ViewModel.Common;

namespace ZalreTia.ViewModel.Inspections.InspectionListPage
{
    public class InspectionViewModel : PairViewModel
    {
        public string PlannedDate { get; set; }
        public bool IsReadOnly { get; set; }
        public bool IsHarmed { get; set; }
        public List<HarmedCode> HarmedCodes { get; set; }
        /// <summary>
        /// Negation of IsHarmed, for bindings that need the opposite value.
        /// </summary>
        public bool IsNotHarmed => !IsHarmed;
        public bool HasChecklistData { get; set; }
        public bool IsAssignedToMe { get; set; }
        public string AreaName { get; set; }
        public string ProjectName { get; set; }
        /// <summary>
        /// Joins project and area with a space; null parts become empty, so two nulls give a single
        /// space.
        /// </summary>
        public string ProjectAreaName => ProjectName + ' ' + AreaName;
        public string ScaffoldLabel { get; set; }
        public int? ScaffoldTag { get; set; }
        public bool IsReadyToSync { get; set; }
        public bool IsPossibleToRemove { get; set; }
    }
}
