/*
 * One multi-select option: an id, the label shown and a deleted flag.
 */
namespace ZalreTia.CommonNoninjectables.DTOs
{
    using System;

    [Serializable]
    public class MultiSwitchItemDto
    {
        public string Id { get; set; }

        public string Label { get; set; }

        public bool IsDeleted { get; set; }
    }
}
