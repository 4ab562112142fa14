/*
 * Holds everything a delivery or return movement page shows and edits: the dropdown lists and
 * selections for yard, scaffold and requisition, the movement date and comment, per-control
 * visibility, enabled and mandatory flags, and the ready-to-sync flag. Persistence logic builds it
 * with the constructor, and the control view logics read it to decide each control's value and
 * state. Most members are get-only and fixed at construction. PageMode, ChangeSource and the three
 * date bounds have setters, so the page and SetDateRange can update a state in place.
 */
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;
using System;
using System.Collections.Generic;

namespace ZalreTia.ViewModel.Movement.DeliveryAndReturnMovementCommon
{
    public class DeliveryAndReturnMovementPageState
    {
        /// <summary>
        /// Every argument after movementType has a default, so callers pass long positional lists.
        /// The nine booleans after comment run from yardIsVisible through commentIsEnabled,
        /// followed by the four mandatory flags and then isReadyToSync. The date default is new
        /// DateTime(), which equals DateTime.MinValue.
        /// </summary>
        public DeliveryAndReturnMovementPageState(
            DateTime minRetentionDate,
            string movementType,
            List<DropDownViewModel> yardList = null,
            List<DropDownViewModel> scaffoldList = null,
            List<RequisitionViewModel> requisitionList = null,
            DropDownViewModel selectedYard = null,
            DropDownViewModel selectedScaffold = null,
            RequisitionViewModel selectedRequisition = null,
            DateTime date = new DateTime() ,
            string comment = null,
            bool yardIsVisible = true,
            bool scaffoldIsVisible = true,
            bool requisitionIsVisible = true,
            bool scaffoldListIsVisible = true,
            bool yardIsEnabled = true,
            bool scaffoldIsEnabled = true,
            bool requisitionIsEnabled = true,
            bool dateIsEnabled = true,
            bool commentIsEnabled = true,
            bool yardIsMandatory = false,
            bool scaffoldIsMandatory = false,
            bool requisitionIsMandatory = false,
            bool dateIsMandatory = false,
            bool isReadyToSync = false,
            PageMode pageMode = PageMode.None,
            MovementChangeSource changeSource = MovementChangeSource.NotSet,
            MovementInvokeSource invokeSource = MovementInvokeSource.NotSet
        )
        {
            MinRetentionDate = minRetentionDate;

            YardList = yardList;
            ScaffoldList = scaffoldList;
            RequisitionList = requisitionList;
            SelectedYard = selectedYard;
            SelectedScaffold = selectedScaffold;
            SelectedRequisition = selectedRequisition;
            Date = date;
            Comment = comment;

            MovementType = movementType;

            YardIsVisible = yardIsVisible;
            ScaffoldIsVisible = scaffoldIsVisible;
            RequisitionIsVisible = requisitionIsVisible;
            ScaffoldListIsVisible = scaffoldListIsVisible;

            YardIsEnabled = yardIsEnabled;
            ScaffoldIsEnabled = scaffoldIsEnabled;
            RequisitionIsEnabled = requisitionIsEnabled;

            DateIsEnabled = dateIsEnabled;
            CommentIsEnabled = commentIsEnabled;

            YardIsMandatory = yardIsMandatory;
            ScaffoldIsMandatory = scaffoldIsMandatory;
            RequisitionIsMandatory = requisitionIsMandatory;
            DateIsMandatory = dateIsMandatory;

            IsReadyToSync = isReadyToSync;
            PageMode = pageMode;
            ChangeSource = changeSource;
            InvokeSource = invokeSource;
        }

        /// <summary>
        /// A public field evaluated once per instance at creation. The upper retention bound is
        /// therefore one day after the moment of construction, not after the time it is read.
        /// SetDateRange uses it as the ceiling for MaximumDate.
        /// </summary>
        public DateTime MaxRetentionDate = DateTime.Now.AddDays(1);

        public List<DropDownViewModel> YardList { get; }
        public List<DropDownViewModel> ScaffoldList { get; }
        public List<RequisitionViewModel> RequisitionList { get; }
        public DropDownViewModel SelectedYard { get; }
        public DropDownViewModel SelectedScaffold { get; }
        public RequisitionViewModel SelectedRequisition { get; }
        public DateTime Date { get; }
        public string Comment { get; }
        public bool IsReadyToSync { get; }

        public string MovementType { get; }

        public bool YardIsVisible { get; }
        public bool ScaffoldIsVisible { get; }
        public bool RequisitionIsVisible { get; }
        public bool ScaffoldListIsVisible { get; }

        public bool YardIsEnabled { get; }
        public bool ScaffoldIsEnabled { get; }
        public bool RequisitionIsEnabled { get; }
        public bool DateIsEnabled { get; }
        public bool CommentIsEnabled { get; }

        public bool YardIsMandatory { get; }
        public bool ScaffoldIsMandatory { get; }
        public bool RequisitionIsMandatory { get; }
        public bool DateIsMandatory { get; }

        /// <summary>
        /// MinRetentionDate is set by the constructor. MinimumDate and MaximumDate are not set
        /// there and stay DateTime.MinValue until SetDateRange fills them.
        /// </summary>
        public DateTime MinRetentionDate { get; set; }
        public DateTime MinimumDate { get; set; }
        public DateTime MaximumDate { get; set; }

        public PageMode PageMode { get; set; }
        public MovementChangeSource ChangeSource { get; set; }
        public MovementInvokeSource InvokeSource { get; }
    }
}
