using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.SyncResult;

namespace ZalreTia.Interfaces.Services.Request;

/// <summary>
/// Keeps signature images for a request locally until they are uploaded.
/// </summary>
public interface IRequestSignatureStorageService
{
    List<UploadRequestSignatureFileDto> GetSignatureList(string requestId);
    void RemoveAllSignatures(string requestId);
    /// <summary>
    /// Stores the bitmap bytes for one workflow step of the request.
    /// </summary>
    void SaveSignature(string requestId, int workflowOperation, byte[] signatureBitmapData);
    /// <summary>
    /// Call this after MarkSignaturesAsUploaded, so the stored signatures carry the request id
    /// returned by the sync and are already marked by their mobile id.
    /// </summary>
    void UpdateRequestIdInSignatureInfos(RequestSyncValidationResult uploadedRequest);
    void MarkSignaturesAsUploaded(RequestSyncValidationResult uploadedRequest);
    bool RequestorSignatureExists(string requestId);
    bool ApproverSignatureExists(string requestId);
}
