/*
 * Supplies the labels for three cost code fields. It prefers the per-jobsite labels from the app
 * data container and falls back to translated default texts when the jobsite leaves a label null.
 */
using ZalreTia.Forms.Controls.RequestFormControls.Helpers;
using ZalreTia.Forms.Interfaces;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Services;

namespace ZalreTia.Forms.Controls.RequestFormControls.Helpers
{
    public class RequestFormRenderLabelHelper : IRequestFormRenderLabelHelper
    {
        private readonly IAppDataContainer _data;
        private readonly ITranslationService _translationService;

        public RequestFormRenderLabelHelper(IAppDataContainer dataContainer, ITranslationService translationService)
        {
            _data = dataContainer;
            _translationService = translationService;
        }

        public string GetCostCode1Label()
        {
            // Only null triggers the fallback, so an empty jobsite label is returned as is.
            // _data.Jobsite must be set, or this throws NullReferenceException.
            return _data.Jobsite.CostCode1Label ?? _translationService.GetText("group:Mobile_Main;key:RequestForm_CostCode1");
        }

        public string GetCostCode2Label()
        {
            return _data.Jobsite.CostCode2Label ?? _translationService.GetText("group:Mobile_Main;key:RequestForm_CostCode2");
        }

        public string GetCostCode3Label()
        {
            return _data.Jobsite.CostCode3Label ?? _translationService.GetText("group:Mobile_Main;key:RequestForm_CostCode3");
        }
    }
}
