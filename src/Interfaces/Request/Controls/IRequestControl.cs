using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.Enums;

namespace ZalreTia.Interfaces.Request.Controls;

/// <summary>
/// Base contract that every dynamic request-form control implements, whatever its value type.
/// </summary>
public interface IRequestControl
{
    string AutomationId { get; set; }

    /// <summary>
    /// The type of the value of the Control's property (in a RequestModel) that it has linked to.
    /// This is mostly used for Change Propagation and Request Inspection.
    /// </summary>
    RequestFormDatabaseField FieldType { get; set; }
    /// <summary>
    /// Lists the fields that depend on this control's field type and so are affected when its value
    /// changes.
    /// </summary>
    List<RequestFormDatabaseField> Dependents { get; set; }
    IRequestControlLabel Label { get; set; }
    IRequestControlGroupHeaderLabel ParentGroupHeaderLabel { get; set; }
    bool IsMandatory { get; set; }
    bool IsEnabled { get; set; }
    bool IsVisible { get; set; }
    /// <summary>
    /// Update may propagate changes to dependents, while UpdateWithoutPropagation must not.
    /// </summary>
    void Update();
    /// <summary>
    /// When Control should be updated without additional actions
    /// </summary>
    void UpdateWithoutPropagation();
    void LoadData();
    ValidationResult Validate();
    void SetLayout();
}
