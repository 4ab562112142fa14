/*
 * Names the five requisition types as get-only strings.
 */
namespace ZalreTia.Interfaces.Consts
{
	public interface IRequisitionType
	{
		string Erect { get; }
		string Modification { get; }
		string Dismantle { get; }
		string AddOn { get; }
		string PartialDismantle { get; }
	}
}
