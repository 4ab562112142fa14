/*
 * Snapshot of the transfer movement form: yard lists and selections, date, comment, per-field
 * visibility, enabled and mandatory flags, and the ready-to-sync indicator. All of these come in
 * through the constructor. Only the minimum retention date and movement type are required; the
 * other parameters default to an open form in which every field is visible and enabled, none is
 * mandatory and nothing is selected. Most properties are get-only. The date bounds, page mode and
 * change source have setters so they can be adjusted after construction.
 */
using System;
using System.Collections.Generic;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;

namespace ZalreTia.ViewModel.Movement.TransferMovementPage
{
    public class TransferMovementPageState
    {
        #region Fields
        /// <summary>
        /// Computed once per instance from the local clock as one day after creation; a state
        /// created at 10:00 gets 10:00 on the following day.
        /// </summary>
        public DateTime MaxRetentionDate = DateTime.Now.AddDays(1);
        #endregion Fields

        #region Constructor
        /// <summary>
        /// When date is not passed it stays at default(DateTime), which is DateTime.MinValue, so
        /// callers must supply a real date if one is needed.
        /// </summary>
        public TransferMovementPageState(
            DateTime minRetentionDate,
            string movementType,

            List<DropDownViewModel> yardFromList = null,
            List<DropDownViewModel> yardToList = null,
            DropDownViewModel selectedYardFrom = null,
            DropDownViewModel selectedYardTo = null,
            DateTime date = default,
            string comment = null,

            bool yardFromIsVisible = true,
            bool yardToIsVisible = true,
            bool yardFromIsEnabled = true,
            bool yardToIsEnabled = true,
            bool dateIsEnabled = true,
            bool commentIsEnabled = true,

            bool yardFromIsMandatory = false,
            bool yardToIsMandatory = false,
            bool dateIsMandatory = false,

            bool isReadyToSync = false,

            PageMode pageMode = PageMode.None,
            MovementChangeSource changeSource = MovementChangeSource.NotSet,
            MovementInvokeSource invokeSource = MovementInvokeSource.NotSet
        )
        {
            MinRetentionDate = minRetentionDate;
            YardFromList = yardFromList;
            YardToList = yardToList;
            SelectedYardFrom = selectedYardFrom;
            SelectedYardTo = selectedYardTo;
            Date = date;
            Comment = comment;

            MovementType = movementType;

            YardFromIsVisible = yardFromIsVisible;
            YardToIsVisible = yardToIsVisible;
            YardFromIsEnabled = yardFromIsEnabled;
            YardToIsEnabled = yardToIsEnabled;
            DateIsEnabled = dateIsEnabled;
            CommentIsEnabled = commentIsEnabled;

            YardFromIsMandatory = yardFromIsMandatory;
            YardToIsMandatory = yardToIsMandatory;
            DateIsMandatory = dateIsMandatory;

            IsReadyToSync = isReadyToSync;

            PageMode = pageMode;
            ChangeSource = changeSource;
            InvokeSource = invokeSource;
        }
        #endregion Constructor

        #region Common Getters

        public List<DropDownViewModel> YardFromList { get; }
        public List<DropDownViewModel> YardToList { get; }
        public DropDownViewModel SelectedYardFrom { get; }
        public DropDownViewModel SelectedYardTo { get; }
        public DateTime Date { get; }
        public string Comment { get; }

        public bool YardFromIsVisible { get; }
        public bool YardToIsVisible { get; }
        public bool YardFromIsEnabled { get; }
        public bool YardToIsEnabled { get; }
        public bool DateIsEnabled { get; }
        public bool CommentIsEnabled { get; }

        public bool YardFromIsMandatory { get; }
        public bool YardToIsMandatory { get; }
        public bool DateIsMandatory { get; }

        // finish indicators
        public bool IsReadyToSync { get; }

        // type:
        public string MovementType { get; }
        #endregion Common Getters

        #region Common -> Special Setters

        public DateTime MinRetentionDate { get; set; }
        /// <summary>
        /// MinimumDate and MaximumDate are not set by the constructor, so they stay at
        /// DateTime.MinValue until assigned.
        /// </summary>
        public DateTime MinimumDate { get; set; }
        public DateTime MaximumDate { get; set; }
        public PageMode PageMode { get; set; }
        public MovementChangeSource ChangeSource { get; set; }
        /// <summary>
        /// Unlike its neighbours in this region, InvokeSource has no setter, so it is fixed at
        /// construction.
        /// </summary>
        public MovementInvokeSource InvokeSource { get; }
        #endregion Common -> Special Setters
    }
}
