/*
 * State of a date field; a null Value means no date is chosen, and the optional bounds limit what
 * may be picked.
 */
namespace ZalreTia.CommonNoninjectables.DTOs
{
    using System;

    [Serializable]
    public class DatePickerDto : AbstractBaseDto
    {
        public DateTime? Value { get; set; }

        public string Label { get; set; }

        public DateTime? MinimumDate { get; set; }

        public DateTime? MaximumDate { get; set; }

        public bool IsValid { get; set; }
    }
}
