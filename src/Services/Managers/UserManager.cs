/*
 * Keeps the signed-in user in persisted memory and answers permission questions from that user's
 * flags. SetCurrentUser and SetCurrentUserAsync load the user from the user repository, store it
 * in memory and copy its log level into app settings. UpdateUser replaces the stored user row
 * inside a transaction run and then refreshes memory. Each Has… property reads CurrentUser fresh
 * from memory, so it returns false until a set call stores a non-null user, and again after
 * ClearCurrentUser.
 */
namespace ZalreTia.Services.Managers;

using System.Threading.Tasks;
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;

[GenerateInterface(typeof(IUserManager), nameof(UserManager))]
public class UserManager : IUserManager
{
    readonly IPersistedMemoryService _persistedMemory;
    readonly ILoggerManager _loggerManager;
    readonly IRepositorySet _repositorySet;
    readonly ISQLiteDbTransation _translation;
    readonly IAppSettingsHelper _appSettings;
    readonly IConstService _constService;

    public UserManager(IRepositorySet repositorySet, IPersistedMemoryService persistedMemory, ILoggerManager logger, ISQLiteDbTransation translation, IAppSettingsHelper appSettings, IConstService constService)
    {
        _repositorySet = repositorySet;
        _persistedMemory = persistedMemory;
        _loggerManager = logger;
        _translation = translation;
        _appSettings = appSettings;
        _constService = constService;
    }

    /// <summary>
    /// Reads through to persisted memory on every access, so a change made by any set, update or
    /// clear call shows up at once.
    /// </summary>
    public UserModel CurrentUser
    {
        get
        {
            return _persistedMemory.CurrentUser;
        }
    }
    public string LastLoggedInUserId => _persistedMemory.LastLoggedInUserId;
    public bool HasLemAccess
    {
        get
        {
            return CurrentUser != null && CurrentUser.Lem;
        }
    }
    /// <summary>
    /// True when any one of the five movement flags is set, e.g. a user with only returns enabled
    /// gets true here.
    /// </summary>
    public bool HasMaterialAccess
    {
        get
        {
            return CurrentUser != null && (CurrentUser.IsMovementDeliveryEnabled || CurrentUser.IsMovementReturnEnabled ||
            CurrentUser.IsMovementTransferEnabled || CurrentUser.IsMovementInflowEnabled || CurrentUser.IsMovementOutflowEnabled);
        }
    }
    public bool HasMovementDeliveryAccess
    {
        get
        {
            return CurrentUser != null && CurrentUser.IsMovementDeliveryEnabled;
        }
    }
    public bool HasMovementReturnAccess
    {
        get
        {
            return CurrentUser != null && CurrentUser.IsMovementReturnEnabled;
        }
    }
    public bool HasMovementTransferAccess
    {
        get
        {
            return CurrentUser != null && CurrentUser.IsMovementTransferEnabled;
        }
    }
    public bool HasMovementInflowAccess
    {
        get
        {
            return CurrentUser != null && CurrentUser.IsMovementInflowEnabled;
        }
    }
    public bool HasMovementOutflowAccess
    {
        get
        {
            return CurrentUser != null && CurrentUser.IsMovementOutflowEnabled;
        }
    }
    public bool HasInspectionAccess
    {
        get
        {
            return CurrentUser != null && CurrentUser.Inspection;
        }
    }
    public bool HasPieceworkAccess
    {
        get
        {
            return CurrentUser != null && CurrentUser.Piecework;
        }
    }
    /// <summary>
    /// Depends only on whether the register code setting exists, not on the current user.
    /// </summary>
    public bool IsRegisterCodeProvided => _appSettings.AppSettingExists(_constService.AppSettings.REGISTER_CODE);
    public bool HasRequestAccessAsRequestor => CurrentUser != null && CurrentUser.Requestor;
    public bool HasRequestAccessAsApprover => CurrentUser != null && CurrentUser.RequestFormApprover;

    /// <summary>
    /// When the repository returns null, memory is set to null, the log level setting is left
    /// unchanged and the method returns false.
    /// </summary>
    public async Task<bool> SetCurrentUserAsync()
    {
        _loggerManager.Start();
        //Current user has to be set at launch, and his information is only available in backend
        var myUser = await _repositorySet.UserRepository.GetAsync();
        _persistedMemory.CurrentUser = myUser;
        SaveLogLevelToAppSetting(myUser);
        _loggerManager.End();
        return myUser != null;
    }

    public bool SetCurrentUser()
    {
        //Current user has to be set at launch, and his information is only available in backend
        _loggerManager.Start();
        var myUser = _repositorySet.UserRepository.Get();
        _persistedMemory.CurrentUser = myUser;
        SaveLogLevelToAppSetting(myUser);
        _loggerManager.End();
        return myUser != null;
    }

    /// <summary>
    /// Reads the repository without touching persisted memory, so CurrentUser keeps its value.
    /// </summary>
    public UserModel Get()
    {
        _loggerManager.Start();
        var myUser = _repositorySet.UserRepository.Get();
        _loggerManager.End();
        return myUser;
    }

    public void ClearCurrentUser()
    {
        _loggerManager.Start();
        _persistedMemory.CurrentUser = null;
        _loggerManager.End();
    }

    /// <summary>
    /// Deleting all rows before the insert leaves the table holding just the given user; an empty
    /// Id gets a new one first.
    /// </summary>
    public async Task UpdateUser(UserModel userModel)
    {
        _loggerManager.Start();
        await _translation.Run(connection =>
        {
            //Delete user
            connection.DeleteAll<UserModel>();
            //Insert a new one
            if (string.IsNullOrEmpty(userModel.Id))
                userModel.Id = userModel.CreateNewId();
            // Memory is assigned only after this insert, so if Insert throws, the previous
            // in-memory user stays.
            connection.Insert(userModel);
            //Update the saved object 
            _persistedMemory.CurrentUser = userModel;
        });
        _loggerManager.End();
    }

    /// <summary>
    /// Requires a current user; with none set, the dereference below throws NullReferenceException.
    /// </summary>
    public int GetPasswordExpirationInDays()
    {
        _loggerManager.Start();
        int timeRemaining = CurrentUser.PasswordExpirationInDays;
        _loggerManager.End();
        return timeRemaining;
    }

    /// <summary>
    /// Same precondition as above: CurrentUser must be set before this is called.
    /// </summary>
    public string GetMessageFromBackend()
    {
        _loggerManager.Start();
        string message = CurrentUser.Message;
        _loggerManager.End();
        return message; 
    }


    /// <summary>
    /// A null user is skipped; otherwise the log level is stored as its ToString text under the
    /// LOG_LEVEL key, and nothing is saved if the settings helper is null.
    /// </summary>
    void SaveLogLevelToAppSetting(UserModel user)
    {
        if (user != null)
            _appSettings?.SaveAppSetting(_constService.AppSettings.LOG_LEVEL, user.LogLevel.ToString());
    }
}
