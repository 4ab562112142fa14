/*
 * Stores signature bitmaps as byte arrays per inspection task id and InspectionSignatureType. It
 * lists all signatures or their InspectionSignatureInfo records and removes one type at a time.
 */
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.SyncResult;

namespace ZalreTia.Interfaces.Services;

public interface IInspectionSignatureStorageService
{
    void SaveSignature(string inspectionTaskId, InspectionSignatureType inspectionSignatureType,
        byte[] signatureBitmapData);

    List<byte[]> GetSignatureList(string inspectionTaskId);

    void RemoveSignature(string inspectionTaskId, InspectionSignatureType inspectionSignatureType);

    InspectionSignatureInfo GetSignatureInfo(string inspectionTaskId, InspectionSignatureType signatureType);

    List<InspectionSignatureInfo> GetSignatureInfoList(string inspectionTaskId);

    /// <summary>
    /// Takes an InspectionSyncValidationResult rather than an old and new id pair, unlike the LEM
    /// signature store.
    /// </summary>
    void UpdateInspectionIdInSignatureInfos(InspectionSyncValidationResult uploadedInspection);
}
