/*
 * Stores signature images for inspection tasks as jpg files in the local signatures folder, and
 * keeps an index of them in a JSON file in the same folder. Image names follow
 * "{taskId}-{signatureType}.jpg", so a task holds one image per signature type and saving again
 * overwrites it. Every change reads the whole index through the private GetSignatureInfoList,
 * edits it in memory and rewrites the file. Saving creates the folder if needed, writes the image,
 * then updates the index, in that order.
 */
using Newtonsoft.Json;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.SyncResult;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;

namespace ZalreTia.Services.Services
{
    public class InspectionSignatureStorageService : IInspectionSignatureStorageService
    {
        private const string _inspectionSignatureInfoFileName = "SignatureInfo.json";
        private const string _fileExtention = "jpg";

        private IFileHelper _fileHelper;
        private ILoggerManager _loggerManager;

        public InspectionSignatureStorageService(IFileHelper fileHelper, ILoggerManager loggerManager)
        {
            _fileHelper = fileHelper;
            _loggerManager = loggerManager;
        }

        /// <summary>
        /// The index file sits beside the images, so it also depends on CreateDirectoryBeforeAccess
        /// having run before the first write.
        /// </summary>
        private string InfoFilePath => _fileHelper.PathCombine(_fileHelper.LocalInspectionSignaturesFolder, _inspectionSignatureInfoFileName);

        public void SaveSignature(string inspectionTaskId, InspectionSignatureType inspectionSignatureType, byte[] signatureBitmapData)
        {
            _loggerManager.Start();

            // The folder must exist before either the image or the index can be written into it.
            CreateDirectoryBeforeAccess();
            string filePath = CreateFile(inspectionTaskId, inspectionSignatureType, signatureBitmapData);
            InsertOrUpdateInspectionSignatureInfo(inspectionTaskId, inspectionSignatureType, filePath);

            _loggerManager.End();
        }

        public List<byte[]> GetSignatureList(string inspectionTaskId)
        {
            _loggerManager.Start();

            // Filters the index by task id; the images are returned in the index's order, one per
            // matching entry.
            var signatureInfoList = GetSignatureInfoList().Where(x => x.Id == inspectionTaskId).ToList();
            var result = new List<byte[]>();
            foreach (var signatureInfo in signatureInfoList)
            {
                // The path is rebuilt from the entry's id and type with the same pattern
                // CreateFile uses, rather than taken from the path stored in the entry.
                var signature = _fileHelper.PathCombine(_fileHelper.LocalInspectionSignaturesFolder, $"{signatureInfo.Id}-{signatureInfo.InspectionSignatureType}.{_fileExtention}");
                var signatureData = _fileHelper.ReadAllBytes(signature);
                result.Add(signatureData);
            }

            _loggerManager.End();
            return result;
        }

        public void RemoveSignature(string inspectionTaskId, InspectionSignatureType inspectionSignatureType)
        {
            _loggerManager.Start();

            List<InspectionSignatureInfo> signatureInfoList = GetSignatureInfoList();
            // Both the task id and the signature type must match; if no entry matches, an
            // ArgumentException is thrown and the index is left untouched.
            InspectionSignatureInfo? signatureInfoToRemove = signatureInfoList.FirstOrDefault(x => x.Id == inspectionTaskId && x.InspectionSignatureType == inspectionSignatureType);
            if (signatureInfoToRemove == null)
            {
                throw new ArgumentException("No such inspection signature");
            }

            // Only the index entry is dropped here; the image file is not touched.
            signatureInfoList.Remove(signatureInfoToRemove);

            var json = JsonConvert.SerializeObject(signatureInfoList);
            _fileHelper.WriteAllText(InfoFilePath, json);

            _loggerManager.End();
        }

        public InspectionSignatureInfo? GetSignatureInfo(string inspectionTaskId, InspectionSignatureType signatureType)
        {
            _loggerManager.Start();

            var result = GetSignatureInfoList().FirstOrDefault(x => x.Id == inspectionTaskId && x.InspectionSignatureType == signatureType);

            _loggerManager.End();
            return result;
        }

        public List<InspectionSignatureInfo> GetSignatureInfoList(string inspectionTaskId)
        {
            _loggerManager.Start();

            var result = GetSignatureInfoList().Where(x => x.Id == inspectionTaskId).ToList();

            _loggerManager.End();
            return result;
        }

        /// <summary>
        /// Rewrites the entries of a mobile-created task so they point at the server-assigned id
        /// after upload. Each image file is copied to a name with the new id; the old file stays on disk.
        /// </summary>
        public void UpdateInspectionIdInSignatureInfos(InspectionSyncValidationResult uploadedInspection)
        {
            _loggerManager.Start();

            List<InspectionSignatureInfo> signatureInfoList = GetSignatureInfoList();
            // ToList copies the list but not the entries, so the UpdateId calls below change the
            // same objects that signatureInfoList holds, and the full list written afterwards
            // carries the new ids.
            var signatureInfosOfSyncedInspections = signatureInfoList.Where(x => x.Id == uploadedInspection.MobileInspectionTaskId).ToList();
            foreach (InspectionSignatureInfo signatureInfo in signatureInfosOfSyncedInspections)
            {
                var oldFilePath = _fileHelper.PathCombine(_fileHelper.LocalInspectionSignaturesFolder, $"{uploadedInspection.MobileInspectionTaskId}-{signatureInfo.InspectionSignatureType}.{_fileExtention}");
                // The image is copied only if the old file exists, but the index entry is re-keyed
                // either way.
                if (_fileHelper.FileExists(oldFilePath))
                {
                    var newFilePath = _fileHelper.PathCombine(_fileHelper.LocalInspectionSignaturesFolder, $"{uploadedInspection.InspectionTaskId}-{signatureInfo.InspectionSignatureType}.{_fileExtention}");
                    _fileHelper.WriteAllBytes(newFilePath, _fileHelper.ReadAllBytes(oldFilePath));
                }
                signatureInfo.UpdateId(uploadedInspection.InspectionTaskId);
            }
            var json = JsonConvert.SerializeObject(signatureInfoList);
            _fileHelper.WriteAllText(InfoFilePath, json);

            _loggerManager.End();
        }

        private void CreateDirectoryBeforeAccess()
        {
            if (!_fileHelper.DirectoryExists(_fileHelper.LocalInspectionSignaturesFolder))
            {
                _fileHelper.CreateDirectory(_fileHelper.LocalInspectionSignaturesFolder);
            }
        }

        private string CreateFile(string inspectionTaskId, InspectionSignatureType inspectionSignatureType, byte[] signatureBitmapData)
        {
            var filePath = _fileHelper.PathCombine(_fileHelper.LocalInspectionSignaturesFolder, $"{inspectionTaskId}-{inspectionSignatureType}.{_fileExtention}");
            _fileHelper.WriteAllBytes(filePath, signatureBitmapData);
            return filePath;
        }

        private void InsertOrUpdateInspectionSignatureInfo(string inspectionTaskId, InspectionSignatureType inspectionSignatureType, string filePath)
        {
            var signatureInfoList = this.GetSignatureInfoList();
            // Removing any existing entry and adding a fresh one keeps at most one entry per task
            // id and type; a re-saved signature therefore moves to the end of the index.
            var signatureInfo = signatureInfoList.FirstOrDefault(x => x.Id == inspectionTaskId && x.InspectionSignatureType == inspectionSignatureType);
            if (signatureInfo != null)
            {
                signatureInfoList.Remove(signatureInfo);
            }
            signatureInfo = new InspectionSignatureInfo(inspectionTaskId, inspectionSignatureType, filePath);
            signatureInfoList.Add(signatureInfo);
            var json = JsonConvert.SerializeObject(signatureInfoList);
            _fileHelper.WriteAllText(InfoFilePath, json);
        }

        private List<InspectionSignatureInfo> GetSignatureInfoList()
        {
            // With no index file yet, an empty list stands in, so the first save starts a new
            // index.
            if (_fileHelper.FileExists(InfoFilePath))
            {
                var result = JsonConvert.DeserializeObject<List<InspectionSignatureInfo>>(_fileHelper.ReadAllText(InfoFilePath));
                return result;
            }
            else
            {
                return new List<InspectionSignatureInfo>();
            }
        }
    }
}
