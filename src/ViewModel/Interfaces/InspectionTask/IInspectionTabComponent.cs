using System.Threading.Tasks;
using System;

namespace ZalreTia.ViewModel.Interfaces.InspectionTask;

/// <summary>
///     Includes basic methods and properties in order to make it easier to update checklists logic
///     anywhere in InspectionTaskPage ViewModel and possibly create a generic tabs component that may use any tab
///     number and behavior, in such case we only need to derive from <see cref="ITabComponent"/> interface.
///     <see cref="IInspectionTabComponent"/>
/// </summary>
public interface IInspectionTabComponent : ITabComponent
{
    /// <summary>
    ///     This method updates the <see cref="ITabComponent.Tabs"> checklist tab</see> 
    ///     according to whether there is any criteria for the isAnyCriteriaExist.
    /// </summary>
    /// <param name="isAnyCriteriaExist"></param>
    void UpdateCheckListLabel(bool isAnyCriteriaExist);
    /// <summary>
    /// Runs before the selected tab changes; the task is awaited so work finishes before the
    /// switch.
    /// </summary>
    Func<Task> SelectedTabChanging { get; set; }
    Task RefreshTabsAccessibility();
}
