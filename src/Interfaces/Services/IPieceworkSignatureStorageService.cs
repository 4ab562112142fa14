/*
 * Stores one signature bitmap per piecework work package id, with no signature type, unlike the
 * LEM and inspection stores. Bulk id updates take a string-to-string dictionary.
 */
using ZalreTia.CommonNoninjectables.Classes;

namespace ZalreTia.Interfaces.Services;

public interface IPieceworkSignatureStorageService
{
    void SaveSignature(string pieceworkWorkPackageId, byte[] signatureBitmapData);
    byte[] GetSignature(string pieceworkWorkPackageId);
    void RemoveSignature(string pieceworkWorkPackageId);
    SignatureInfo GetSignatureInfo(string pieceworkWorkPackageId);
    List<SignatureInfo> GetAllSignatureInfoList();
    void UpdateIdInSignatureInfos(Dictionary<string, string> pieceworkWorkPackageIdsDictionary);
}
