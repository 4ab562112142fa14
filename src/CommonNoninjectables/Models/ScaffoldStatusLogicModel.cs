/*
 * A row of tbLScaffoldStatusLogic pairing a parent scaffold status id with a child status id.
 */
using SQLite;
using ZalreTia.CommonNoninjectables.Models.Base;

namespace ZalreTia.CommonNoninjectables.Models
{
    [Table("tbLScaffoldStatusLogic")]
    public class ScaffoldStatusLogicModel : BaseModel
    {
        public string ParentStatusId { get; set; }
        public string ChildStatusId { get; set; }
    }
}
