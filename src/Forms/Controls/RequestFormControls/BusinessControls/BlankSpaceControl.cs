/*
 * Fills a 50-unit-high gap in the request form while meeting IRequestControl: its update and load
 * methods do nothing, and validation always succeeds.
 */
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Request.Controls;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls;

public class BlankSpaceControl : StackLayout, IRequestControl
{
    #region properties

    public RequestFormDatabaseField FieldType { get; set; }
    public List<RequestFormDatabaseField> Dependents { get; set; }
    public IRequestControlLabel? Label { get; set; }
    public IRequestControlGroupHeaderLabel? ParentGroupHeaderLabel { get; set; }
    public bool IsMandatory { get; set; }
    public bool IsVisible { get; set; }

    /// <summary>
    /// AutomationId and IsEnabled are implemented explicitly, so the interface members forward to
    /// the ones StackLayout already has.
    /// </summary>
    string IRequestControl.AutomationId { get => AutomationId; set => AutomationId = value; }
    bool IRequestControl.IsEnabled { get => IsEnabled; set => IsEnabled = value; }

    #endregion

    #region methods

    public void Update() { }

    public void UpdateWithoutPropagation() { }

    public void LoadData() { }

    public ValidationResult Validate()
    {
        return ValidationResult.ValidResult;
    }

    public void SetLayout()
    {
        // SetLayout fixes only the height and leaves every other layout setting as it is.
        HeightRequest = 50;
    }

    #endregion
}
