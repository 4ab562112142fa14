/*
 * One row joining a work package to a worker's hours: string ids, the worker's names, decimal
 * standard, overtime and double-time hours, optional from and to times, and a flag for belonging
 * to the LEM team.
 */
namespace ZalreTia.CommonNoninjectables.DTOs;

public class WorkPackageListItemDto
{
    public string WorkPackageId { get; set; }
    public string LemId { get; set; }
    public string WorkType { get; set; }
    public string Scaffold { get; set; }
    public string PersonId { get; set; }
    public string WorkerFirstName { get; set; }
    public string WorkerLastName { get; set; }
    public string WorkerHoursId { get; set; }
    public decimal StandardHours { get; set; }
    public decimal DoubleTime { get; set; }
    public decimal Overtime { get; set; }
    public int? TimeFrom { get; set; }
    public int? TimeTo { get; set; }
    public bool BelongsToLemTeam { get; set; }
}
