/*
 * Holds the state of the work package page: the option lists for the dropdowns, the current
 * selection for each of them, and the date limits and modes that govern editing. Every member is a
 * settable property except MaxRetentionDate, which is a public field.
 */
using System;
using System.Collections.Generic;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;

namespace ZalreTia.ViewModel.LEM.WorkPackagePage
{
    public class WorkPackagePageState
    {
        public List<DropDownViewModel>? Scaffolds { get; set; }
        
        public List<RequisitionViewModel>? Requisitions { get; set; }

        public List<PairViewModel>? WorkTypes { get; set; }

        public List<AreaViewModel>? Areas { get; set; }
        
        public DropDownViewModel? SelectedScaffold { get; set; }
        
        public ScaffoldStatusViewModel? ScaffoldStatus { get; set; }
        
        public RequisitionViewModel? Requisition { get; set; }
        
        public PairViewModel? WorkType { get; set; }

        public PairViewModel? Project { get; set; }

        public AreaViewModel? Area { get; set; }

        public CostCodeViewModel? CostCode1 { get; set; }
        
        public CostCodeViewModel? CostCode2 { get; set; }
        
        public CostCodeViewModel? CostCode3 { get; set; }
        
        public int? Completion { get; set; }

        public string? WorkDescription { get; set; }

        public string? LemDate { get; set; }
        
        /// <summary>
        /// With no assignment this stays DateTime.MinValue, so it imposes no lower limit.
        /// </summary>
        public DateTime MinRetentionDate { get; set; }
        
        /// <summary>
        /// Being a field initializer, it is evaluated once when the instance is created, so it does
        /// not move forward on later reads.
        /// </summary>
        public DateTime MaxRetentionDate = DateTime.Now.AddDays(1);
        
        public PageMode PageMode { get; set; }

        public WorkPackageChangeSource WorkPackageChangeSource { get; set; }
    }
}
