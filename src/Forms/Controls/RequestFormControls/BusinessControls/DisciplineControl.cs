/*
 * Shows the request's discipline in a data picker whose items come from the discipline models in
 * _data. On load, the active models are copied into a new list and the inactive model that matches
 * the request's DisciplineId is added to it. The matching item then becomes the initial selection,
 * and the field state from the request service is applied. SetValue repeats the lookup, but only
 * against the active models.
 */
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Interfaces;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Request.Logic;
using System.Collections.Generic;
using System.Linq;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls
{
    public class DisciplineControl : AbstractDataPicker
    {
        public DisciplineControl() => Dependents = new List<RequestFormDatabaseField>();

        public override void LoadData()
        {
            // ToList builds a new list, so the inactive entry added next leaves
            // _data.DisciplineModels untouched. Cast throws if any element does not implement
            // ILabeledBaseModel.
            var disciplineModelList = _data.DisciplineModels.Cast<ILabeledBaseModel>().ToList();

            AddInactiveDiscipline(disciplineModelList);

            var dataPickerItem = GetDataPickerItemDto(_requestFormControllerService.RequestModel?.DisciplineId, disciplineModelList);

            // When no item matches, for example when the request has no discipline, no initial
            // data is set, but the field state below is still applied.
            if (dataPickerItem != null)
                SetControlInitialData(CreateDataPickerDto(dataPickerItem));

            RequestField field = _requestService.GetRequestField(RequestFormDatabaseField.DisciplineControl);
            SetControlState(field);
        }

        public override void SetValue()
        {
            // Unlike LoadData, this searches only the active models, because the inactive lookup
            // is not repeated here.
            var dataPickerItem = GetDataPickerItemDto(_requestFormControllerService.RequestModel?.DisciplineId, _data.DisciplineModels.Cast<ILabeledBaseModel>().ToList());

            if (dataPickerItem != null)
                SetValue(dataPickerItem);
        }

        public override void Update() => Update(ServiceLocator.Current.GetInstance<IDisciplineControlLogic>());

        public override void UpdateWithoutPropagation() => UpdateWithoutPropagation(ServiceLocator.Current.GetInstance<IDisciplineControlLogic>());

        /// <summary>
        /// Adds at most one model: the first inactive model whose Id equals the request's
        /// DisciplineId. With no request model, no id, or no match, the list stays unchanged.
        /// </summary>
        private void AddInactiveDiscipline(List<ILabeledBaseModel> disciplineModelList)
        {
            if (_requestFormControllerService.RequestModel?.DisciplineId != null)
            {
                var deletedDiscipline = _data.InactiveDisciplineModels.FirstOrDefault(c => c.Id == _requestFormControllerService.RequestModel.DisciplineId);

                if (deletedDiscipline != null)
                    disciplineModelList.Add(deletedDiscipline);
            }
        }
    }
}
