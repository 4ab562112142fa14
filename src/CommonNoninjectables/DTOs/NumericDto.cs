/*
 * State of a numeric field: a double value and visibility, which defaults to true.
 */
namespace ZalreTia.CommonNoninjectables.DTOs
{
    using System;

    [Serializable]
    public class NumericDto : AbstractBaseDto
    {
        public double Value { get; set; }

        public bool IsVisible { get; set; } = true;
    }
}
