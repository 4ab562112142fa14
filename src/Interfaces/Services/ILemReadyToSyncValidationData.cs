/*
 * Holds a list of LemReadyToSyncValidationResult entries set through SetResult. Entries can be
 * looked up by LEM id or work package id. They are adjusted one at a time as LEMs and work
 * packages are added or work packages are removed.
 */
using ZalreTia.CommonNoninjectables.SyncResult;

namespace ZalreTia.Interfaces.Services;

public interface ILemReadyToSyncValidationData
{
    List<LemReadyToSyncValidationResult> Result { get; }
    void SetResult(List<LemReadyToSyncValidationResult> result);
    LemReadyToSyncValidationResult GetResultByLemId(string lemId);
    WorkPackageReadyToSyncValidationResult GetResultByWorkPackageId(string workPackageId);
    void AddNewLem(string lemId);
    void AddNewWorkPackage(string lemId, string workPackageId);
    void RemoveWorkPackage(string workPackageId);
    bool LemResultExist(string workPackageId);
}
