/*
 * Maps labeled models and people to the small item DTOs used by drop-downs, data pickers and
 * multi-switches, copying Id, Label and IsDeleted. Every method returns null for a null model, so
 * callers must handle null items.
 */
using ZalreTia.Interfaces.Helpers;
using ZalreTia.CommonNoninjectables.Interfaces;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.CommonNoninjectables.Classes;

namespace ZalreTia.Forms.Controls.RequestFormControls.Helpers
{
    public class RequestFormModelToDtoHelper : IRequestFormModelToDtoHelper
    {

        /// <summary>
        /// This is the only variant that carries the optional description into the DTO.
        /// </summary>
        public DropDownItemDto CreateDropDownItemDto(ILabeledBaseModel model, string description = null)
        {
            if (model == null)
                return null;

            return new DropDownItemDto
            {
                Id = model.Id,
                Label = model.Label,
                Description = description,
                IsDeleted = model.IsDeleted
            };
        }

        public DataPickerItemDto CreateDataPickerItemDto(ILabeledBaseModel model, string description = null)
        {
            if (model == null)
                return null;

            return new DataPickerItemDto
            {
                Id = model.Id,
                Label = model.Label,
                IsDeleted = model.IsDeleted
            };
        }

        /// <summary>
        /// A person's label is the last name, a space, then the first name. LastName "B" and
        /// FirstName "A" give "B A", and a null part concatenates as empty text, so LastName "B"
        /// with no first name gives "B ".
        /// </summary>
        public DataPickerItemDto CreateDataPickerItemDto(PersonModel model)
        {
            if (model == null)
                return null;

            return new DataPickerItemDto
            {
                Id = model.Id,
                Label = model.LastName + " " + model.FirstName,
                IsDeleted = model.IsDeleted
            };
        }
        public MultiSwitchItemDto CreateMultiSwitchItemDto(ILabeledBaseModel model)
        {
            if (model == null)
                return null;

            return new MultiSwitchItemDto
            {
                Id = model.Id,
                Label = model.Label,
                IsDeleted = model.IsDeleted
            };
        }
    }
}
