/*
 * Declares factories that turn an ILabeledBaseModel into drop-down, data-picker or multi-switch
 * item DTOs, with a PersonModel overload for data pickers. The description is optional and
 * defaults to null.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Interfaces;
using ZalreTia.CommonNoninjectables.Models;

namespace ZalreTia.Interfaces.Helpers
{
    public interface IRequestFormModelToDtoHelper
    {
        DropDownItemDto CreateDropDownItemDto(ILabeledBaseModel model, string description = null);
        DataPickerItemDto CreateDataPickerItemDto(ILabeledBaseModel model, string description = null);
        DataPickerItemDto CreateDataPickerItemDto(PersonModel model);
        MultiSwitchItemDto CreateMultiSwitchItemDto(ILabeledBaseModel model);
    }
}
