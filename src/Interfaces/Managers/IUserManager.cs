/*
 * Declares the contract for the current user: a read-only UserModel, the last logged-in user id, a
 * set of boolean access flags, and methods to clear, set, fetch and update the user. It also
 * covers password-expiry days and a backend message.
 */
using ZalreTia.CommonNoninjectables.Models;

namespace ZalreTia.Interfaces.Managers;

public interface IUserManager
{
    UserModel CurrentUser { get; }
    string LastLoggedInUserId { get; }
    bool HasLemAccess { get; }
    bool HasMaterialAccess { get; }
    bool HasMovementDeliveryAccess { get; }
    bool HasMovementReturnAccess { get; }
    bool HasMovementTransferAccess { get; }
    bool HasMovementInflowAccess { get; }
    bool HasMovementOutflowAccess { get; }
    bool HasInspectionAccess { get; }
    bool HasPieceworkAccess { get; }
    bool IsRegisterCodeProvided { get; }
    bool HasRequestAccessAsRequestor { get; }
    bool HasRequestAccessAsApprover { get; }
    void ClearCurrentUser();
    /// <summary>
    /// Set the current user.
    /// Call when login was successful with new or existent user.
    /// </summary>
    Task<bool> SetCurrentUserAsync();
    /// <summary>
    /// Synchronous counterpart of SetCurrentUserAsync; both report their outcome as a bool.
    /// </summary>
    bool SetCurrentUser();
    UserModel Get();
    Task UpdateUser(UserModel userModel);
    int GetPasswordExpirationInDays();
    string GetMessageFromBackend();
}
