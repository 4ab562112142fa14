/*
 * Turns a list of harmed codes into one translated, multi-line message. PrepareHarmedMessage
 * groups equal codes and sends the three cost-code codes to PrepareCostCodeHarmedMessage. That
 * method names the cost code with the jobsite's own label when one is set. Every other code is
 * translated through the key from GetTranslationKey and prefixed with a count when it repeats.
 * Each entry ends with a space and a newline.
 */
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Interfaces;

namespace ZalreTia.ViewModel.Common
{
    /// <summary>
    /// Primary constructor parameters are copied into readonly fields, and the methods use only
    /// those fields.
    /// </summary>
    public class MessageCreatorHelper(ITranslationService translationService, IAppDataContainer dataContainer) : IMessageCreatorHelper
    {
        private readonly ITranslationService _translationService = translationService;
        private readonly IAppDataContainer _data = dataContainer;

        public string PrepareHarmedMessage(List<HarmedCode> harmedCodes)
        {
            var message = string.Empty;

            // GroupBy keeps the order in which each code first appears. For example, [Team, Area,
            // Team] gives "2 x <team text> " then a newline, followed by "<area text> " and a
            // newline.
            foreach (var codeGroup in harmedCodes.GroupBy(x => x))
            {
                var times = codeGroup.Count();
                // All elements of a group are equal, so the first stands for the whole group.
                var harmedCode = codeGroup.First();

                // Cost-code entries never get a count prefix, so repeated cost codes appear once.
                if (harmedCode == HarmedCode.CostCode1NotExist || harmedCode == HarmedCode.CostCode2NotExist || harmedCode == HarmedCode.CostCode3NotExist)
                {
                    message += PrepareCostCodeHarmedMessage(harmedCode) + " " + Environment.NewLine;
                }
                else
                {
                    string translationKey = GetTranslationKey(harmedCode);

                    if (times > 1)
                    {
                        message += $"{times} x ";
                    }

                    message += _translationService.GetText(translationKey) + " " + Environment.NewLine;
                }
            }

            // An empty list yields an empty string.
            return message;
        }

        /// <summary>
        /// Each result begins with a space. The jobsite's label is used unless it is null, in which
        /// case the generic translated name is used. For example, CostCode2Label "Phase" gives "
        /// Phase &lt;not-exist text&gt;". Any other code gives an empty string.
        /// </summary>
        private string PrepareCostCodeHarmedMessage(HarmedCode code)
        {
            return code switch
            {
                HarmedCode.CostCode1NotExist => " " + (_data.Jobsite.CostCode1Label ?? _translationService.GetText("group:Mobile_Main;key:RequestForm_CostCode1")) + " " + _translationService.GetText("group:Mobile_Main;key:Mobile_Main_Message_NotExist"),
                HarmedCode.CostCode2NotExist => " " + (_data.Jobsite.CostCode2Label ?? _translationService.GetText("group:Mobile_Main;key:RequestForm_CostCode2")) + " " + _translationService.GetText("group:Mobile_Main;key:Mobile_Main_Message_NotExist"),
                HarmedCode.CostCode3NotExist => " " + (_data.Jobsite.CostCode3Label ?? _translationService.GetText("group:Mobile_Main;key:RequestForm_CostCode3")) + " " + _translationService.GetText("group:Mobile_Main;key:Mobile_Main_Message_NotExist"),
                _ => string.Empty
            };
        }

        /// <summary>
        /// Maps each harmed code to its translation key in the Mobile_Main group, and any code not
        /// listed to an empty key.
        /// </summary>
        private string GetTranslationKey(HarmedCode harmedCode)
        {
            return harmedCode switch
            {
                HarmedCode.LemNotExist => "group:Mobile_Main;key:Mobile_Main_Message_LemNotExist",
                HarmedCode.MovementNotExist => "group:Mobile_Main;key:Mobile_Main_Message_MovementNotExist",
                HarmedCode.TeamNotExist => "group:Mobile_Main;key:Mobile_Main_Message_TeamNotExist",
                HarmedCode.ProjectNotExist => "group:Mobile_Main;key:Mobile_Main_Message_ProjectNotExist",
                HarmedCode.AreaNotExist => "group:Mobile_Main;key:Mobile_Main_Message_AreaNotExist",
                HarmedCode.ScaffoldNotExist => "group:Mobile_Main;key:Mobile_Main_Message_ScaffoldNotExist",
                HarmedCode.WorkTypeNotExist => "group:Mobile_Main;key:Mobile_Main_Message_WorkTypeNotExist",
                HarmedCode.WorkerNotExist => "group:Mobile_Main;key:Mobile_Main_Message_WorkerNotExist",
                HarmedCode.CostCode1NotExist => "group:Mobile_Main;key:Mobile_Main_Message_CostCode1NotExist",
                HarmedCode.CostCode2NotExist => "group:Mobile_Main;key:Mobile_Main_Message_CostCode2NotExist",
                HarmedCode.CostCode3NotExist => "group:Mobile_Main;key:Mobile_Main_Message_CostCode3NotExist",
                HarmedCode.ScaffoldStatusNotExist => "group:Mobile_Main;key:Mobile_Main_Message_ScaffoldStatusNotExist",
                HarmedCode.WorkPackageNotExist => "group:Mobile_Main;key:Mobile_Main_Message_WorkPackageNotExist",
                HarmedCode.RequisitionNotExist => "group:Mobile_Main;key:Mobile_Main_Message_RequisitionNotExist",
                HarmedCode.YardNotExist => "group:Mobile_Main;key:Mobile_Main_Message_YardNotExist",
                HarmedCode.ArticleNotExist => "group:Mobile_Main;key:Mobile_Main_Message_ArticleNotExist",
                HarmedCode.InspectionNotExist => "group:Mobile_Main;key:Mobile_Main_Message_InspectionNotExist",
                HarmedCode.InspectorNotExist => "group:Mobile_Main;key:Mobile_Main_Message_InspectorNotExist",
                HarmedCode.PieceworkAccessoryNotExist => "group:Mobile_Main;key:Mobile_Main_Message_PieceworkAccessoryNotExist",
                HarmedCode.RequestFormTemplateNotExist => "group:Mobile_Main;key:Mobile_Main_Message_RequestFormTemplateNotExist",
                HarmedCode.ModBuildDismantleRatioNotExist => "group:Mobile_Main;key:Mobile_Main_Message_ModBuildDismantleRatioNotExist",
                HarmedCode.ModTypeOfScaffoldNotExist => "group:Mobile_Main;key:Mobile_Main_Message_ModTypeOfScaffoldNotExist",
                HarmedCode.RequisitionTypeAndScaffoldToRecheck => "group:Mobile_Main;key:Mobile_Main_Message_RequisitionTypeAndScaffoldToRecheck",
                HarmedCode.DisciplineNotExist => "group:Mobile_Main;key:Mobile_Main_Message_DisciplineNotExist",
                HarmedCode.RequestIsOverwritten => "group:Mobile_Main;key:Mobile_Main_Message_RequestIsOverwritten",
                HarmedCode.TemplateOrCriteriaChanged => "group:Mobile_Main;key:Mobile_Main_Message_RequestTemplateOrCriteriaChanged",
                HarmedCode.RequestFormIsBroken => "group:Mobile_Main;key:Mobile_Main_Message_RequestIsBroken",
                HarmedCode.InspectionIsBroken => "group:Mobile_Main;key:Mobile_Main_Message_InspectionIsBroken",
                HarmedCode.WorkPackageIsOverwritten => "group:Mobile_Main;key:Mobile_Main_Message_WorkPackageIsOverwritten",
                HarmedCode.SupplierNotExist => "group:Mobile_Main;key:Mobile_Main_Message_SupplierNotExist",
                _ => string.Empty
            };
        }
    }
}
