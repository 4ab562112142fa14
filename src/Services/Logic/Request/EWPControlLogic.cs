/*
 * Sets the EWP entry's text and editability from the selected requisition type and scaffold,
 * keeping text already in the entry where the rules allow. The lambda given to the request logic
 * helper looks the scaffold up by id in the cached models and compares its Ewp with the entry's
 * current Text. Erect requests prefill an empty entry from the scaffold; other types clear the
 * entry only when it still holds the scaffold's value. The entry stays editable except for a
 * non-erect request with no scaffold, and the business-logic check runs last.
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
    /// Sets the EWP field from the request type and chosen scaffold, keeping any text the user has
    /// already typed where the rules allow it.
    /// </summary>
    public class EWPControlLogic : IEWPControlLogic
    {
        private readonly IRequestStateService _requestStateService;
        private readonly IRequestLogicHelper _requestLogicHelper;
        private readonly IAppDataContainer _data;
        private readonly IConstService _consts;
        private readonly IRequestService _requestService;
        private readonly IRequestFormControllerService _requestFormControllerService;

        public EWPControlLogic(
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

        public EntryDto Update()
        {
            var targetDto = _requestLogicHelper.Update(_requestStateService.EWPDto, targetDto =>
            {
                // These reads use no null-conditional, unlike the sibling controls, so
                // RequisitionTypeDto and ScaffoldDto must both be non-null before Update runs.
                var requisitionItemDto = _requestStateService.RequisitionTypeDto.SelectedItem;
                var scaffoldItemDto = _requestStateService.ScaffoldDto.SelectedItem;

                if (requisitionItemDto != null && requisitionItemDto.Id == _consts.RequisitionType.Erect)
                {
                    if (scaffoldItemDto != null)
                    {
                        // Throws when the selected id is missing from ScaffoldModels or appears
                        // there more than once.
                        var scaffold = _data.ScaffoldModels.Single(x => x.Id == scaffoldItemDto.Id);

                        if (!string.IsNullOrEmpty(scaffold.Ewp))
                        {
                            // Only an empty entry is prefilled. Example: with scaffold Ewp "X", an
                            // empty Text becomes "X", while Text "Y" stays "Y".
                            if (string.IsNullOrEmpty(targetDto.Text))
                            {
                                targetDto.Text = scaffold.Ewp;
                            }

                            targetDto.IsEnabled = true;
                        }
                        else
                        {
                            // A scaffold without an EWP clears the entry even when the user had
                            // typed into it.
                            targetDto.Text = string.Empty;
                            targetDto.IsEnabled = true;
                        }
                    }
                    else
                    {
                        targetDto.Text = string.Empty;
                        targetDto.IsEnabled = true;
                    }
                }
                else
                {
                    if (scaffoldItemDto != null)
                    {
                        var scaffold = _data.ScaffoldModels.Single(x => x.Id == scaffoldItemDto.Id);

                        // Clears only a value that still equals the scaffold's own EWP, as it was
                        // likely prefilled by an earlier erect selection; user-typed text stays.
                        if (!string.IsNullOrEmpty(targetDto.Text) && targetDto.Text == scaffold.Ewp)
                        {
                            // Example: with scaffold Ewp "X", Text "X" becomes empty, while Text
                            // "Y" is kept.
                            targetDto.Text = string.Empty;
                        }

                        targetDto.IsEnabled = true;
                    }
                    else
                    {
                        // A non-erect request with no scaffold leaves the entry empty and locked,
                        // the only locked case before the business-logic check.
                        targetDto.Text = string.Empty;
                        targetDto.IsEnabled = false;
                    }
                }

                _requestService.DisableDueToBusinessLogic(targetDto, RequestFormDatabaseField.EWPControl, _requestFormControllerService.RequestModel);

                return targetDto;
            });

            return targetDto;
        }
    }
}
