/*
 * Holds default settings for one jobsite: whether an additional inspection is mandatory, a sync
 * retention period counted in days, two mod ids that may be null, and several yes/no scaffold
 * flags covering hoarding, internal use, man watch, design and structural calculation.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos;

public class DefaultsModelDto : BaseModelDto
{
    public long JobsiteId { get; set; }
    public bool AdditionalInspectedIsMandatory { get; set; }
    public int DefaultSyncDataRetentionPeriodInDays { get; set; }
    public long? ModTypeOfScaffoldId { get; set; }
    public long? ModBuildDismantleRatioId { get; set; }
    public bool Hoarding { get; set; }
    public bool Internal { get; set; }
    public bool ManWatchNeededForErectionAndDismantle { get; set; }
    public bool DesignNeeded { get; set; }
    public bool StructuralCalculation { get; set; }
}
