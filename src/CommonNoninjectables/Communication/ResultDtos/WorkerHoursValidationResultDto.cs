/*
 * Holds validation messages for one worker's hours, split into worker, classification, and
 * regular, overtime and double-time fields.
 */
namespace ZalreTia.CommonNoninjectables.Communication.ResultDtos;

public class WorkerHoursValidationResultDto
{
    public long WorkerId { get; set; }
    public string WorkerMessage { get; set; }
    public string WorkerClassificationMessage { get; set; }
    public string RegularHoursMessage { get; set; }
    public string OvertimeHoursMessage { get; set; }
    public string DoubleHoursMessage { get; set; }
}
