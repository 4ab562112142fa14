/*
 * State of a multi-select field; unlike the other list DTOs its two lists start null and must be
 * assigned before use.
 */
namespace ZalreTia.CommonNoninjectables.DTOs
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class MultiSwitchDto : AbstractBaseDto
    {
        public List<MultiSwitchItemDto> ItemsSource { get; set; }

        public List<MultiSwitchItemDto> SelectedItems { get; set; }
    }
}
