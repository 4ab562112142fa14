/*
 * Stores signature bitmaps per LEM id and LemSignatureType, with list, info and existence lookups
 * and removal of one type.
 */
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.Enums;

namespace ZalreTia.Interfaces.Services;

public interface ILemSignatureStorageService
{
    void SaveSignature(string lemId, LemSignatureType lemSignatureType,
        byte[] signatureBitmapData);

    List<byte[]> GetSignatureList(string lemId);

    void RemoveSignature(string lemId, LemSignatureType lemSignatureType);

    LemSignatureInfo GetSignatureInfo(string lemId, LemSignatureType lemSignatureType);

    bool IsAnySignatureExists(string lemId);

    List<LemSignatureInfo> GetSignatureInfoList(string lemId);

    /// <summary>
    /// Takes the old and the new LEM id for the stored signature infos.
    /// </summary>
    void UpdateLemIdInSignatureInfos(string oldLemId, string newLemId);
}
