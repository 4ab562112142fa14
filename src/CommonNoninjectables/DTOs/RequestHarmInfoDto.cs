/*
 * Holds one nullable flag for each part of a request, from the requestor and project through the
 * cost codes to the form template, together with the request id as a string.
 */
namespace ZalreTia.CommonNoninjectables.DTOs;

public class RequestHarmInfoDto
{
    public string RequestId { get; set; }
    /// <summary>
    /// Every flag is bool?, so null stays distinct from false.
    /// </summary>
    public bool? RequestorIsHarmed { get; set; }
    public bool? ProjectIsHarmed { get; set; }
    public bool? AreaIsHarmed { get; set; }
    public bool? ScaffoldIsHarmed { get; set; }
    public bool? CostCode1IsHarmed { get; set; }
    public bool? CostCode2IsHarmed { get; set; }
    public bool? CostCode3IsHarmed { get; set; }
    public bool? RequisitionIsHarmed { get; set; }
    public bool? DisciplineIsHarmed { get; set; }
    public bool? ModTypeOfScaffoldIsHarmed { get; set; }
    public bool? ModBuildDismantleRatioIsHarmed { get; set; }
    public bool? RequisitionTypeIsHarmed { get; set; }
    public bool? RequestFormTemplateIsHarmed { get; set; }
}
