/*
 * A row of tbLTeamWorker linking one person id to one team id.
 */
using SQLite;
using ZalreTia.CommonNoninjectables.Models.Base;

namespace ZalreTia.CommonNoninjectables.Models
{
    [Table("tbLTeamWorker")]
    public class TeamWorkerModel : BaseModel
    {
        public string TeamId { get; set; }

        public string PersonId { get; set; }
    }
}
