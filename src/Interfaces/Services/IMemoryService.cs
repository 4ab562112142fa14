namespace ZalreTia.Interfaces.Services;

/// <summary>
/// Holds in-memory state for the current session: the selected LEM, work package, movement and
/// inspection, plus the inspection filter settings.
/// </summary>
public interface IMemoryService
{
    /// <summary>
    /// The current ids are read-only properties and can be changed only through the matching Set
    /// methods.
    /// </summary>
    string CurrentLemId { get; }
    bool IsNewMode { get; set; }
    /// <summary>
    /// Flag that records whether the current LEM holds unsaved changes.
    /// </summary>
    bool IsLemDirty { get; set; }
    string CurrentWorkPackageId { get; }
    string CurrentMovementId { get; }
    string CurrentInspectionId { get; }

    /// <summary>
    ///  Load mode from LemManager - whether not viewing reports - determines whether Lem can be changed or not.
    /// </summary>
    bool IsLemReadOnlyMode { get; set; }
    void SetInspectionFilterPanelIsVisible(bool isVisible);
    bool GetInspectionFilterPanelIsVisible();
    void SetInspectionFilterSelectedProjectId(string id);
    string GetInspectionFilterSelectedProjectId();
    void SetInspectionFilterSelectedAreaId(string id);
    string GetInspectionFilterSelectedAreaId();
    void SetCurrentLemId(string value);
    void SetCurrentWorkPackageId(string value);
    void SetCurrentMovementId(string value);
    void SetCurrentInspectionId(string value);
}
