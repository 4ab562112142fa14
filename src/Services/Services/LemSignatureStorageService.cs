/*
 * Stores signature images as jpg files in a local folder, one image per lem id and signature type,
 * and keeps a JSON index of them in the same folder. Every change reads the whole index through
 * the parameterless GetSignatureInfoList, edits the list in memory and writes it all back.
 * SaveSignature first ensures the folder exists, then writes the image, then inserts or replaces
 * the index entry, so the entry is only added once the file write has returned. When the index
 * file is missing, readers see an empty list and the rename method does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;

namespace ZalreTia.Services.Services;

public class LemSignatureStorageService : ILemSignatureStorageService
{
    private const string _lemSignatureInfoFileName = "SignatureInfo.json";
    private const string _fileExtention = "jpg";

    private IFileHelper _fileHelper;
    private ILoggerManager _loggerManager;

    public LemSignatureStorageService(IFileHelper fileHelper, ILoggerManager loggerManager)
    {
        _fileHelper = fileHelper;
        _loggerManager = loggerManager;
    }

    /// <summary>
    /// Recomputed on every access from the helper's folder, so it follows any change to that
    /// folder.
    /// </summary>
    private string InfoFilePath => _fileHelper.PathCombine(_fileHelper.LocalLemSignaturesFolder, _lemSignatureInfoFileName);

    public void SaveSignature(string lemId, LemSignatureType lemSignatureType, byte[] signatureBitmapData)
    {
        _loggerManager.Start();
        CreateDirectoryBeforeAccess();
        string signatureFilePath = CreateFile(lemId, lemSignatureType, signatureBitmapData);
        InsertOrUpdateLemSignatureInfo(lemId, lemSignatureType, signatureFilePath);
        _loggerManager.End();
    }

    public List<byte[]> GetSignatureList(string lemId)
    {
        _loggerManager.Start();
        // Image paths are rebuilt from each entry's Id and type, not taken from the stored path;
        // the bytes come back in index order. For id L7 and a type whose enum name is T, the file
        // read is L7-T.jpg.
        List<LemSignatureInfo> infoList = GetSignatureInfoList().Where(x => x.Id == lemId).ToList();
        List<byte[]> result = new List<byte[]>();
        foreach (LemSignatureInfo info in infoList)
        {
            string path = _fileHelper.PathCombine(_fileHelper.LocalLemSignaturesFolder, $"{info.Id}-{info.LemSignatureType}.{_fileExtention}");
            byte[] bytes = _fileHelper.ReadAllBytes(path);
            result.Add(bytes);
        }

        _loggerManager.End();
        return result;
    }

    public void RemoveSignature(string lemId, LemSignatureType lemSignatureType)
    {
        _loggerManager.Start();
        List<LemSignatureInfo> infoList = GetSignatureInfoList();
        // An entry matches only when both the id and the type are equal.
        var info = infoList.FirstOrDefault(x => x.Id == lemId && x.LemSignatureType == lemSignatureType);
        if (info == null)
        {
            throw new ArgumentException("No such lem signature");
        }

        infoList.Remove(info);
        // The whole remaining list is written back, replacing the previous index.
        string serializedInfoList = JsonConvert.SerializeObject(infoList);
        _fileHelper.WriteAllText(InfoFilePath, serializedInfoList);
        _loggerManager.End();
    }

    public LemSignatureInfo GetSignatureInfo(string lemId, LemSignatureType signatureType)
    {
        _loggerManager.Start();
        var info = GetSignatureInfoList().FirstOrDefault(x => x.Id == lemId && x.LemSignatureType == signatureType);
        _loggerManager.End();
        return info;
    }

    public bool IsAnySignatureExists(string lemId)
    {
        _loggerManager.Start();
        var result = GetSignatureInfoList(lemId).Count > 0;
        _loggerManager.End();
        return result;
    }

    public List<LemSignatureInfo> GetSignatureInfoList(string lemId)
    {
        _loggerManager.Start();
        var result = GetSignatureInfoList().Where(x => x.Id == lemId).ToList();
        _loggerManager.End();
        return result;
    }

    public void UpdateLemIdInSignatureInfos(string oldLemId, string newLemId)
    {
        _loggerManager.Start();
        // Without an index file there are no entries to move, so nothing is written.
        if (!_fileHelper.FileExists(InfoFilePath))
        {
            return;
        }

        List<LemSignatureInfo> infoList = GetSignatureInfoList();
        // Entries are changed in place while Where enumerates; the list itself gains or loses no
        // items, so the enumeration stays valid.
        foreach (var signatureInfo in infoList.Where(x => x.Id == oldLemId))
        {
            // The image is copied under the new id, since GetSignatureList rebuilds file names from
            // the id; the file under the old id stays on disk.
            string oldPath = _fileHelper.PathCombine(_fileHelper.LocalLemSignaturesFolder, $"{oldLemId}-{signatureInfo.LemSignatureType}.{_fileExtention}");
            // The copy happens only when an image exists under the old id, but the entry's id is
            // updated either way.
            if (_fileHelper.FileExists(oldPath))
            {
                string newPath = _fileHelper.PathCombine(_fileHelper.LocalLemSignaturesFolder, $"{newLemId}-{signatureInfo.LemSignatureType}.{_fileExtention}");
                _fileHelper.WriteAllBytes(newPath, _fileHelper.ReadAllBytes(oldPath));
            }

            signatureInfo.UpdateId(newLemId);
        }

        string serializedInfoList = JsonConvert.SerializeObject(infoList);
        _fileHelper.WriteAllText(InfoFilePath, serializedInfoList);
        _loggerManager.End();
    }

    private void CreateDirectoryBeforeAccess()
    {
        if (!_fileHelper.DirectoryExists(_fileHelper.LocalLemSignaturesFolder))
        {
            _fileHelper.CreateDirectory(_fileHelper.LocalLemSignaturesFolder);
        }
    }

    private string CreateFile(string lemId, LemSignatureType lemSignatureType, byte[] signatureBitmapData)
    {
        // Same naming rule as in GetSignatureList; saving the same id and type again overwrites
        // the previous image.
        string filePath = _fileHelper.PathCombine(_fileHelper.LocalLemSignaturesFolder, $"{lemId}-{lemSignatureType}.{_fileExtention}");
        _fileHelper.WriteAllBytes(filePath, signatureBitmapData);
        return filePath;
    }

    private void InsertOrUpdateLemSignatureInfo(string lemId, LemSignatureType lemSignatureType, string filePath)
    {
        List<LemSignatureInfo> infoList = GetSignatureInfoList();
        // The first matching entry is removed and a new one appended, so a re-saved signature
        // moves to the end of the index.
        LemSignatureInfo info = infoList.FirstOrDefault(x => x.Id == lemId && x.LemSignatureType == lemSignatureType);
        if (info != null)
        {
            infoList.Remove(info);
        }

        info = new LemSignatureInfo(lemId, lemSignatureType, filePath);
        infoList.Add(info);
        string serializedInfoList = JsonConvert.SerializeObject(infoList);
        _fileHelper.WriteAllText(InfoFilePath, serializedInfoList);
    }

    private List<LemSignatureInfo> GetSignatureInfoList()
    {
        // The file holds the full list serialized by the write methods above.
        if (_fileHelper.FileExists(InfoFilePath))
        {
            return JsonConvert.DeserializeObject<List<LemSignatureInfo>>(_fileHelper.ReadAllText(InfoFilePath));
        }

        return new List<LemSignatureInfo>();
    }
}
