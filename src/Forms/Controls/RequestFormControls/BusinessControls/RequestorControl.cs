/*
 * Read-only data-picker control that shows the request's requestor. This is the person named by
 * RequestorId, or the current user's person when the request has none.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Request.Logic;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls;

/// <summary>
/// Represents the control used for selecting the requestor of a request. 
/// </summary>
public class RequestorControl : AbstractDataPicker
{
    private readonly IUserManager _userManager;

    public RequestorControl()
    {
        _userManager = CommonServiceLocator.ServiceLocator.Current.GetInstance<IUserManager>();
    }

    public override void LoadData()
    {
        DataPickerItemDto requestor;

        // Single throws unless exactly one person has the matching id, so PersonModels must hold
        // exactly one match for whichever lookup runs.
        if (_requestFormControllerService.RequestModel?.RequestorId != null)
        {
            var person = _data.PersonModels.Single(x => x.Id == _requestFormControllerService.RequestModel?.RequestorId);
            requestor = CreateDataPickerItemDto(person);
        }
        else
        {
            var person = _data.PersonModels.Single(x => x.Id == _userManager.CurrentUser.PersonId);
            requestor = CreateDataPickerItemDto(person);
        }

        SetControlInitialData(CreateDataPickerDto(requestor));
        // The control is disabled after every load, so the requestor cannot be changed through it.
        IsEnabled = false;
    }

    public override void SetValue()
    {
    }

    public override void Update()
    {
        Update(CommonServiceLocator.ServiceLocator.Current.GetInstance<IRequestorControlLogic>());
    }

    public override void UpdateWithoutPropagation()
    {
        UpdateWithoutPropagation(CommonServiceLocator.ServiceLocator.Current.GetInstance<IRequestorControlLogic>());
    }

    private DataPickerItemDto CreateDataPickerItemDto(PersonModel personModel)
    {
        // The label puts the last name first and the first name second, separated by one space.
        return new DataPickerItemDto
        {
            Id = personModel.Id,
            Label = $"{personModel.LastName} {personModel.FirstName}",
            IsDeleted = personModel.IsDeleted
        };
    }
}
