/*
 * Offers one static method that returns a new, empty scaffold list on each call.
 */
using ZalreTia.CommonNoninjectables.Models;

namespace ZalreTia.ViewModel.LEM.WorkPackagePage.Logic;

public class DataLoader
{
    public static List<ScaffoldModel> GetScaffoldModels()
    {
        return new List<ScaffoldModel>();
    }
}
