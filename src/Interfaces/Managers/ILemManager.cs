/*
 * Declares management of LEM records through a current id and flags for new, dirty, read-only and
 * local-only state. It also covers create, read, list, count, save, delete and retrieval of local
 * data as a SyncDto.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Models;
using System.Runtime.CompilerServices;

namespace ZalreTia.Interfaces.Managers;

public interface ILemManager
{
    string CurrentLemId { get; }
    /// <summary>
    /// The explicit public modifiers change nothing, since interface members are public by default.
    /// </summary>
    public bool IsNewLem { get; set; }
    public bool IsLemDirty { get; set; }
    string LastLemId { get; set; }

    bool IsLocalOnly { get; }

    bool IsLemReadOnly { get; set; }

    /// <summary>
    /// When the caller omits methodName and className, CallerMemberName and CallerFilePath fill
    /// them with the calling member and its source file path. The implementation therefore receives
    /// who changed the id.
    /// </summary>
    void SetCurrentId(string value,
                        [CallerMemberName] string methodName = "",
                        [CallerFilePath] string className = "");

    Task Create(string teamId);

    Task<LemModel> GetCurrent();

    Task<LemModel> Get(string id);

    Task<List<LemListItemDto>> GetListItemDtoList(bool showUploaded = false);

    /// <summary>
    /// localOnly defaults to false and filteredByDataRetentionDate to true; Count takes the same
    /// pair with the same defaults.
    /// </summary>
    Task<List<LemModel>> GetAll(bool localOnly = false, bool filteredByDataRetentionDate = true);

    Task<int> Count(bool localOnly = false, bool filteredByDataRetentionDate = true);

    void Edit(string id);

    Task<bool> Save(LemModel model);

    Task SaveAndUpdateMovementDates(LemModel lem);

    /// <summary>
    /// withPicturesAndSignatures defaults to true, so a call passing only an id uses true.
    /// </summary>
    Task<bool> Delete(string id, bool withPicturesAndSignatures = true);

    Task DeleteCurrent();

    Task DeleteAllIfNoRights();

    Task<bool> LastExists();

    void ResetLast();

    Task<SyncDto> GetLocalLemsData();
}
