/*
 * Tests whether standardTime divides exactly by a slider step given as a string.
 */
namespace ZalreTia.ViewModel.Interfaces.Lem.WorkPackage.Logic;

public interface IWorkPackagesPageViewLogic
{
    bool IsTimeDividedEntirelyBySliderStep(double standardTime, string sliderStep);
}
