/*
 * Computes the description editor's text and enabled state from the requisition type and scaffold
 * currently selected in the request state service, reading scaffold details from the cached app
 * data. Update passes the current DescriptionDto and a lambda to the request logic helper; the
 * lambda sets Text and IsEnabled, then hands the DTO to the business-rule lock together with the
 * form controller's request model. Only an erect request leaves the editor open for typing, either
 * when no scaffold is chosen or when the chosen one has no description; every other case locks it.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Request.Logic;
using ZalreTia.Interfaces.Services.Request;
using ZalreTia.Interfaces.Consts;
using System.Linq;
using ZalreTia.CommonNoninjectables.Enums;

namespace ZalreTia.Services.Logic.Request
{
    /// <summary>
    /// Sets the description editor from the chosen scaffold's description; it is never hidden, only
    /// locked.
    /// </summary>
    public class DescriptionControlLogic
        : IDescriptionControlLogic
    {
        private readonly IRequestStateService _requestStateService;
        private readonly IRequestLogicHelper _requestLogicHelper;
        private readonly IAppDataContainer _data;
        private readonly IConstService _consts;
        private readonly IRequestService _requestService;
        private readonly IRequestFormControllerService _requestFormControllerService;

        public DescriptionControlLogic(
            IRequestStateService requestPageStateService,
            IRequestLogicHelper requestLogicHelper,
            IRequestService requestService,
            IRequestFormControllerService requestFormControllerService,
            IAppDataContainer data,
            IConstService consts)
        {
            _requestStateService = requestPageStateService;
            _requestLogicHelper = requestLogicHelper;
            _requestService = requestService;
            _requestFormControllerService = requestFormControllerService;
            _data = data;
            _consts = consts;
        }

        public MultilineEditorDto Update()
        {
            var updateResult = _requestLogicHelper.Update(_requestStateService.DescriptionDto,
                targetDto =>
                {
                    // The null-conditional reads turn a missing picker DTO into a null selection,
                    // which the branches below treat the same as nothing being picked.
                    DataPickerItemDto requisitionType = _requestStateService.RequisitionTypeDto?.SelectedItem;
                    DropDownItemDto scaffoldItemDto = _requestStateService.ScaffoldDto?.SelectedItem;

                    // A null type fails this test and takes the locked non-erect branch below.
                    if (requisitionType != null && requisitionType.Id == _consts.RequisitionType.Erect)
                    {
                        if (scaffoldItemDto != null)
                        {
                            // Single throws if the selected id matches no cached scaffold or more
                            // than one.
                            var scaffoldModel = _data.ScaffoldModels.Single(x => x.Id == scaffoldItemDto.Id);
                            // For erect requests an existing description is shown read-only;
                            // without one the editor is blank and editable.
                            if (!string.IsNullOrEmpty(scaffoldModel.Description))
                            {
                                targetDto.Text = scaffoldModel.Description;
                                targetDto.IsEnabled = false;
                            }
                            else
                            {
                                // Setting Text to empty replaces whatever the editor held, so on
                                // this path each update starts the editable description blank.
                                targetDto.Text = string.Empty;
                                targetDto.IsEnabled = true;
                            }
                        }
                        else
                        {
                            // An erect request with no scaffold chosen is handled like a scaffold
                            // without a description: blank and editable.
                            targetDto.Text = string.Empty;
                            targetDto.IsEnabled = true;
                        }
                    }
                    else
                    {
                        // Any non-erect type copies the scaffold description as is, null included,
                        // and always locks the editor.
                        if (scaffoldItemDto != null)
                        {
                            // Same lookup as in the erect branch, so it throws under the same
                            // conditions.
                            var scaffoldModel = _data.ScaffoldModels.Single(x => x.Id == scaffoldItemDto.Id);
                            targetDto.Text = scaffoldModel.Description;
                            targetDto.IsEnabled = false;
                        }
                        else
                        {
                            // With no scaffold and a non-erect or missing type, nothing can be
                            // typed: the editor is emptied and disabled.
                            targetDto.Text = string.Empty;
                            targetDto.IsEnabled = false;
                        }
                    }
                    // Runs on every path, after the rules above, so it can only further disable
                    // the editor.
                    _requestService.DisableDueToBusinessLogic(targetDto, RequestFormDatabaseField.DescriptionControl, _requestFormControllerService.RequestModel);
                    return targetDto;
                });

            // The helper's return value is passed on to the caller unchanged.
            return updateResult;
        }
    }
}
