/*
 * Work package persistence whose Save also takes the scaffold model and a flag that controls
 * whether workers are added automatically.
 */
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.ViewModel.LEM.WorkPackagePage;
using System.Threading.Tasks;

namespace ZalreTia.ViewModel.Interfaces.Lem.WorkPackage.Logic;

public interface IWorkPackagePersistenceLogic : IPersistenceLogic<WorkPackagePageState>
{
    Task Save(WorkPackagePageState pageState, ScaffoldModel scaffoldModel, bool addWorkersAutomatically);
}
