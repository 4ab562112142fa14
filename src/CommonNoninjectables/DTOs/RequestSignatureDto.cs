namespace ZalreTia.CommonNoninjectables.DTOs;

/// <summary>
/// What the request page hands to the signature page: the request and the status change that
/// the signature confirms.
/// </summary>
public class RequestSignatureDto
{
    public RequestSignatureDto(string requestId, int workflowOperation, string status)
    {
        RequestId = requestId;
        WorkflowOperation = workflowOperation;
        Status = status;
    }

    public string RequestId { get; }

    public int WorkflowOperation { get; }

    public string Status { get; }
}
