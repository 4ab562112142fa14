/*
 * One drop-down choice: id, label, longer description and a deleted flag.
 */
namespace ZalreTia.CommonNoninjectables.DTOs
{
    using System;

    [Serializable]
    public class DropDownItemDto
    {
        public string Id { get; set; }

        public string Label { get; set; }

        public string Description { get; set; }

        public bool IsDeleted { get; set; }
    }
}
