/*
 * Extends IBaseModel with a settable Label string.
 */
namespace ZalreTia.CommonNoninjectables.Interfaces;

public interface ILabeledBaseModel : IBaseModel
{
    string Label { get; set; }
}
