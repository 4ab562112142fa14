/*
 * Request form controller contract that registers group headers and controls from
 * RequestControlGroup and RequestControl definitions and returns their interfaces. It holds the
 * RequestModel, the control and header lists, and the propagation Path. It broadcasts a sender
 * control's changes to dependent fields, and loads and validates the whole control list.
 */
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Request.Controls;

namespace ZalreTia.Interfaces.Services.Request;

public interface IRequestFormControllerService
{
    List<IRequestControlGroupHeaderLabel> ControlGroupHeaderList { get; }
    List<IRequestControl> ControlList { get; }
    IRequestControlPathService Path { get; }
    RequestModel RequestModel { get; }
    // Field for setting TemplateId only on Inspector Side.
    string TemplateId { get; set; }

    /// <summary>
    /// Takes a namespace and an assembly name, both as strings.
    /// </summary>
    void SetNamespace(string namespaceString, string assemblyString);
    void SetRequestModel(RequestModel requestModel);
    IRequestControlGroupHeaderLabel RegisterAndReturnControlGroupHeader(RequestControlGroup requestControlGroup);
    /// <summary>
    /// Each control is registered under the group header returned by
    /// RegisterAndReturnControlGroupHeader.
    /// </summary>
    IRequestControl RegisterAndReturnControl(RequestControl requestControl,
        IRequestControlGroupHeaderLabel parentControlGroupHeader);
    void ClearPath();
    void BroadcastTo(IRequestControl sender, List<RequestFormDatabaseField> dependents);

    /// <summary>
    /// Overload that adds isDirty and valueChanged flags to the broadcast.
    /// </summary>
    void BroadcastTo(IRequestControl sender, List<RequestFormDatabaseField> dependents, bool isDirty,
        bool valueChanged);

    void LoadControlsData();
    ValidationResult ValidateControlList();
}
