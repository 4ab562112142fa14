/*
 * Builds a single message string from a list of HarmedCode values.
 */
using ZalreTia.CommonNoninjectables.Enums;

namespace ZalreTia.ViewModel.Interfaces;

public interface IMessageCreatorHelper
{
    string PrepareHarmedMessage(List<HarmedCode> harmedCodes);
}
