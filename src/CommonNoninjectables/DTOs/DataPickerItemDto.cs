/*
 * One picker choice: an id, the text shown and a deleted flag.
 */
namespace ZalreTia.CommonNoninjectables.DTOs
{
    using System;

    [Serializable]
    public class DataPickerItemDto
    {
        public string Id { get; set; }

        public string Label { get; set; }

        public bool IsDeleted { get; set; }
    }
}
