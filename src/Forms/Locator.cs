/*
 * Builds one Unity dependency-injection container for the whole app and publishes it through
 * CommonServiceLocator, so pages and view models can resolve their dependencies by interface. Init
 * creates the container, installs it as the global locator provider, and then runs the
 * registration methods in a fixed order: AutoMapper, singletons, transient services, data
 * services, view logic, managers, data access, communication, page routes, components, helpers,
 * and last the resettable state singletons. The static _container is the state all of these share.
 * SetUpSingletons and SetNewSingleton read that field directly, so both depend on Init having
 * assigned it first. Page registration resolves the navigation service during setup and records in
 * it which page type belongs to each view model. Afterwards, SetNewSingleton can swap in a fresh
 * instance for a small set of state services.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using AutoMapper;
using CommonServiceLocator;
using Microsoft.Maui.Controls;
using Unity;
using Unity.Lifetime;
using Unity.ServiceLocation;
using ZalreTia.FENSALIX.Helpers;
using ZalreTia.FENSALIX.Services;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Communication;
using ZalreTia.Communication.HttpClients;
using ZalreTia.Communication.Interfaces;
using ZalreTia.Communication.SyncExecutors;
using ZalreTia.Communication.SyncServices;
using ZalreTia.DataAccess;
using ZalreTia.Forms.Controls.RequestFormControls.BusinessControls;
using ZalreTia.Forms.Controls.RequestFormControls.Helpers;
using ZalreTia.Forms.Interfaces;
using ZalreTia.Forms.Managers;
using ZalreTia.Forms.Pages;
using ZalreTia.Forms.Pages.Download;
using ZalreTia.Forms.Pages.Inspections;
using ZalreTia.Forms.Pages.LandingPage;
using ZalreTia.Forms.Pages.LEM;
using ZalreTia.Forms.Pages.LEM.PieceWork;
using ZalreTia.Forms.Pages.Movement;
using ZalreTia.Forms.Pages.Pictures;
using ZalreTia.Forms.Pages.Requests;
using ZalreTia.Forms.Pages.Scaffold;
using ZalreTia.Forms.Pages.Synchronization;
using ZalreTia.Forms.Services;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Communication;
using ZalreTia.Interfaces.Communication.SyncServices;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.ImageResizer;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Request.Logic;
using ZalreTia.Interfaces.Request.Validation;
using ZalreTia.Interfaces.Services;
using ZalreTia.Interfaces.Services.Request;
using ZalreTia.Services.DataServices;
using ZalreTia.Services.Helpers;
using ZalreTia.Services.Logic.Request;
using ZalreTia.Services.Managers;
using ZalreTia.Services.Services;
using ZalreTia.Services.Services.Request;
using ZalreTia.Services.Validation.Request;
using ZalreTia.ViewModel.About;
using ZalreTia.ViewModel.BarcodeScan;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Download;
using ZalreTia.ViewModel.Inspections;
using ZalreTia.ViewModel.Inspections.InspectionCheckListPage;
using ZalreTia.ViewModel.Inspections.InspectionListPage;
using ZalreTia.ViewModel.Inspections.InspectionPicturesPage;
using ZalreTia.ViewModel.Inspections.InspectionSummaryPage;
using ZalreTia.ViewModel.Inspections.InspectionTaskPage;
using ZalreTia.ViewModel.Inspections.InspectionTaskPage.Logic;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Interfaces.InspectionTask;
using ZalreTia.ViewModel.Interfaces.InspectionTask.Logic;
using ZalreTia.ViewModel.Interfaces.Lem.WorkPackage.Logic;
using ZalreTia.ViewModel.Interfaces.Lem.WorkPackage.PieceWork;
using ZalreTia.ViewModel.Interfaces.Movement;
using ZalreTia.ViewModel.Interfaces.Movement.Logic;
using ZalreTia.ViewModel.Interfaces.Movement.Logic.DeliveryAndReturn;
using ZalreTia.ViewModel.Interfaces.Movement.Logic.Inflow;
using ZalreTia.ViewModel.Interfaces.Movement.Logic.Outflow;
using ZalreTia.ViewModel.Interfaces.Movement.Logic.Transfer;
using ZalreTia.ViewModel.Landing;
using ZalreTia.ViewModel.LEM;
using ZalreTia.ViewModel.LEM.LemListPage;
using ZalreTia.ViewModel.LEM.MetadataPage;
using ZalreTia.ViewModel.LEM.PeoplePage;
using ZalreTia.ViewModel.LEM.PicturesPage;
using ZalreTia.ViewModel.LEM.PieceWork;
using ZalreTia.ViewModel.LEM.PieceWork.AccessoryPage;
using ZalreTia.ViewModel.LEM.PieceWork.PieceWorkFromMovementPage;
using ZalreTia.ViewModel.LEM.PieceWork.PieceWorkListPage;
using ZalreTia.ViewModel.LEM.PieceWork.PieceWorkSignaturePage;
using ZalreTia.ViewModel.LEM.SignaturePage;
using ZalreTia.ViewModel.LEM.WeatherPage;
using ZalreTia.ViewModel.LEM.WorkerHoursPage;
using ZalreTia.ViewModel.LEM.WorkPackageCrewAddWorkerPage;
using ZalreTia.ViewModel.LEM.WorkPackageCrewPage;
using ZalreTia.ViewModel.LEM.WorkPackagePage;
using ZalreTia.ViewModel.LEM.WorkPackagePage.Logic;
using ZalreTia.ViewModel.LEM.WorkPackagesPage;
using ZalreTia.ViewModel.LEM.WorkPackagesPage.Logic;
using ZalreTia.ViewModel.Movement;
using ZalreTia.ViewModel.Movement.ArticleListPage;
using ZalreTia.ViewModel.Movement.ArticleOfMovementPage;
using ZalreTia.ViewModel.Movement.DeliveryAndReturnMovementCommon.Logic;
using ZalreTia.ViewModel.Movement.DeliveryMovementPage;
using ZalreTia.ViewModel.Movement.InflowMovementPage;
using ZalreTia.ViewModel.Movement.InflowMovementPage.Logic;
using ZalreTia.ViewModel.Movement.MovementListPage;
using ZalreTia.ViewModel.Movement.OutflowMovementPage;
using ZalreTia.ViewModel.Movement.OutflowMovementPage.Logic;
using ZalreTia.ViewModel.Movement.PicturePage;
using ZalreTia.ViewModel.Movement.ReturnMovementPage;
using ZalreTia.ViewModel.Movement.StandingMaterial;
using ZalreTia.ViewModel.Movement.TakeOffPage;
using ZalreTia.ViewModel.Movement.TransferMovementPage;
using ZalreTia.ViewModel.Movement.TransferMovementPage.Logic;
using ZalreTia.ViewModel.Pictures;
using ZalreTia.ViewModel.PrivacyPolicy;
using ZalreTia.ViewModel.Register;
using ZalreTia.ViewModel.Requests;
using ZalreTia.ViewModel.Requests.RequestListPage;
using ZalreTia.ViewModel.Requests.RequestPage;
using ZalreTia.ViewModel.Requests.RequestTemplateListPage;
using ZalreTia.ViewModel.Scaffold.EstimationListPage;
using ZalreTia.ViewModel.Scaffold.ScaffoldDetailPage;
using ZalreTia.ViewModel.Scaffold.ScaffoldGalleryPage;
using ZalreTia.ViewModel.Scaffold.ScaffoldSearchPage;
using ZalreTia.ViewModel.SendingLogs;
using ZalreTia.ViewModel.Settings;
using ZalreTia.ViewModel.Synchronization;

namespace ZalreTia.Forms;

/// <summary>
/// Главный локатор сервисов и классов через который View и ViewModels подключают необходимые зависимости к себе
/// </summary>
[SuppressMessage("ReSharper", "ClassNeverInstantiated.Global")]
public class Locator
{
    private static ContainerControlledLifetimeManager _lifetimeManager;
    /// <summary>
    /// The single container behind every registration and the global locator. It is null until Init
    /// runs, and Init replaces it entirely each time it is called.
    /// </summary>
    private static UnityContainer _container;

    /// <summary>
    /// Инициализация.
    /// </summary>
    public static void Init()
    {
        // A new container is created on every call. A second Init therefore starts with none of
        // the previous container's registrations or singleton instances, although objects already
        // handed out keep working with whatever they hold.
        _container = new UnityContainer();

        // The Unity adapter implements the CommonServiceLocator interface, so any lookup through
        // ServiceLocator.Current is answered by this container.
        var unityLocator = new UnityServiceLocator(_container);

        // The lambda captures this one adapter, so every ServiceLocator.Current call returns the
        // same locator until Init runs again. Installing it before registration is harmless
        // because nothing is resolved until the registrations below are in place.
        ServiceLocator.SetLocatorProvider(() => unityLocator);

        // Init passes the field's own object, which matters because SetUpSingletons and
        // SetNewSingleton ignore this argument and use _container. The two are only guaranteed to
        // be the same container on this path.
        ConfigureUnityContainer(_container);
    }

    /// <summary>
    /// Конфигурация unity 
    /// </summary>
    /// <param name="container"></param>
    private static void ConfigureUnityContainer(UnityContainer container)
    {
        // Registration is lazy in Unity: objects are built on resolve, not here. The order of most
        // of these calls therefore only matters where one registration overrides another, or where
        // a step resolves something during setup.
        RegisterAutomapper(container);
        
        // SetUpSingletons takes no parameter and works on _container, so it must run after Init
        // has assigned the field. Every mapping it adds lives for the life of this container.
        SetUpSingletons();
        // RegisterServices must come before RegisterViews. RegisterViews resolves
        // INavigationService, and this step is what registers it, as a container-controlled
        // singleton.
        RegisterServices(container);
        RegisterDataServices(container);
        RegisterViewLogic(container);
        RegisterManagers(container);
        RegisterDataAccess(container);
        RegisterCommunication(container);

        // This is the only step that resolves an object during setup: it builds the navigation
        // service. Any interface that service needs through its constructor must therefore be
        // registered by the steps above. The same step fills the service's view-model-to-page
        // table.
        RegisterViews(container);

        RegisterComponents(container);
        
        RegisterHelpers(container);

        // Runs last, so the request state and request form controller services get their first
        // registration through the same SetNewSingleton path later used to reset them.
        RegisterManagedStateSingletons();
    }
    
    /// <summary>
    /// Сбросить и зарегистрировать новый синглтон
    /// </summary>
    /// <param name="type">Тип объекта</param>
    public static void SetNewSingleton(Type type)
    {
        // Only three service types are recognised. Any other type falls through every branch, and
        // nothing is registered or reset, with no error or return value. For example,
        // SetNewSingleton(typeof(ISessionService)) leaves the existing session singleton
        // untouched.
        if (type == typeof(IRequestStateService))
        {
            // Registering again replaces the earlier mapping with a new container-controlled
            // lifetime. The next resolve builds a fresh RequestPageStateService, while objects
            // that already received the old instance keep using it.
            _container.RegisterSingleton<IRequestStateService, RequestPageStateService>();
        }
        else if (type == typeof(IRequestFormControllerService))
        {
            // Same reset rule: only resolves made after this call receive the new controller
            // service. Anything still holding the previous one is not updated.
            _container.RegisterSingleton<IRequestFormControllerService, RequestFormControllerService>();
        }
        else if (type == typeof(ISyncOperationInfoService))
        {
            // Unlike the two request services, this one is first registered in SetUpSingletons,
            // not in RegisterManagedStateSingletons. A call here overrides that first registration
            // the same way.
            _container.RegisterSingleton<ISyncOperationInfoService, SyncOperationInfoService>();
        }
    }

    /// <summary>
    /// Регистрация синглтонов
    /// </summary>
    [SuppressMessage("ReSharper", "RedundantCast")]
    public static void SetUpSingletons()
    {
        // Reads the static field rather than a parameter, so calling this public method before
        // Init leaves it no container to register into. Calling it again after Init re-registers
        // every mapping with new lifetimes, so later resolves build new instances.
        UnityContainer container =_container;
        // Each RegisterSingleton below produces one instance per container, built on the first
        // resolve and returned on every later one. The file, orientation, device, photo, image
        // resizing, keyboard and permission helpers are bound to their Android implementations
        // with no platform check.
        container.RegisterSingleton<IFileHelper, Platforms.Android.Helpers.FileHelper>();
        container.RegisterSingleton<IApplicationVersion, ApplicationVersion>();
        container.RegisterSingleton<IDeviceOrientationHelper, Platforms.Android.Helpers.DeviceOrientationHelper>();
        container.RegisterSingleton<IDeviceHelper, Platforms.Android.Helpers.DeviceHelper>();
        container.RegisterSingleton<IPhotoHelper, Platforms.Android.Helpers.PhotoHelper>();
        container.RegisterSingleton<IImageResizer, Platforms.Android.Helpers.AndroidImageResizer>();
        container.RegisterSingleton<IKeyboardHelper, Platforms.Android.Helpers.KeyboardHelper>();
        container.RegisterSingleton<IPermissionHelper, Platforms.Android.Helpers.PermissionHelper>();
        // Logging, diagnostics and both memory services are single shared instances. Any state
        // they keep is seen by every consumer that resolves them from this container.
        container.RegisterSingleton<ILoggerManager, LoggerManager>();
        container.RegisterSingleton<IDiagnosticService, DiagnosticService>();
        container.RegisterSingleton<IDiagnosticDataService, DiagnosticDataService>();
        container.RegisterSingleton<IPersistedMemoryService, PersistedMemoryService>();
        container.RegisterSingleton<IMemoryService, MemoryService>();
        // The database manager and query object are singletons. Every repository or service that
        // receives them through the container therefore gets the same instances.
        container.RegisterSingleton<IDbManager, DbManager>();
        container.RegisterSingleton<IQueryDb, QueryDb>();
        container.RegisterSingleton<IUserRepository, UserRepository>();
        // Each closed generic IRepository<T> is its own registration, giving one Repository<T>
        // instance per model type. A model type without a line here cannot be resolved through
        // IRepository<T>, because the open generic is never mapped.
        container.RegisterSingleton<IRepository<CultureModel>, Repository<CultureModel>>();
        container.RegisterSingleton<IRepository<AreaModel>, Repository<AreaModel>>();
        container.RegisterSingleton<IRepository<CostCode1Model>, Repository<CostCode1Model>>();
        container.RegisterSingleton<IRepository<CostCode2Model>, Repository<CostCode2Model>>();
        container.RegisterSingleton<IRepository<CostCode3Model>, Repository<CostCode3Model>>();
        container.RegisterSingleton<IRepository<JobsiteModel>, Repository<JobsiteModel>>();
        container.RegisterSingleton<IRepository<ProjectModel>, Repository<ProjectModel>>();
        container.RegisterSingleton<IRepository<RequisitionModel>, Repository<RequisitionModel>>();
        container.RegisterSingleton<IRepository<EstimationModel>, Repository<EstimationModel>>();
        container.RegisterSingleton<IRepository<RequisitionByJobsiteModel>, Repository<RequisitionByJobsiteModel>>();
        container.RegisterSingleton<IRepository<ScaffoldModel>, Repository<ScaffoldModel>>();
        container.RegisterSingleton<IRepository<ScaffoldStatusLogicModel>, Repository<ScaffoldStatusLogicModel>>();
        container.RegisterSingleton<IRepository<ScaffoldStatusModel>, Repository<ScaffoldStatusModel>>();
        container.RegisterSingleton<IRepository<TeamModel>, Repository<TeamModel>>();
        container.RegisterSingleton<IRepository<TeamWorkerModel>, Repository<TeamWorkerModel>>();
        container.RegisterSingleton<IRepository<WorkerHoursModel>, Repository<WorkerHoursModel>>();
        container.RegisterSingleton<IRepository<PersonModel>, Repository<PersonModel>>();
        container.RegisterSingleton<IRepository<WorkTypeModel>, Repository<WorkTypeModel>>();
        container.RegisterSingleton<IRepository<YardModel>, Repository<YardModel>>();
        container.RegisterSingleton<IRepository<SupplierModel>, Repository<SupplierModel>>();
        container.RegisterSingleton<IRepository<MovementModel>, Repository<MovementModel>>();
        container.RegisterSingleton<IRepository<DefaultMovementTypeModel>, Repository<DefaultMovementTypeModel>>();
        container.RegisterSingleton<IRepository<ArticleModel>, Repository<ArticleModel>>();
        container.RegisterSingleton<IRepository<JobsiteUtilizedArticleModel>, Repository<JobsiteUtilizedArticleModel>>();
        // Specialised repositories with their own interfaces are mixed in with the generic ones
        // and are singletons as well. Consumers must ask for the specialised interface to get
        // these classes.
        container.RegisterSingleton<IMovementDetailsRepository, MovementDetailsRepository>();
        container.RegisterSingleton<IRepository<ArticlesOfMovementModel>, Repository<ArticlesOfMovementModel>>();
        container.RegisterSingleton<IRepository<CountsheetGroupModel>, Repository<CountsheetGroupModel>>();
        container.RegisterSingleton<IRepository<CountsheetGroupJobsiteUtilizedArticleModel>, Repository<CountsheetGroupJobsiteUtilizedArticleModel>>();
        container.RegisterSingleton<IRepository<TakeOffModel>, Repository<TakeOffModel>>();
        container.RegisterSingleton<IRepository<StandingMaterialModel>, Repository<StandingMaterialModel>>();
        container.RegisterSingleton<IRepository<InspectionTaskCriteriaModel>, Repository<InspectionTaskCriteriaModel>>();
        container.RegisterSingleton<IRepository<InspectionCriteriaByJobsiteModel>, Repository<InspectionCriteriaByJobsiteModel>>();
        container.RegisterSingleton<IRepository<InspectionTaskModel>, Repository<InspectionTaskModel>>();
        container.RegisterSingleton<IRepository<DefaultsModel>, Repository<DefaultsModel>>();
        container.RegisterSingleton<IRepository<DisciplineModel>, Repository<DisciplineModel>>();
        container.RegisterSingleton<IRepository<PieceworkAccessoryModel>, Repository<PieceworkAccessoryModel>>();
        container.RegisterSingleton<IRepository<PieceworkAccessoryJobsiteUtilizedArticleModel>, Repository<PieceworkAccessoryJobsiteUtilizedArticleModel>>();
        container.RegisterSingleton<IRepository<PieceworkCountsheetGroupModel>, Repository<PieceworkCountsheetGroupModel>>();
        container.RegisterSingleton<IRepository<PieceworkCountsheetGroupPieceworkAccessoryModel>, Repository<PieceworkCountsheetGroupPieceworkAccessoryModel>>();
        container.RegisterSingleton<IRepository<PieceworkWorkPackageModel>, Repository<PieceworkWorkPackageModel>>();
        container.RegisterSingleton<IRepository<PieceworkWorkPackageDetailsModel>, Repository<PieceworkWorkPackageDetailsModel>>();
        container.RegisterSingleton<IRepository<RequestFormTemplateModel>, Repository<RequestFormTemplateModel>>();
        container.RegisterSingleton<IRepository<RequestFormTemplateGroupModel>, Repository<RequestFormTemplateGroupModel>>();
        container.RegisterSingleton<IRepository<RequestFormFieldDictionaryModel>, Repository<RequestFormFieldDictionaryModel>>();
        container.RegisterSingleton<IRepository<RequestFormTemplateGroupJobsiteCriteriaModel>, Repository<RequestFormTemplateGroupJobsiteCriteriaModel>>();
        container.RegisterSingleton<IRepository<JobsiteSpecificRequestFormCriteriaModel>, Repository<JobsiteSpecificRequestFormCriteriaModel>>();
        container.RegisterSingleton<IRepository<ModBuildDismantleRatioModel>, Repository<ModBuildDismantleRatioModel>>();
        container.RegisterSingleton<IRepository<ModTypeOfScaffoldModel>, Repository<ModTypeOfScaffoldModel>>();
        container.RegisterSingleton<IRepository<ModTypeOfScaffoldAvailableLoadClassModel>, Repository<ModTypeOfScaffoldAvailableLoadClassModel>>();
        container.RegisterSingleton<IRepository<EquipmentModel>, Repository<EquipmentModel>>();
        container.RegisterSingleton<IRepository<ScaffoldEquipmentModel>, Repository<ScaffoldEquipmentModel>>();
        // The equipment and additional-condition data used by requests have dedicated repository
        // interfaces, next to the plain generic repositories for the same model families.
        container.RegisterSingleton<IRequestEquipmentRepository, RequestEquipmentRepository>();
        container.RegisterSingleton<IRepository<JobsiteAdditionalConditionModel>, Repository<JobsiteAdditionalConditionModel>>();
        container.RegisterSingleton<IRepository<ScaffoldAdditionalConditionModel>, Repository<ScaffoldAdditionalConditionModel>>();
        container.RegisterSingleton<IRequestJobsiteAdditionalConditionRepository, RequestJobsiteAdditionalConditionRepository>();
        container.RegisterSingleton<IRepository<ScaffoldStateModel>, Repository<ScaffoldStateModel>>();
        container.RegisterSingleton<IRepository<DiagnosticsModel>, Repository<DiagnosticsModel>>();
        // The repository set and the feature repositories that follow are also one instance each
        // per container.
        container.RegisterSingleton<IRepositorySet, RepositorySet>();
        container.RegisterSingleton<IWorkPackageRepository, WorkPackageRepository>();
        container.RegisterSingleton<ILemRepository, LemRepository>();
        container.RegisterSingleton<IRequestRepository, RequestRepository>();
        container.RegisterSingleton<IRepository<ScaffoldTimelineModel>, Repository<ScaffoldTimelineModel>>();
        container.RegisterSingleton<IRepository<ScaffoldWorkLogModel>, Repository<ScaffoldWorkLogModel>>();
        // Shared application data and the sync, connectivity, translation, device registration and
        // mapping services each have one instance. Whatever state they hold is the same object on
        // every page that resolves them.
        container.RegisterSingleton<IAppDataContainer, AppDataContainer>();
        container.RegisterSingleton<ISyncStateService, SyncStateService>();
        container.RegisterSingleton<IUserSyncService, UserSyncService>();
        container.RegisterSingleton<IPicturesUploadSyncService, PicturesUploadSyncService>();
        container.RegisterSingleton<IConnectionStateService, ConnectionStateService>();
        container.RegisterSingleton<IDefaultTranslationSyncService, DefaultTranslationSyncService>();
        container.RegisterSingleton<IRegisterDeviceService, RegisterDeviceService>();
        container.RegisterSingleton<ICommunicationAutoMapperService, CommunicationAutoMapperService>();
        // The popup, messaging, formatting, settings, jobsite and retention helpers are singletons
        // here, while a second group of helpers is registered as transient in RegisterHelpers and
        // RegisterServices.
        container.RegisterSingleton<IPopupHelper, PopupHelper>();
        container.RegisterSingleton<IJobsiteChangeService, JobsiteChangeService>();

        container.RegisterSingleton<IMessagingHelper, MessagingHelper>();
        container.RegisterSingleton<IDisplayFormatHelper, DisplayFormatHelper>();
        container.RegisterSingleton<IAppSettingsHelper, AppSettingsHelper>();
        container.RegisterSingleton<IJobsitesInfoHelper, JobsitesInfoHelper>();
        container.RegisterSingleton<IDataRetentionHelper, DataRetentionHelper>();

        container.RegisterSingleton<IOperationHelper, OperationHelper>();

        // Translation is a singleton here, but ITranslationHelper and ITranslationDataService are
        // registered as transient elsewhere. Only this service keeps one instance.
        container.RegisterSingleton<ITranslationService, TranslationService>();

        container.RegisterSingleton<IUITestService, UITestService>();
        container.RegisterSingleton<IConstService, ConstService>();
        container.RegisterSingleton<ISessionService, SessionService>();
        container.RegisterSingleton<IResourceService, ResourceService>();
        container.RegisterSingleton<IScaffoldService, ScaffoldService>();
        container.RegisterSingleton<ISyncOperationInfoService, SyncOperationInfoService>();

        // The LEM ready-to-sync validation data and validator are single instances. If the
        // validator takes the data through its constructor, it receives the shared object rather
        // than a copy.
        container.RegisterSingleton<ILemReadyToSyncValidationData, LemReadyToSyncValidationData>();
        container.RegisterSingleton<ILemReadyToSyncValidator, LemReadyToSyncValidator>();
    }

    /// <summary>
    /// Регистрация singleton для состояния которые можно сбросить
    /// </summary>
    private static void RegisterManagedStateSingletons()
    {
        // Uses the reset method for the initial registration, so startup and every later reset
        // create the same container-controlled lifetime for these services.
        SetNewSingleton(typeof(IRequestStateService));
        // ISyncOperationInfoService is not registered here. It is added with the other singletons,
        // yet SetNewSingleton still accepts it.
        SetNewSingleton(typeof(IRequestFormControllerService));
    }

    /// <summary>
    /// Регистрация automapper
    /// </summary>
    /// <param name="container"></param>
    private static void RegisterAutomapper(UnityContainer container)
    {
        // Builds the mapping configuration once and creates a single mapper from it. Only the
        // source and destination pairs listed here are known, and mapping any other pair fails at
        // runtime with AutoMapper's missing-map error.
        var mapper = new MapperConfiguration(cfg =>
        {
            // List-item DTOs are mapped into view models by matching member names; destination
            // members with no matching source member keep their defaults.
            cfg.CreateMap<TakeOffListItemDto, TakeOffViewModel>();
            cfg.CreateMap<StandingMaterialListItemDto, StandingMaterialViewModel>();
            cfg.CreateMap<StandingMaterialListItemDto, StandingMaterialViewModel>();
            // A same-type map lets a RequestModel be copied through the mapper into a new instance
            // or onto an existing one.
            cfg.CreateMap<RequestModel, RequestModel>();
        }).CreateMapper();
        
        // The generic argument is inferred from the variable, so the mapper is registered under
        // IMapper. The container always returns this one mapper and never builds another.
        container.RegisterInstance(mapper);
    }

    /// <summary>
    /// Managers get no lifetime manager, so Unity builds a new instance on every resolve, and each
    /// consumer gets its own manager object. Only what those managers take from the singleton
    /// registrations is shared.
    /// </summary>
    private static void RegisterManagers(UnityContainer container)
    {
        container.RegisterType<IJobsiteManager, JobsiteManager>();
        container.RegisterType<IUserManager, UserManager>();
        container.RegisterType<ILemManager, LemManager>();
        container.RegisterType<IWorkPackageManager, WorkPackageManager>();
        container.RegisterType<IPersonManager, PersonManager>();
        container.RegisterType<IThreadManager, ThreadManager>();
        // Both data inconsistency checkers are transient too. Each resolve yields a new checker,
        // so a checker carries nothing from one consumer to the next.
        container.RegisterType<IDataInconsistencyCheckerService, DataInconsistencyCheckerService>();
        container.RegisterType<IRequestDataInconsistencyCheckerService, RequestDataInconsistencyCheckerService>();
    }

    /// <summary>
    /// A single transient registration: every resolve of ISQLiteDbTransation returns a separate
    /// object. Two consumers never share one transaction object through the container.
    /// </summary>
    private static void RegisterDataAccess(UnityContainer container)
    {
        container.RegisterType<ISQLiteDbTransation, SQLiteDbTransation>();
    }

    /// <summary>
    /// Sync, download, diagnostic upload, server URL check and data cleaning are transient. Each
    /// consumer gets fresh instances, while ISyncStateService and the other sync services from
    /// SetUpSingletons remain single shared objects.
    /// </summary>
    private static void RegisterCommunication(UnityContainer container)
    {
        container.RegisterType<ISyncWebClient, SyncWebClient>();
        container.RegisterType<IDataSyncService, DataSyncService>();
        container.RegisterType<IDataDownloadService, DataDownloadService>();
        // The sync executor is built anew on each resolve. Any singleton it depends on, such as
        // the sync state service, is still the shared instance.
        container.RegisterType<IDataSyncExecutor, DataSyncExecutor>();
        container.RegisterType<ICheckNewDataSyncService, CheckNewDataSyncService>();
        container.RegisterType<IDiagnosticSyncService, DiagnosticSyncService>();
        container.RegisterType<ICheckServerUrlValidService, CheckServerUrlValidService>();
        container.RegisterType<IDataCleanerExecutor, DataCleanerExecutor>();
    }

    /// <summary>
    /// Everything registered here except navigation is transient, so a service object lives only as
    /// long as whoever resolved it keeps it.
    /// </summary>
    private static void RegisterServices(UnityContainer container)
    {
        // The only registration in this method with a container-controlled lifetime, which makes
        // it behave like RegisterSingleton. RegisterViews relies on this: the routes it configures
        // must sit on the same instance that pages resolve later.
        container.RegisterType<INavigationService, NavigationService>(new ContainerControlledLifetimeManager());
        container.RegisterType<ICommandFactory, CommandFactory>();
        container.RegisterType<IImageStorageService, ImageStorageService>();
        // The inspection, LEM, piece work and request signature stores are separate registrations,
        // each with its own interface, so one area's signature storage cannot be resolved in place
        // of another's.
        container.RegisterType<IInspectionSignatureStorageService, InspectionSignatureStorageService>();
        container.RegisterType<ILemSignatureStorageService, LemSignatureStorageService>();
        container.RegisterType<IPieceworkSignatureStorageService, PieceworkSignatureStorageService>();
        container.RegisterType<IRequestSignatureStorageService, RequestSignatureStorageService>();
        container.RegisterType<IAppService, AppService>();
        container.RegisterType<ITranslationHelper, TranslationHelper>();
        container.RegisterType<IContinuationHelper, ContinuationHelper>();
        container.RegisterType<ISynchronizationService, SynchronizationService>();
        container.RegisterType<IMessageCreatorHelper, MessageCreatorHelper>();
        container.RegisterType<INetworkValidationHelper, NetworkValidationHelper>();
        // The request form conversion helpers run in both directions, model to DTO and DTO to
        // model. Each is a separate transient object.
        container.RegisterType<IRequestFormModelToDtoHelper, RequestFormModelToDtoHelper>();
        container.RegisterType<IRequestFormDtoToModelHelper, RequestFormDtoToModelHelper>();
        container.RegisterType<IRequestFormRenderActionButtonsHelper, RequestFormRenderActionButtonsHelper>();
        container.RegisterType<IRequestFormRenderLabelHelper, RequestFormRenderLabelHelper>();
        // The HTTP client service is transient here, so each consumer receives its own
        // HttpClientService instance from the container.
        container.RegisterType<IHttpClientService, HttpClientService>();
        container.RegisterType<IAppDataContainerService, AppDataContainerService>();
        container.RegisterType<IPrivacyPolicyService, PrivacyPolicyService>();
        container.RegisterType<IInspectionService, InspectionService>();
        container.RegisterType<IAuthenticationService, AuthenticationService>();
        container.RegisterType<IRequestService, RequestService>();
        container.RegisterType<IRequestControlPathService, RequestControlPathService>();
        container.RegisterType<ILogParser, LogParser>();
        container.RegisterType<IPermissionService, PermissionService>();
        container.RegisterType<ILauncherService, LauncherService>();
        container.RegisterType<IAwaiterForAnswerService, AwaiterForAnswerService>();
        container.RegisterType<ILicenseService, LicenseService>();
    }

    /// <summary>
    /// Data services are transient. Any repository they take from the container is the shared
    /// singleton registered in SetUpSingletons, so separate data service objects still read and
    /// write through the same repository instances.
    /// </summary>
    private static void RegisterDataServices(UnityContainer container)
    {
        container.RegisterType<ITranslationDataService, TranslationDataService>();
        container.RegisterType<IMovementDataService, MovementDataService>();
        container.RegisterType<IInspectionDataService, InspectionDataService>();
        container.RegisterType<IDefaultsDataService, DefaultsDataService>();
        container.RegisterType<IArticlesOfMovementDataService, ArticlesOfMovementDataService>();
        container.RegisterType<ICountsheetDataService, CounsheetDataService>();
        container.RegisterType<ITakeOffDataService, TakeOffDataService>();
        container.RegisterType<IStandingMaterialDataService, StandingMaterialDataService>();
        container.RegisterType<IPieceworkDataService, PieceworkDataService>();
        container.RegisterType<IRequestDataService, RequestDataService>();
        container.RegisterType<IScaffoldDataService, ScaffoldDataService>();
        // The request and work package updater data services are transient like the rest; each
        // download step that resolves one gets a new object.
        container.RegisterType<IRequestDownloadUpdaterDataService, RequestDownloadUpdaterDataService>();
        container.RegisterType<IWorkPackageUpdaterDataService, WorkPackageUpdaterDataService>();
        container.RegisterType<IHelpService, HelpService>();
        container.RegisterType<IScaffoldWorkLogDataService, ScaffoldWorkLogDataService>();
    }

    /// <summary>
    /// View logic for the work package, movement, inspection task and request form screens. All of
    /// it is registered as transient, so each page resolving a control logic gets its own instance.
    /// </summary>
    private static void RegisterViewLogic(UnityContainer container)
    {
        container.RegisterType<IWorkPackagePersistenceLogic, WorkPackagePersistenceLogic>();
        // Fully qualified names are required because the work package, delivery/return movement
        // and inspection task areas each define interfaces and classes with the same short names,
        // such as IScaffoldControlViewLogic. Each area's interface must map to the class from the
        // same area.
        container.RegisterType<ZalreTia.ViewModel.Interfaces.Lem.WorkPackage.Logic.IScaffoldControlViewLogic, ZalreTia.ViewModel.LEM.WorkPackagePage.Logic.ScaffoldControlViewLogic>();
        container.RegisterType<IWorktypeControlViewLogic, WorkTypeControlViewLogic>();
        container.RegisterType<ZalreTia.ViewModel.Interfaces.Lem.WorkPackage.Logic.IRequisitionControlViewLogic, ZalreTia.ViewModel.LEM.WorkPackagePage.Logic.RequisitionControlViewLogic>();
        container.RegisterType<ZalreTia.ViewModel.Interfaces.Lem.WorkPackage.Logic.IProjectControlViewLogic, ZalreTia.ViewModel.LEM.WorkPackagePage.Logic.ProjectControlViewLogic>();
        container.RegisterType<ZalreTia.ViewModel.Interfaces.Lem.WorkPackage.Logic.IAreaControlViewLogic, ZalreTia.ViewModel.LEM.WorkPackagePage.Logic.AreaControlViewLogic>();
        container.RegisterType<ICostCode1ControlViewLogic, CostCode1ControlViewLogic>();
        container.RegisterType<ICostCode2ControlViewLogic, CostCode2ControlViewLogic>();
        container.RegisterType<ICostCode3ControlViewLogic, CostCode3ControlViewLogic>();
        container.RegisterType<IScaffoldStatusControlViewLogic, ScaffoldStatusControlViewLogic>();
        container.RegisterType<ICompletionControlViewLogic, CompletionControlViewLogic>();
        container.RegisterType<ZalreTia.ViewModel.Interfaces.Lem.WorkPackage.Logic.ICommentControlViewLogic, ZalreTia.ViewModel.LEM.WorkPackagePage.Logic.CommentControlViewLogic>();
        container.RegisterType<IRequisitionCommentControlViewLogic, RequisitionCommentControlViewLogic>();
        // The work package helper and the page-level logic are transient, like the control logics
        // they sit beside.
        container.RegisterType<IWorkPackageViewLogicHelper, WorkPackageViewLogicHelper>();
        container.RegisterType<IWorkPackagesPageViewLogic, WorkPackagesPageViewLogic>();

        container.RegisterType<IMovementViewLogicHelper, MovementViewLogicHelper>();
        container.RegisterType<ICommonMovementPersistenceLogic, CommonMovementPersistenceLogic>();

        // The shared delivery and return persistence logic has its own registration, separate from
        // the delivery-specific and return-specific ones. Each interface resolves to exactly one
        // class.
        container.RegisterType<IBaseDeliveryAndReturnMovementPersistenceLogic, BaseDeliveryAndReturnMovementPersistenceLogic>();
        container.RegisterType<IDeliveryMovementPersistenceLogic, DeliveryMovementPersistenceLogic>();
        container.RegisterType<IReturnMovementPersistenceLogic, ReturnMovementPersistenceLogic>();
        // This is the delivery/return variant of IRequisitionControlViewLogic, distinct from the
        // work package variant registered earlier under the same short name.
        container.RegisterType<ZalreTia.ViewModel.Interfaces.Movement.Logic.DeliveryAndReturn.IRequisitionControlViewLogic, ZalreTia.ViewModel.Movement.DeliveryAndReturnMovementCommon.Logic.RequisitionControlViewLogic>();
        container.RegisterType<ZalreTia.ViewModel.Interfaces.Movement.Logic.DeliveryAndReturn.IScaffoldControlViewLogic, ZalreTia.ViewModel.Movement.DeliveryAndReturnMovementCommon.Logic.ScaffoldControlViewLogic>();
        container.RegisterType<IYardControlViewLogic, YardControlViewLogic>();
        container.RegisterType<IDateControlViewLogic, DateControlViewLogic>();
        container.RegisterType<ZalreTia.ViewModel.Interfaces.Movement.Logic.DeliveryAndReturn.ICommentControlViewLogic, ZalreTia.ViewModel.Movement.DeliveryAndReturnMovementCommon.Logic.CommentControlViewLogic>();

        // Transfer, inflow and outflow movements each register their own persistence logic and
        // per-field logics. No field logic is shared between these three movement kinds through
        // the container.
        container.RegisterType<ITransferMovementPersistenceLogic, TransferMovementPersistenceLogic>();
        container.RegisterType<ITransferYardFromControlViewLogic, TransferYardFromControlViewLogic>();
        container.RegisterType<ITransferYardToControlViewLogic, TransferYardToControlViewLogic>();
        container.RegisterType<ITransferDateControlViewLogic, TransferDateControlViewLogic>();
        container.RegisterType<ITransferCommentControlViewLogic, TransferCommentControlViewLogic>();

        container.RegisterType<IInflowMovementPersistenceLogic, InflowMovementPersistenceLogic>();
        container.RegisterType<IInflowSupplierFromControlViewLogic, InflowSupplierFromControlViewLogic>();
        container.RegisterType<IInflowYardToControlViewLogic, InflowYardToControlViewLogic>();
        container.RegisterType<IInflowDateControlViewLogic, InflowDateControlViewLogic>();
        container.RegisterType<IInflowCommentControlViewLogic, InflowCommentControlViewLogic>();
        container.RegisterType<IInflowDeliveryNumberControlViewLogic, InflowDeliveryNumberControlViewLogic>();
        container.RegisterType<IInflowPONumberControlViewLogic, InflowPONumberControlViewLogic>();

        container.RegisterType<IOutflowMovementPersistenceLogic, OutflowMovementPersistenceLogic>();
        container.RegisterType<IOutflowYardFromControlViewLogic, OutflowYardFromControlViewLogic>();
        container.RegisterType<IOutflowSupplierToControlViewLogic, OutflowSupplierToControlViewLogic>();
        container.RegisterType<IOutflowDateControlViewLogic, OutflowDateControlViewLogic>();
        container.RegisterType<IOutflowCommentControlViewLogic, OutflowCommentControlViewLogic>();
        container.RegisterType<IOutflowDeliveryNumberControlViewLogic, OutflowDeliveryNumberControlViewLogic>();
        container.RegisterType<IOutflowPONumberControlViewLogic, OutflowPONumberControlViewLogic>();

        container.RegisterType<IInspectionTaskViewLogicHelper, InspectionTaskViewLogicHelper>();
        container.RegisterType<IInspectionTaskPersistenceLogic, InspectionTaskPersistenceLogic>();
        container.RegisterType<IInspectorControlViewLogic, InspectorControlViewLogic>();
        // Inspection task variants of the same-named area, project and scaffold control logics;
        // the qualified names keep them from resolving the work package classes.
        container.RegisterType<ZalreTia.ViewModel.Interfaces.InspectionTask.Logic.IAreaControlViewLogic, ZalreTia.ViewModel.Inspections.InspectionTaskPage.Logic.AreaControlViewLogic>();
        container.RegisterType<ZalreTia.ViewModel.Interfaces.InspectionTask.Logic.IProjectControlViewLogic, ZalreTia.ViewModel.Inspections.InspectionTaskPage.Logic.ProjectControlViewLogic>();
        container.RegisterType<ZalreTia.ViewModel.Interfaces.InspectionTask.Logic.IScaffoldControlViewLogic, ZalreTia.ViewModel.Inspections.InspectionTaskPage.Logic.ScaffoldControlViewLogic>();
        container.RegisterType<IPlannedInspectionDateControlViewLogic, PlannedInspectionDateControlViewLogic>();
        container.RegisterType<IDescriptionControlViewLogic, DescriptionControlViewLogic>();

        // Request form validator and per-field control logics. Each field logic is a separate
        // transient registration, so a field whose logic interface is not listed here cannot be
        // resolved from this container.
        container.RegisterType<IRequestMandatoryValidator, RequestMandatoryValidator>();
        container.RegisterType<IAdditionalConditionsControlLogic, AdditionalConditionsControlLogic>();
        container.RegisterType<IAreaControlLogic, AreaControlLogic>();
        container.RegisterType<IBuildDismantleRatioControlLogic, BuildDismantleRatioControlLogic>();
        container.RegisterType<ICommentApproverControlLogic, CommentApproverControlLogic>();
        container.RegisterType<ICommentRequisitionControlLogic, CommentRequisitionControlLogic>();
        container.RegisterType<IContactCommentControlLogic, ContactCommentControlLogic>();
        container.RegisterType<IContactNameControlLogic, ContactNameControlLogic>();
        container.RegisterType<IContactPhoneNumberControlLogic, ContactPhoneNumberControlLogic>();
        container.RegisterType<ICostCode1ControlLogic, CostCode1ControlLogic>();
        container.RegisterType<ICostCode2ControlLogic, CostCode2ControlLogic>();
        container.RegisterType<ICostCode3ControlLogic, CostCode3ControlLogic>();
        container.RegisterType<IDescriptionControlLogic, DescriptionControlLogic>();
        container.RegisterType<IDesignNeededControlLogic, DesignNeededControlLogic>();
        container.RegisterType<IDisciplineControlLogic, DisciplineControlLogic>();
        container.RegisterType<IDropOffLocationControlLogic, DropOffLocationControlLogic>();
        container.RegisterType<IElevationControlLogic, ElevationControlLogic>();
        container.RegisterType<IEngineeringControlLogic, EngineeringControlLogic>();
        container.RegisterType<IEquipmentNumberControlLogic, EquipmentNumberControlLogic>();
        container.RegisterType<IEWPControlLogic, EWPControlLogic>();
        container.RegisterType<IFIWPControlLogic, FIWPControlLogic>();
        container.RegisterType<IFixedErectionControlLogic, FixedErectionControlLogic>();
        container.RegisterType<IHoardingControlLogic, HoardingControlLogic>();
        container.RegisterType<IInternalControlLogic, InternalControlLogic>();
        container.RegisterType<ILinearMetersControlLogic, LinearMetersControlLogic>();
        container.RegisterType<ILocationOnJobsiteControlLogic, LocationOnJobsiteControlLogic>();
        container.RegisterType<IManualCalculationsLmControlLogic, ManualCalculationsLmControlLogic>();
        container.RegisterType<IManualCalculationsVolumeControlLogic, ManualCalculationsVolumeControlLogic>();
        container.RegisterType<IManwatchNeededControlLogic, ManwatchNeededControlLogic>();
        container.RegisterType<IMobilizationDistanceControlLogic, MobilizationDistanceControlLogic>();
        container.RegisterType<INavisWorksTagNumberControlLogic, NavisWorksTagNumberControlLogic>();
        container.RegisterType<INightShiftControlLogic, NightShiftControlLogic>();
        container.RegisterType<INotesControlLogic, NotesControlLogic>();
        container.RegisterType<INumberOfLegsControlLogic, NumberOfLegsControlLogic>();
        container.RegisterType<IPlannedDateControlLogic, PlannedDateControlLogic>();
        container.RegisterType<IProjectControlLogic, ProjectControlLogic>();
        // The request logic helper sits among the field logics and, like them, is built new on
        // every resolve.
        container.RegisterType<IRequestLogicHelper, RequestLogicHelper>();
        container.RegisterType<IRequestorControlLogic, RequestorControlLogic>();
        container.RegisterType<IRequisitionControlLogic, RequisitionControlLogic>();
        container.RegisterType<IRequisitionTypeControlLogic, RequisitionTypeControlLogic>();
        container.RegisterType<ISafetyEquipmentControlLogic, SafetyEquipmentControlLogic>();
        container.RegisterType<IScaffoldControlLogic, ScaffoldControlLogic>();
        container.RegisterType<IScaffoldHeightControlLogic, ScaffoldHeightControlLogic>();
        container.RegisterType<IScaffoldLenghtControlLogic, ScaffoldLenghtControlLogic>();
        container.RegisterType<IScaffoldReferenceNumberControlLogic, ScaffoldReferenceNumberControlLogic>();
        container.RegisterType<IScaffoldWidthControlLogic, ScaffoldWidthControlLogic>();
        container.RegisterType<ISpecialBuildingInstructionsControlLogic, SpecialBuildingInstructionsControlLogic>();
        container.RegisterType<ITypeOfScaffoldControlLogic, TypeOfScaffoldControlLogic>();
        container.RegisterType<IVolumeControlLogic, VolumeControlLogic>();
        container.RegisterType<IContactInformationControlLogic, ContactInformationControlLogic>();
        container.RegisterType<IRequestedDateControlLogic, RequestedDateControlLogic>();
    }

    /// <summary>
    /// Pairs a view model with the page that shows it. The constraints require T to derive from
    /// ViewModelBase and TK from Page, so a type that is not a page cannot be configured as a route
    /// target.
    /// </summary>
    private static void RegisterViewModelWithView<T, TK>(UnityContainer container)
        where T : ViewModelBase
        where TK : Page
    {
        // The first call builds the navigation singleton, and later calls get the same instance.
        // All routes configured here therefore accumulate in one table on one object.
        var service = container.Resolve<INavigationService>();
        // The route key is the view model's full type name, for example
        // "ZalreTia.ViewModel.Register.RegisterPageViewModel". Two view models with the same short
        // name in different namespaces therefore get separate keys.
        service.Configure(typeof(T).ToString(), typeof(TK));
        // A concrete class registered with no lifetime manager, so every resolve creates a new
        // view model instance.
        container.RegisterType<T>();
    }

    /// <summary>
    /// Each view model type below appears once, but a page type may appear with more than one view
    /// model, as ScaffoldSearchPage and BarcodeScanPage do, because routes are keyed by view model
    /// rather than by page.
    /// </summary>
    private static void RegisterViews(UnityContainer container)
    {
        RegisterViewModelWithView<RegisterPageViewModel, RegisterPage>(container);
        RegisterViewModelWithView<DiagnosticsPageViewModel, DiagnosticsPage>(container);
        
        RegisterViewModelWithView<SettingsPageViewModel, SettingsPage>(container);
        RegisterViewModelWithView<ChangeJobsitePageViewModel, ChangeJobsitePage>(container);
        RegisterViewModelWithView<PicturePageViewModel, PicturePage>(container);
        RegisterViewModelWithView<LandingDetailViewModel, LandingDetailPage>(container);
        RegisterViewModelWithView<AboutPageViewModel, AboutPage>(container);
        RegisterViewModelWithView<PrivacyPolicyPageViewModel, PrivacyPolicyPage>(container);
        RegisterViewModelWithView<SendingLogsPageViewModel, SendingLogsPage>(container);
        RegisterViewModelWithView<PackageLicensePageViewModel, PackageLicensePage>(container);

        RegisterViewModelWithView<TimeRecordingTabPageViewModel, TimeRecordingTabPage>(container);
        RegisterViewModelWithView<WorkPackagePageViewModel, WorkPackagePage>(container);
        RegisterViewModelWithView<SignaturePageViewModel, SignaturePage>(container);
        RegisterViewModelWithView<SignatureReadOnlyPageViewModel, SignatureReadOnlyPage>(container);
        RegisterViewModelWithView<LemListPageViewModel, LemListPage>(container);
        RegisterViewModelWithView<WorkPackageCrewPageViewModel, WorkPackageCrewPage>(container);
        RegisterViewModelWithView<WorkerHoursPageViewModel, WorkerHoursPage>(container);
        RegisterViewModelWithView<WorkPackageHoursPageViewModel, WorkPackageHoursPage>(container);
        RegisterViewModelWithView<AddWorkerPageViewModel, WorkPackageCrewAddWorkerPage>(container);
        RegisterViewModelWithView<PicturesPageViewModel, PicturesPage>(container);
        RegisterViewModelWithView<WorkPackageTimeSheetPageViewModel, WorkPackageTimeSheetPage>(container);

        RegisterViewModelWithView<PieceWorkListPageViewModel, PieceWorkListPage>(container);
        RegisterViewModelWithView<PieceWorkSignaturePageViewModel, PieceWorkSignaturePage>(container);
        RegisterViewModelWithView<PieceWorkSignatureReadOnlyPageViewModel, PieceWorkSignatureReadOnlyPage>(container);
        RegisterViewModelWithView<PieceWorkSignatureManagePageViewModel, PieceWorkSignatureManagePage>(container);
        RegisterViewModelWithView<AccessoryPageViewModel, AccessoryPage>(container);
        
        RegisterViewModelWithView<PieceWorkFromMovementPageViewModel, PieceWorkFromMovementPage>(container);
        // The LEM piece work and movement areas both have a CountSheetPageViewModel and a
        // CountSheetPage, so both sides are fully qualified. The full-name route keys keep this
        // registration apart from the movement one.
        RegisterViewModelWithView<ZalreTia.ViewModel.LEM.PieceWork.CountSheetPage.CountSheetPageViewModel, ZalreTia.Forms.Pages.LEM.PieceWork.CountSheetPage>(container);
        RegisterViewModelWithView<ScaffoldDetailTabPageViewModel, ScaffoldDetailTabPage>(container);
        RegisterViewModelWithView<ScaffoldGalleryPageViewModel, ScaffoldGalleryPage>(container);
        RegisterViewModelWithView<ScaffoldSearchPageViewModel, ScaffoldSearchPage>(container);
        // ScaffoldSearchPage is registered a second time with a different view model, so the same
        // page type is reachable under two route keys.
        RegisterViewModelWithView<ScaffoldDetailScaffoldSearchPageViewModel, ScaffoldSearchPage>(container);
        // BarcodeScanPage also serves BarcodeScanPageViewModel further down, again under two
        // separate route keys.
        RegisterViewModelWithView<ScaffoldDetailBarcodeScanPageViewModel, BarcodeScanPage>(container);
        RegisterViewModelWithView<EstimationListPageViewModel, EstimationListPage>(container);
        
        RegisterViewModelWithView<DownloadPageViewModel, DownloadPage>(container);
        RegisterViewModelWithView<SynchronizationPageViewModel, SynchronizationPage>(container);

        RegisterViewModelWithView<DeliveryMovementPageViewModel, DeliveryMovementPage>(container);
        RegisterViewModelWithView<ReturnMovementPageViewModel, ReturnMovementPage>(container);
        RegisterViewModelWithView<TransferMovementPageViewModel, TransferMovementPage>(container);
        RegisterViewModelWithView<InflowMovementPageViewModel, InflowMovementPage>(container);
        RegisterViewModelWithView<OutflowMovementPageViewModel, OutflowMovementPage>(container);
        RegisterViewModelWithView<MovementListPageViewModel, MovementListPage>(container);
        RegisterViewModelWithView<ArticleListPageViewModel, ArticleListPage>(container);
        RegisterViewModelWithView<ArticleOfMovementPageViewModel, ArticleOfMovementPage>(container);
        // Movement-area count sheet. It shares both short names with the LEM piece work one above
        // and differs only by namespace.
        RegisterViewModelWithView<ZalreTia.ViewModel.Movement.CountSheetPage.CountSheetPageViewModel, ZalreTia.Forms.Pages.Movement.CountSheetPage>(container);
        RegisterViewModelWithView<TakeOffPageViewModel, TakeOffPage>(container);
        // Qualified because another StandingMaterialPageViewModel exists in the scaffold detail
        // namespace. That one is registered as a component below, not as a route.
        RegisterViewModelWithView<ZalreTia.ViewModel.Movement.StandingMaterial.StandingMaterialPageViewModel, ZalreTia.Forms.Pages.Movement.StandingMaterialPage>(container);
        RegisterViewModelWithView<MovementPicturesPageViewModel, MovementPicturesPage>(container);

        RegisterViewModelWithView<InspectionListPageViewModel, InspectionListPage>(container);
        RegisterViewModelWithView<InspectionTaskPageViewModel, InspectionTaskPage>(container);
        // The check list view model is paired with the page class whose name ends in _Android,
        // matching the Android-only helpers bound in SetUpSingletons.
        RegisterViewModelWithView<InspectionCheckListPageViewModel, InspectionCheckListPage_Android>(container);
        RegisterViewModelWithView<InspectionPicturesPageViewModel, InspectionPicturesPage>(container);
        RegisterViewModelWithView<InspectionSummaryPageViewModel, InspectionSummaryPage>(container);
        RegisterViewModelWithView<InspectionSignaturePageViewModel, InspectionSignaturePage>(container);
        RegisterViewModelWithView<InspectionSignatureReadOnlyPageViewModel, InspectionSignatureReadOnlyPage>(container);

        RegisterViewModelWithView<ImageDrawingViewPageViewModel, ImageDrawingViewPage>(container);
        RegisterViewModelWithView<BarcodeScanPageViewModel, BarcodeScanPage>(container);

        RegisterViewModelWithView<RequestListPageViewModel, RequestListPage>(container);
        RegisterViewModelWithView<RequestPageViewModel, RequestPage>(container);
        RegisterViewModelWithView<RequestTemplateListPageViewModel, RequestTemplateListPage>(container);
        RegisterViewModelWithView<RequestSignaturePageViewModel, RequestSignaturePage>(container);
        RegisterViewModelWithView<RequestPicturesPageViewModel, RequestPicturesPage>(container);
    }

    /// <summary>
    /// Sub-page view models and tab components registered by interface. They get no page mapping in
    /// the navigation service, so they are reached only by resolving the interface. All are
    /// transient.
    /// </summary>
    private static void RegisterComponents(UnityContainer container)
    {
        container.RegisterType<IMovementTabComponent, MovementTabComponent>();
        container.RegisterType<IInspectionTabComponent, InspectionTabComponent>();
        container.RegisterType<IPieceWorkTabComponent, PieceWorkTabComponent>();
        container.RegisterType<IMetadataPageViewModel, MetadataPageViewModel>();
        container.RegisterType<IWeatherPageViewModel, WeatherPageViewModel>();
        container.RegisterType<IWorkPackagesPageViewModel, WorkPackagesPageViewModel>();
        container.RegisterType<IPeoplePageViewModel, PeoplePageViewModel>();
        container.RegisterType<ISignatureManagePageViewModel, SignatureManagePageViewModel>();
        container.RegisterType<IScaffoldDetailPageViewModel, ScaffoldDetailPageViewModel>();
        // Binds to the scaffold detail StandingMaterialPageViewModel, not the movement view model
        // with the same short name that is registered as a route.
        container.RegisterType<IStandingMaterialPageViewModel, ZalreTia.ViewModel.Scaffold.ScaffoldDetailPage.StandingMaterialPageViewModel>();
    }

    /// <summary>
    /// Helpers registered last among the transient types. Each resolve builds a new helper, so any
    /// instance state, such as a pending debounce, is not shared between consumers.
    /// </summary>
    private static void RegisterHelpers(UnityContainer container)
    {
        container.RegisterType<IDebounceHelper, DebounceHelper>();
        container.RegisterType<IUiCultureFormatHelper, UiCultureFormatHelper>();
        container.RegisterType<IUnitConversionHelper, UnitConversionHelper>();
        container.RegisterType<IImageStorageHelper, ImageStorageHelper>();
        container.RegisterType<ILemTimeSliderHelper, LemTimeSliderHelper>();
        container.RegisterType<IWorkPackageSavingHoursHelper, WorkPackageSavingHoursHelper>();
    }
}
