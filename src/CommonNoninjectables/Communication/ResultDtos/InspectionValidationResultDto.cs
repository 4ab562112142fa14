/*
 * Reports whether one inspection task passed validation, along with its label.
 */
namespace ZalreTia.CommonNoninjectables.Communication.ResultDtos;

public class InspectionValidationResultDto
{
    public long InspectionTaskId { get; set; }
    public string Label { get; set; }
    public bool IsValid { get; set; }
}
