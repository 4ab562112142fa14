/*
 * Holds separate name arrays for Android and for iOS.
 */
namespace ZalreTia.Interfaces.Consts
{
	public interface ILicenseResourceConsts
	{
		string[] AndroidSpecificNames { get; }
		string[] iOSSpecificNames { get; }
	}
}
