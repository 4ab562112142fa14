/*
 * Carries picture bytes, a path and a comment, and string ids for the scaffold, work package,
 * inspection, request and movement.
 */
namespace ZalreTia.CommonNoninjectables.DTOs;

public class UploadPictureDto
{
    public string ScaffoldId { get; set; }
    public string WorkPackageId { get; set; }
    public string InspectionId { get; set; }
    public string RequestId { get; set; }
    public string MovementId { get; set; }

    public string Path { get; set; }
    public string Comment { get; set; }
    public byte[] Picture { get; set; }
}
