/*
 * Sends one piecework work package, its detail models, and a single signature as a byte array.
 */
using ZalreTia.CommonNoninjectables.Models;

namespace ZalreTia.CommonNoninjectables.DTOs;

public class UploadPieceworkDataDto
{
    public PieceworkWorkPackageModel PieceworkWorkPackageModel { get; set; }
    public IEnumerable<PieceworkWorkPackageDetailsModel> PieceworkWorkPackageDetailsModelList { get; set; }
    public byte[] PieceworkWorkPackageSignature { get; set; }
}
