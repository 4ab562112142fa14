/*
 * Bundles everything one sync hands over: the web configuration settings, the sync time and one
 * list of model DTOs per entity. The entities run from jobsites and projects through scaffolds,
 * LEMs, work packages, movements, inspections, piecework, request forms and translations to
 * scaffold timelines. The class holds no logic, and each list stays null until it is assigned, so
 * readers must allow for missing lists. The names mix plural, "List"-suffixed and singular forms,
 * so a name doesn't reliably show that its property is a collection.
 */
using System;
using System.Collections.Generic;
using ZalreTia.CommonNoninjectables.DTOs;

namespace ZalreTia.CommonNoninjectables.Communication.ContainerDtos
{
    public class SyncDtoCommunication
    {
        public WebConfigSettingsDto WebConfigSettings { get; set; }
        /// <summary>
        /// A DateTime, while SyncDatesDtoCommunication carries its sync moments as UTC ticks; take
        /// care when comparing the two.
        /// </summary>
        public DateTime SyncDateTime { get; set; }
        /// <summary>
        /// The name is singular, but this is a list that can hold several jobsites.
        /// </summary>
        public List<ModelDtos.JobsiteModelDto> Jobsite { get; set; }
        public List<ModelDtos.ProjectModelDto> Projects { get; set; }
        public List<ModelDtos.AreaModelDto> Areas { get; set; }
        public List<ModelDtos.DisciplineModelDto> Disciplines { get; set; }
        public List<ModelDtos.ScaffoldModelDto> Scaffolds { get; set; }
        public List<ModelDtos.RequisitionModelDto> Requisitions { get; set; }
        public List<ModelDtos.EstimationModelDto> Estimations { get; set; }
        /// <summary>
        /// A second requisition list beside Requisitions, with its own DTO type.
        /// </summary>
        public List<ModelDtos.RequisitionByJobsiteModelDto> RequisitionByJobsite { get; set; }
        public List<ModelDtos.LemModelDto> Lems { get; set; }
        public List<ModelDtos.WorkPackageModelDto> WorkPackages { get; set; }
        /// <summary>
        /// WorkerHours and WorkPackages use the same DTO types as UploadLemDataDtoCommunication, so
        /// one shape serves both download and LEM upload.
        /// </summary>
        public List<ModelDtos.WorkerHoursModelDto> WorkerHours { get; set; }
        public List<ModelDtos.TeamModelDto> Teams { get; set; }
        public List<ModelDtos.PersonModelDto> Persons { get; set; }
        public List<ModelDtos.TeamWorkerModelDto> TeamWorkers { get; set; }
        public List<ModelDtos.ScaffoldStatusModelDto> ScaffoldStatuses { get; set; }
        public List<ModelDtos.ScaffoldStatusLogicModelDto> ScaffoldStatusLogic { get; set; }
        public List<ModelDtos.WorkTypeModelDto> WorkTypes { get; set; }
        /// <summary>
        /// Cost codes arrive in three separate lists, one per level, each with its own DTO type.
        /// </summary>
        public List<ModelDtos.CostCode1ModelDto> CostCodes1 { get; set; }
        public List<ModelDtos.CostCode2ModelDto> CostCodes2 { get; set; }
        public List<ModelDtos.CostCode3ModelDto> CostCodes3 { get; set; }
        /// <summary>
        /// Cultures, translation groups, keys and phrases make up the translation data.
        /// TranslationKeyModelDto points to its group and TranslationPhraseModelDto to its culture
        /// and key by long ids, so the lists only make sense together.
        /// </summary>
        public List<ModelDtos.CultureModelDto> Cultures { get; set; }
        public List<ModelDtos.TranslationGroupModelDto> TranslationGroups { get; set; }
        public List<ModelDtos.TranslationKeyModelDto> TranslationKeys { get; set; }
        public List<ModelDtos.TranslationPhraseModelDto> TranslationPhrases { get; set; }
        public List<ModelDtos.YardModelDto> Yards { get; set; }
        public List<ModelDtos.SupplierModelDto> Suppliers { get; set; }
        public List<ModelDtos.DefaultMovementTypeModelDto> DefaultMovementTypes { get; set; }
        public List<ModelDtos.ArticleModelDto> Articles { get; set; }
        public List<ModelDtos.JobsiteUtilizedArticleModelDto> JobsiteUtilizedArticles { get; set; }
        public List<ModelDtos.CountsheetGroupJobsiteUtilizedArticleModelDto> CountsheetGroupJobsiteUtilizedArticles { get; set; }
        public List<ModelDtos.CountsheetGroupModelDto> CountsheetGroups { get; set; }
        public List<ModelDtos.TakeOffModelDto> TakeOff { get; set; }
        public List<ModelDtos.StandingMaterialModelDto> StandingMaterials { get; set; }
        /// <summary>
        /// Movements come as three flat lists: movements, movement details and articles of
        /// movement. UploadMovementDataDtoCommunication instead nests one movement with its details
        /// and articles.
        /// </summary>
        public List<ModelDtos.MovementModelDto> MovementList { get; set; }
        public List<ModelDtos.MovementDetailsModelDto> MovementDetailList { get; set; }
        public List<ModelDtos.ArticlesOfMovementModelDto> ArticlesOfMovementList { get; set; }
        /// <summary>
        /// Inspection tasks and their criteria arrive as flat lists, while
        /// UploadInspectionDataDtoCommunication groups one task with its criteria and signature
        /// bytes.
        /// </summary>
        public List<ModelDtos.InspectionTaskModelDto> InspectionTaskList { get; set; }
        public List<ModelDtos.InspectionCriteriaByJobsiteModelDto> InspectionCriteriaByJobsiteList { get; set; }
        public List<ModelDtos.InspectionTaskCriteriaModelDto> InspectionTaskCriteriaList { get; set; }
        public List<ModelDtos.DefaultsModelDto> DefaultsList { get; set; }
        /// <summary>
        /// Piecework data arrives as flat lists, while UploadPieceworkDataDtoCommunication groups
        /// one work package with its detail rows and a signature.
        /// </summary>
        public List<ModelDtos.PieceworkAccessoryModelDto> PieceworkAccessoryList { get; set; }
        public List<ModelDtos.PieceworkAccessoryJobsiteUtilizedArticleModelDto> PieceworkAccessoryJobsiteUtilizedArticleList { get; set; }
        public List<ModelDtos.PieceworkCountsheetGroupModelDto> PieceworkCountsheetGroupList { get; set; }
        public List<ModelDtos.PieceworkCountsheetGroupPieceworkAccessoryModelDto> PieceworkCountsheetGroupPieceworkAccessoryList { get; set; }
        public List<ModelDtos.PieceworkWorkPackageModelDto> PieceworkWorkPackageList { get; set; }
        public List<ModelDtos.PieceworkWorkPackageDetailsModelDto> PieceworkWorkPackageDetailsList { get; set; }
        /// <summary>
        /// Request forms arrive as flat lists, while UploadRequestDataDtoCommunication groups one
        /// RequestModelDto with its conditions, equipment and signature files.
        /// </summary>
        public List<ModelDtos.RequestModelDto> RequestList { get; set; }
        public List<ModelDtos.RequestFormTemplateModelDto> RequestFormTemplateList { get; set; }
        public List<ModelDtos.RequestFormTemplateGroupModelDto> RequestFormTemplateGroupList { get; set; }
        public List<ModelDtos.RequestFormTemplateGroupJobsiteCriteriaModelDto> RequestFormTemplateGroupJobsiteCriteriaList { get; set; }
        public List<ModelDtos.JobsiteSpecificRequestFormCriteriaModelDto> JobsiteSpecificRequestFormCriteriaList { get; set; }
        public List<ModelDtos.RequestFormFieldDictionaryModelDto> RequestFormFieldDictionary { get; set; }
        public List<ModelDtos.JobsiteAdditionalConditionModelDto> JobsiteAdditionalConditionList { get; set; }
        public List<ModelDtos.RequestJobsiteAdditionalConditionModelDto> RequestJobsiteAdditionalConditionList { get; set; }
        public List<ModelDtos.ModElevationModelDto> ModElevationList { get; set; }
        public List<ModelDtos.ModHeightScaffoldModelDto> ModHeightScaffoldList { get; set; }
        public List<ModelDtos.ModBuildDismantleRatioModelDto> ModBuildDismantleRatioList { get; set; }
        public List<ModelDtos.ModMobilizationDistanceModelDto> ModMobilizationDistanceList { get; set; }
        public List<ModelDtos.ModTypeOfScaffoldModelDto> ModTypeOfScaffoldList { get; set; }
        public List<ModelDtos.ModTypeOfScaffoldAvailableLoadClassModelDto> ModTypeOfScaffoldAvailableLoadClassList { get; set; }
        public List<ModelDtos.ScaffoldStateModelDto> ScaffoldStateList { get; set; }
        /// <summary>
        /// Equipment comes with two further lists, one with scaffold-equipment DTOs and one with
        /// request-equipment DTOs.
        /// </summary>
        public List<ModelDtos.EquipmentModelDto> EquipmentList { get; set; }
        public List<ModelDtos.ScaffoldEquipmentModelDto> ScaffoldEquipmentList { get; set; }
        public List<ModelDtos.RequestEquipmentModelDto> RequestEquipmentList { get; set; }
        public List<ModelDtos.ScaffoldAdditionalConditionModelDto> ScaffoldAdditionalConditionList { get; set; }
        public List<ModelDtos.ScaffoldTimelineModelDto> ScaffoldTimelineList { get; set; }
    }
}
