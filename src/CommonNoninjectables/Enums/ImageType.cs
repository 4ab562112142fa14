/*
 * Image kinds, one per owner: scaffold, work package, inspection, request form or movement.
 */
namespace ZalreTia.CommonNoninjectables.Enums;

public enum ImageType
{
    ScaffoldImage,
    WorkPackageImage,
    InspectionImage,
    RequestFormImage,
    MovementImage
}
