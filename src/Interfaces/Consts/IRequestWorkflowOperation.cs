/*
 * Holds the four request workflow operations as integers, unlike the string-valued groups.
 */
namespace ZalreTia.Interfaces.Consts
{
	public interface IRequestWorkflowOperation
	{
		int Send { get; }
		int Rework { get; }
		int Approve { get; }
		int Reject { get; }
	}
}
