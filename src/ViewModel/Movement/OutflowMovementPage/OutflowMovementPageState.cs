/*
 * Holds one snapshot of the outflow movement page: the yard-from and supplier-to choice lists and
 * selections, the date, comment, delivery and PO numbers, and per-field visible, enabled and
 * mandatory flags, together with the page mode and the change and invoke sources. Every value set
 * here arrives through the constructor. Most properties are get-only, so changing one of those
 * means building a new instance. Delivery number, PO number, the date bounds, page mode and change
 * source can also be reassigned afterwards.
 */
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;

namespace ZalreTia.ViewModel.Movement.OutflowMovementPage
{
    public class OutflowMovementPageState
    {
        /// <summary>
        /// Only the minimum retention date and the movement type must be given. If the rest are
        /// omitted, every field is visible and enabled, none is mandatory, lists and selections are
        /// null, the state is not ready to sync, and the enums start at None or NotSet.
        /// </summary>
        public OutflowMovementPageState(DateTime minRetentionDate,
                                        string movementType,
                                        List<DropDownViewModel> yardFromList = null,
                                        List<DropDownViewModel> supplierToList = null,
                                        DropDownViewModel selectedYardFrom = null,
                                        DropDownViewModel selectedSupplierTo = null,
                                        DateTime date = default,
                                        string comment = null,
                                        bool deliveryNumberIsEnabled = true,
                                        bool pONumberIsEnabled = true,
                                        string deliveryNumber = null,
                                        string pONumber = null,
                                        bool yardFromIsVisible = true,
                                        bool supplierToIsVisible = true,
                                        bool yardFromIsEnabled = true,
                                        bool supplierToIsEnabled = true,
                                        bool dateIsEnabled = true,
                                        bool commentIsEnabled = true,
                                        bool yardFromIsMandatory = false,
                                        bool supplierToIsMandatory = false,
                                        bool dateIsMandatory = false,
                                        bool isReadyToSync = false,
                                        PageMode pageMode = PageMode.None,
                                        MovementChangeSource changeSource = MovementChangeSource.NotSet,
                                        MovementInvokeSource invokeSource = MovementInvokeSource.NotSet)
        {
            MinRetentionDate = minRetentionDate;
            YardFromList = yardFromList;
            SupplierToList = supplierToList;
            SelectedYardFrom = selectedYardFrom;
            SelectedSupplierTo = selectedSupplierTo;
            // An omitted date arrives as default(DateTime), which is DateTime.MinValue, not the
            // current date.
            Date = date;
            Comment = comment;
            DeliveryNumber = deliveryNumber;
            PONumber = pONumber;
            MovementType = movementType;
            YardFromIsVisible = yardFromIsVisible;
            SupplierToIsVisible = supplierToIsVisible;
            YardFromIsEnabled = yardFromIsEnabled;
            SupplierToIsEnabled = supplierToIsEnabled;
            DateIsEnabled = dateIsEnabled;
            CommentIsEnabled = commentIsEnabled;
            DeliveryNumberIsEnabled = deliveryNumberIsEnabled;
            PONumberIsEnabled = pONumberIsEnabled;
            YardFromIsMandatory = yardFromIsMandatory;
            SupplierToIsMandatory = supplierToIsMandatory;
            DateIsMandatory = dateIsMandatory;
            IsReadyToSync = isReadyToSync;
            PageMode = pageMode;
            ChangeSource = changeSource;
            InvokeSource = invokeSource;
        }

        public List<DropDownViewModel> YardFromList { get; }
        public List<DropDownViewModel> SupplierToList { get; }
        public DropDownViewModel SelectedYardFrom { get; }
        public DropDownViewModel SelectedSupplierTo { get; }
        public DateTime Date { get; }
        public string Comment { get; }
        public string DeliveryNumber { get; set; }
        public string PONumber { get; set; }
        public bool IsReadyToSync { get; }
        public string MovementType { get; }
        public bool YardFromIsVisible { get; }
        public bool SupplierToIsVisible { get; }
        public bool YardFromIsEnabled { get; }
        public bool SupplierToIsEnabled { get; }
        public bool DateIsEnabled { get; }
        public bool CommentIsEnabled { get; }
        public bool DeliveryNumberIsEnabled { get; }
        public bool PONumberIsEnabled { get; }
        public bool YardFromIsMandatory { get; }
        public bool SupplierToIsMandatory { get; }
        public bool DateIsMandatory { get; }
        public DateTime MinRetentionDate { get; set; }
        /// <summary>
        /// MinimumDate and MaximumDate are not set by the constructor, so they stay at
        /// DateTime.MinValue until assigned.
        /// </summary>
        public DateTime MinimumDate { get; set; }
        public DateTime MaximumDate { get; set; }
        public PageMode PageMode { get; set; }
        public MovementChangeSource ChangeSource { get; set; }

        public MovementInvokeSource InvokeSource { get; }
        /// <summary>
        /// This is a public field rather than a property, initialised when the instance is created
        /// to the local time one day later. For example, a state built at 10:00 holds 10:00 of the
        /// next day, and the value does not move as time passes.
        /// </summary>
        public DateTime MaxRetentionDate = DateTime.Now.AddDays(1);
    }
}
