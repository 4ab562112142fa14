/*
 * Pairs a signature's bytes with a file label, which is held in a public field.
 */
namespace ZalreTia.CommonNoninjectables.DTOs;

public class UploadRequestSignatureFileDto
{
    public byte[] Signature { get; set; } = null!;
    public string FileLabel = null!;
}
