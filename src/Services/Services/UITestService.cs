/*
 * Prepares the app's local state for named UI tests and supplies data for tests to check. A test
 * name selects a case in PrepareDatabaseConfigurationForUITest. Most cases load the current
 * jobsite, user or defaults record through its manager, change one or two fields, and write the
 * record back through a SQLite connection to the local database file. The remaining cases save an
 * app setting instead. GetDataForUITest answers a test with JSON built from the person list, and
 * the public properties are plain storage for test-run values.
 */
using Newtonsoft.Json;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.Services.Managers;
using SQLite;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace ZalreTia.Services.Services
{
    public class UITestService : IUITestService
    {

        /// <summary>
        /// Each constant's value is its own identifier through nameof, so a test name passed in
        /// must match the constant name exactly, including case. Both switches below compare
        /// against these values.
        /// </summary>
        public const string Delivery_Check_TakeOff_With_Requisition_Enabled_On_Jobsite = nameof(Delivery_Check_TakeOff_With_Requisition_Enabled_On_Jobsite);
        public const string Delivery_Use_TakeOff_With_Requisitions_Disabled_On_Jobsite = nameof(Delivery_Use_TakeOff_With_Requisitions_Disabled_On_Jobsite);
        public const string Delivery_Articles_Summarizing = nameof(Delivery_Articles_Summarizing);
        public const string Return_Countsheet_Cannot_Use_Articles_Not_Listed_On_Standing_Material = nameof(Return_Countsheet_Cannot_Use_Articles_Not_Listed_On_Standing_Material);
        public const string Requisition_Field_Is_Hidden_If_Jobsite_Has_Requisitions_Switched_Off = nameof(Requisition_Field_Is_Hidden_If_Jobsite_Has_Requisitions_Switched_Off);
        public const string Check_Pieceworks_Are_Enabled_If_User_Flag_Is_On = nameof(Check_Pieceworks_Are_Enabled_If_User_Flag_Is_On);
        public const string Check_Pieceworks_Are_Disabled_If_User_Flag_Is_Off = nameof(Check_Pieceworks_Are_Disabled_If_User_Flag_Is_Off);
        public const string Lem_check_metadata_date_field = nameof(Lem_check_metadata_date_field);
        public const string Check_Synchronized_Items = nameof(Check_Synchronized_Items);
        public const string Cost_Codes_Labels_Should_Be_Copied_From_Jobsite_Settings = nameof(Cost_Codes_Labels_Should_Be_Copied_From_Jobsite_Settings);
        public const string Requests_Section_Is_Not_Visible_If_Request_Form_Flag_Is_Turned_Off_On_Jobsite = nameof(Requests_Section_Is_Not_Visible_If_Request_Form_Flag_Is_Turned_Off_On_Jobsite);
        public const string User_With_Only_Requestor_Permission_Can_See_Complete_Requests_Section = nameof(User_With_Only_Requestor_Permission_Can_See_Complete_Requests_Section);
        public const string User_With_Only_Approver_Permission_Can_See_Only_Requests_List = nameof(User_With_Only_Approver_Permission_Can_See_Only_Requests_List);
        public const string User_With_Both_Requestor_And_Approver_Permission_Can_See_Complete_Requests_Section = nameof(User_With_Both_Requestor_And_Approver_Permission_Can_See_Complete_Requests_Section);
        public const string Both_Signature_Control_Should_Be_Always_Visible_Even_If_Second_Signature_Isnt_Mandatory = nameof(Both_Signature_Control_Should_Be_Always_Visible_Even_If_Second_Signature_Isnt_Mandatory);
        public const string Local_Changes_Can_Be_Removed = nameof(Local_Changes_Can_Be_Removed);
        public const string Already_Synchronized_Items_Are_Decorated_With_Lock_Icon = nameof(Already_Synchronized_Items_Are_Decorated_With_Lock_Icon);
        public const string Remote_Request_With_Request_Field_Is_ReadOnly_And_Can_Only_Be_Approved = nameof(Remote_Request_With_Request_Field_Is_ReadOnly_And_Can_Only_Be_Approved);
        public const string Local_Requests_Does_Not_Have_Id = nameof(Local_Requests_Does_Not_Have_Id);
        public const string Inspector_Control_Shows_Only_Persons_With_Scaffold_Inspector_Flag_On = nameof(Inspector_Control_Shows_Only_Persons_With_Scaffold_Inspector_Flag_On);

        private readonly LoggerManager _loggerManager;
        private readonly IAppSettingsHelper _appSettingsHelper;
        private readonly IConstService _constsService;
        private readonly IPopupHelper _popupHelper;
        private readonly IFileHelper _fileHelper;
        private readonly IJobsiteManager _jobsiteManager;
        private readonly IUserManager _userManager;
        private readonly IDefaultsDataService _defaultsDataService;
        private readonly IPersonManager _personManager;
        
        public UITestService(LoggerManager loggerManager, IAppSettingsHelper appSettingsHelper,
            IConstService constsService, IPopupHelper popupHelper, IFileHelper fileHelper, IJobsiteManager jobsiteManager,
            IUserManager userManager, IDefaultsDataService defaultsDataService, IPersonManager personManager)
        {
            _loggerManager = loggerManager;
            _appSettingsHelper = appSettingsHelper;
            _constsService = constsService;
            _popupHelper = popupHelper;
            _fileHelper = fileHelper;
            _jobsiteManager = jobsiteManager;
            _userManager = userManager;
            _defaultsDataService = defaultsDataService;
            _personManager = personManager;
        }

        public bool NetworkDisabled { get; set; }
        public string UITestName { get; set; }
        public string UITestDbResourceName { get; set; }

        public string Settings { get; set; }

        /// <summary>
        /// Writes one fixed message at error level through the logger and changes no other state.
        /// </summary>
        public void LogError()
        {
            _loggerManager.Error("test error");
        }        

        /// <summary>
        /// Opens a connection on the resolved path of the named local database file, with DateTime
        /// values stored as ticks for any rows written through it. The connection is opened before
        /// the switch, so it is created even for test names with no case.
        /// </summary>
        public async Task PrepareDatabaseConfigurationForUITest(string databaseFileName, string testName)
        {
            var connection = new SQLiteConnection(_fileHelper.ResolvePath(_fileHelper.GetLocalDbPath(databaseFileName)), storeDateTimeAsTicks: true);
            // A name without a case matches nothing and leaves all data unchanged. Several names
            // share one outcome; for example, the two delivery tests and the return countsheet
            // test all turn requisitions off on the current jobsite.
            switch (testName)
            {                
                case Delivery_Check_TakeOff_With_Requisition_Enabled_On_Jobsite:
                    await SetRequisitionEnabledOnJobsite(connection, true);
                    break;
                case Delivery_Use_TakeOff_With_Requisitions_Disabled_On_Jobsite:
                case Delivery_Articles_Summarizing:
                case Return_Countsheet_Cannot_Use_Articles_Not_Listed_On_Standing_Material:
                    await SetRequisitionEnabledOnJobsite(connection, false);
                    break;
                case Requisition_Field_Is_Hidden_If_Jobsite_Has_Requisitions_Switched_Off:
                    await SetRequisitionEnabledOnJobsite(connection, false);
                    break;
                case Check_Pieceworks_Are_Enabled_If_User_Flag_Is_On:
                    await SetPieceworkEnabledForUser(connection, true);
                    break;
                case Check_Pieceworks_Are_Disabled_If_User_Flag_Is_Off:
                    await SetPieceworkEnabledForUser(connection, false);
                    break;
                case Lem_check_metadata_date_field:
                    // Setting-based cases write a string value through the app settings helper
                    // rather than a table row. This case stores "14", while the synchronized-items
                    // and request cases below store "3000" for the same setting.
                    SetAppSettingsParameter(connection, _constsService.AppSettings.SYNC_DATA_RETENTION_PERIOD_IN_DAYS, "14");
                    break;
                case Check_Synchronized_Items:
                    SetAppSettingsParameter(connection, _constsService.AppSettings.SYNC_DATA_RETENTION_PERIOD_IN_DAYS, "3000");
                    break;
                case Cost_Codes_Labels_Should_Be_Copied_From_Jobsite_Settings:
                    await SetCostCodesLabelsForJobiste(connection);
                    break;
                case Requests_Section_Is_Not_Visible_If_Request_Form_Flag_Is_Turned_Off_On_Jobsite:
                    await SetRequestFormEnabledOnJobsite(connection, false);
                    break;
                case User_With_Only_Requestor_Permission_Can_See_Complete_Requests_Section:
                    await SetRequestFormPermissionsForUser(connection, true, false);
                    break;
                case User_With_Only_Approver_Permission_Can_See_Only_Requests_List:
                    await SetRequestFormPermissionsForUser(connection, false, true);
                    break;
                case User_With_Both_Requestor_And_Approver_Permission_Can_See_Complete_Requests_Section:
                    await SetRequestFormPermissionsForUser(connection, true, true);
                    break;
                case Both_Signature_Control_Should_Be_Always_Visible_Even_If_Second_Signature_Isnt_Mandatory:
                    await SetAdditionalInspectedIsMandatory(connection,  false);
                    break;
                case Local_Changes_Can_Be_Removed:
                    SetAppSettingsParameter(connection, _constsService.AppSettings.SYNC_DATA_RETENTION_PERIOD_IN_DAYS, "3000");
                    break;
                case Already_Synchronized_Items_Are_Decorated_With_Lock_Icon:
                    SetAppSettingsParameter(connection, _constsService.AppSettings.SYNC_DATA_RETENTION_PERIOD_IN_DAYS, "3000");
                    break;
                case Remote_Request_With_Request_Field_Is_ReadOnly_And_Can_Only_Be_Approved:
                    SetAppSettingsParameter(connection, _constsService.AppSettings.SYNC_DATA_RETENTION_PERIOD_IN_DAYS, "3000");
                    break;
                case Local_Requests_Does_Not_Have_Id:
                    SetAppSettingsParameter(connection, _constsService.AppSettings.SYNC_DATA_RETENTION_PERIOD_IN_DAYS, "3000");
                    break;
            }
        }

        /// <summary>
        /// Only the inspector test has prepared data. Any other name returns an empty string rather
        /// than null, so callers can test for empty.
        /// </summary>
        public async Task<string> GetDataForUITest(string databaseFileName, string testName)
        {
            switch (testName)
            {                
                case Inspector_Control_Shows_Only_Persons_With_Scaffold_Inspector_Flag_On:
                    var values = await _personManager.GetPersonList(false);
                    // Keeps only persons whose IsInspector is true and serializes them as a JSON
                    // array, giving the test the expected list. If nobody matches, the result is
                    // "[]", not an empty string.
                    return JsonConvert.SerializeObject(values.Where(x => x.IsInspector));

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// The jobsite and user helpers follow one pattern: fetch the current record from its
        /// manager, set fields on that object, then persist it through UpdateData. The change is
        /// written by the row update, not saved through the manager.
        /// </summary>
        private async Task SetRequisitionEnabledOnJobsite(SQLiteConnection connection, bool isRequisitionEnabled)
        {
            var currentJobsite = await _jobsiteManager.GetCurrentJobsite();
            currentJobsite.IsRequisitionEnabled = isRequisitionEnabled;
            await UpdateData(connection, currentJobsite);
        }

        private async Task SetRequestFormEnabledOnJobsite(SQLiteConnection connection, bool isRequestFormEnabled)
        {
            var currentJobsite = await _jobsiteManager.GetCurrentJobsite();
            currentJobsite.IsRequestFormEnabled = isRequestFormEnabled;
            await UpdateData(connection, currentJobsite);
        }

        /// <summary>
        /// The user is fetched synchronously through _userManager.Get, unlike the awaited jobsite
        /// lookup, but it is written back the same way.
        /// </summary>
        private async Task SetPieceworkEnabledForUser(SQLiteConnection connection, bool isPieceworkEnabled)
        {
            var currentUser = _userManager.Get();
            currentUser.Piecework = isPieceworkEnabled;    
            await UpdateData(connection, currentUser);
        }

        /// <summary>
        /// Both permission flags are always written together, so each case sets a full combination.
        /// For example, (true, false) makes the user a requestor only, and (true, true) grants both
        /// permissions.
        /// </summary>
        private async Task SetRequestFormPermissionsForUser(SQLiteConnection connection, bool isRequestor, bool isApprover)
        {
            var currentUser = _userManager.Get();
            currentUser.Requestor = isRequestor;
            currentUser.RequestFormApprover = isApprover;
            await UpdateData(connection, currentUser);
        }

        private async Task SetCostCodesLabelsForJobiste(SQLiteConnection connection)
        {
            var currentJobsite = await _jobsiteManager.GetCurrentJobsite();
            // Fixed labels are written for all three cost codes, so the cost-code label test has
            // known values to expect.
            currentJobsite.CostCode1Label = "CostCode1_Test";
            currentJobsite.CostCode2Label = "CostCode2_Test";
            currentJobsite.CostCode3Label = "CostCode3_Test";
            await UpdateData(connection, currentJobsite);
        }

        private async Task SetAdditionalInspectedIsMandatory(SQLiteConnection connection, bool additionalInspectedIsMandatory)
        {
            // The defaults record is loaded asynchronously and updated through the same row write
            // as the jobsite and user records.
            var defaultsModel = await _defaultsDataService.GetDefaultsModel();
            defaultsModel.AdditionalInspectedIsMandatory = additionalInspectedIsMandatory;
            await UpdateData(connection, defaultsModel);
        }

        private void SetAppSettingsParameter(SQLiteConnection connection, string paramName, string paramValue)
        {
            // The value is persisted only through the app settings helper, so the change does not
            // go through the SQLite connection.
            _appSettingsHelper.SaveAppSetting(paramName, paramValue);
        }

        /// <summary>
        /// Generic row write through SQLite-net: Update finds the row by the type's primary key and
        /// overwrites its columns with the object's values. A null record is skipped silently and
        /// nothing is written.
        /// </summary>
        private async Task UpdateData<T>(SQLiteConnection connection, T data)
        {
            if (data == null)
                return;

            // Failures are not rethrown. The exception message is shown in a popup, and the
            // awaited preparation still completes, so a test can go on running against unchanged
            // data.
            try
            {                
                connection.Update(data);
            }
            catch (Exception ex)
            {
                await _popupHelper.ShowMessageAsync("Info for dev", $"UITestService.UpdateData : error while updating local database: {ex.Message}");
            }
        }
    }
}
