/*
 * Base class for form-field DTOs, holding the mandatory, enabled and dirty flags they inherit.
 */
namespace ZalreTia.CommonNoninjectables.DTOs
{
    using System;

    [Serializable]
    public abstract class AbstractBaseDto
    {
        public bool IsMandatory { get; set; }

        public bool IsEnabled { get; set; }

        public bool IsDirty { get; set; }
    }
}
