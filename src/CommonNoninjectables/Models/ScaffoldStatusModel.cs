/*
 * A row of tbDScaffoldStates, one letter away from ScaffoldStateModel's tbDScaffoldState table: a
 * status label, completion-slider flag, default work type and an integer sort order.
 */
using SQLite;
using ZalreTia.CommonNoninjectables.Models.Base;

namespace ZalreTia.CommonNoninjectables.Models
{
    [Table("tbDScaffoldStates")]
    public class ScaffoldStatusModel : BaseModel
    {
        public string Label { get; set; }

        public bool ShowCompletionSlider { get; set; }

        public string DefaultWorkTypeId { get; set; }

        public int Order { get; set; }
    }
}
