/*
 * Inspection task persistence: the generic loading members, plus an async Save of an
 * InspectionTaskPageState.
 */
using ZalreTia.ViewModel.Inspections.InspectionTaskPage;
using System.Threading.Tasks;

namespace ZalreTia.ViewModel.Interfaces.InspectionTask.Logic;

public interface IInspectionTaskPersistenceLogic : IPersistenceLogic<InspectionTaskPageState>
{
    Task Save(InspectionTaskPageState pageState);
}
