/*
 * Carries a jobsite's settings: unit choices, a time step, three cost-code labels with their
 * mandatory flags, and switches that turn individual features on.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class JobsiteModelDto : BaseModelDto
    {
        /// <summary>
        /// The unit types are nullable int codes, so a jobsite may leave any unit unset.
        /// </summary>
        public int? TemperatureUnitType { get; set; }
        public int? LengthUnitType { get; set; }
        public int? AreaUnitType { get; set; }
        public int? VolumeUnitType { get; set; }
        public int? WeightUnitType { get; set; }
        public int? TimeStepInterval { get; set; }
        public bool IsMobilePictureManagementOn { get; set; }
        public string Label { get; set; }
        public string CostCode1Label { get; set; }
        public string CostCode2Label { get; set; }
        public string CostCode3Label { get; set; }
        public bool IsCostCode1Mandatory { get; set; }
        public bool IsCostCode2Mandatory { get; set; }
        public bool IsCostCode3Mandatory { get; set; }
        public bool IsRequisitionEnabled { get; set; }
        public bool IsLemEnabled { get; set; }
        public bool IsInspectionEnabled { get; set; }
        public bool IsPieceworkEnabled { get; set; }
        public bool IsRequestFormEnabled { get; set; }
        /// <summary>
        /// Non-nullable, unlike TimeStepInterval, so an unset value is 0.
        /// </summary>
        public int StatusProgressInterval { get; set; }
    }
}
