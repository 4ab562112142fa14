/*
 * Reports whether one request passed validation, along with its label.
 */
namespace ZalreTia.CommonNoninjectables.Communication.ResultDtos;

public class RequestValidationResultDto
{
    public long RequestId { get; set; }
    public string Label { get; set; }
    public bool IsValid { get; set; }
}
