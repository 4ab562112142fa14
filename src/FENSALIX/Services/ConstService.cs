/*
 * Supplies the fixed values the app reads through IConstService. One part maps a machine or device
 * hardware identifier to a simulator device id and a jobsite subdomain. The rest is grouped
 * constants: keys for stored app settings, server type and status codes, API endpoint paths,
 * measurement units and license resource names. Each group property builds a new instance of a
 * nested class that implements the matching interface, so callers write chains such as
 * ApiEndpoints.GetSyncData. No member changes shared state, so calls can come in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ZalreTia.Interfaces.Consts;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Classes;

#pragma warning disable CS8601
#pragma warning disable CS8603

namespace ZalreTia.FENSALIX.Services;

/// <summary>
/// Apart from GetSimulatorIds, every member returns the same literal or a freshly built object on
/// each call, so instances of this class hold no state that changes.
/// </summary>
public class ConstService : IConstService
{
    /// <summary>
    /// Simulator device ids. In the shown code they are only read, by GetSimulatorIds, and each
    /// switch case pairs one of them with one of the subdomain strings below.
    /// </summary>
    string tomId = "TOM_SIM_5a674256fdsfsdsdsaz2dss";
    string benId = "BEN_SIM_53dc492f-8414-4787-844d-a952d1ec5425";
    string benIdas = "BEN_SIM_53dc492f-8414-4787-844d-a952d1ec5477";
    string benIdis = "BEN_SIM_53dc492f-8414-4787-844d-a952d1ec5420";
    string benIdi = "BEN_SIM_53dc492f-8414-4787-844d-a952d1ec5428";
    string benIda = "BEN_SIM_53dc492f-8414-4787-844d-a952d1ec5429";
    string benIdAndroid = "BEN_SIM_53dc492f-8414-4787-844d-a952d1ec5422";
    string carlId = "CARL_SIM_1111492f-8414-4787-844d-a952d1ec1111";
    string danaId = "DANA_SIM_d9893f7c-e44e-46c3-9681-5e42a1e97635";
    string ericId = "ERIC_SIM_2d9a093e-d042-45de-9da2-2f5481344806";
    string ericIdiOS = "ERIC_iOS_2d9a093e-d042-45de-9da2-2f5481344806";
    string garyId = "GARY_SIM_5a67422d-7bc5-45c6-9d81-b95ede588b84dcf5";

    /// <summary>
    /// Jobsite subdomain strings that GetSimulatorIds returns as JobsiteUrl. Some values repeat, so
    /// two different device ids can point at the same subdomain.
    /// </summary>
    string tomUrl = "morev-develop1";
    string benUrl = "morev";
    string danaUrl = "dev02";
    string carlUrl = "moba-develop";
    string garyUrl = "moba-develop";
    string ericUrl = "dev02";
    string ericUrl2 = "morev-develop2";

    /// <summary>
    /// Finds the pair through an exact switch on the whole string. For example, "localhost" matches
    /// its case and returns the first shared id with its subdomain, the same pair that most
    /// host-name cases return. A string that matches no case, null included, falls to default and
    /// throws, so callers get either a pair or an exception.
    /// </summary>
    public (string DeviceId, string JobsiteUrl) GetSimulatorIds(string hardwareId)
    {
        // C# matches string switch labels ordinally and case-sensitively. Labels that differ only
        // in letter case are therefore separate entries, and an id sent in a different case fails.
        // A label that is already present cannot be added again, because duplicate case labels do
        // not compile, so each identifier maps to exactly one pair.
        switch (hardwareId)
        {
            case "bens-mac-mini.home.example":
                return (benId, benUrl);

            case "MacBook-Pro-Ben.local.example":
                return (benId, benUrl);

            case "bens-mac-mini-1.home.example":
                return (benId, benUrl);

            case "Bens-Mac-mini-2.local.example":
                return (benId, benUrl);

            case "bens-mac-mini-2.home.example":
                return (benId, benUrl);

            case "mbp-ben-4.home.example":
                return (benId, benUrl);

            case "d7f40cf6112788dd":
                return (benId, benUrl);

            case "macdev2-mac.home.example":
                return (benId, benUrl);

            case "ede9a31f73cbb557":
                // Unlike the cases around it, this entry returns the separate Android-named id
                // field. It shares the same subdomain as its group.
                return (benIdAndroid, benUrl);

            case "68cac9a77eb0b796":
                return (benId, benUrl);

            case "c6c8e6f8da7e677a":
                return (benId, benUrl);

            case "9cab0958a3321256":
                return (benId, benUrl);

            case "42d18d90c1ec03f8":
                return (benId, benUrl);

            case "39414e5402b3828a":
                return (benId, benUrl);

            case "7efd8d5fd993f6ed":
                return (benId, benUrl);

            case "97b943e1562fc50d":
                return (benId, benUrl);

            case "8d0a4a7a0e3b6dfb":
                return (benId, benUrl);

            // "localhost" is a generic host name, so any machine that reports it resolves to this
            // pair.
            case "localhost":
                return (benId, benUrl);

            case "290fd202601e16db":
                return (benId, benUrl);

            case "c267f877623229cf":
                return (benId, benUrl);

            case "bens-macbook-pro.home.example":
                return (benId, benUrl);

            case "iPhone-Ben-3":
                return (benId, benUrl);

            case "Bens-iPad":
                return (benId, benUrl);

            case "7afac8a64e523dd5":
                return (benId, benUrl);

            case "c61c1dee17be8aa9":
                return (benId, benUrl);

            case "2cef68d612eb8016":
                return (benId, benUrl);

            case "6f83362d105c364b":
                return (benId, benUrl);

            case "ad170da137a79a44":
                return (benId, benUrl);

            case "6c194d55ed40ddd3":
                return (benId, benUrl);

            case "mac-mini-ben-1.home.example":
                return (benId, benUrl);

            case "22368a262f605299":
                return (benId, benUrl);

            case "3e8f077e1762f691":
                return (benId, benUrl);

            case "mbp-ben-1.home.example":
                return (benId, benUrl);

            case "cfb9f29604dc0233":
                return (benId, benUrl);

            case "c7b145eba3a5db24":
                return (benId, benUrl);

            case "25a1a8d579a2a73b":
                return (benId, benUrl);

            case "cdc58222f21d4f55":
                return (benId, benUrl);

            case "b066cf7683a6c52f":
                return (benId, benUrl);

            case "2d979d093af1259c":
                return (benId, benUrl);

            case "ceff044638a951d8":
                return (benId, benUrl);

            case "4c1feeaa89697f21":
                return (benId, benUrl);

            case "669ff8a78f27aabc":
                return (benId, benUrl);

            case "632513edce39261d":
                return (benId, benUrl);

            case "f2cb16d5c042f795":
                return (benId, benUrl);

            case "Bens-MacBook-Pro.local.example":
                return (benId, benUrl);

            case "bens-mbp-1.home.example":
                return (benId, benUrl);

            case "3ea81f560efadf45":
                return (benId, benUrl);

            case "bens-mbp.home.example":
                return (benId, benUrl);

            case "Mac-mini-Ben.local.example":
                return (benId, benUrl);

            case "iPad-Ben-2":
                return (benId, benUrl);

            case "iPad-Ben":
                return (benId, benUrl);

            case "pc-730.home.example":
                return (benId, benUrl);

            case "iPhone-Ben":
                return (benId, benUrl);

            case "bens-mac-mini.corp.example":
                return (benId, benUrl);


            case "a845a84834d3c75d":
                return (danaId, danaUrl);

            case "WS104.local.example":
                return (danaId, danaUrl);

            case "DanasMini":
                return (danaId, danaUrl);

            case "a683b69544ec49d3":
                return (danaId, danaUrl);

            case "7a8c7339d0af121c":
                return (danaId, danaUrl);

            case "bd7243a25efc9461":
                return (danaId, danaUrl);

            case "d75060c1151794a9":
                return (danaId, danaUrl);


            case "fef7cf4b3fa2e4c7":
                return (carlId, carlUrl);

            case "b896ee52fdd21a66":
                return (carlId, carlUrl);

            case "WS105.local.example":
                return (carlId, carlUrl);


            case "b9375c73d39fe664":
                return (tomId, tomUrl);

            case "userAs-iPad":
                return (tomId, tomUrl);

            case "194091853f12f41b":
                return (tomId, tomUrl);

            case "WS110.local.example":
                return (tomId, tomUrl);

            case "8b21dc4d3560b6f6":
                return (tomId, tomUrl);

            case "42ffeac54f49606d":
                return (tomId, tomUrl);
            case "bd0ac6d6e5da9b6f":
                return (tomId, tomUrl);
            case "fd7bd5bbb91ef6ac":
                return (tomId, tomUrl);
            case "bf556ffe64b59577":
                return (tomId, tomUrl);
            case "2c702bf20b64f022":
                return (tomId, tomUrl);


            case "b95ede588b84dcf5":
                return (garyId, garyUrl);


            case "8b94659308df271c":
                return (ericId, ericUrl);

            case "67d79b083bbdd29a":
                return (tomId, tomUrl);
            case "97fbc8a87d5c03cc":
                return (tomId, tomUrl);

            case "5909f7e6c4869c4e":
                return (tomId, tomUrl);
            case "Toms-MacBook-Pro.local.example":
                return (tomId, tomUrl);
            case "Bens-Mac-mini.local.example":
                return (tomId, tomUrl);
            case "0d5f80e880abc83f":
                return (ericId, ericUrl);

            case "e0b2ed2b7a3fdaf4":
                return (ericId, ericUrl);
            case "78bbed39464d39f6":
                return (ericId, ericUrl);
            case "f1ef2f22329a2de3":
                return (ericId, ericUrl);


            // This is the only case that returns the iOS-named id together with the second
            // subdomain field. Every other case in its group uses the first one.
            case "MacBook-Pro-Eric.local.example":
                return (ericIdiOS, ericUrl2);

            // The exception is the base Exception type, so a caller must catch Exception to handle
            // it. The message ends with the unmatched identifier so that the value can be copied
            // into a new case label.
            default:
                throw new Exception("!!! No installationId !!! Add case with your hardwareId: " + hardwareId);
        }
    }

    /// <summary>
    /// Plain string constants. Each read returns the same literal.
    /// </summary>
    public string NONE => "None";

    public string APP_IS_ASLEEP => "IS_ASLEEP";
    public string TESTCLOUD_DEVICE_ID => "TESTCLOUD";
    /// <summary>
    /// These limits are returned as they are. The two maxima are both 16 but have different types,
    /// int and decimal, so each can be compared with values of its own type without a conversion.
    /// </summary>
    public int MOVEMENT_CLEAN_UP_DAYS => 14;
    public int TIME_RECORDING_TIME_MAX => 16;
    public decimal TIME_RECORDING_WORKER_TOTAL_HOURS_MAX => 16;

    /// <summary>
    /// Each read of these properties builds a new object. Two reads therefore never return the same
    /// reference, and a caller that keeps one instance can reuse it. Only the license class holds a
    /// field, and nothing changes it.
    /// </summary>
    public IGlobalConfig GlobalConfig => new GlobalConfigConsts();
    public IAppSettings AppSettings => new AppSettingConsts();
    public IMovementType MovementType => new MovementTypeConsts();
    public IMovementReason MovementReason => new MovementReasonConsts();
    public IApiEndpoints ApiEndpoints => new ApiEndpointsConsts();
    public IRequisitionType RequisitionType => new RequisitionTypeConsts();
    public IScaffoldPhase ScaffoldPhase => new ScaffoldPhaseConsts();
    public IRequestStatus RequestStatus => new RequestStatusConsts();
    public IRequestWorkflowOperation RequestWorkflowOperation => new RequestWorkflowOperationConsts();
    public IUnitOfMeasurement UnitOfMeasurement => new UnitOfMeasurementConsts();
    public ILicenseResourceConsts LicenseResource => new LicenseResourceConsts();

    /// <summary>
    /// Base server URLs. The two fixed local-network addresses end in "api/" with a trailing slash,
    /// and the endpoint paths in ApiEndpointsConsts have no leading slash.
    /// </summary>
    class GlobalConfigConsts : IGlobalConfig
    {
        /// <summary>
        /// The "{}" is a placeholder for the jobsite subdomain, for example a value returned by
        /// GetSimulatorIds, and has to be replaced before use. The setting
        /// ZALRETIA_SERVER_URL_TEMPLATE, where given, points registration at another server.
        /// </summary>
        public string AZURE_URL => Environment.GetEnvironmentVariable("ZALRETIA_SERVER_URL_TEMPLATE") ?? "https://jobsite-{}.example/api/";

        /// <summary>
        /// Hard-coded addresses used as-is. Unlike AZURE_URL, these have no placeholder to fill in.
        /// </summary>
        public string DEVICE_LOCAL_URL => "http://192.168.0.100/Web/api/";
        public string TEST_FARM_MOCK_SERVER => "http://172.19.120.83/Web/api/";
    }

    /// <summary>
    /// The returned strings are setting key names, not setting values. Each key is distinct, so no
    /// two properties name the same entry. Most keys are the property name in PascalCase.
    /// REGISTRATION_AT_BACKEND_SUCCESS and the two jobsite process keys repeat the property name
    /// exactly. CURRENT_JOBSITE_MODEL maps to "JobsiteSettings" and KEYBOARD_HEIGHT_IOS to
    /// "KeyBoardHeightIos", so a key cannot be derived from its property name.
    /// </summary>
    class AppSettingConsts : IAppSettings
    {
        public string SERVER_URL => "serverUrl";
        public string LOG_LEVEL => "LogLevel";
        public string LAST_LEM_ID => "LastLemId";
        public string LAST_SYNC_DATE_UTC_TICKS => "LastSyncDateUtcTicks";
        public string UNSYNC_ITEMS_SUMMARY => "UnsyncItemsSummary";
        public string SHOW_UPLOADED_LEMS => "ShowUploadedLems";
        public string SHOW_UPLOADED_MOVEMENTS => "ShowUploadedMovements";
        public string SHOW_COMPLETED_REQUESTS => "ShowCompletedRequests";
        public string SHOW_UPLOADED_IMAGES => "ShowUploadedImages";
        public string IS_REASON_FOR_FACTORY_RESET => "IsReasonForFactoryReset";
        public string CURRENT_CULTURE => "CurrentCulture";
        public string PICTURE_QUALITY => "PictureQuality";
        public string TIME_RECORDING_IS_SLIDER_VISIBLE => "TimeRecordingIsSliderVisible";
        public string INSTALLATION_ID => "InstallationId";
        public string LAST_LOGGED_IN_USER_ID => "LastLoggedInUserId";
        public string REGISTER_CODE => "RegisterCode";
        public string SHOW_TAGGED_AND_UPLOADED_INSPECTIONS => "ShowTaggedAndUploadedInspections";
        public string SYNC_UPCOMING_INSPECTION_TASKS_IN_DAYS => "SyncUpcomingInspectionTasksInDays";
        public string SYNC_DATA_RETENTION_PERIOD_IN_DAYS => "SyncDataRetentionPeriodInDays";
        public string INSPECTION_SYNC_DATE_UTC_TICKS => "InspectionSyncDateUtcTicks";
        public string SYNC_DATA_RETENTION_PERIOD_DATE_UTC_TICKS => "SyncDataRetentionPeriodDateUtcTicks";
        public string APP_VERSION => "AppVersion";
        public string REGISTRATION_PROCESS_SUCCESS => "RegistrationProcessSuccess";
        public string REGISTRATION_AT_BACKEND_SUCCESS => "REGISTRATION_AT_BACKEND_SUCCESS";
        public string IS_FIRST_DOWNLOAD => "IsFirstDownload";
        public string CURRENT_USER => "CurrentUser";
        public string WEB_CONFIG_SETTINGS => "WebConfigSettings";
        public string KEYBOARD_HEIGHT_IOS => "KeyBoardHeightIos";
        public string CURRENT_JOBSITE_MODEL => "JobsiteSettings";
        public string CURRENT_JOBSITE => "CurrentJobsite";
        public string JOBSITES_INFO => "JobsitesInfo";
        public string JOBSITE_CHANGE_IN_PROCESS => "JOBSITE_CHANGE_IN_PROCESS";
        public string JOBSITE_CHOICE_AT_REGISTRATION_IN_PROCESS => "JOBSITE_CHOICE_AT_REGISTRATION_IN_PROCESS";
    }

    /// <summary>
    /// Codes are strings of digits, not numbers. MovementType, MovementReason and RequisitionType
    /// reuse the same strings, for example "10000001", so a code alone does not tell which category
    /// it belongs to.
    /// </summary>
    class MovementTypeConsts : IMovementType
    {

        public string INFLOW => "10000001";
        public string OUTFLOW => "10000002";
        public string TRANSFER => "10000003";
        public string DELIVERY => "10000004";
        public string RETURN => "10000005";
    }

    /// <summary>
    /// This group has a single reason, and it shares its code string with INFLOW and Erect.
    /// </summary>
    class MovementReasonConsts : IMovementReason
    {
        public string Manual => "10000001";
    }

    class RequisitionTypeConsts : IRequisitionType
    {
        public string Erect => "10000001";
        public string Modification => "10000002";
        public string Dismantle => "10000003";
        public string AddOn => "10000004";
        public string PartialDismantle => "10000005";
    }

    /// <summary>
    /// Short digit strings that start at "1". ScaffoldPhase and RequestStatus overlap on "1" and
    /// "2", so these values must be compared within their own category.
    /// </summary>
    class ScaffoldPhaseConsts : IScaffoldPhase
    {
        public string Planned => "1";
        public string Actual => "2";
    }

    class RequestStatusConsts : IRequestStatus
    {
        public string New => "1";
        public string ForRework => "2";
        public string ForApproval => "3";
        public string Rejected => "4";
        public string Approved => "5";
        public string RequisitionCreated => "6";
    }

    /// <summary>
    /// Unlike the status codes above, these operations are ints. A comparison with a string status
    /// such as "1" would need a conversion.
    /// </summary>
    class RequestWorkflowOperationConsts : IRequestWorkflowOperation
    {
        public int Send => 1;
        public int Rework => 2;
        public int Approve => 3;
        public int Reject => 4;
    }

    /// <summary>
    /// Relative endpoint paths with no leading slash, meant to be appended to one of the base URLs
    /// that end in "/". Several endpoints share the "syncData/" or "users/" prefix.
    /// </summary>
    class ApiEndpointsConsts : IApiEndpoints
    {
        public string GetSyncData => "syncData/GetSyncData";
        public string NewDataExists => "syncData/NewDataExists";
        public string LogsEndpoint => "diagnostic/UploadLogs";
        public string LogsAsStreamEndpoint => "diagnostic/UploadLogsAsStream";

        /// <summary>
        /// The bare "users" path. ClearMessage, AuthenticateHelpUser and GetAvailableJobsiteForUser
        /// below sit under the same prefix.
        /// </summary>
        public string UsersEndpoint => "users";

        public string DefaultTranslationEndpoint => "defaultTranslation/GetDefaultTranslations";
        public string UploadLemData => "syncData/UploadLemData";
        public string UploadPictures => "syncData/UploadPictures";
        public string RegisterDevice => "deviceRegistration/Register";
        public string IsServerConnectionAvailable => "diagnostic/IsServerConnectionAvailable";
        public string GetPrivacyPolicy => "PrivacyPolicy/GetPdf";
        public string IsAcceptedPrivacyPolicy => "PrivacyPolicy/IsAccepted";
        public string AcceptPrivacyPolicy => "PrivacyPolicy/Accept";
        public string UploadMovementData => "syncData/UploadMovementData";
        public string UploadInspectionData => "syncData/UploadInspectionData";
        public string UploadRequestData => "syncData/UploadRequestData";

        public string ClearMessageFromBackend => "users/ClearMessage";

        public string AuthenticateHelpUser => "users/AuthenticateHelpUser";
        public string MobileHelp => "MobileHelp/HelpForMobile";

        public string UploadScaffoldWorkLogData => "syncData/UploadScaffoldWorkLogData";

        public string AssignedJobsites => "users/GetAvailableJobsiteForUser";
    }

    /// <summary>
    /// Each property builds a new MeasureUnit from an id, a display symbol and a category. The ids
    /// are unique within the class, but they do not form a continuous sequence: 1, 10 and 23 are
    /// unused. Get relies on that uniqueness to find a unit.
    /// </summary>
    class UnitOfMeasurementConsts : IUnitOfMeasurement
    {
        // LENGHT 1-10
        public MeasureUnit cm => new MeasureUnit(2, "cm", TypeOfMeasurement.Length );
        /// <summary>
        /// Length units run from id 3 to 9 here, after cm with id 2.
        /// </summary>
        public MeasureUnit dm => new MeasureUnit(3, "dm", TypeOfMeasurement.Length);
        public MeasureUnit m => new MeasureUnit(4, "m", TypeOfMeasurement.Length);
        public MeasureUnit km => new MeasureUnit(5, "km", TypeOfMeasurement.Length);
        public MeasureUnit inch => new MeasureUnit(6, "inch", TypeOfMeasurement.Length);
        public MeasureUnit foot => new MeasureUnit(7, "foot", TypeOfMeasurement.Length);
        public MeasureUnit yard => new MeasureUnit(8, "yard", TypeOfMeasurement.Length);
        public MeasureUnit mile => new MeasureUnit(9, "mile", TypeOfMeasurement.Length);
        // AREA: 11-20
        public MeasureUnit cm2 => new MeasureUnit(11, "cm²", TypeOfMeasurement.Area);
        /// <summary>
        /// Area units take ids 12 to 18. The volume units that follow begin at 19, so an id range
        /// does not follow the section comments.
        /// </summary>
        public MeasureUnit dm2 => new MeasureUnit(12, "dm²", TypeOfMeasurement.Area);
        public MeasureUnit m2 => new MeasureUnit(13, "m²", TypeOfMeasurement.Area);
        public MeasureUnit km2 => new MeasureUnit(14, "km²", TypeOfMeasurement.Area);
        public MeasureUnit inch2 => new MeasureUnit(15, "inch²", TypeOfMeasurement.Area);
        public MeasureUnit ft2 => new MeasureUnit(16, "ft²", TypeOfMeasurement.Area);
        public MeasureUnit yard2 => new MeasureUnit(17, "yard²", TypeOfMeasurement.Area);
        public MeasureUnit acre => new MeasureUnit(18, "acre", TypeOfMeasurement.Area);
        public MeasureUnit pint => new MeasureUnit(19, "pint", TypeOfMeasurement.Volume);
        public MeasureUnit gallone => new MeasureUnit(20, "gallone", TypeOfMeasurement.Volume);
        public MeasureUnit inch3 => new MeasureUnit(21, "inch³", TypeOfMeasurement.Volume);
        public MeasureUnit ft3 => new MeasureUnit(22, "ft³", TypeOfMeasurement.Volume);
        public MeasureUnit cm3 => new MeasureUnit(24, "cm³", TypeOfMeasurement.Volume);
        public MeasureUnit liter => new MeasureUnit(25, "liter", TypeOfMeasurement.Volume);
        public MeasureUnit dm3 => new MeasureUnit(26, "dm³", TypeOfMeasurement.Volume);
        public MeasureUnit m3 => new MeasureUnit(27, "m³", TypeOfMeasurement.Volume);
        public MeasureUnit km3 => new MeasureUnit(28, "km³", TypeOfMeasurement.Volume);
        /// <summary>
        /// Weight, temperature and Other units continue the numbering up to 40. Get can resolve any
        /// of these ids.
        /// </summary>
        public MeasureUnit g => new MeasureUnit(29, "g", TypeOfMeasurement.Weight);
        public MeasureUnit kg => new MeasureUnit(30, "kg", TypeOfMeasurement.Weight);
        public MeasureUnit t => new MeasureUnit(31, "t", TypeOfMeasurement.Weight);
        public MeasureUnit ounce => new MeasureUnit(32, "ounce", TypeOfMeasurement.Weight);
        public MeasureUnit pound => new MeasureUnit(33, "pound", TypeOfMeasurement.Weight);
        public MeasureUnit farenheit => new MeasureUnit(34, "farenheit", TypeOfMeasurement.Temperature);
        public MeasureUnit celcius => new MeasureUnit(35, "celcius", TypeOfMeasurement.Temperature);   
        public MeasureUnit minutes => new MeasureUnit(36, "minutes", TypeOfMeasurement.Other);
        public MeasureUnit hours => new MeasureUnit(37, "hours", TypeOfMeasurement.Other);
        public MeasureUnit days => new MeasureUnit(38, "days", TypeOfMeasurement.Other);
        public MeasureUnit pieces => new MeasureUnit(39, "pieces", TypeOfMeasurement.Other);
        public MeasureUnit percent => new MeasureUnit(40, "percent", TypeOfMeasurement.Other);


        /// <summary>
        /// Looks up a unit by its id through reflection instead of a table, so a newly added unit
        /// property is found without further changes. For example, Get(13) returns the m2 unit with
        /// symbol "m²" and category Area, while Get(10) throws KeyNotFoundException because no
        /// property has id 10. Each call allocates a new instance and a new MeasureUnit for every
        /// property it visits.
        /// </summary>
        public MeasureUnit Get(int id)
        {
            // Gets every public instance property. Each one must return a MeasureUnit, because the
            // loop casts every value. A public property of any other type would make the cast
            // throw InvalidCastException. Reflection does not guarantee property order, which is
            // harmless only because the ids are unique.
            PropertyInfo[] unitOfMeasurementProperties = typeof(UnitOfMeasurementConsts).GetProperties();

            // Tworzymy instancję klasy, aby uzyskać wartości właściwości
            UnitOfMeasurementConsts instance = (UnitOfMeasurementConsts)Activator.CreateInstance(typeof(UnitOfMeasurementConsts));

            // Iterujemy przez wszystkie właściwości klasy
            foreach (var property in unitOfMeasurementProperties)
            {
                // Pobieramy wartość właściwości
                MeasureUnit measureUnit = (MeasureUnit)property.GetValue(instance);

                // Jeśli wartość ID odpowiada szukanemu ID, zwracamy ją
                if (measureUnit.Id == id)
                {
                    return measureUnit;
                }
            }

            // Jeśli nie znajdziemy pasującego ID, rzucamy wyjątek.
            throw new KeyNotFoundException($"MeasureUnit with id: {id} not found");
        }
    }

    /// <summary>
    /// Builds the names of embedded license resources, each formed from a dotted base path and a
    /// file name.
    /// </summary>
    class LicenseResourceConsts : ILicenseResourceConsts
    {
        /// <summary>
        /// Every name returned below starts with this prefix, so changing it renames all of them
        /// together.
        /// </summary>
        private string _basePath = "ZalreTia.Services.Licenses";

        /// <summary>
        /// License resource names shared by both platforms. Each is the base path plus a file name,
        /// for example "ZalreTia.Services.Licenses.forms.json".
        /// </summary>
        string[] CommonNames => new[]
        {
            _basePath + ".forms.json",
            _basePath + ".commonNonInjectables.json",
            _basePath + ".communication.json",
            _basePath + ".dataAccess.json",
            _basePath + ".services.json",
            _basePath + ".viewModel.json",
            _basePath + ".interfaces.json"
        };

        /// <summary>
        /// Returns eight names with the Android file at index 0, followed by the seven common names
        /// in their declared order. For example, element 0 is
        /// "ZalreTia.Services.Licenses.android.json" and element 1 is the forms file. Each read
        /// builds a new array, so a caller that changes it does not affect later reads.
        /// </summary>
        public string[] AndroidSpecificNames => new[]
        {
            _basePath + ".android.json"
        }
        .Concat(CommonNames)
        .ToArray();

        /// <summary>
        /// Built the same way as the Android list. It differs only in element 0, which is the iOS
        /// file, and still holds eight names.
        /// </summary>
        public string[] iOSSpecificNames => new[]
        {
            _basePath + ".iOS.json"
        }
        .Concat(CommonNames)
        .ToArray();
    }
}
