/*
 * Holds one snapshot of the inflow movement page: the supplier and yard drop-down lists and their
 * selections, the date, comment, delivery and PO numbers, and per-field visible, enabled and
 * mandatory flags. Everything is passed through the constructor. Most properties are get-only, so
 * changing them means building a new instance. The delivery and PO numbers, the date bounds,
 * PageMode and ChangeSource have setters and can be changed in place.
 */
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;

namespace ZalreTia.ViewModel.Movement.InflowMovementPage
{
    public class InflowMovementPageState
    {
        /// <summary>
        /// Public field, not a property, computed when the instance is created as local time plus
        /// one day, keeping the time of day. For example, creating the state at 14:00 gives 14:00
        /// the next day. No constructor argument sets it.
        /// </summary>
        public DateTime MaxRetentionDate = DateTime.Now.AddDays(1);


        /// <summary>
        /// Only minRetentionDate and movementType are required. If omitted, lists and selections
        /// are null, visible and enabled flags are true, mandatory flags and IsReadyToSync are
        /// false, PageMode is None, and both sources are NotSet.
        /// </summary>
        public InflowMovementPageState(DateTime minRetentionDate, string movementType,
            List<DropDownViewModel>? supplierFromList = null,
            List<DropDownViewModel>? yardToList = null,
            DropDownViewModel? selectedSupplierFrom = null,
            DropDownViewModel? selectedYardTo = null,
            DateTime date = new DateTime(),
            string? comment = null,
            bool deliveryNumberIsEnabled = true,
            bool pONumberIsEnabled = true,
            string? deliveryNumber = null,
            string?  pONumber = null,
            bool supplierFromIsVisible = true,
            bool yardToIsVisible = true,
            bool supplierFromIsEnabled = true,
            bool yardToIsEnabled = true,
            bool dateIsEnabled = true,
            bool commentIsEnabled = true,
            bool supplierFromIsMandatory = false,
            bool yardToIsMandatory = false,
            bool dateIsMandatory = false,
            bool isReadyToSync = false,
            PageMode pageMode = PageMode.None,
            MovementChangeSource changeSource = MovementChangeSource.NotSet,
            MovementInvokeSource invokeSource = MovementInvokeSource.NotSet)
        {
            MinRetentionDate = minRetentionDate;
            SupplierFromList = supplierFromList;
            YardToList = yardToList;
            SelectedSupplierFrom = selectedSupplierFrom;
            SelectedYardTo = selectedYardTo;
            // When no date is passed, the default new DateTime() stores DateTime.MinValue, which
            // is 1 January 0001 at midnight.
            Date = date;
            Comment = comment;
            DeliveryNumber = deliveryNumber;
            PONumber = pONumber;
            MovementType = movementType;
            SupplierFromIsVisible = supplierFromIsVisible;
            YardToIsVisible = yardToIsVisible;
            SupplierFromIsEnabled = supplierFromIsEnabled;
            YardToIsEnabled = yardToIsEnabled;
            DateIsEnabled = dateIsEnabled;
            CommentIsEnabled = commentIsEnabled;
            DeliveryNumberIsEnabled = deliveryNumberIsEnabled;
            PONumberIsEnabled = pONumberIsEnabled;
            SupplierFromIsMandatory = supplierFromIsMandatory;
            YardToIsMandatory = yardToIsMandatory;
            DateIsMandatory = dateIsMandatory;
            IsReadyToSync = isReadyToSync;
            PageMode = pageMode;
            ChangeSource = changeSource;
            InvokeSource = invokeSource;
        }

        public List<DropDownViewModel>? SupplierFromList { get; }

        public List<DropDownViewModel>? YardToList { get; }

        public DropDownViewModel? SelectedSupplierFrom { get; }

        public DropDownViewModel? SelectedYardTo { get; }

        public DateTime Date { get; }

        public string? Comment { get; }

        public string? DeliveryNumber { get; set; }

        public string? PONumber { get; set; }

        public bool IsReadyToSync { get; }

        public string? MovementType { get; }

        public bool SupplierFromIsVisible { get; }

        public bool YardToIsVisible { get; }

        public bool SupplierFromIsEnabled { get; }

        public bool YardToIsEnabled { get; }

        public bool DateIsEnabled { get; }

        public bool CommentIsEnabled { get; }

        public bool DeliveryNumberIsEnabled { get; }

        public bool PONumberIsEnabled { get; }

        public bool SupplierFromIsMandatory { get; }

        public bool YardToIsMandatory { get; }

        public bool DateIsMandatory { get; }

        public DateTime MinRetentionDate { get; set; }
        /// <summary>
        /// MinimumDate and MaximumDate are not assigned by the constructor, so they stay
        /// default(DateTime) until set through their setters.
        /// </summary>
        public DateTime MinimumDate { get; set; }

        public DateTime MaximumDate { get; set; }

        public PageMode PageMode { get; set; }

        public MovementChangeSource ChangeSource { get; set; }

        /// <summary>
        /// Unlike ChangeSource and PageMode, InvokeSource has no setter, so it stays fixed at its
        /// constructor value.
        /// </summary>
        public MovementInvokeSource InvokeSource { get; }
    }
}
