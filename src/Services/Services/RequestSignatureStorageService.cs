/*
 * Stores request signature images as jpg files, together with a JSON index of RequestSignatureInfo
 * entries. A request can collect several entries, one per send or approve action. Each file name
 * carries the request id, the operation label and a UTC timestamp. Every method loads the full
 * index, changes it in memory and writes it back. After upload, MarkSignaturesAsUploaded flags the
 * entries and UpdateRequestIdInSignatureInfos re-keys them to the server id, in that order.
 */
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.SyncResult;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services.Request;
using Newtonsoft.Json;

namespace ZalreTia.Services.Services;

public class RequestSignatureStorageService : IRequestSignatureStorageService
{
    #region Constants
    /// <summary>
    /// These labels are placed in file names. The existence checks later find signatures by
    /// searching the path for them.
    /// </summary>
    private const string SendOperation = "Send";
    private const string ApproveOperation = "Approve";

    private const string SignatureInfoFileName = "SignatureInfo.json";
    private const string FileExtention = "jpg";
    #endregion

    #region Private properties
    private string InfoFilePath =>
        _fileHelper.PathCombine(_fileHelper.LocalRequestSignaturesFolder, SignatureInfoFileName);

    private readonly IFileHelper _fileHelper;
    private readonly ILoggerManager _loggerManager;
    private readonly IConstService _consts;
    #endregion

    public RequestSignatureStorageService(
        IFileHelper fileHelper,
        ILoggerManager loggerManager,
        IConstService consts)
    {
        _fileHelper = fileHelper;
        _loggerManager = loggerManager;
        _consts = consts;
    }

    /// <summary>
    /// Only entries not yet uploaded are returned, each with its image bytes read from the stored
    /// path. The result is empty when none match.
    /// </summary>
    public List<UploadRequestSignatureFileDto> GetSignatureList(string requestId)
    {
        _loggerManager.Start();

        var currentSignatureInfoList = GetAllSignatureInfoList()
            .Where(x => x.Id == requestId && !x.IsUploaded).ToList();

        var result = new List<UploadRequestSignatureFileDto>();

        foreach (var signatureInfo in currentSignatureInfoList)
        {
            var signatureData = _fileHelper.ReadAllBytes(signatureInfo.FilePath);

            result.Add(new UploadRequestSignatureFileDto()
            {
                FileLabel = signatureInfo.FileLabel,
                Signature = signatureData
            });
        }

        _loggerManager.End();
        return result;
    }

    /// <summary>
    /// This is a substring test on the full stored path, folder included. Any path containing
    /// "Send" counts, not just the label segment.
    /// </summary>
    public bool RequestorSignatureExists(string requestId)
    {
        _loggerManager.Start();
        var result = GetAllSignatureInfoList()
            .Where(x => x.Id == requestId && !x.IsUploaded).ToList()
            .Any(x => x.FilePath.Contains(SendOperation));
        _loggerManager.End();
        return result;
    }


    public bool ApproverSignatureExists(string requestId)
    {
        _loggerManager.Start();
        var result = GetAllSignatureInfoList()
            .Where(x => x.Id == requestId && !x.IsUploaded).ToList()
            .Any(x => x.FilePath.Contains(ApproveOperation));
        _loggerManager.End();
        return result;
    }


    /// <summary>
    /// Each call appends a new entry and never replaces one, so repeated saves for one request
    /// accumulate.
    /// </summary>
    public void SaveSignature(string requestId, int workflowOperation, byte[] signatureBitmapData)
    {
        _loggerManager.Start();

        CreateDirectoryBeforeAccess();

        string filePath = "";
        string fileLabel = "";
        filePath = CreateFile(requestId, workflowOperation, signatureBitmapData, out fileLabel);
        InsertSignatureInfo(requestId, filePath, fileLabel);

        _loggerManager.End();
    }

    public void RemoveAllSignatures(string requestId)
    {
        _loggerManager.Start();
        var signatureInfoList = GetAllSignatureInfoList();
        // Walking backwards keeps indexes valid while items are removed. The index is rewritten
        // after each removal, and nothing is written when no entry matches. Image files are not
        // deleted.
        for (var i = signatureInfoList.Count - 1; i >= 0; i--)
        {
            var signatureInfo = signatureInfoList[i];
            if (signatureInfo.Id == requestId)
            {
                signatureInfoList.Remove(signatureInfo);
                var json = JsonConvert.SerializeObject(signatureInfoList);
                _fileHelper.WriteAllText(InfoFilePath, json);
            }
        }
        _loggerManager.End();
    }

    public void UpdateRequestIdInSignatureInfos(RequestSyncValidationResult uploadedRequest)
    {
        _loggerManager.Start();

        var signatureInfoList = GetAllSignatureInfoList();
        // Runs after sync to swap the mobile request id for the server id. It must run after
        // MarkSignaturesAsUploaded, which matches on the mobile id only if that id is still
        // present.
        foreach (var signatureInfo in signatureInfoList.Where(x => x.Id == uploadedRequest.MobileRequestId))
        {
            signatureInfo.UpdateId(uploadedRequest.RequestId);
        }
        var json = JsonConvert.SerializeObject(signatureInfoList);
        _fileHelper.WriteAllText(InfoFilePath, json);
        _loggerManager.End();
    }

    public void MarkSignaturesAsUploaded(RequestSyncValidationResult uploadedRequest)
    {
        _loggerManager.Start();

        var signatureInfoList = GetAllSignatureInfoList();
        // Entries are matched by the mobile id, so this has to run while the entries still carry
        // that id.
        foreach (var signatureInfo in signatureInfoList.Where(x => x.Id == uploadedRequest.MobileRequestId))
        {
            signatureInfo.MarkAsUploaded();
        }
        var json = JsonConvert.SerializeObject(signatureInfoList);
        _fileHelper.WriteAllText(InfoFilePath, json);

        _loggerManager.End();
    }

    private void CreateDirectoryBeforeAccess()
    {
        if (!_fileHelper.DirectoryExists(_fileHelper.LocalRequestSignaturesFolder))
        {
            _fileHelper.CreateDirectory(_fileHelper.LocalRequestSignaturesFolder);
        }
    }

    private string CreateFile(
        string requestId,
        int workflowOperation,
        byte[] signatureBitmapData,
        out string fileLabel)
    {
        var operationLabel = string.Empty;

        // An operation that is neither Send nor Approve leaves the label empty. The resulting name
        // then starts with "_", and neither existence check will find it.
        if (workflowOperation == _consts.RequestWorkflowOperation.Send)
        {
            operationLabel = SendOperation;
        }
        else if (workflowOperation == _consts.RequestWorkflowOperation.Approve)
        {
            operationLabel = ApproveOperation;
        }

        // The timestamp has one-second resolution. Two saves with the same request and operation
        // in the same second get the same name, so the second image overwrites the first while
        // both index entries point to it.
        var datetimeLabel = DateTime.UtcNow.ToString("yyyy_MM_dd_HHmmss");

        fileLabel = $"{operationLabel}_{datetimeLabel}.{FileExtention}";

        // The resulting name has the form "{requestId}_Send_yyyy_MM_dd_HHmmss.jpg". Only the part
        // after the request id is kept as FileLabel.
        var currentFileName = $"{requestId}_{fileLabel}";

        var filePath = _fileHelper.PathCombine(_fileHelper.LocalRequestSignaturesFolder, currentFileName);
        _fileHelper.WriteAllBytes(filePath, signatureBitmapData);

        return filePath;
    }

    /// <summary>
    /// Unlike the piecework version, this reader is private and does no logging. A missing index
    /// file yields an empty list.
    /// </summary>
    private List<RequestSignatureInfo> GetAllSignatureInfoList()
    {
        if (_fileHelper.FileExists(InfoFilePath))
        {
            return JsonConvert.DeserializeObject<List<RequestSignatureInfo>>(_fileHelper.ReadAllText(InfoFilePath));
        }
        return new List<RequestSignatureInfo>();
    }

    /// <summary>
    /// Append-only. Duplicate request ids are expected here, unlike the piecework upsert.
    /// </summary>
    private void InsertSignatureInfo(string requestId, string filePath, string fileLabel)
    {
        var signatureInfoList = GetAllSignatureInfoList();
        var signatureInfo = new RequestSignatureInfo(requestId, filePath, fileLabel);
        signatureInfoList.Add(signatureInfo);
        var json = JsonConvert.SerializeObject(signatureInfoList);
        _fileHelper.WriteAllText(InfoFilePath, json);
    }

}
