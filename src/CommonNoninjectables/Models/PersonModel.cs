/*
 * Maps tbDPerson: a person's name, contact information and independent role and active flags.
 */
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("tbDPerson")]
public class PersonModel : BaseModel
{
	#region Properties

	public string FirstName { get; set; }

	public string LastName { get; set; }

	/// <summary>
	/// The role flags are independent, so one person can be worker, inspector and requestor at
	/// once.
	/// </summary>
	public bool IsWorker { get; set; }
	public bool IsInspector { get; set; }

	public bool IsActive { get; set; }

	public bool IsRequestor { get; set; }

	public string ContactInformation { get; set; }

	#endregion
}
