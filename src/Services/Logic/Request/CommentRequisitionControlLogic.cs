/*
 * Works out the requisition comment editor's state. It runs the shared request helper's Update
 * over the editor DTO that the request state service holds. The only rule it applies is the
 * business-rule check against the request model held by the form controller service.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Request.Logic;
using ZalreTia.Interfaces.Services.Request;

namespace ZalreTia.Services.Logic.Request
{
	/// <summary>
	/// The requisition comment has no data of its own to load; its state comes only from the
	/// business-rule lock for the current request.
	/// </summary>
	public class CommentRequisitionControlLogic : ICommentRequisitionControlLogic
	{
		private readonly IRequestStateService _requestStateService;
		private readonly IRequestLogicHelper _requestLogicHelper;
        private readonly IRequestService _requestService;
        private readonly IRequestFormControllerService _requestFormControllerService;

        public CommentRequisitionControlLogic(IRequestStateService requestPageStateService, IRequestLogicHelper requestLogicHelper, IRequestService requestService, IRequestFormControllerService requestFormControllerService)
		{
			_requestStateService = requestPageStateService;
			_requestLogicHelper = requestLogicHelper;
			_requestService = requestService;
			_requestFormControllerService = requestFormControllerService;
		}

        /// <summary>
        /// The callback changes no text. Its only step is the DisableDueToBusinessLogic call for
        /// CommentRequisitionControl. It hands back the same DTO instance, and the helper's result
        /// is returned unchanged.
        /// </summary>
        public MultilineEditorDto Update()
		{
            return _requestLogicHelper.Update(_requestStateService.CommentRequisitionDto, targetDto =>
            {
	            _requestService.DisableDueToBusinessLogic(
		            targetDto,
		            RequestFormDatabaseField.CommentRequisitionControl,
		            _requestFormControllerService.RequestModel);
                return targetDto;
            });
        }
    }
}
