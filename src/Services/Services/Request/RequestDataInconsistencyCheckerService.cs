/*
 * Decides whether a stored request no longer matches its reference data and returns a HarmedResult
 * built from a list of HarmedCode values. The async IsHarmed loads the harm flags for the request
 * by id and passes them to the synchronous overload. That overload resets the shared _harmedCodes
 * list and first adds codes from flags on the request model itself. It then runs a fixed sequence
 * of private checks, each appending at most one code. A broken request form skips every other
 * check, and codes appear in the order the checks run.
 */
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services.Request;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ZalreTia.Services.Services.Request
{
    public class RequestDataInconsistencyCheckerService : IRequestDataInconsistencyCheckerService
    {
        private readonly ILoggerManager _loggerManager;
        private readonly IQueryDb _queryDb;
        private readonly IRequestService _requestService;

        /// <summary>
        /// Working list for the current evaluation. The Check helpers append to it instead of
        /// returning values, so it must be assigned before they run. Each IsHarmed call creates a
        /// new list, so codes from a previous request never carry over.
        /// </summary>
        private List<HarmedCode> _harmedCodes;

        public RequestDataInconsistencyCheckerService(ILoggerManager logManager, IQueryDb queryDb, IRequestService requestService)
        {
            _loggerManager = logManager;
            _queryDb = queryDb;
            _requestService = requestService;
        }

        /// <summary>
        /// Queries harm info by requestModel.Id and delegates to the overload below. The returned
        /// list must contain an entry with that id unless the model is already marked broken,
        /// because the overload looks it up with First.
        /// </summary>
        public async Task<HarmedResult> IsHarmed(RequestModel requestModel)
        {
            var requestHarmInfoList = await _queryDb.GetRequestHarmInfoDto(requestModel.Id);
            return IsHarmed(requestModel, requestHarmInfoList);
        }
        
        public HarmedResult IsHarmed(RequestModel requestModel, List<RequestHarmInfoDto> requestHarmInfoList)
        {
            // Start and End bracket the evaluation in the logger, and both return paths call End,
            // so any new early return should call it as well.
            _loggerManager.Start(nameof(IsHarmed));

            _harmedCodes = new List<HarmedCode>();

            // A broken request form returns with RequestFormIsBroken as its only code. The harm
            // info list is never read on this path, so it does not need an entry for this request.
            if (requestModel.IsBroken)
            {
                _harmedCodes.Add(HarmedCode.RequestFormIsBroken);
                _loggerManager.End("8094540");
                return new HarmedResult(_harmedCodes);
            }

            // Model-level flags are checked before the reference-data flags, so their codes come
            // first in the result. Both of these can be present at the same time.
            if (requestModel.IsTemplateOrCriteriaChanged)
            {
                _harmedCodes.Add(HarmedCode.TemplateOrCriteriaChanged);
            }

            if (requestModel.IsOverwritten)
            {
                _harmedCodes.Add(HarmedCode.RequestIsOverwritten);
            }

            // First throws InvalidOperationException when no entry has this request's id. If
            // several entries match, only the first one is checked.
            var requestHarmInfoDto = requestHarmInfoList.First(x => x.RequestId == requestModel.Id);
            CheckRequestor(requestHarmInfoDto);
            CheckProject(requestHarmInfoDto);
            CheckArea(requestHarmInfoDto);
            CheckScaffold(requestHarmInfoDto);
            CheckCostCode1(requestHarmInfoDto);
            CheckCostCode2(requestHarmInfoDto);
            CheckCostCode3(requestHarmInfoDto);
            CheckRequisition(requestHarmInfoDto);
            CheckDiscipline(requestHarmInfoDto);
            CheckModTypeOfScaffold(requestHarmInfoDto);
            CheckModBuildDismantleRatio(requestHarmInfoDto);
            // Only the requisition type check depends on whether the request is read-only, which
            // the request service decides from the model.
            CheckRequisitionType(requestHarmInfoDto, _requestService.RequestIsReadOnly(requestModel));
            CheckRequestFormTemplate(requestHarmInfoDto);

            _loggerManager.End("9028026");
            return new HarmedResult(_harmedCodes);
        }

        private void CheckRequestor(RequestHarmInfoDto requestHarmInfoDto)
        {
            // Each harm flag is a nullable bool. Null and false both mean no harm, and true adds
            // exactly one code. Every check below repeats this pattern with its own flag and code.
            if (requestHarmInfoDto.RequestorIsHarmed != null
                && (bool)requestHarmInfoDto.RequestorIsHarmed)
            {
                _harmedCodes.Add(HarmedCode.WorkerNotExist);
            }
        }

        private void CheckProject(RequestHarmInfoDto requestHarmInfoDto)
        {
            if (requestHarmInfoDto.ProjectIsHarmed != null
                && (bool)requestHarmInfoDto.ProjectIsHarmed)
            {
                _harmedCodes.Add(HarmedCode.ProjectNotExist);
            }
        }

        private void CheckArea(RequestHarmInfoDto requestHarmInfoDto)
        {
            if (requestHarmInfoDto.AreaIsHarmed != null
                && (bool)requestHarmInfoDto.AreaIsHarmed)
            {
                _harmedCodes.Add(HarmedCode.AreaNotExist);
            }
        }

        private void CheckScaffold(RequestHarmInfoDto requestHarmInfoDto)
        {
            if (requestHarmInfoDto.ScaffoldIsHarmed != null
                && (bool)requestHarmInfoDto.ScaffoldIsHarmed)
            {
                _harmedCodes.Add(HarmedCode.ScaffoldNotExist);
            }
        }

        private void CheckCostCode1(RequestHarmInfoDto requestHarmInfoDto)
        {
            if (requestHarmInfoDto.CostCode1IsHarmed != null
                && (bool)requestHarmInfoDto.CostCode1IsHarmed)
            {
                _harmedCodes.Add(HarmedCode.CostCode1NotExist);
            }
        }

        private void CheckCostCode2(RequestHarmInfoDto requestHarmInfoDto)
        {
            if (requestHarmInfoDto.CostCode2IsHarmed != null
                && (bool)requestHarmInfoDto.CostCode2IsHarmed)
            {
                _harmedCodes.Add(HarmedCode.CostCode2NotExist);
            }
        }

        private void CheckCostCode3(RequestHarmInfoDto requestHarmInfoDto)
        {
            if (requestHarmInfoDto.CostCode3IsHarmed != null
                && (bool)requestHarmInfoDto.CostCode3IsHarmed)
            {
                _harmedCodes.Add(HarmedCode.CostCode3NotExist);
            }
        }

        private void CheckRequisition(RequestHarmInfoDto requestHarmInfoDto)
        {
            if (requestHarmInfoDto.RequisitionIsHarmed != null
                && (bool)requestHarmInfoDto.RequisitionIsHarmed)
            {
                _harmedCodes.Add(HarmedCode.RequisitionNotExist);
            }
        }

        private void CheckDiscipline(RequestHarmInfoDto requestHarmInfoDto)
        {
            if (requestHarmInfoDto.DisciplineIsHarmed != null
                && (bool)requestHarmInfoDto.DisciplineIsHarmed)
            {
                _harmedCodes.Add(HarmedCode.DisciplineNotExist);
            }
        }

        private void CheckModTypeOfScaffold(RequestHarmInfoDto requestHarmInfoDto)
        {
            if (requestHarmInfoDto.ModTypeOfScaffoldIsHarmed != null
                && (bool)requestHarmInfoDto.ModTypeOfScaffoldIsHarmed)
            {
                _harmedCodes.Add(HarmedCode.ModTypeOfScaffoldNotExist);
            }
        }

        private void CheckModBuildDismantleRatio(RequestHarmInfoDto requestHarmInfoDto)
        {
            if (requestHarmInfoDto.ModBuildDismantleRatioIsHarmed != null
                && (bool)requestHarmInfoDto.ModBuildDismantleRatioIsHarmed)
            {
                _harmedCodes.Add(HarmedCode.ModBuildDismantleRatioNotExist);
            }
        }

        private void CheckRequisitionType(RequestHarmInfoDto requestHarmInfoDto, bool requestIsReadOnly)
        {
            if (requestHarmInfoDto.RequisitionTypeIsHarmed != null
                && (bool)requestHarmInfoDto.RequisitionTypeIsHarmed)
            {
                // On a read-only request a harmed requisition type is reported as
                // RequestFormIsBroken, otherwise as RequisitionTypeAndScaffoldToRecheck. Unlike
                // the early return at the top, this path keeps the codes already collected. For
                // example, a read-only request with a harmed area and a harmed requisition type
                // yields AreaNotExist followed by RequestFormIsBroken.
                if (requestIsReadOnly)
                {
                    _harmedCodes.Add(HarmedCode.RequestFormIsBroken);
                }
                else
                {
                    _harmedCodes.Add(HarmedCode.RequisitionTypeAndScaffoldToRecheck);
                }
            }
        }

        private void CheckRequestFormTemplate(RequestHarmInfoDto requestHarmInfoDto)
        {
            if (requestHarmInfoDto.RequestFormTemplateIsHarmed != null
                && (bool)requestHarmInfoDto.RequestFormTemplateIsHarmed)
            {
                _harmedCodes.Add(HarmedCode.RequestFormTemplateNotExist);
            }
        }
    }
}
