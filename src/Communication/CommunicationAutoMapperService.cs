// Communication/CommunicationAutoMapperService.cs

using ZalreTia.Communication.Interfaces;
using AutoMapper;
using AutoMapper.Internal;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.Communication.ContainerDtos;
using ZalreTia.CommonNoninjectables.Communication.ModelDtos;
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;
using ZalreTia.CommonNoninjectables.Communication.ResultDtos;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.CommonNoninjectables.Models.Base;
using ZalreTia.CommonNoninjectables.SyncResult;
using Serilog;

namespace ZalreTia.Communication
{
    /// <summary>
    /// Represents an implementation of <see cref="ICommunicationAutoMapperService"/>.
    /// </summary>
    public class CommunicationAutoMapperService : ICommunicationAutoMapperService
    {
        #region Private Fields

        /// <summary>
        /// The one mapper built in the constructor. Every mapping and type lookup in this class
        /// goes through it. Only the private setter of Mapper can replace it.
        /// </summary>
        private IMapper _mapper;
        #endregion
        #region Constructors
        /// <summary>
        /// Default constructor. Use this.
        /// </summary>
        public CommunicationAutoMapperService()
        {
            // All type maps are registered inside this single configuration lambda, and it runs
            // once per service instance. AutoMapper applies the primitive converters declared
            // first to any member pair whose types match them, so the object maps below can rely
            // on them for string, DateTime and TimeSpan members.
            MapperConfiguration config = new MapperConfiguration(cfg =>
            {
                // One leading underscore is removed before parsing, so "_42" and "42" both become
                // 42. This reverses the "_" prefix that several DTO-to-model maps below put on
                // mobile ids. Convert.ToInt64 throws FormatException for text that is not a whole
                // number and OverflowException for text beyond the long range.
                cfg.CreateMap<string, long>().ConvertUsing(s => s.StartsWith("_") ? Convert.ToInt64(s.Substring(1)) : Convert.ToInt64(s));
                // Convert.ToDateTime parses with the current culture, so the same text can give
                // different dates on machines with different regional settings.
                cfg.CreateMap<string, DateTime>().ConvertUsing(s => Convert.ToDateTime(s));
                // Unlike the long converter, this one does no underscore handling, so "_42" throws
                // FormatException here. Values outside the int range throw OverflowException.
                cfg.CreateMap<string, int>().ConvertUsing(s => Convert.ToInt32(s));
                // Dates going to text use the ToSqLiteDateFormat extension rather than
                // DateTime.ToString, so every mapped date string takes that one layout.
                cfg.CreateMap<DateTime, string>().ConvertUsing(d => d.ToSqLiteDateFormat());
                // Durations become whole seconds. The cast truncates, so 90.9 seconds becomes 90
                // and the fraction is lost, and negative durations truncate toward zero.
                cfg.CreateMap<TimeSpan, int>().ConvertUsing(t => (int) t.TotalSeconds);
                // This is the inverse of the previous converter: 90 becomes a TimeSpan of 1 minute
                // 30 seconds. A round trip through both converters drops any sub-second part.
                cfg.CreateMap<int, TimeSpan>().ConvertUsing(d => TimeSpan.FromSeconds(d));

                // ReverseMap registers the opposite direction as well, with members matched by
                // name. Pairs written further down as two separate CreateMap calls need custom
                // member rules, but only in the DTO-to-model direction.
                cfg.CreateMap<BaseModel, BaseModelDto>().ReverseMap();
                // The cost code base types get their own two-way map, next to the maps for the
                // three concrete cost code models.
                cfg.CreateMap<CostCodeBaseModel, CostCodeBaseModelDto>().ReverseMap();               
                cfg.CreateMap<AreaModel, AreaModelDto>().ReverseMap();                
                cfg.CreateMap<ArticlesOfMovementModel, ArticlesOfMovementModelDto>().ReverseMap();
                cfg.CreateMap<CostCode1Model, CostCode1ModelDto>().ReverseMap();
                cfg.CreateMap<CostCode2Model, CostCode2ModelDto>().ReverseMap();
                cfg.CreateMap<CostCode3Model, CostCode3ModelDto>().ReverseMap();
                // The model-to-DTO direction relies only on name matching and on the primitive
                // converters above.
                cfg.CreateMap<CountsheetGroupJobsiteUtilizedArticleModel, CountsheetGroupJobsiteUtilizedArticleModelDto>();
                // The DTO carries a nullable id, while the model receives it as text. An id of 5
                // becomes "5", and an id without a value stays null. The same HasValue pattern
                // recurs in every split map below.
                cfg.CreateMap<CountsheetGroupJobsiteUtilizedArticleModelDto, CountsheetGroupJobsiteUtilizedArticleModel>()
              .ForMember(dest => dest.JobsiteUtilizedArticleId, act => act.MapFrom(src => src.JobsiteUtilizedArticleId.HasValue ? src.JobsiteUtilizedArticleId.Value.ToString() : null));
                cfg.CreateMap<CountsheetGroupModel, CountsheetGroupModelDto>().ReverseMap();
                cfg.CreateMap<CultureModel, CultureModelDto>().ReverseMap();
                cfg.CreateMap<DefaultMovementTypeModel, DefaultMovementTypeModelDto>();
                // MovementTypeId follows the same nullable-id-to-text rule. All other members map
                // by name.
                cfg.CreateMap<DefaultMovementTypeModelDto, DefaultMovementTypeModel>()
                    .ForMember(dest => dest.MovementTypeId, act => act.MapFrom(src => src.MovementTypeId.HasValue ? src.MovementTypeId.Value.ToString() : null));
                cfg.CreateMap<DefaultsModel, DefaultsModelDto>();
                // Both modifier ids follow the nullable-to-text rule, so a defaults record without
                // a scaffold type keeps ModTypeOfScaffoldId null.
                cfg.CreateMap<DefaultsModelDto, DefaultsModel>()
                .ForMember(dest => dest.ModTypeOfScaffoldId, act => act.MapFrom(src => src.ModTypeOfScaffoldId.HasValue ? src.ModTypeOfScaffoldId.Value.ToString() : null))
                .ForMember(dest => dest.ModBuildDismantleRatioId, act => act.MapFrom(src => src.ModBuildDismantleRatioId.HasValue ? src.ModBuildDismantleRatioId.Value.ToString() : null));
                cfg.CreateMap<DisciplineModel, DisciplineModelDto>().ReverseMap();
                cfg.CreateMap<EquipmentModel, EquipmentModelDto>().ReverseMap();
                cfg.CreateMap<InspectionCriteriaByJobsiteModel, InspectionCriteriaByJobsiteModelDto>().ReverseMap();
                cfg.CreateMap<InspectionTaskCriteriaModel, InspectionTaskCriteriaModelDto>().ReverseMap();
                cfg.CreateMap<InspectionTaskModel, InspectionTaskModelDto>();
                // MobileId gets a "_" prefix only when it is present and differs from Id. For
                // example, Id 7 with MobileId 12 gives "_12", while Id 12 with MobileId 12 gives
                // "12". The three inspector-related ids follow the nullable-to-text rule.
                cfg.CreateMap<InspectionTaskModelDto, InspectionTaskModel>()
                .ForMember(dest => dest.MobileId, act => act.MapFrom(src => src.MobileId != null && src.Id != src.MobileId ? "_" + src.MobileId : src.MobileId.ToString()))
                .ForMember(dest => dest.InspectorId, act => act.MapFrom(src => src.InspectorId.HasValue ? src.InspectorId.Value.ToString() : null))
                .ForMember(dest => dest.InspectedBy, act => act.MapFrom(src => src.InspectedBy.HasValue ? src.InspectedBy.Value.ToString() : null))
                .ForMember(dest => dest.AdditionalInspectedBy, act => act.MapFrom(src => src.AdditionalInspectedBy.HasValue ? src.AdditionalInspectedBy.Value.ToString() : null));
                // Jobsite-level records below map both ways purely by member names.
                cfg.CreateMap<JobsiteAdditionalConditionModel, JobsiteAdditionalConditionModelDto>().ReverseMap();
                cfg.CreateMap<JobsiteModel, JobsiteModelDto>().ReverseMap();
                cfg.CreateMap<JobsiteSpecificRequestFormCriteriaModel, JobsiteSpecificRequestFormCriteriaModelDto>().ReverseMap();
                cfg.CreateMap<ArticleModel, ArticleModelDto>().ReverseMap();
                cfg.CreateMap<JobsiteUtilizedArticleModel, JobsiteUtilizedArticleModelDto>().ReverseMap();
                // LEM models go to DTOs by name. On the way back, the string-to-long converter
                // strips the underscore added by the next map.
                cfg.CreateMap<LemModel, LemModelDto>();
                // Unlike the inspection and request maps, this map prefixes MobileId every time,
                // so 12 becomes "_12" whatever the Id is. The string-to-long converter above turns
                // "_12" back into 12. TeamId follows the nullable-to-text rule.
                cfg.CreateMap<LemModelDto, LemModel>()
                    .ForMember(dest => dest.MobileId, act => act.MapFrom(src => "_" + src.MobileId))
                .ForMember(dest => dest.TeamId, act => act.MapFrom(src => src.TeamId.HasValue ? src.TeamId.Value.ToString() : null));
                cfg.CreateMap<ModBuildDismantleRatioModel, ModBuildDismantleRatioModelDto>().ReverseMap();
                cfg.CreateMap<ModElevationModel, ModElevationModelDto>().ReverseMap();
                cfg.CreateMap<ModHeightScaffoldModel, ModHeightScaffoldModelDto>().ReverseMap();
                cfg.CreateMap<ModMobilizationDistanceModel, ModMobilizationDistanceModelDto>().ReverseMap();
                cfg.CreateMap<ModTypeOfScaffoldAvailableLoadClassModel, ModTypeOfScaffoldAvailableLoadClassModelDto>().ReverseMap();
                cfg.CreateMap<ModTypeOfScaffoldModel, ModTypeOfScaffoldModelDto>();
                // LoadClassId follows the nullable-to-text rule, so a scaffold type without a load
                // class keeps it null.
                cfg.CreateMap<ModTypeOfScaffoldModelDto, ModTypeOfScaffoldModel>()
                    .ForMember(dest => dest.LoadClassId, act => act.MapFrom(src => src.LoadClassId.HasValue ? src.LoadClassId.Value.ToString() : null));
                cfg.CreateMap<MovementDetailsModel, MovementDetailsModelDto>().ReverseMap();
                cfg.CreateMap<MovementModel, MovementModelDto>();
                // Movements always get "_" before MobileId. Each nullable from/to location id
                // (yard, supplier, scaffold, requisition) and WorkPackageId becomes its decimal
                // text, or null when unset.
                cfg.CreateMap<MovementModelDto, MovementModel>()
                    .ForMember(dest => dest.MobileId, act => act.MapFrom(src => "_" + src.MobileId))
                    .ForMember(dest => dest.YardFromId, act => act.MapFrom(src => src.YardFromId.HasValue ? src.YardFromId.Value.ToString() : null))
                    .ForMember(dest => dest.SupplierFromId, act => act.MapFrom(src => src.SupplierFromId.HasValue ? src.SupplierFromId.Value.ToString() : null))
                    .ForMember(dest => dest.ScaffoldFromId, act => act.MapFrom(src => src.ScaffoldFromId.HasValue ? src.ScaffoldFromId.Value.ToString() : null))
                    .ForMember(dest => dest.YardToId, act => act.MapFrom(src => src.YardToId.HasValue ? src.YardToId.Value.ToString() : null))
                    .ForMember(dest => dest.SupplierToId, act => act.MapFrom(src => src.SupplierToId.HasValue ? src.SupplierToId.Value.ToString() : null))
                    .ForMember(dest => dest.ScaffoldToId, act => act.MapFrom(src => src.ScaffoldToId.HasValue ? src.ScaffoldToId.Value.ToString() : null))
                    .ForMember(dest => dest.RequisitionFromId, act => act.MapFrom(src => src.RequisitionFromId.HasValue ? src.RequisitionFromId.Value.ToString() : null))
                    .ForMember(dest => dest.RequisitionToId, act => act.MapFrom(src => src.RequisitionToId.HasValue ? src.RequisitionToId.Value.ToString() : null))
                    .ForMember(dest => dest.WorkPackageId, act => act.MapFrom(src => src.WorkPackageId.HasValue ? src.WorkPackageId.Value.ToString() : null))
                    .ForMember(dest => dest.SupplierFromId, act => act.MapFrom(src => src.SupplierFromId.HasValue ? src.SupplierFromId.Value.ToString() : null))
                    .ForMember(dest => dest.SupplierToId, act => act.MapFrom(src => src.SupplierToId.HasValue ? src.SupplierToId.Value.ToString() : null));
                // Person and piecework records below use plain two-way name matching.
                cfg.CreateMap<PersonModel, PersonModelDto>().ReverseMap();
                cfg.CreateMap<PieceworkAccessoryJobsiteUtilizedArticleModel, PieceworkAccessoryJobsiteUtilizedArticleModelDto>().ReverseMap();
                cfg.CreateMap<PieceworkAccessoryModel, PieceworkAccessoryModelDto>().ReverseMap();
                cfg.CreateMap<PieceworkCountsheetGroupModel, PieceworkCountsheetGroupModelDto>().ReverseMap();
                cfg.CreateMap<PieceworkCountsheetGroupPieceworkAccessoryModel, PieceworkCountsheetGroupPieceworkAccessoryModelDto>();
                // PieceworkAccessoryId follows the nullable-to-text rule.
                cfg.CreateMap<PieceworkCountsheetGroupPieceworkAccessoryModelDto, PieceworkCountsheetGroupPieceworkAccessoryModel>()
               .ForMember(dest => dest.PieceworkAccessoryId, act => act.MapFrom(src => src.PieceworkAccessoryId.HasValue ? src.PieceworkAccessoryId.Value.ToString() : null));
                cfg.CreateMap<PieceworkWorkPackageDetailsModel, PieceworkWorkPackageDetailsModelDto>().ReverseMap();
                cfg.CreateMap<PieceworkWorkPackageModel, PieceworkWorkPackageModelDto>();
                // Only MobileId is customised here. It is always "_" plus the number, so 3 becomes
                // "_3".
                cfg.CreateMap<PieceworkWorkPackageModelDto, PieceworkWorkPackageModel>()
                .ForMember(dest => dest.MobileId, act => act.MapFrom(src => "_" + src.MobileId));
                // Project, request equipment and form dictionary records map both ways by name.
                cfg.CreateMap<ProjectModel, ProjectModelDto>().ReverseMap();
                cfg.CreateMap<RequestEquipmentModel, RequestEquipmentModelDto>().ReverseMap();
                cfg.CreateMap<RequestFormFieldDictionaryModel, RequestFormFieldDictionaryModelDto>().ReverseMap();
                cfg.CreateMap<RequestFormTemplateGroupJobsiteCriteriaModel, RequestFormTemplateGroupJobsiteCriteriaModelDto>();
                // JobsiteSpecificRequestFormCriteriaId follows the nullable-to-text rule.
                cfg.CreateMap<RequestFormTemplateGroupJobsiteCriteriaModelDto, RequestFormTemplateGroupJobsiteCriteriaModel>()
               .ForMember(dest => dest.JobsiteSpecificRequestFormCriteriaId, act => act.MapFrom(src => src.JobsiteSpecificRequestFormCriteriaId.HasValue ? src.JobsiteSpecificRequestFormCriteriaId.Value.ToString() : null));
                cfg.CreateMap<RequestFormTemplateGroupModel, RequestFormTemplateGroupModelDto>().ReverseMap();
                cfg.CreateMap<RequestFormTemplateModel, RequestFormTemplateModelDto>().ReverseMap();
                cfg.CreateMap<RequestJobsiteAdditionalConditionModel, RequestJobsiteAdditionalConditionModelDto>().ReverseMap();
                cfg.CreateMap<RequestModel, RequestModelDto>();
                // MobileId follows the same conditional rule as for inspection tasks: it is
                // prefixed only when set and different from Id. Every listed foreign key becomes
                // text or stays null, so a request without an area keeps AreaId null.
                cfg.CreateMap<RequestModelDto, RequestModel>()
                    .ForMember(dest => dest.MobileId, act => act.MapFrom(src => src.MobileId != null && src.Id != src.MobileId ? "_" + src.MobileId : src.MobileId.ToString()))
                    .ForMember(dest => dest.RequestorId, act => act.MapFrom(src => src.RequestorId.HasValue ? src.RequestorId.Value.ToString() : null))
                    .ForMember(dest => dest.AreaId, act => act.MapFrom(src => src.AreaId.HasValue ? src.AreaId.Value.ToString() : null))
                    .ForMember(dest => dest.ProjectId, act => act.MapFrom(src => src.ProjectId.HasValue ? src.ProjectId.Value.ToString() : null))
                    .ForMember(dest => dest.ScaffoldId, act => act.MapFrom(src => src.ScaffoldId.HasValue ? src.ScaffoldId.Value.ToString() : null))
                    .ForMember(dest => dest.CostCode1Id, act => act.MapFrom(src => src.CostCode1Id.HasValue ? src.CostCode1Id.Value.ToString() : null))
                    .ForMember(dest => dest.CostCode2Id, act => act.MapFrom(src => src.CostCode2Id.HasValue ? src.CostCode2Id.Value.ToString() : null))
                    .ForMember(dest => dest.CostCode3Id, act => act.MapFrom(src => src.CostCode3Id.HasValue ? src.CostCode3Id.Value.ToString() : null))
                    .ForMember(dest => dest.RequisitionTypeId, act => act.MapFrom(src => src.RequisitionTypeId.HasValue ? src.RequisitionTypeId.Value.ToString() : null))
                    .ForMember(dest => dest.DisciplineId, act => act.MapFrom(src => src.DisciplineId.HasValue ? src.DisciplineId.Value.ToString() : null))
                    .ForMember(dest => dest.ModTypeOfScaffoldId, act => act.MapFrom(src => src.ModTypeOfScaffoldId.HasValue ? src.ModTypeOfScaffoldId.Value.ToString() : null))
                    .ForMember(dest => dest.ModBuildDismantleRatioId, act => act.MapFrom(src => src.ModBuildDismantleRatioId.HasValue ? src.ModBuildDismantleRatioId.Value.ToString() : null))
                    .ForMember(dest => dest.RequisitionId, act => act.MapFrom(src => src.RequisitionId.HasValue ? src.RequisitionId.Value.ToString() : null))
                    .ForMember(dest => dest.ApprovedByUserId, act => act.MapFrom(src => src.ApprovedByUserId.HasValue ? src.ApprovedByUserId.Value.ToString() : null));
                // Requisitions by jobsite need no custom rule in either direction.
                cfg.CreateMap<RequisitionByJobsiteModel, RequisitionByJobsiteModelDto>().ReverseMap();
                cfg.CreateMap<RequisitionModel, RequisitionModelDto>();
                // The three cost code ids and TeamId follow the nullable-to-text rule. Other
                // members map by name.
                cfg.CreateMap<RequisitionModelDto, RequisitionModel>()
                    .ForMember(dest => dest.CostCode1Id, act => act.MapFrom(src => src.CostCode1Id.HasValue ? src.CostCode1Id.Value.ToString() : null))
                    .ForMember(dest => dest.CostCode2Id, act => act.MapFrom(src => src.CostCode2Id.HasValue ? src.CostCode2Id.Value.ToString() : null))
                    .ForMember(dest => dest.CostCode3Id, act => act.MapFrom(src => src.CostCode3Id.HasValue ? src.CostCode3Id.Value.ToString() : null))
                    .ForMember(dest => dest.TeamId, act => act.MapFrom(src => src.TeamId.HasValue ? src.TeamId.Value.ToString() : null));
                // Estimations need custom handling only for their requisition and scaffold links
                // when coming from DTOs.
                cfg.CreateMap<EstimationModel, EstimationModelDto>();
                // RequisitionId and ScaffoldId become text, or stay null when unset.
                cfg.CreateMap<EstimationModelDto, EstimationModel>()
                    .ForMember(dest => dest.RequisitionId, act => act.MapFrom(src => src.RequisitionId.HasValue ? src.RequisitionId.Value.ToString() : null))
                    .ForMember(dest => dest.ScaffoldId, act => act.MapFrom(src => src.ScaffoldId.HasValue ? src.ScaffoldId.Value.ToString() : null));
                // Scaffold condition and equipment records map both ways by name.
                cfg.CreateMap<ScaffoldAdditionalConditionModel, ScaffoldAdditionalConditionModelDto>().ReverseMap();
                cfg.CreateMap<ScaffoldEquipmentModel, ScaffoldEquipmentModelDto>().ReverseMap();
                cfg.CreateMap<ScaffoldModel, ScaffoldModelDto>();
                // Cost code and discipline links follow the nullable-to-text rule.
                cfg.CreateMap<ScaffoldModelDto, ScaffoldModel>()
                    .ForMember(dest => dest.CostCode1Id, act => act.MapFrom(src => src.CostCode1Id.HasValue ? src.CostCode1Id.Value.ToString() : null))
                    .ForMember(dest => dest.CostCode2Id, act => act.MapFrom(src => src.CostCode2Id.HasValue ? src.CostCode2Id.Value.ToString() : null))
                    .ForMember(dest => dest.CostCode3Id, act => act.MapFrom(src => src.CostCode3Id.HasValue ? src.CostCode3Id.Value.ToString() : null))
                    .ForMember(dest => dest.DisciplineId, act => act.MapFrom(src => src.DisciplineId.HasValue ? src.DisciplineId.Value.ToString() : null));
                // Scaffold state models go to DTOs by name alone.
                cfg.CreateMap<ScaffoldStateModel, ScaffoldStateModelDto>();
                // The scaffold type, ratio, height, mobilization distance and elevation ids become
                // text or null.
                cfg.CreateMap<ScaffoldStateModelDto, ScaffoldStateModel>()
                    .ForMember(dest => dest.TypeOfScaffoldId, act => act.MapFrom(src => src.TypeOfScaffoldId.HasValue ? src.TypeOfScaffoldId.Value.ToString() : null))
                    .ForMember(dest => dest.BuildDismantleRatioId, act => act.MapFrom(src => src.BuildDismantleRatioId.HasValue ? src.BuildDismantleRatioId.Value.ToString() : null))
                    .ForMember(dest => dest.ModHeightId, act => act.MapFrom(src => src.ModHeightId.HasValue ? src.ModHeightId.Value.ToString() : null))
                    .ForMember(dest => dest.ModMobilizationDistanceId, act => act.MapFrom(src => src.ModMobilizationDistanceId.HasValue ? src.ModMobilizationDistanceId.Value.ToString() : null))
                    .ForMember(dest => dest.ModElevationId, act => act.MapFrom(src => src.ModElevationId.HasValue ? src.ModElevationId.Value.ToString() : null));
                // Status logic records map both ways by name.
                cfg.CreateMap<ScaffoldStatusLogicModel, ScaffoldStatusLogicModelDto>().ReverseMap();
                cfg.CreateMap<ScaffoldStatusModel, ScaffoldStatusModelDto>();
                // DefaultWorkTypeId follows the nullable-to-text rule.
                cfg.CreateMap<ScaffoldStatusModelDto, ScaffoldStatusModel>()
                    .ForMember(dest => dest.DefaultWorkTypeId, act => act.MapFrom(src => src.DefaultWorkTypeId.HasValue ? src.DefaultWorkTypeId.Value.ToString() : null));
                cfg.CreateMap<ScaffoldTimelineModel, ScaffoldTimelineModelDto>();
                // Both source ids of a timeline entry become text or null.
                cfg.CreateMap<ScaffoldTimelineModelDto, ScaffoldTimelineModel>()
                    .ForMember(dest => dest.SourceRequisitionId, act => act.MapFrom(src => src.SourceRequisitionId.HasValue ? src.SourceRequisitionId.Value.ToString() : null))
                    .ForMember(dest => dest.SourceLemWorkpackageId, act => act.MapFrom(src => src.SourceLemWorkpackageId.HasValue ? src.SourceLemWorkpackageId.Value.ToString() : null));
                // Standing material records map both ways by name.
                cfg.CreateMap<StandingMaterialModel, StandingMaterialModelDto>().ReverseMap();
                cfg.CreateMap<TakeOffModel, TakeOffModelDto>();
                // RequisitionId follows the nullable-to-text rule.
                cfg.CreateMap<TakeOffModelDto, TakeOffModel>()
                    .ForMember(dest => dest.RequisitionId, act => act.MapFrom(src => src.RequisitionId.HasValue ? src.RequisitionId.Value.ToString() : null));
                cfg.CreateMap<TeamModel, TeamModelDto>();
                // LeaderId follows the nullable-to-text rule, so a team without a leader keeps it
                // null.
                cfg.CreateMap<TeamModelDto, TeamModel>()
                    .ForMember(dest => dest.LeaderId, act => act.MapFrom(src => src.LeaderId.HasValue ? src.LeaderId.Value.ToString() : null));
                // Team workers, translation records, users and worker hours all map both ways by
                // name.
                cfg.CreateMap<TeamWorkerModel, TeamWorkerModelDto>().ReverseMap();
                cfg.CreateMap<TranslationGroupModel, TranslationGroupModelDto>().ReverseMap();
                cfg.CreateMap<TranslationKeyModel, TranslationKeyModelDto>().ReverseMap();
                cfg.CreateMap<TranslationPhraseModel, TranslationPhraseModelDto>().ReverseMap();
                cfg.CreateMap<UserModel, UserModelDto>().ReverseMap();
                cfg.CreateMap<WorkerHoursModel, WorkerHoursModelDto>().ReverseMap();
                cfg.CreateMap<WorkPackageModel, WorkPackageModelDto>();
                // Work packages always get "_" before MobileId, as movements and LEMs do. The
                // scaffold, cost code, project, area, requisition and status ids become text or
                // null.
                cfg.CreateMap<WorkPackageModelDto, WorkPackageModel>()
                    .ForMember(dest => dest.MobileId, act => act.MapFrom(src => "_" + src.MobileId))
                    .ForMember(dest => dest.ScaffoldId, act => act.MapFrom(src => src.ScaffoldId.HasValue ? src.ScaffoldId.Value.ToString() : null))
                    .ForMember(dest => dest.CostCode1Id, act => act.MapFrom(src => src.CostCode1Id.HasValue ? src.CostCode1Id.Value.ToString() : null))
                    .ForMember(dest => dest.CostCode2Id, act => act.MapFrom(src => src.CostCode2Id.HasValue ? src.CostCode2Id.Value.ToString() : null))
                    .ForMember(dest => dest.CostCode3Id, act => act.MapFrom(src => src.CostCode3Id.HasValue ? src.CostCode3Id.Value.ToString() : null))
                    .ForMember(dest => dest.ProjectId, act => act.MapFrom(src => src.ProjectId.HasValue ? src.ProjectId.Value.ToString() : null))
                    .ForMember(dest => dest.AreaId, act => act.MapFrom(src => src.AreaId.HasValue ? src.AreaId.Value.ToString() : null))
                    .ForMember(dest => dest.RequisitionId, act => act.MapFrom(src => src.RequisitionId.HasValue ? src.RequisitionId.Value.ToString() : null))
                    .ForMember(dest => dest.ScaffoldStatusId, act => act.MapFrom(src => src.ScaffoldStatusId.HasValue ? src.ScaffoldStatusId.Value.ToString() : null));
                // Work types go to DTOs by name.
                cfg.CreateMap<WorkTypeModel, WorkTypeModelDto>();
                // ScaffoldStatusId follows the nullable-to-text rule.
                cfg.CreateMap<WorkTypeModelDto, WorkTypeModel>()
                    .ForMember(dest => dest.ScaffoldStatusId, act => act.MapFrom(src => src.ScaffoldStatusId.HasValue ? src.ScaffoldStatusId.Value.ToString() : null));
                // Yards and suppliers map both ways by name.
                cfg.CreateMap<YardModel, YardModelDto>().ReverseMap();
                cfg.CreateMap<SupplierModel, SupplierModelDto>().ReverseMap();
                // Only the model-to-DTO direction is registered for work logs. GetMappedObj has a
                // matching branch, so MapObject converts them.
                cfg.CreateMap<ScaffoldWorkLogModel, ScaffoldWorkLogModelDto>();
                
                // The transport DTOs are mapped to their communication counterparts by name. Each
                // pair has a branch in GetMappedObj.
                cfg.CreateMap<SyncDatesDto, SyncDatesDtoCommunication>();
                cfg.CreateMap<SyncDto, SyncDtoCommunication>();
                cfg.CreateMap<UploadInspectionDataDto, UploadInspectionDataDtoCommunication>();
                cfg.CreateMap<UploadLemDataDto, UploadLemDataDtoCommunication>();
                cfg.CreateMap<UploadMovementDataDto, UploadMovementDataDtoCommunication>();
                cfg.CreateMap<UploadPictureDto, UploadPictureDtoCommunication>();
                cfg.CreateMap<UploadPieceworkDataDto, UploadPieceworkDataDtoCommunication>();
                cfg.CreateMap<UploadRequestDataDto, UploadRequestDataDtoCommunication>();
                // These are the inbound counterparts of the previous block, so DeserializeObject
                // can read a communication type and return the transport DTO.
                cfg.CreateMap<SyncDatesDtoCommunication, SyncDatesDto>();
                cfg.CreateMap<SyncDtoCommunication, SyncDto>();
                cfg.CreateMap<UploadInspectionDataDtoCommunication, UploadInspectionDataDto>();
                cfg.CreateMap<UploadLemDataDtoCommunication, UploadLemDataDto>();
                cfg.CreateMap<UploadMovementDataDtoCommunication, UploadMovementDataDto>();
                cfg.CreateMap<UploadPictureDtoCommunication, UploadPictureDto>();
                cfg.CreateMap<UploadPieceworkDataDtoCommunication, UploadPieceworkDataDto>();
                cfg.CreateMap<UploadRequestDataDtoCommunication, UploadRequestDataDto>();

                // Validation results are mapped to their DTO forms by name.
                cfg.CreateMap<InspectionSyncValidationResult, InspectionValidationResultDto>();
                cfg.CreateMap<MovementSyncValidationResult, MovementValidationResultDto>();
                cfg.CreateMap<PieceworkSyncValidationResult, PieceworkValidationResultDto>();
                cfg.CreateMap<RequestSyncValidationResult, RequestValidationResultDto>();
                cfg.CreateMap<UploadLemResultDto, UploadLemResultDtoCommunication>();
                cfg.CreateMap<WorkerHoursSyncValidationResult, WorkerHoursValidationResultDto>();
                cfg.CreateMap<WorkPackageSyncValidationResult, WorkPackageValidationResultDto>();
                cfg.CreateMap<ArticleQuantityValidationResult, ArticleQuantityValidationResultDto>();

                // These are the reverse validation maps. Three of them add the "_" prefix to ids.
                cfg.CreateMap<InspectionValidationResultDto, InspectionSyncValidationResult>();
                // A movement id of 8 becomes "_8", matching the prefix given to MobileId when
                // movement DTOs are mapped to models.
                cfg.CreateMap<MovementValidationResultDto, MovementSyncValidationResult>()
                    .ForMember(dest => dest.MovementId, act => act.MapFrom(src => "_" + src.MovementId));
                // A piecework work package id of 3 becomes "_3", as with PieceworkWorkPackage
                // MobileId.
                cfg.CreateMap<PieceworkValidationResultDto, PieceworkSyncValidationResult>()
                    .ForMember(dest => dest.PieceworkWorkPackageId, act => act.MapFrom(src => "_" + src.PieceworkWorkPackageId));
                // Request, worker hours and article quantity results map back by name.
                cfg.CreateMap<RequestValidationResultDto, RequestSyncValidationResult>();
                // Each of the three id dictionaries is rebuilt with prefixed keys and text values.
                // For example, an entry 3 → 45 becomes "_3" → "45". Other members map by name.
                cfg.CreateMap<UploadLemResultDtoCommunication, UploadLemResultDto>()
               .    ForMember(dest => dest.MovementIdsDictionary, act => act.MapFrom(src => src.MovementIdsDictionary.ToDictionary(item => "_" + item.Key, item => item.Value.ToString())))
               .    ForMember(dest => dest.PieceworkWorkPackageIdsDictionary, act => act.MapFrom(src => src.PieceworkWorkPackageIdsDictionary.ToDictionary(item => "_" + item.Key, item => item.Value.ToString())))
               .    ForMember(dest => dest.WorkPackageIdsDictionary, act => act.MapFrom(src => src.WorkPackageIdsDictionary.ToDictionary(item => "_" + item.Key, item => item.Value.ToString())));
                cfg.CreateMap<WorkerHoursValidationResultDto, WorkerHoursSyncValidationResult>();
                // WorkPackageId is prefixed, so 4 becomes "_4", as with work package MobileId.
                cfg.CreateMap<WorkPackageValidationResultDto, WorkPackageSyncValidationResult>()
                    .ForMember(dest => dest.WorkPackageId, act => act.MapFrom(src => "_" + src.WorkPackageId));
                cfg.CreateMap<ArticleQuantityValidationResultDto, ArticleQuantityValidationResult>();

                // These maps for the generic wrapper let AutoMapper convert the wrapped payload
                // through the SyncDto and UploadLemResultDto maps registered above, in both
                // directions.
                cfg.CreateMap<CommunicationDto<SyncDto>, CommunicationDto<SyncDtoCommunication>>();
                cfg.CreateMap<CommunicationDto<SyncDtoCommunication>, CommunicationDto<SyncDto>>();
                cfg.CreateMap<CommunicationDto<UploadLemResultDtoCommunication>, CommunicationDto<UploadLemResultDto>>();
                cfg.CreateMap<CommunicationDto<UploadLemResultDto>, CommunicationDto<UploadLemResultDtoCommunication>>();
            });

            // All later calls share this one mapper. The configuration cannot be changed once it
            // has been built.
            _mapper = config.CreateMapper();
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Returns an instance of <see cref="IMapper"/>.
        /// </summary>
        public IMapper Mapper
        {
            // Exposes the mapper built in the constructor, so callers can run any registered map
            // directly rather than only the fixed set of branches in GetMappedObj.
            get
            {
                return _mapper;
            }
            // Only this class can swap the mapper. The constructor assigns the field directly
            // instead.
            private set
            {
                _mapper = value;
            }
        }
        /// <summary>
        /// Maps source object to its mapped DTO type.
        /// </summary>
        /// <param name="sourceObject">Source object.</param>
        public object MapObject(object sourceObject)
        {
            // A null sourceObject makes this call throw NullReferenceException.
            Type sourceType = sourceObject.GetType();
            // Searches every registered map for one whose source is exactly the runtime type. Maps
            // registered for a base class are not matched.
            var mappedType = _mapper.ConfigurationProvider.Internal().GetAllTypeMaps().FirstOrDefault(m => m.SourceType == sourceType);

            // A matching map only decides whether GetMappedObj is tried. The actual target comes
            // from its branches, which return types they do not list, such as AreaModel,
            // unchanged. A SyncDto, for example, comes back as a SyncDtoCommunication.
            return mappedType == null ? sourceObject : GetMappedObj(sourceObject);
        }
        /// <summary>
        /// Maps response message to its mapped DTO type.
        /// </summary>
        /// <typeparam name="T">Type type.</typeparam>
        /// <param name="response">Response.</param>
        public T DeserializeObject<T>(string response)
        {
            T convertedObject;
            // Looks up the type that T maps to. For SyncDto this is SyncDtoCommunication. For a
            // type with no registered map it is null.
            Type mappedType = GetMappedType(typeof(T));

            // When T maps to some other type, the JSON is read as that type and then mapped.
            // Otherwise it is read straight into T.
            if (mappedType != null && mappedType != typeof(T))
            {
                // For T = SyncDto, the response is deserialized as SyncDtoCommunication with
                // Newtonsoft.Json before being mapped.
                object preMappedObj = Newtonsoft.Json.JsonConvert.DeserializeObject(response, mappedType);
                // The cast succeeds only when GetMappedObj yields a T. For the transport, result
                // and wrapper types it lists, the paired reverse maps return the original type.
                convertedObject = (T)GetMappedObj(preMappedObj);
            }
            else
            {
                // Plain deserialization is used for types without a map and for types whose found
                // map points back to themselves.
                convertedObject = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(response);
            }

            return convertedObject;
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Returns mapped object.
        /// </summary>
        /// <param name="sourceObject">Mappable object instance.</param>
        /// <returns></returns>
        private object GetMappedObj(object sourceObject)
        {
            // Dispatch is by runtime type, and each branch names a destination for the mapper.
            // Because `is` also accepts derived types, the first matching branch wins for a class
            // derived from a listed type.
            if (sourceObject is SyncDatesDto)
                return _mapper.Map<SyncDatesDtoCommunication>(sourceObject);
            if (sourceObject is SyncDto)
                return _mapper.Map<SyncDtoCommunication>(sourceObject);
            if (sourceObject is UploadInspectionDataDto)
                return _mapper.Map<UploadInspectionDataDtoCommunication>(sourceObject);
            if (sourceObject is UploadLemDataDto)
                return _mapper.Map<UploadLemDataDtoCommunication>(sourceObject);
            if (sourceObject is UploadMovementDataDto)
                return _mapper.Map<UploadMovementDataDtoCommunication>(sourceObject);
            if (sourceObject is UploadPictureDto)
                return _mapper.Map<UploadPictureDtoCommunication>(sourceObject);
            if (sourceObject is UploadPieceworkDataDto)
                return _mapper.Map<UploadPieceworkDataDtoCommunication>(sourceObject);
            if (sourceObject is UploadRequestDataDto)
                return _mapper.Map<UploadRequestDataDtoCommunication>(sourceObject);
            // This is the only model type listed here. Other model maps are reachable only through
            // the Mapper property.
            if (sourceObject is ScaffoldWorkLogModel)
                return _mapper.Map<ScaffoldWorkLogModelDto>(sourceObject);
            // These branches map communication DTOs back to transport DTOs, the path
            // DeserializeObject uses.
            if (sourceObject is SyncDatesDtoCommunication)
                return _mapper.Map<SyncDatesDto>(sourceObject);
            if (sourceObject is SyncDtoCommunication)
                return _mapper.Map<SyncDto>(sourceObject);
            if (sourceObject is UploadInspectionDataDtoCommunication)
                return _mapper.Map<UploadInspectionDataDto>(sourceObject);
            if (sourceObject is UploadLemDataDtoCommunication)
                return _mapper.Map<UploadLemDataDto>(sourceObject);
            if (sourceObject is UploadMovementDataDtoCommunication)
                return _mapper.Map<UploadMovementDataDto>(sourceObject);
            if (sourceObject is UploadPictureDtoCommunication)
                return _mapper.Map<UploadPictureDto>(sourceObject);
            if (sourceObject is UploadPieceworkDataDtoCommunication)
                return _mapper.Map<UploadPieceworkDataDto>(sourceObject);
            if (sourceObject is UploadRequestDataDtoCommunication)
                return _mapper.Map<UploadRequestDataDto>(sourceObject);

            // Validation results are converted to their DTO forms.
            if(sourceObject is InspectionSyncValidationResult)
                return _mapper.Map<InspectionValidationResultDto>(sourceObject);
            if (sourceObject is MovementSyncValidationResult)
                return _mapper.Map<MovementValidationResultDto>(sourceObject);
            if (sourceObject is PieceworkSyncValidationResult)
                return _mapper.Map<PieceworkValidationResultDto>(sourceObject);
            if (sourceObject is RequestSyncValidationResult)
                return _mapper.Map<RequestValidationResultDto>(sourceObject);
            // The LEM upload result goes to its communication form with its dictionaries
            // unchanged.
            if (sourceObject is UploadLemResultDto)
                return _mapper.Map<UploadLemResultDtoCommunication>(sourceObject);
            if (sourceObject is WorkerHoursSyncValidationResult)
                return _mapper.Map<WorkerHoursValidationResultDto>(sourceObject);
            if (sourceObject is WorkPackageSyncValidationResult)
                return _mapper.Map<WorkPackageValidationResultDto>(sourceObject);
            if(sourceObject is ArticleQuantityValidationResult)
                return _mapper.Map<ArticleQuantityValidationResultDto>(sourceObject);

            // These are the reverse branches. Movement, piecework and work package results get "_"
            // ids through the maps above.
            if (sourceObject is InspectionValidationResultDto)
                return _mapper.Map<InspectionSyncValidationResult>(sourceObject);
            if (sourceObject is MovementValidationResultDto)
                return _mapper.Map<MovementSyncValidationResult>(sourceObject);
            if (sourceObject is PieceworkValidationResultDto)
                return _mapper.Map<PieceworkSyncValidationResult>(sourceObject);
            if (sourceObject is RequestValidationResultDto)
                return _mapper.Map<RequestSyncValidationResult>(sourceObject);
            // This branch rebuilds the three id dictionaries with "_" keys.
            if (sourceObject is UploadLemResultDtoCommunication)
                return _mapper.Map<UploadLemResultDto>(sourceObject);
            if (sourceObject is WorkerHoursValidationResultDto)
                return _mapper.Map<WorkerHoursSyncValidationResult>(sourceObject);
            if (sourceObject is WorkPackageValidationResultDto)
                return _mapper.Map<WorkPackageSyncValidationResult>(sourceObject);
            if (sourceObject is ArticleQuantityValidationResultDto)
                return _mapper.Map<ArticleQuantityValidationResult>(sourceObject);

            // Generic wrappers are checked by closed type, so a CommunicationDto of any other
            // payload falls through unchanged.
            if (sourceObject is CommunicationDto<SyncDto>)
                return _mapper.Map<CommunicationDto<SyncDtoCommunication>>(sourceObject);
            if (sourceObject is CommunicationDto<SyncDtoCommunication>)
                return _mapper.Map<CommunicationDto<SyncDto>>(sourceObject);
            if (sourceObject is CommunicationDto<UploadLemResultDtoCommunication>)
                return _mapper.Map<CommunicationDto<UploadLemResultDto>>(sourceObject);
            if (sourceObject is CommunicationDto<UploadLemResultDto>)
                return _mapper.Map<CommunicationDto<UploadLemResultDtoCommunication>>(sourceObject);

            // Any unlisted type is returned as is. Since `is` is false for null, a null argument
            // also ends here and returns null.
            return sourceObject;
        }
        /// <summary>
        /// Returns type to which the type is mapped to.
        /// </summary>
        /// <param name="sourceType">Source type.</param>
        private Type GetMappedType(Type sourceType)
        {
            // This is the same exact-type search as in MapObject, applied to a Type rather than an
            // instance.
            var mappedType = _mapper.ConfigurationProvider.Internal().GetAllTypeMaps().FirstOrDefault(m => m.SourceType == sourceType);

            // Returns the destination of the first map found, or null when no map starts from this
            // type.
            return mappedType == null ? null : mappedType.DestinationType;
        }
        #endregion
    }
}
