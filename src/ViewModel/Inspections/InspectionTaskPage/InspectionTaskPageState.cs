/*
 * Holds one snapshot of the inspection task page for the control view logics. It has two
 * constructors, and each fills only its own subset of properties. The page's constructor sets the
 * enabled and mandatory flags and the Scaffolds list. The stored-task constructor sets the
 * visibility flags, IsAreaEnabled and the Inspectors list. Any property the chosen constructor
 * does not take keeps its default, false or null, so readers must know which path built the state.
 * Every property except ChangeSource and PageMode is fixed once the constructor returns.
 */
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.LEM.WorkPackagePage;

namespace ZalreTia.ViewModel.Inspections.InspectionTaskPage;

/// <summary>
/// Snapshot of the inspection task page that the control view logics read; only ChangeSource and
/// PageMode can be set after construction.
/// </summary>
public class InspectionTaskPageState
{
    /// <summary>
    /// Built by the page from its current fields.
    /// </summary>
    public InspectionTaskPageState(DropDownViewModel? selectedInspector, DropDownViewModel? selectedScaffold,
        PairViewModel? project, AreaViewModel? area, DateTime? plannedInspectionDate, bool isReadyToSync,
        string? description, bool inspectorIsEnabled, bool scaffoldIsEnabled, bool plannedInspectionDateIsEnabled,
        bool descriptionIsEnabled, bool inspectorIsMandatory, bool scaffoldIsMandatory,
        bool plannedInspectionDateIsMandatory, List<DropDownViewModel>? scaffolds, List<PairViewModel>? projects,
        List<AreaViewModel>? areas, InspectionTaskChangeSource changeSource, PageMode pageMode)
    {
        // This overload leaves IsInspectionVisible, IsScaffoldGridVisible, IsScaffoldVisible,
        // IsAreaVisible, IsAreaEnabled, IsAreaGridVisible and Inspectors at false or null.
        SelectedInspector = selectedInspector;
        SelectedScaffold = selectedScaffold;
        Project = project;
        Area = area;
        PlannedInspectionDate = plannedInspectionDate;
        IsReadyToSync = isReadyToSync;
        Description = description;
        InspectorIsEnabled = inspectorIsEnabled;
        ScaffoldIsEnabled = scaffoldIsEnabled;
        PlannedInspectionDateIsEnabled = plannedInspectionDateIsEnabled;
        DescriptionIsEnabled = descriptionIsEnabled;
        InspectorIsMandatory = inspectorIsMandatory;
        ScaffoldIsMandatory = scaffoldIsMandatory;
        PlannedInspectionDateIsMandatory = plannedInspectionDateIsMandatory;
        // The lists are kept as the references passed in, so they are not detached from the
        // caller's lists.
        Scaffolds = scaffolds;
        Projects = projects;
        Areas = areas;
        ChangeSource = changeSource;
        PageMode = pageMode;
    }

    /// <summary>
    /// Built by the persistence logic from the stored task, before the page has any lists.
    /// </summary>
    public InspectionTaskPageState(DropDownViewModel? selectedInspector, DropDownViewModel? selectedScaffold,
        PairViewModel? selectedProject, AreaViewModel? selectedArea, DateTime? plannedInspectionDate,
        bool isReadyToSync, string? description, bool isInspectionVisible, bool isScaffoldGridVisible,
        bool isScaffoldVisible, bool isAreaVisible, bool isAreaEnabled, bool isPlannedInspectionDateEnabled,
        bool isAreaGridVisible, List<AreaViewModel>? areas, List<PairViewModel>? projects,
        List<DropDownViewModel>? inspectors, InspectionTaskChangeSource changeSource, PageMode pageMode)
    {
        // This overload leaves InspectorIsEnabled, ScaffoldIsEnabled, DescriptionIsEnabled, all
        // three mandatory flags and Scaffolds at false or null. Its list parameters also come in a
        // different order (areas, projects, inspectors), so callers must match by name or position
        // carefully.
        SelectedInspector = selectedInspector;
        SelectedScaffold = selectedScaffold;
        Project = selectedProject;
        Area = selectedArea;
        PlannedInspectionDate = plannedInspectionDate;
        IsReadyToSync = isReadyToSync;
        Description = description;
        IsInspectionVisible = isInspectionVisible;
        IsScaffoldGridVisible = isScaffoldGridVisible;
        IsScaffoldVisible = isScaffoldVisible;
        IsAreaVisible = isAreaVisible;
        IsAreaEnabled = isAreaEnabled;
        // The stored-task flag isPlannedInspectionDateEnabled fills the same property as the first
        // overload's plannedInspectionDateIsEnabled, so readers see one value whichever path built
        // the state.
        PlannedInspectionDateIsEnabled = isPlannedInspectionDateEnabled;
        IsAreaGridVisible = isAreaGridVisible;
        Areas = areas;
        Projects = projects;
        Inspectors = inspectors;
        ChangeSource = changeSource;
        PageMode = pageMode;
    }

    public DropDownViewModel? SelectedInspector { get; }

    public DropDownViewModel? SelectedScaffold { get; }

    /// <summary>
    /// Filled from either overload's project parameter, under this one name.
    /// </summary>
    public PairViewModel? Project { get; }

    public AreaViewModel? Area { get; }

    public DateTime? PlannedInspectionDate { get; }

    public bool IsReadyToSync { get; }

    public string? Description { get; }

    public bool InspectorIsEnabled { get; }

    public bool ScaffoldIsEnabled { get; }

    public bool PlannedInspectionDateIsEnabled { get; }

    public bool DescriptionIsEnabled { get; }

    public bool InspectorIsMandatory { get; }

    public bool ScaffoldIsMandatory { get; }

    public bool PlannedInspectionDateIsMandatory { get; }

    public bool IsInspectionVisible { get; }

    public bool IsScaffoldGridVisible { get; }

    public bool IsScaffoldVisible { get; }

    public bool IsAreaVisible { get; }

    public bool IsAreaEnabled { get; }

    public bool IsAreaGridVisible { get; }

    /// <summary>
    /// Only the page's constructor fills this list; a state built from the stored task has it null.
    /// </summary>
    public List<DropDownViewModel>? Scaffolds { get; }

    public List<PairViewModel>? Projects { get; }

    public List<AreaViewModel>? Areas { get; }

    /// <summary>
    /// Only the stored-task constructor fills this list; a state built by the page has it null.
    /// </summary>
    public List<DropDownViewModel>? Inspectors { get; }

    /// <summary>
    /// Settable after construction, so a built snapshot can be relabelled with a new change source
    /// before it is handed on.
    /// </summary>
    public InspectionTaskChangeSource ChangeSource { get; set; }

    /// <summary>
    /// Settable after construction, like ChangeSource; every other property is read-only.
    /// </summary>
    public PageMode PageMode { get; set; }
}
