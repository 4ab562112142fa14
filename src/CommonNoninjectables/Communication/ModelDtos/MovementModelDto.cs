/*
 * Carries a dated material movement with a type id, comment, delivery and PO numbers, and nullable
 * source and destination ids.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class MovementModelDto : BaseModelDto
    {
        public DateTime Date { get; set; }
        public long MovementTypeId { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// Yard, scaffold, requisition and supplier each have their own nullable from and to ids,
        /// so any combination may be set or left null.
        /// </summary>
        public long? YardFromId { get; set; }
        public long? ScaffoldFromId { get; set; }
        public long? YardToId { get; set; }
        public long? ScaffoldToId { get; set; }
        public long? RequisitionFromId { get; set; }
        public long? RequisitionToId { get; set; }
        public long? SupplierFromId { get; set; }
        public long? SupplierToId { get; set; }
        public long? WorkPackageId { get; set; }
        public long? MobileId { get; set; }
        public string DeliveryNumber { get; set; }
        public string PONumber { get; set; }
    }
}
