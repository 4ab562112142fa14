/*
 * Exposes the movement reason values; only one member exists.
 */
namespace ZalreTia.Interfaces.Consts
{
	public interface IMovementReason
	{
		string Manual { get; }
	}
}
