/*
 * A row of tbDTeams holding a team label and the id of its leader.
 */
using SQLite;
using ZalreTia.CommonNoninjectables.Models.Base;

namespace ZalreTia.CommonNoninjectables.Models
{
    [Table("tbDTeams")]
    public class TeamModel : BaseModel
    {
        public string Label { get; set; }

        public string LeaderId { get; set; }
    }
}
