/*
 * Names the five movement kinds as get-only string values.
 */
namespace ZalreTia.Interfaces.Consts
{
	public interface IMovementType
	{
		string RETURN { get; }
		string DELIVERY { get; }
		string TRANSFER { get; }
		string INFLOW { get; }
		string OUTFLOW { get; }
	}
}
