/*
 * One worker row with person and team ids as strings, the worker's names, the team label and a
 * flag for a deleted team membership.
 */
namespace ZalreTia.CommonNoninjectables.DTOs;

public class WorkerListItemDto
{
    public string PersonId { get; set; }
    public string WorkerFirstName { get; set; }
    public string WorkerLastName { get; set; }
    public string TeamId { get; set; }
    public string TeamLabel { get; set; }
    public bool IsDeletedTeamWorker { get; set; }
}
