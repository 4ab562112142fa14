/*
 * Fixed constant values named for UI tests: work types, scaffold statuses, a project, an area, a
 * cost code, scaffolds, requisitions, an article and a discipline. They are const, so other
 * assemblies compile the values in and must be rebuilt when a value changes.
 */
namespace ZalreTia.Communication.Consts;

public static class UITestMockData
{
    /// <summary>
    /// WorkTypeDismantled and ScaffoldStatusDismantled hold the same text, as do the two Erected
    /// constants, so the text alone cannot tell a work type from a status.
    /// </summary>
    public const string WorkTypeDismantled = "% Dismantled";
    public const string WorkTypeErected = "% Erected";

    public const string WorkTypeMobilization = "Mobilization";
    
    public const string ScaffoldStatusDismantled = "% Dismantled";
    public const string ScaffoldStatusErected = "% Erected";
    public const string ScaffoldStatusAddon = "% Add-On";

    public const string ProjectHEX = "HEX";

    public const string AreaHEX010 = "HEX010";

    public const string CostCode1 = "Cost code 1";

    public const string Scaffold000005 = "000005";

    public const string Scaffold000001 = "000001";

    public const string Requisition000005E01 = "000005-E-01";

    public const string Requisition000005AD01 = "000005-AD-01";

    public const string Article100000Label = "KOPFSTIEL UVH 100";

    public const string Article100000Number = "100000";
    public const double Article100000Weight = 4.61;

    public const string TestDiscipline1 = "TestDiscipline1";
}
