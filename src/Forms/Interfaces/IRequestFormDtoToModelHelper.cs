namespace ZalreTia.Forms.Interfaces;

/// <summary>
/// Maps request form control DTOs back to models; it has no members yet, like its class.
/// </summary>
public interface IRequestFormDtoToModelHelper
{
}
