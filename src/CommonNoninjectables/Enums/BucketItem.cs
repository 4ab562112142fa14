/*
 * Lists nine named items, from request form save data to new movement ids.
 */
namespace ZalreTia.CommonNoninjectables.Enums;

public enum BucketItem
{
    RequestFormSaveData,
    RequestSignatureDto,
    LemReadyToSyncValidationResult,
    WorkerHoursId,
    WorkPackageIdForTimeSheet,
    AssignedNewJobsite,
    PolicyAccepted,
    EditMovementId,
    NewMovementId
}
