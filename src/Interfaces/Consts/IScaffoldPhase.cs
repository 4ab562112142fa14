/*
 * Exposes the two scaffold phase values as get-only strings.
 */
namespace ZalreTia.Interfaces.Consts
{

	public interface IScaffoldPhase
	{
		string Actual { get; }
		string Planned { get; }
	}
}
