/*
 * Collects validation messages for one work package: the scaffold label and its current status,
 * separate messages for status, percent, work type, requisition and each of the three cost codes,
 * plus a result for each worker's hours.
 */
namespace ZalreTia.CommonNoninjectables.Communication.ResultDtos;

public class WorkPackageValidationResultDto
{
    public long WorkPackageId { get; set; }

    public string ScaffoldLabel { get; set; }
    public string ScaffoldCurrentStatus { get; set; }
    public string StatusErrorMessage { get; set; }
    public string PercentErrorMessage { get; set; }
    public string WorkTypeErrorMessage { get; set; }
    public string RequisitionErrorMessage { get; set; }

    public List<WorkerHoursValidationResultDto> WorkerHoursValidationResultList { get; set; }


    public string CostCode1ErrorMessage { get; set; }
    public string CostCode2ErrorMessage { get; set; }
    public string CostCode3ErrorMessage { get; set; }
}
