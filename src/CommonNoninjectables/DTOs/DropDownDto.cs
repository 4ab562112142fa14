/*
 * State of a drop-down field: the chosen item and an item list that starts empty, never null.
 */
namespace ZalreTia.CommonNoninjectables.DTOs
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class DropDownDto : AbstractBaseDto
    {
        public DropDownItemDto SelectedItem { get; set; }

        public List<DropDownItemDto> ItemSource { get; set; } = new List<DropDownItemDto>();
    }
}
