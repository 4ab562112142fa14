/*
 * State of a picker field: the selected item, the items to choose from, and whether the field is
 * shown.
 */
namespace ZalreTia.CommonNoninjectables.DTOs
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class DataPickerDto : AbstractBaseDto
    {
        public DataPickerItemDto SelectedItem { get; set; }

        /// <summary>
        /// Starts as an empty list, so callers can add items without a null check; IsVisible also
        /// defaults to true.
        /// </summary>
        public List<DataPickerItemDto> ItemSource { get; set; } = new List<DataPickerItemDto>();

        public bool IsVisible { get; set; } = true;
    }
}
