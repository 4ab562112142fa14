/*
 * Owners a picture can be attached to; OnlyScaffold is zero and the default.
 */
namespace ZalreTia.CommonNoninjectables.Enums;

public enum PictureAssignedTo
{
    OnlyScaffold,
    WorkPackage,
    InspectionTask,
    RequestForm,
    Movement
}
