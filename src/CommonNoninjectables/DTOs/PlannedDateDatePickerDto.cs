/*
 * Date field holding two nullable dates, a planned date and a forecast dismantle date; IsVisible
 * defaults to false, unlike the other DTOs.
 */
namespace ZalreTia.CommonNoninjectables.DTOs
{
    using System;

    [Serializable]
    public class PlannedDateDatePickerDto : AbstractBaseDto
    {
        public DateTime? PlannedDateValue { get; set; }

        public DateTime? ForecastDismantleDateValue { get; set; }

        public string Label { get; set; }

        public bool IsVisible { get; set; }
    }
}
