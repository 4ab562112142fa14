/*
 * Picker for the scaffold type that starts with only the request's saved type as a single item.
 * The full list and selection come later from the type logic through Update. SetValue re-selects
 * the saved type by id within whatever list is current.
 */
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Request.Logic;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls;

public class TypeOfScaffoldControl : AbstractDataPicker
{
    public override void LoadData()
    {
        // The saved id is looked up among the app data's scaffold types. A null id or an unknown
        // id yields null, and the picker then stays empty.
        var dataPickerItemDto = GetDataPickerItemDto(_requestFormControllerService.RequestModel?.ModTypeOfScaffoldId, _data.TypeOfScaffoldModels.Cast<CommonNoninjectables.Interfaces.ILabeledBaseModel>().ToList());
        if (dataPickerItemDto is not null)
        {
            // Only the saved item is placed in the list at load time, and it is selected.
            SetControlInitialData(CreateDataPickerDto(dataPickerItemDto));
        }
        
        var requestField = _requestService.GetRequestField(RequestFormDatabaseField.TypeOfScaffoldControl);
        // Mandatory state is applied even when no saved type was found.
        SetControlState(requestField);
    }

    public override void SetValue()
    {
        var id = _requestFormControllerService.RequestModel?.ModTypeOfScaffoldId;
        var ds = _data.TypeOfScaffoldModels.Cast<CommonNoninjectables.Interfaces.ILabeledBaseModel>().ToList();
        // This lookup repeats the LoadData step. When it finds nothing, the current selection is
        // left as is instead of being cleared.
        var dataPickerItemDto = GetDataPickerItemDto(id, ds);
        if (dataPickerItemDto is not null)
        {
            SetValue(dataPickerItemDto);
        }
    }

    public override void Update()
    {
        // The scaffold type logic is resolved from the locator on each update.
        Update(ServiceLocator.Current.GetInstance<ITypeOfScaffoldControlLogic>());
    }

    public override void UpdateWithoutPropagation()
    {
        UpdateWithoutPropagation(ServiceLocator.Current.GetInstance<ITypeOfScaffoldControlLogic>());
    }
}
