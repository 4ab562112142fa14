/*
 * Refreshes the requestor picker by listing only people flagged as requestors and carrying over
 * the selection already held in the shared request state.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.Interfaces.Request.Logic;
using ZalreTia.Interfaces.Services.Request;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Helpers;

namespace ZalreTia.Services.Logic.Request;

public class RequestorControlLogic : IRequestorControlLogic
{
    private readonly IRequestStateService _requestStateService;
    private readonly IRequestLogicHelper _requestLogicHelper;
    private readonly IAppDataContainer _data;
    private readonly IRequestFormModelToDtoHelper _requestFormModelToDtoHelper;

    public RequestorControlLogic(IRequestStateService requestPageStateService, IRequestLogicHelper requestLogicHelper, IAppDataContainer data, IRequestFormModelToDtoHelper requestFormModelToDtoHelper)
    {
        _requestStateService = requestPageStateService;
        _requestLogicHelper = requestLogicHelper;
        _data = data;
        _requestFormModelToDtoHelper = requestFormModelToDtoHelper;
    }

    public DataPickerDto Update()
    {
        return _requestLogicHelper.Update<DataPickerDto>(_requestStateService.RequestorDto, targetDto =>
        {
            // The filter runs on each refresh, so the list follows the current IsRequestor flags
            // in the data container.
            targetDto.ItemSource = _data.PersonModels.Where(x => x.IsRequestor)
                .Select(x => _requestFormModelToDtoHelper.CreateDataPickerItemDto(x)).ToList();
            // The selection is taken straight from the shared state's requestor DTO, so rebuilding
            // the list here does not change which person is selected.
            targetDto.SelectedItem = _requestStateService.RequestorDto.SelectedItem;
            return targetDto;
        });
    }
}
