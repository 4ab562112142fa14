/*
 * State of a multi-line text field, holding the entered text.
 */
namespace ZalreTia.CommonNoninjectables.DTOs
{
    using System;

    [Serializable]
    public class MultilineEditorDto : AbstractBaseDto
    {
        public string Text { get; set; }
    }
}
