/*
 * Feeds a multi-switch control with additional conditions for the current request, reading
 * everything from in-memory data collections rather than from a service call. LoadData builds a
 * DTO from two lists, the conditions that can be switched and the ones already linked to the
 * request, and passes it to the base view refresh. Update and UpdateWithoutPropagation resolve the
 * conditions logic from the service locator on each call and delegate to the inherited overloads.
 */
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Request.Logic;
using System.Collections.Generic;
using System.Linq;
using CommonServiceLocator;
using ZalreTia.Interfaces.Services.Request;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls
{
    public class AdditionalConditionsControl : AbstractMultiSwitch
    {

        public AdditionalConditionsControl()
        {
            // An empty dependents list means this control names no other fields to recompute when
            // it changes.
            Dependents = new List<RequestFormDatabaseField>();
        }

        #region Methods from IAbstractControl

        public override void LoadData()
        {
            MultiSwitchDto multiSwitchDto = GetDtoFromCache();
            // GetDtoFromCache assigns both lists only when the request has an id, so without an id
            // the view is left as it is.
            if (multiSwitchDto?.ItemsSource != null && multiSwitchDto.SelectedItems != null)
            {
                RefreshView(multiSwitchDto);
            }
        }

        #endregion

        #region Methods from IAbstractComputableControl

        public override void Update()
        {
            Update(ServiceLocator.Current.GetInstance<IAdditionalConditionsControlLogic>());
        }

        public override void UpdateWithoutPropagation()
        {
            UpdateWithoutPropagation(ServiceLocator.Current.GetInstance<IAdditionalConditionsControlLogic>());
        }

        #endregion

        #region Protected methods

        protected MultiSwitchDto GetDtoFromCache()
        {
            // With no request model or no id, the returned DTO keeps whatever lists the
            // MultiSwitchDto constructor sets.
            string requestId = _requestFormControllerService.RequestModel?.Id;
            MultiSwitchDto multiSwitchDto = new MultiSwitchDto();

            if (requestId != null)
            {
                List<MultiSwitchItemDto> multiSwitchItemDtoList = new List<MultiSwitchItemDto>();
                // Only conditions that are active and not deleted are offered as choices.
                IList<JobsiteAdditionalConditionModel> jobsiteAdditionalCondition = _data.JobsiteAdditionalConditionModels.Where(x => !x.IsDeleted && x.IsActive).ToList();
                foreach (JobsiteAdditionalConditionModel model in jobsiteAdditionalCondition)
                {
                    multiSwitchItemDtoList.Add(CreateMultiSwitchItemDto(model));
                }

                List<MultiSwitchItemDto> selectedItemDtoList = GetSelectedItemDtoListFromCache();
                multiSwitchDto.ItemsSource = multiSwitchItemDtoList;
                multiSwitchDto.SelectedItems = selectedItemDtoList;
            }

            return multiSwitchDto;
        }

        protected List<MultiSwitchItemDto> GetSelectedItemDtoListFromCache()
        {
            string requestId =  _requestFormControllerService.RequestModel?.Id;
            List<MultiSwitchItemDto> multiSwitchItemDtoList = new List<MultiSwitchItemDto>();
            if (requestId != null)
            {
                IEnumerable<RequestJobsiteAdditionalConditionModel> selectedRequestJobsiteAdditionalConditionList = _data.RequestJobsiteAdditionalConditionModels;
                // This is an inner join on JobsiteAdditionalConditionId = Id. A link row for
                // request "R1" pointing to condition 7 yields condition 7, and a link whose
                // condition id matches no condition is dropped. Filtering uses the link's
                // RequestId and IsDeleted, not the condition's own flags, so a selected condition
                // that is inactive still appears and carries its own IsDeleted flag into the copy.
                List<JobsiteAdditionalConditionModel> selectedJobsiteAdditionalConditionList = selectedRequestJobsiteAdditionalConditionList.Join(_data.JobsiteAdditionalConditionModels, b => b.JobsiteAdditionalConditionId, a => a.Id, (b, a) => new { requestJobsiteAdditionalCondition = b, jobsiteAdditionalCondition = a })
                    .Where(a => a.requestJobsiteAdditionalCondition.RequestId == requestId && !a.requestJobsiteAdditionalCondition.IsDeleted)
                    .Select(a => new JobsiteAdditionalConditionModel() { Id = a.jobsiteAdditionalCondition.Id, Label = a.jobsiteAdditionalCondition.Label, IsDeleted = a.jobsiteAdditionalCondition.IsDeleted })
                    .ToList();

                foreach (JobsiteAdditionalConditionModel model in selectedJobsiteAdditionalConditionList)
                {
                    multiSwitchItemDtoList.Add(CreateMultiSwitchItemDto(model));
                }
            }

            return multiSwitchItemDtoList;
        }

        #endregion
    }
}
