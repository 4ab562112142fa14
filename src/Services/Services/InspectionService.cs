/*
 * Decides whether an inspection task may be marked ready to sync, and left-pads labels with zeros.
 * The async overload fetches the task's state from the inspection data service, looks up its
 * scaffold in the shared in-memory app data and converts its planned date, then passes all three
 * to the synchronous overload. That overload needs both a local task state and a non-null scaffold
 * id and date. Each public method is wrapped in logger Start/End calls.
 */
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;

namespace ZalreTia.Services.Services
{
    public class InspectionService : IInspectionService
    {
        private readonly ILoggerManager _loggerManager;
        private readonly IInspectionDataService _inspectionDataService;
        private readonly IAppDataContainer _data;

        public InspectionService(
            ILoggerManager loggerManager,
            IInspectionDataService inspectionDataService,
            IAppDataContainer data)
        {
            _loggerManager = loggerManager;
            _inspectionDataService = inspectionDataService;
            _data = data;
        }

        public string FormatLabel(string label)
        {
            _loggerManager.Start();

            // PadLeft to a width of six with '0' turns "42" into "000042"; a label of six or more
            // characters comes back unchanged.
            int totalWidth = 6;
            string result = label.PadLeft(totalWidth, '0');

            _loggerManager.End();
            return result;
        }

        public async Task<bool> IsReadyToSyncControlEnabled(InspectionTaskModel inspectionTaskModel)
        {
            _loggerManager.Start();

            InspectionTaskState inspectionTaskState = await _inspectionDataService.GetInspectionState(false, inspectionTaskModel);
            // A task whose ScaffoldId matches no loaded scaffold leaves this null, which makes the
            // final result false.
            ScaffoldModel? scaffold = _data.ScaffoldModels.FirstOrDefault(s => s.Id == inspectionTaskModel.ScaffoldId);
            DateTime? selectedPlannedInspectionDate = Convert.ToDateTime(inspectionTaskModel.PlannedInspectionDate);

            var result = IsReadyToSyncControlEnabled(inspectionTaskState, scaffold?.Id, selectedPlannedInspectionDate);

            _loggerManager.End();
            return result;
        }

        public bool IsReadyToSyncControlEnabled(InspectionTaskState inspectionTaskState, string? selectedScaffoldId, DateTime? selectedPlannedInspectionDate)
        {
            // Only these three local states can qualify; for any other state the &&
            // short-circuits, so scaffold and date are not checked at all.
            return (inspectionTaskState is InspectionTaskState.LocalInspectionTaskWithoutCriteria 
                or InspectionTaskState.LocalInspectionTaskWithCriteria 
                or InspectionTaskState.InspectionTaskWithLocalCriteria)
                && IsInspectionTaskValid(selectedScaffoldId, selectedPlannedInspectionDate);
        }

        /// <summary>
        /// Checks presence only: any non-null scaffold id and date pass, whatever their values.
        /// </summary>
        private bool IsInspectionTaskValid(string? scaffoldId, DateTime? plannedInspectionDate)
        {
            if (scaffoldId == null)
            {
                return false;
            }
            if (plannedInspectionDate == null)
            {
                return false;
            }
            return true;
        }
    }
}
