/*
 * Maps tbDLems: a dated shift record with weather, temperature, comments and a team id.
 */
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;
using System;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("tbDLems")]
public class LemModel : BaseModel
{
	/// <summary>
	/// Every new instance is dated today in the format produced by ToSqLiteDateFormat; when
	/// sqlite-net loads a row it sets the stored Date over this.
	/// </summary>
	public LemModel()
	{
		Temperature = null;
		Date = DateTime.Today.ToSqLiteDateFormat();
	}

	public bool NightShift { get; set; }

	public string Date { get; set; }

	public string Weather { get; set; }

	public int? Temperature { get; set; }

	public string Comments { get; set; }

	public string Label { get; set; }

	public string TeamId { get; set; }

	[Ignore]
	public string MobileId { get; set; }

	/// <summary>
	/// Not a column; delegates to IsLocal so the same rule applies to the instance and to bare ids.
	/// </summary>
	[Ignore]
	public bool IsLocalOnly => IsLocal(Id);

	/// <summary>
	/// Static so callers can test an id without an instance; null or a string starting with "_"
	/// gives true.
	/// </summary>
	public static bool IsLocal(string id)
		=> id is null || id.StartsWith("_");
}
