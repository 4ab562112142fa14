/*
 * Sets the text and editability of the drop-off location editor from the selected requisition type
 * and scaffold held in shared request state. The lambda given to the request logic helper looks
 * the scaffold up by id in the cached scaffold models and copies its DropOffLocation into the
 * target DTO. Erect requests lock the field only when the scaffold has a location; non-erect
 * requests lock it whether or not a scaffold is chosen. The business-logic check runs last on
 * every path.
 */
using System.Linq;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Request.Logic;
using ZalreTia.Interfaces.Services.Request;

namespace ZalreTia.Services.Logic.Request
{
    /// <summary>
    /// Sets the drop-off location from the chosen scaffold; it is editable only for erect requests
    /// whose scaffold has no drop-off location.
    /// </summary>
    public class DropOffLocationControlLogic : IDropOffLocationControlLogic
    {
        private readonly IRequestStateService _requestStateService;
        private readonly IRequestLogicHelper _requestLogicHelper;
        private readonly IAppDataContainer _data;
        private readonly IConstService _consts;
        private readonly IRequestService _requestService;
        private readonly IRequestFormControllerService _requestFormControllerService;

        public DropOffLocationControlLogic(
            IRequestStateService requestPageStateService,
            IRequestLogicHelper requestLogicHelper,
            IAppDataContainer appDataContainer,
            IConstService consts,
            IRequestService requestService,
            IRequestFormControllerService requestFormControllerService)
        {
            _requestStateService = requestPageStateService;
            _requestLogicHelper = requestLogicHelper;
            _data = appDataContainer;
            _consts = consts;
            _requestService = requestService;
            _requestFormControllerService = requestFormControllerService;
        }

        public MultilineEditorDto Update()
        {
            var targetDto = _requestLogicHelper.Update(_requestStateService.DropOffLocationDto, targetDto =>
            {
                // A null RequisitionTypeDto or no selection counts as non-erect below.
                var requisitionItemDto = _requestStateService.RequisitionTypeDto?.SelectedItem;
                var scaffoldItemDto = _requestStateService.ScaffoldDto?.SelectedItem;

                // Example: an erect request whose scaffold has an empty location gives an empty,
                // editable field, while the same scaffold under any other type gives an empty,
                // locked one.
                if (requisitionItemDto != null && requisitionItemDto.Id == _consts.RequisitionType.Erect)
                {
                    if (scaffoldItemDto != null)
                    {
                        // Throws if the selected id is absent from ScaffoldModels or matches more
                        // than one entry.
                        var scaffold = _data.ScaffoldModels.Single(x => x.Id == scaffoldItemDto.Id);

                        // A scaffold with a drop-off location forces and locks it, replacing any
                        // text the user typed.
                        if (!string.IsNullOrEmpty(scaffold.DropOffLocation))
                        {
                            targetDto.Text = scaffold.DropOffLocation;
                            targetDto.IsEnabled = false;
                        }
                        else
                        {
                            // A scaffold without a location clears the field, discarding earlier
                            // text, and lets the user type one.
                            targetDto.Text = string.Empty;
                            targetDto.IsEnabled = true;
                        }
                    }
                    else
                    {
                        // Erect with no scaffold: the field is empty and editable.
                        targetDto.Text = string.Empty;
                        targetDto.IsEnabled = true;
                    }
                }
                else
                {
                    if (scaffoldItemDto != null)
                    {
                        var scaffold = _data.ScaffoldModels.Single(x => x.Id == scaffoldItemDto.Id);

                        // For non-erect requests the scaffold's drop-off location is copied as-is,
                        // null or empty included, and always locked.
                        targetDto.Text = scaffold.DropOffLocation;
                        targetDto.IsEnabled = false;
                    }
                    else
                    {
                        // With no scaffold, a non-erect request gets an empty, locked field.
                        targetDto.Text = string.Empty;
                        targetDto.IsEnabled = false;
                    }
                }

                // Called after every branch, so the check sees the values the branches set and
                // nothing after it in this lambda overwrites them.
                _requestService.DisableDueToBusinessLogic(targetDto, RequestFormDatabaseField.DropOffLocationControl, _requestFormControllerService.RequestModel);
                return targetDto;
            });

            return targetDto;
        }
    }
}
