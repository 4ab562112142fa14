/*
 * Names the six request statuses as get-only strings, read through an implementation.
 */
namespace ZalreTia.Interfaces.Consts
{
	public interface IRequestStatus
	{
		string New { get; }
		string ForRework { get; }
		string ForApproval { get; }
		string Rejected { get; }
		string Approved { get; }
		string RequisitionCreated { get; }
	}
}
