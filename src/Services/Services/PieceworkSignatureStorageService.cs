/*
 * Stores one signature image per piecework work package as a jpg in a local folder. A JSON index
 * file lists an entry per id pointing at its image. Every operation reads the whole index, edits
 * the list in memory and rewrites the file. Saving creates the folder, writes the image and then
 * upserts the index entry. After sync, UpdateIdInSignatureInfos moves entries from temporary ids
 * to server ids.
 */
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using Newtonsoft.Json;

namespace ZalreTia.Services.Services;

public class PieceworkSignatureStorageService : IPieceworkSignatureStorageService
{
    private IFileHelper _fileHelper;
    private ILoggerManager _loggerManager;

    /// <summary>
    /// Index file that lives alongside the images in the same folder.
    /// </summary>
    private const string _SignatureInfoFileName = "SignatureInfo.json";
    private const string _fileExtention = "jpg";

    public PieceworkSignatureStorageService(IFileHelper fileHelper, ILoggerManager loggerManager)
    {
        _fileHelper = fileHelper;
        _loggerManager = loggerManager;
    }

    private string InfoFilePath =>
        _fileHelper.PathCombine(_fileHelper.LocalPieceworkSignaturesFolder, _SignatureInfoFileName);

    /// <summary>
    /// The order matters. The folder must exist before the image is written, and the index entry is
    /// written last with the path returned by CreateFile.
    /// </summary>
    public void SaveSignature(string pieceworkWorkPackageId, byte[] signatureBitmapData)
    {
        _loggerManager.Start();

        CreateDirectoryBeforeAccess();
        var filePath = CreateFile(pieceworkWorkPackageId, signatureBitmapData);
        InsertOrUpdateSignatureInfo(pieceworkWorkPackageId, filePath);

        _loggerManager.End();
    }

    public byte[] GetSignature(string pieceworkWorkPackageId)
    {
        _loggerManager.Start();
        byte[] result = null;

        // Returns null when the id has no entry. SingleOrDefault throws if the index holds two
        // entries for the same id. The save path keeps at most one entry per id.
        var signatureInfo = GetAllSignatureInfoList()
            .SingleOrDefault(x => x.Id == pieceworkWorkPackageId);

        if (signatureInfo != null)
        {
            // The path is rebuilt from the id rather than taken from the stored path. After
            // UpdateIdInSignatureInfos renames an id, this points at a file named by the new id,
            // which the rename writes as a copy of the image.
            var currentFilePath = _fileHelper.PathCombine(_fileHelper.LocalPieceworkSignaturesFolder, $"{signatureInfo.Id}.{_fileExtention}");

            result = _fileHelper.ReadAllBytes(currentFilePath);
        }

        _loggerManager.End();
        return result;
    }

    /// <summary>
    /// Only the index entry is removed and the image file stays on disk. An unknown id throws
    /// rather than being ignored.
    /// </summary>
    public void RemoveSignature(string pieceworkWorkPackageId)
    {
        _loggerManager.Start();

        var signatureInfoList = GetAllSignatureInfoList();
        var signatureInfo = signatureInfoList.FirstOrDefault(x => x.Id == pieceworkWorkPackageId);

        if (signatureInfo == null)
            throw new ArgumentException("No such piecework signature");

        signatureInfoList.Remove(signatureInfo);
        var json = JsonConvert.SerializeObject(signatureInfoList);
        _fileHelper.WriteAllText(InfoFilePath, json);

        _loggerManager.End();
    }

    public SignatureInfo GetSignatureInfo(string pieceworkWorkPackageId)
    {
        _loggerManager.Start();

        var signature = GetAllSignatureInfoList().FirstOrDefault(x => x.Id == pieceworkWorkPackageId);

        _loggerManager.End();
        return signature;
    }

    /// <summary>
    /// Returns a new list on every call. Callers can change it and write it back without affecting
    /// other readers. A missing index file gives an empty list.
    /// </summary>
    public List<SignatureInfo> GetAllSignatureInfoList()
    {
        _loggerManager.Start();

        if (_fileHelper.FileExists(InfoFilePath))
        {
            var json = _fileHelper.ReadAllText(InfoFilePath);
            _loggerManager.End();
            return JsonConvert.DeserializeObject<List<SignatureInfo>>(json);
        }
        _loggerManager.End();
        return new List<SignatureInfo>();
    }

    /// <summary>
    /// Example: the dictionary {"t1": "88"} turns entry t1 into 88 and copies t1.jpg to 88.jpg. An
    /// empty dictionary returns without touching the index.
    /// </summary>
    public void UpdateIdInSignatureInfos(Dictionary<string, string> pieceworkWorkPackageIdsDictionary) {
        _loggerManager.Start();

        if (pieceworkWorkPackageIdsDictionary.Count > 0) {
            var signatureInfoList = GetAllSignatureInfoList();

            // Each temporary id key is replaced by its server id value. The image is copied to a
            // file named by the server id; the old file stays on disk.
            foreach (var key in pieceworkWorkPackageIdsDictionary.Keys) {
                foreach (var signatureInfo in signatureInfoList.Where(x => x.Id == key)) {
                    signatureInfo.UpdateId(pieceworkWorkPackageIdsDictionary[key]);
                    var oldFilePath = _fileHelper.PathCombine(_fileHelper.LocalPieceworkSignaturesFolder, $"{key}.{_fileExtention}");
                    // When the old image is missing, the id still changes. GetSignature would then
                    // look for a file named by the new id that was never written.
                    if (_fileHelper.FileExists(oldFilePath)) {
                        _fileHelper.WriteAllBytes(_fileHelper.PathCombine(_fileHelper.LocalPieceworkSignaturesFolder, $"{pieceworkWorkPackageIdsDictionary[key]}.{_fileExtention}"), _fileHelper.ReadAllBytes(oldFilePath));
                    }
                }
            }
            var json = JsonConvert.SerializeObject(signatureInfoList);
            // The index is written once, after every key has been processed.
            _fileHelper.WriteAllText(InfoFilePath, json);
        }

        _loggerManager.End();
    }

    private void CreateDirectoryBeforeAccess()
    {
        if (!_fileHelper.DirectoryExists(_fileHelper.LocalPieceworkSignaturesFolder))
        {
            _fileHelper.CreateDirectory(_fileHelper.LocalPieceworkSignaturesFolder);
        }
    }

    /// <summary>
    /// The name depends only on the id, so saving again for the same id overwrites the earlier
    /// image.
    /// </summary>
    private string CreateFile(string pieceworkWorkPackageId, byte[] signatureBitmapData)
    {
        var filePath = _fileHelper.PathCombine(_fileHelper.LocalPieceworkSignaturesFolder, $"{pieceworkWorkPackageId}.{_fileExtention}");
        _fileHelper.WriteAllBytes(filePath, signatureBitmapData);

        return filePath;
    }

    /// <summary>
    /// The entry is removed and then added back, which keeps one entry per id. A re-saved id moves
    /// to the end of the index list.
    /// </summary>
    private void InsertOrUpdateSignatureInfo(string pieceworkWorkPackageId, string filePath)
    {
        var signatureInfoList = GetAllSignatureInfoList();
        var signatureInfo = signatureInfoList.FirstOrDefault(x => x.Id == pieceworkWorkPackageId);
        if (signatureInfo != null)
        {
            signatureInfoList.Remove(signatureInfo);
        }
        signatureInfo = new SignatureInfo(pieceworkWorkPackageId, filePath);
        signatureInfoList.Add(signatureInfo);
        var json = JsonConvert.SerializeObject(signatureInfoList);
        _fileHelper.WriteAllText(InfoFilePath, json);
    }
}
