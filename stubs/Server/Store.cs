// Stand-in for the app's backend, written for this build: the data store (one JSON file in the data
// folder, seeded from seed.json) and what the sync routes do with it.
using System.Globalization;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Interfaces;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.CommonNoninjectables.SyncResult;
using ZalreTia.ViewModel.Enums;

namespace ZalreTia.Server;

public class Store
{
    // Every stored row carries the tick of its last change; GetSyncData sends rows newer than the client's last sync.
    const string TickName = "_ChangeTick";
    // Tables the client deletes and refills on every download (DataSyncExecutor), plus the jobsite row it keeps in memory.
    static readonly HashSet<string> FullTables = ["Jobsite", "ScaffoldStatusLogic", "DefaultMovementTypes",
        "CountsheetGroupJobsiteUtilizedArticles", "ScaffoldAdditionalConditionList", "ScaffoldEquipmentList"];
    static readonly HashSet<string> TranslationTables = ["Cultures", "TranslationGroups", "TranslationKeys", "TranslationPhrases"];
    static readonly string[] MovementTypes = ["10000001", "10000002", "10000003", "10000004", "10000005"];
    static readonly string[] RequisitionTypes = ["10000001", "10000002", "10000003", "10000004", "10000005"];
    const decimal MaxHoursPerWorker = 16;

    readonly string _file;
    readonly JObject _root;
    long _lastTick;

    public object Lock { get; } = new();
    public string DataDir { get; }

    public Store(string dataDir, string seedFile)
    {
        DataDir = dataDir;
        Directory.CreateDirectory(dataDir);
        _file = Path.Combine(dataDir, "store.json");
        if (File.Exists(_file))
        {
            _root = JObject.Parse(File.ReadAllText(_file));
        }
        else
        {
            // Seed dates are written relative to the first start ({today}, {today+3}, {today-7}).
            string today = DateTime.UtcNow.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            string seed = Regex.Replace(File.ReadAllText(seedFile), @"\{today([+-]\d+)?\}", m =>
                DateTime.UtcNow.Date.AddDays(m.Groups[1].Success ? int.Parse(m.Groups[1].Value) : 0).ToString("yyyy-MM-dd 00:00:00", CultureInfo.InvariantCulture));
            _root = JObject.Parse(seed);
            long tick = NextTick();
            foreach (JObject row in AllTables().SelectMany(t => t.Children<JObject>()))
            {
                row[TickName] = tick;
            }
            _root["Devices"] = new JObject();
            _root["HelpTokens"] = new JObject();
            _root["NextId"] = 1000000;
            Save();
        }
        _lastTick = AllTables().SelectMany(t => t.Children<JObject>()).Select(r => (long?)r[TickName] ?? 0).DefaultIfEmpty(0).Max();
    }

    IEnumerable<JArray> AllTables()
        => ((JObject)_root["Translations"]).Properties().Select(p => (JArray)p.Value)
            .Concat(((JObject)_root["Jobsites"]).Properties().SelectMany(j => ((JObject)j.Value).Properties().Select(p => (JArray)p.Value)));

    public void Save()
    {
        string temp = _file + ".tmp";
        File.WriteAllText(temp, _root.ToString(Formatting.Indented));
        File.Move(temp, _file, true);
    }

    long NextTick() => _lastTick = Math.Max(_lastTick + 1, DateTime.UtcNow.Ticks);

    public string NewId()
    {
        long id = (long)_root["NextId"];
        _root["NextId"] = id + 1;
        return id.ToString(CultureInfo.InvariantCulture);
    }

    #region Register codes, devices, users
    public string PasswordForSite(string siteCode)
        => (string)_root["RegisterCodes"].FirstOrDefault(c => string.Equals((string)c["SiteCode"], siteCode, StringComparison.OrdinalIgnoreCase))?["Password"];

    public bool SiteExists(string siteCode) => PasswordForSite(siteCode) != null;

    public void RegisterDevice(string deviceId, string siteCode, string metadata)
    {
        JToken code = _root["RegisterCodes"].First(c => string.Equals((string)c["SiteCode"], siteCode, StringComparison.OrdinalIgnoreCase));
        var devices = (JObject)_root["Devices"];
        string mobileAppUserId = (string)devices[deviceId]?["MobileAppUserId"] ?? NewId();
        devices[deviceId] = new JObject
        {
            ["SiteCode"] = (string)code["SiteCode"],
            ["UserId"] = code["UserId"],
            ["MobileAppUserId"] = mobileAppUserId,
            ["Metadata"] = metadata,
            ["RegisteredUtc"] = DateTime.UtcNow
        };
        Save();
    }

    /// <summary>The user entry (User, JobsiteIds, PrivacyPolicyAccepted) of a device registered on this site code, or null.</summary>
    public JObject UserOfDevice(string deviceId, string siteCode, out JObject device)
    {
        device = string.IsNullOrEmpty(deviceId) ? null : _root["Devices"][deviceId] as JObject;
        if (device == null || !string.Equals((string)device["SiteCode"], siteCode, StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }
        string userId = (string)device["UserId"];
        return (JObject)_root["Users"].FirstOrDefault(u => (string)u["User"]["Id"] == userId);
    }

    public UserModel UserModel(JObject userEntry, JObject device)
    {
        UserModel user = userEntry["User"].ToObject<UserModel>();
        user.MobileAppUserId = (string)device["MobileAppUserId"];
        return user;
    }

    public List<JobsiteModel> JobsitesOf(JObject userEntry)
        => userEntry["JobsiteIds"].Select(id => JobsiteTables((string)id))
            .Where(t => t != null).Select(t => t["Jobsite"].First.ToObject<JobsiteModel>()).ToList();

    public bool HasJobsite(JObject userEntry, string jobsiteId)
        => !string.IsNullOrEmpty(jobsiteId) && userEntry["JobsiteIds"].Any(id => (string)id == jobsiteId) && JobsiteTables(jobsiteId) != null;

    public string NewHelpToken(JObject userEntry)
    {
        string token = Guid.NewGuid().ToString("N");
        _root["HelpTokens"][token] = new JObject { ["UserId"] = userEntry["User"]["Id"], ["ExpiresUtc"] = DateTime.UtcNow.AddHours(1) };
        Save();
        return token;
    }

    public string HelpTokenUserName(string token)
    {
        JToken entry = token == null ? null : _root["HelpTokens"][token];
        if (entry == null || (DateTime)entry["ExpiresUtc"] < DateTime.UtcNow)
        {
            return null;
        }
        return (string)_root["Users"].First(u => (string)u["User"]["Id"] == (string)entry["UserId"])["User"]["UserName"];
    }
    #endregion

    #region Tables
    JObject JobsiteTables(string jobsiteId) => jobsiteId == null ? null : _root["Jobsites"][jobsiteId] as JObject;

    JArray Table(string jobsiteId, string name)
    {
        JObject tables = TranslationTables.Contains(name) ? (JObject)_root["Translations"] : JobsiteTables(jobsiteId);
        if (tables[name] is not JArray table)
        {
            tables[name] = table = new JArray();
        }
        return table;
    }

    JObject Find(string jobsiteId, string table, string id)
        => id == null ? null : Table(jobsiteId, table).Children<JObject>().FirstOrDefault(r => (string)r["Id"] == id && !(bool)r["IsDeleted"]);

    bool Exists(string jobsiteId, string table, string id) => Find(jobsiteId, table, id) != null;

    bool Missing(string jobsiteId, string table, string id) => id != null && !Exists(jobsiteId, table, id);

    /// <summary>Inserts or replaces the row with the model's Id and stamps it with a new change tick.</summary>
    void Put(string jobsiteId, string table, object model)
    {
        JObject row = JObject.FromObject(model);
        row.Remove("IsLocalOnly");
        row[TickName] = NextTick();
        JArray rows = Table(jobsiteId, table);
        JObject old = rows.Children<JObject>().FirstOrDefault(r => (string)r["Id"] == (string)row["Id"]);
        if (old != null)
        {
            old.Replace(row);
        }
        else
        {
            rows.Add(row);
        }
    }

    T Get<T>(string jobsiteId, string table, string id) => Find(jobsiteId, table, id) is JObject row ? row.ToObject<T>() : default;

    static bool IsLocalId(string id) => id == null || id.StartsWith('_');

    string Today() => DateTime.UtcNow.Date.ToString("yyyy-MM-dd 00:00:00", CultureInfo.InvariantCulture);
    #endregion

    #region Download
    /// <summary>Every list of SyncDto for the jobsite: rows changed after sinceTicks, link tables in full.</summary>
    public SyncDto GetSyncData(string jobsiteId, long sinceTicks)
    {
        long now = NextTick();
        var dto = new SyncDto
        {
            SyncDateTime = new DateTime(now, DateTimeKind.Utc),
            WebConfigSettings = _root["WebConfigSettings"].ToObject<WebConfigSettingsDto>()
        };
        FillLists(dto, name => Table(jobsiteId, name).Children<JObject>()
            .Where(r => FullTables.Contains(name) || ((long?)r[TickName] ?? 0) > sinceTicks));
        return dto;
    }

    public bool NewDataExists(string jobsiteId, long sinceTicks)
        => JobsiteTables(jobsiteId).Properties().Select(p => (JArray)p.Value).Concat(((JObject)_root["Translations"]).Properties().Select(p => (JArray)p.Value))
            .SelectMany(t => t.Children<JObject>()).Any(r => ((long?)r[TickName] ?? 0) > sinceTicks);

    /// <summary>The translation lists only, phrases of the given culture (or of the subscription's default culture).</summary>
    public SyncDto GetTranslations(string culture)
    {
        JArray cultures = Table(null, "Cultures");
        JToken chosen = string.IsNullOrEmpty(culture)
            ? cultures.FirstOrDefault(c => (bool)c["IsDefaultForSubscription"])
            : cultures.FirstOrDefault(c => string.Equals((string)c["Code"], culture, StringComparison.OrdinalIgnoreCase));
        string cultureId = (string)chosen?["Id"];
        var dto = new SyncDto { SyncDateTime = new DateTime(NextTick(), DateTimeKind.Utc), WebConfigSettings = _root["WebConfigSettings"].ToObject<WebConfigSettingsDto>() };
        FillLists(dto, name => !TranslationTables.Contains(name) ? []
            : Table(null, name).Children<JObject>().Where(r => name != "TranslationPhrases" || (string)r["Culture"] == cultureId));
        return dto;
    }

    static void FillLists(SyncDto dto, Func<string, IEnumerable<JObject>> rowsOf)
    {
        foreach (var property in typeof(SyncDto).GetProperties().Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(List<>)))
        {
            var rows = new JArray(rowsOf(property.Name).Select(r =>
            {
                var copy = (JObject)r.DeepClone();
                copy.Remove(TickName);
                return copy;
            }));
            property.SetValue(dto, rows.ToObject(property.PropertyType));
        }
    }
    #endregion

    #region Uploads
    public UploadLemResultDto UploadLem(string jobsiteId, UploadLemDataDto data)
    {
        var result = new UploadLemResultDto
        {
            WorkPackageIdsDictionary = [],
            MovementIdsDictionary = [],
            PieceworkWorkPackageIdsDictionary = [],
            WorkPackagesValidationResults = [],
            MovementValidationResult = [],
            PieceworkValidationResultList = []
        };
        List<WorkPackageModel> workPackages = data?.WorkPackages?.ToList() ?? [];
        List<WorkerHoursModel> workerHours = data?.WorkerHours?.ToList() ?? [];
        List<UploadMovementDataDto> movements = data?.MovementDataDtoList?.ToList() ?? [];
        List<UploadPieceworkDataDto> pieceworks = data?.PieceworkDataDtoList?.ToList() ?? [];
        LemModel lem = data?.Lem;
        JobsiteModel jobsite = Table(jobsiteId, "Jobsite").First.ToObject<JobsiteModel>();

        bool valid = lem != null && Exists(jobsiteId, "Teams", lem.TeamId) && workPackages.Count > 0
            && workPackages.All(wp => wp.Id != null && wp.LemId == lem.Id)
            && workerHours.All(wh => workPackages.Any(wp => wp.Id == wh.WorkPackageId));
        foreach (WorkPackageModel wp in workPackages)
        {
            WorkPackageSyncValidationResult check = CheckWorkPackage(jobsiteId, jobsite, wp, workerHours);
            if (check != null)
            {
                result.WorkPackagesValidationResults.Add(check);
                valid = false;
            }
        }
        foreach (UploadMovementDataDto movement in movements)
        {
            MovementSyncValidationResult check = CheckMovement(jobsiteId, movement, true);
            if (!check.IsValid)
            {
                result.MovementValidationResult.Add(check);
                valid = false;
            }
        }
        valid &= pieceworks.All(p => p.PieceworkWorkPackageModel != null && workPackages.Any(wp => wp.Id == p.PieceworkWorkPackageModel.WorkPackageId)
            && (p.PieceworkWorkPackageDetailsModelList ?? []).All(d => Exists(jobsiteId, "PieceworkAccessoryList", d.PieceworkAccessoryId) && d.Quantity >= 0));
        if (!valid)
        {
            return result;
        }

        string lemMobileId = lem.Id;
        lem.Id = NewId();
        lem.MobileId ??= lemMobileId;
        // The app sends "0" for a LEM the server has not numbered yet (LemManager).
        if (string.IsNullOrEmpty(lem.Label) || lem.Label == "0")
        {
            lem.Label = lem.Id;
        }
        Put(jobsiteId, "Lems", lem);
        foreach (WorkPackageModel wp in workPackages)
        {
            string mobileId = wp.Id;
            wp.Id = NewId();
            wp.MobileId ??= mobileId;
            wp.LemId = lem.Id;
            result.WorkPackageIdsDictionary[mobileId] = wp.Id;
            Put(jobsiteId, "WorkPackages", wp);
            BookProgress(jobsiteId, wp, lem.Date);
        }
        foreach (WorkerHoursModel wh in workerHours)
        {
            wh.Id = NewId();
            wh.WorkPackageId = result.WorkPackageIdsDictionary[wh.WorkPackageId];
            Put(jobsiteId, "WorkerHours", wh);
        }
        foreach (UploadMovementDataDto movement in movements)
        {
            string mobileId = movement.MovementModel.Id;
            result.MovementIdsDictionary[mobileId] = StoreMovement(jobsiteId, movement, result.WorkPackageIdsDictionary).MovementId;
        }
        foreach (UploadPieceworkDataDto piecework in pieceworks)
        {
            PieceworkWorkPackageModel model = piecework.PieceworkWorkPackageModel;
            string mobileId = model.Id;
            model.Id = NewId();
            model.MobileId ??= mobileId;
            model.WorkPackageId = result.WorkPackageIdsDictionary[model.WorkPackageId];
            if (model.Label == 0)
            {
                model.Label = Table(jobsiteId, "PieceworkWorkPackageList").Select(r => (int?)r["Label"] ?? 0).DefaultIfEmpty(0).Max() + 1;
            }
            result.PieceworkWorkPackageIdsDictionary[mobileId] = model.Id;
            Put(jobsiteId, "PieceworkWorkPackageList", model);
            foreach (PieceworkWorkPackageDetailsModel detail in piecework.PieceworkWorkPackageDetailsModelList ?? [])
            {
                detail.Id = NewId();
                detail.PieceworkWorkPackageId = model.Id;
                Put(jobsiteId, "PieceworkWorkPackageDetailsList", detail);
            }
            SaveFiles("signatures", $"piecework-{model.Id}", piecework.PieceworkWorkPackageSignature == null ? [] : [piecework.PieceworkWorkPackageSignature]);
        }
        SaveFiles("signatures", $"lem-{lem.Id}", data.LemSignatureList ?? []);
        Save();
        result.IsValid = true;
        result.LemId = lem.Id;
        return result;
    }

    /// <summary>Null when the work package and its hours are fine, else what is wrong with them.</summary>
    WorkPackageSyncValidationResult CheckWorkPackage(string jobsiteId, JobsiteModel jobsite, WorkPackageModel wp, List<WorkerHoursModel> allHours)
    {
        ScaffoldModel scaffold = Get<ScaffoldModel>(jobsiteId, "Scaffolds", wp.ScaffoldId);
        WorkTypeModel workType = Get<WorkTypeModel>(jobsiteId, "WorkTypes", wp.WorkTypeId);
        var check = new WorkPackageSyncValidationResult
        {
            WorkPackageId = wp.Id,
            ScaffoldLabel = scaffold?.Label,
            ScaffoldCurrentStatus = (string)Find(jobsiteId, "ScaffoldStatuses", scaffold?.ScaffoldStatusId)?["Label"],
            WorkerHoursValidationInfoList = []
        };
        if (workType == null)
        {
            check.WorkTypeErrorMessage = "Unknown work type";
        }
        if (Missing(jobsiteId, "Scaffolds", wp.ScaffoldId) || Missing(jobsiteId, "ScaffoldStatuses", wp.ScaffoldStatusId))
        {
            check.StatusErrorMessage = "Unknown scaffold or scaffold status";
        }
        if (wp.Completion is < 0 or > 100)
        {
            check.PercentErrorMessage = "Completion must be between 0 and 100";
        }
        check.CostCode1ErrorMessage = CheckCostCode(jobsiteId, "CostCodes1", wp.CostCode1Id, jobsite.IsCostCode1Mandatory, jobsite.CostCode1Label);
        check.CostCode2ErrorMessage = CheckCostCode(jobsiteId, "CostCodes2", wp.CostCode2Id, jobsite.IsCostCode2Mandatory, jobsite.CostCode2Label);
        check.CostCode3ErrorMessage = CheckCostCode(jobsiteId, "CostCodes3", wp.CostCode3Id, jobsite.IsCostCode3Mandatory, jobsite.CostCode3Label);
        if (Missing(jobsiteId, "Requisitions", wp.RequisitionId) || (wp.RequisitionId == null && workType?.RequisitionIsMandatory == true))
        {
            check.RequisitionErrorMessage = wp.RequisitionId == null ? "Requisition is mandatory for this work type" : "Unknown requisition";
        }
        foreach (WorkerHoursModel wh in allHours.Where(x => x.WorkPackageId == wp.Id))
        {
            var hoursCheck = new WorkerHoursSyncValidationResult { PersonId = wh.PersonId };
            PersonModel person = Get<PersonModel>(jobsiteId, "Persons", wh.PersonId);
            if (person == null || !person.IsWorker || !person.IsActive)
            {
                hoursCheck.WorkerMessage = "Unknown or inactive worker";
            }
            if (wh.StandardHours < 0 || wh.Overtime < 0 || wh.DoubleTime < 0)
            {
                hoursCheck.RegularHoursMessage = "Hours must not be negative";
            }
            if (allHours.Where(x => x.PersonId == wh.PersonId).Sum(x => x.StandardHours + x.Overtime + x.DoubleTime) > MaxHoursPerWorker)
            {
                hoursCheck.OvertimeHoursMessage = $"More than {MaxHoursPerWorker} hours in one timesheet";
            }
            if (hoursCheck.WorkerMessage != null || hoursCheck.RegularHoursMessage != null || hoursCheck.OvertimeHoursMessage != null)
            {
                check.WorkerHoursValidationInfoList.Add(hoursCheck);
            }
        }
        bool ok = check.WorkTypeErrorMessage == null && check.StatusErrorMessage == null && check.PercentErrorMessage == null
            && check.CostCode1ErrorMessage == null && check.CostCode2ErrorMessage == null && check.CostCode3ErrorMessage == null
            && check.RequisitionErrorMessage == null && check.WorkerHoursValidationInfoList.Count == 0;
        return ok ? null : check;
    }

    string CheckCostCode(string jobsiteId, string table, string id, bool mandatory, string label)
        => id == null ? (mandatory ? $"{label} is mandatory" : null) : Exists(jobsiteId, table, id) ? null : $"Unknown {label}";

    /// <summary>A booked work package moves its scaffold (and requisition) to the booked status and completion.</summary>
    void BookProgress(string jobsiteId, WorkPackageModel wp, string day)
    {
        ScaffoldModel scaffold = Get<ScaffoldModel>(jobsiteId, "Scaffolds", wp.ScaffoldId);
        if (scaffold == null || wp.ScaffoldStatusId == null)
        {
            return;
        }
        scaffold.ScaffoldStatusId = wp.ScaffoldStatusId;
        scaffold.Completion = wp.Completion;
        Put(jobsiteId, "Scaffolds", scaffold);
        if (Get<RequisitionModel>(jobsiteId, "Requisitions", wp.RequisitionId) is RequisitionModel requisition)
        {
            requisition.ScaffoldStatusId = wp.ScaffoldStatusId;
            requisition.Completion = wp.Completion;
            requisition.ActualDate ??= day;
            Put(jobsiteId, "Requisitions", requisition);
        }
        Put(jobsiteId, "ScaffoldTimelineList", new ScaffoldTimelineModel
        {
            Id = NewId(),
            BookingDate = day,
            ScaffoldStatusByJobsiteId = wp.ScaffoldStatusId,
            Percent = wp.Completion,
            ScaffoldId = scaffold.Id,
            SourceRequisitionId = wp.RequisitionId,
            SourceLemWorkpackageId = wp.Id,
            EvaluationTime = Today()
        });
    }

    MovementSyncValidationResult CheckMovement(string jobsiteId, UploadMovementDataDto data, bool linkedToLem)
    {
        MovementModel m = data?.MovementModel;
        var result = new MovementSyncValidationResult { MovementId = m?.Id, MovementDetailsId = data?.MovementDetails?.Id, ArticleQuantityValidationResultList = [] };
        List<ArticlesOfMovementModel> articles = data?.ArticlesOfMovementList?.ToList() ?? [];
        if (m == null || data.MovementDetails == null || !MovementTypes.Contains(m.MovementTypeId)
            || Missing(jobsiteId, "Yards", m.YardFromId) || Missing(jobsiteId, "Yards", m.YardToId)
            || Missing(jobsiteId, "Scaffolds", m.ScaffoldFromId) || Missing(jobsiteId, "Scaffolds", m.ScaffoldToId)
            || Missing(jobsiteId, "Requisitions", m.RequisitionFromId) || Missing(jobsiteId, "Requisitions", m.RequisitionToId)
            || Missing(jobsiteId, "Suppliers", m.SupplierFromId) || Missing(jobsiteId, "Suppliers", m.SupplierToId))
        {
            return result;
        }
        if (!linkedToLem && !m.IsReadyToSync)
        {
            result.ErrorCode = SyncMovementErrorCode.NotMarkedAsTransferred;
            return result;
        }
        if (!string.IsNullOrEmpty(m.DeliveryNumber) && Table(jobsiteId, "MovementList").Any(r => (string)r["DeliveryNumber"] == m.DeliveryNumber && !(bool)r["IsDeleted"]))
        {
            result.ErrorCode = SyncMovementErrorCode.DeliveryNumberIsNotUnique;
            return result;
        }
        foreach (ArticlesOfMovementModel article in articles)
        {
            string articleId = JobsiteArticleId(jobsiteId, article);
            int standing = m.ScaffoldFromId == null ? int.MaxValue : StandingQuantity(jobsiteId, m.ScaffoldFromId, articleId);
            int taken = articles.Where(a => JobsiteArticleId(jobsiteId, a) == articleId).Sum(a => a.Quantity);
            if (articleId == null || article.Quantity <= 0 || taken > standing)
            {
                result.ArticleQuantityValidationResultList.Add(new ArticleQuantityValidationResult
                {
                    ArticlesOfMovementId = article.Id,
                    Quantity = standing == int.MaxValue ? 0 : standing
                });
            }
        }
        result.IsValid = result.ArticleQuantityValidationResultList.Count == 0;
        return result;
    }

    string JobsiteArticleId(string jobsiteId, ArticlesOfMovementModel article)
    {
        if (article.JobsiteUtilizedArticleId != null)
        {
            return Exists(jobsiteId, "JobsiteUtilizedArticles", article.JobsiteUtilizedArticleId) ? article.JobsiteUtilizedArticleId : null;
        }
        return (string)Table(jobsiteId, "JobsiteUtilizedArticles").FirstOrDefault(r => (string)r["ArticleId"] == article.ArticleId && !(bool)r["IsDeleted"])?["Id"];
    }

    int StandingQuantity(string jobsiteId, string scaffoldId, string articleId)
        => Table(jobsiteId, "StandingMaterials").Where(r => (string)r["ScaffoldId"] == scaffoldId && (string)r["JobsiteUtilizedArticleId"] == articleId && !(bool)r["IsDeleted"])
            .Sum(r => (int)r["Quantity"]);

    /// <summary>Stores a checked movement under new ids and books its articles on and off the scaffolds.</summary>
    MovementSyncValidationResult StoreMovement(string jobsiteId, UploadMovementDataDto data, Dictionary<string, string> workPackageIds)
    {
        MovementModel m = data.MovementModel;
        string mobileId = m.Id;
        m.Id = NewId();
        m.MobileId ??= mobileId;
        if (m.WorkPackageId != null && workPackageIds.TryGetValue(m.WorkPackageId, out string workPackageId))
        {
            m.WorkPackageId = workPackageId;
        }
        Put(jobsiteId, "MovementList", m);
        MovementDetailsModel details = data.MovementDetails;
        details.Id = NewId();
        details.MovementId = m.Id;
        Put(jobsiteId, "MovementDetailList", details);
        foreach (ArticlesOfMovementModel article in data.ArticlesOfMovementList ?? [])
        {
            article.Id = NewId();
            article.MovementDetailsId = details.Id;
            article.JobsiteUtilizedArticleId ??= JobsiteArticleId(jobsiteId, article);
            Put(jobsiteId, "ArticlesOfMovementList", article);
            BookStanding(jobsiteId, m.ScaffoldToId, article.JobsiteUtilizedArticleId, article.Quantity);
            BookStanding(jobsiteId, m.ScaffoldFromId, article.JobsiteUtilizedArticleId, -article.Quantity);
        }
        return new MovementSyncValidationResult { MovementId = m.Id, MovementDetailsId = details.Id, IsValid = true, ArticleQuantityValidationResultList = [] };
    }

    void BookStanding(string jobsiteId, string scaffoldId, string articleId, int quantity)
    {
        if (scaffoldId == null || articleId == null)
        {
            return;
        }
        StandingMaterialModel standing = Table(jobsiteId, "StandingMaterials").Children<JObject>()
            .FirstOrDefault(r => (string)r["ScaffoldId"] == scaffoldId && (string)r["JobsiteUtilizedArticleId"] == articleId && !(bool)r["IsDeleted"])?.ToObject<StandingMaterialModel>()
            ?? new StandingMaterialModel { Id = NewId(), ScaffoldId = scaffoldId, JobsiteUtilizedArticleId = articleId };
        standing.Quantity += quantity;
        Put(jobsiteId, "StandingMaterials", standing);
    }

    public MovementSyncValidationResult UploadMovement(string jobsiteId, UploadMovementDataDto data)
    {
        MovementSyncValidationResult check = CheckMovement(jobsiteId, data, data?.MovementModel?.WorkPackageId != null);
        if (!check.IsValid)
        {
            return check;
        }
        MovementSyncValidationResult result = StoreMovement(jobsiteId, data, []);
        Save();
        return result;
    }

    public InspectionSyncValidationResult UploadInspection(string jobsiteId, UploadInspectionDataDto data)
    {
        InspectionTaskModel task = data?.InspectionTaskModel;
        List<InspectionTaskCriteriaModel> criteria = data?.CriteriaModelList ?? [];
        var result = new InspectionSyncValidationResult { InspectionTaskId = task?.Id, Label = task?.Label.ToString(CultureInfo.InvariantCulture) };
        if (task == null || !Exists(jobsiteId, "Scaffolds", task.ScaffoldId) || Missing(jobsiteId, "Persons", task.InspectorId)
            || (!IsLocalId(task.Id) && !Exists(jobsiteId, "InspectionTaskList", task.Id))
            || criteria.Any(c => !Exists(jobsiteId, "InspectionCriteriaByJobsiteList", c.InspectionCriteriaByJobsiteId)))
        {
            return result;
        }
        if (IsLocalId(task.Id))
        {
            string mobileId = task.Id;
            task.Id = NewId();
            task.MobileId ??= mobileId;
        }
        if (task.Label == 0)
        {
            task.Label = Table(jobsiteId, "InspectionTaskList").Select(r => (int?)r["Label"] ?? 0).DefaultIfEmpty(0).Max() + 1;
        }
        task.IsReadyToSync = false;
        Put(jobsiteId, "InspectionTaskList", task);
        foreach (InspectionTaskCriteriaModel criterion in criteria)
        {
            if (IsLocalId(criterion.Id))
            {
                criterion.Id = NewId();
            }
            criterion.InspectionTaskId = task.Id;
            Put(jobsiteId, "InspectionTaskCriteriaList", criterion);
        }
        if (task.ScaffoldTag != null && Get<ScaffoldModel>(jobsiteId, "Scaffolds", task.ScaffoldId) is ScaffoldModel scaffold && scaffold.ScaffoldTag != task.ScaffoldTag)
        {
            scaffold.ScaffoldTag = task.ScaffoldTag;
            Put(jobsiteId, "Scaffolds", scaffold);
        }
        SaveFiles("signatures", $"inspection-{task.Id}", data.InspectionSignatureList ?? []);
        Save();
        result.InspectionTaskId = task.Id;
        result.Label = task.Label.ToString(CultureInfo.InvariantCulture);
        result.IsValid = true;
        return result;
    }

    public RequestSyncValidationResult UploadRequest(string jobsiteId, UploadRequestDataDto data, string userId)
    {
        RequestModel request = data?.RequestModel;
        List<RequestEquipmentModel> equipment = data?.EquipmentModelList ?? [];
        List<RequestJobsiteAdditionalConditionModel> conditions = data?.JobsiteAdditionalConditionModelList ?? [];
        var result = new RequestSyncValidationResult { RequestId = request?.Id, Label = request?.Label };
        if (request == null || !Exists(jobsiteId, "RequestFormTemplateList", request.RequestFormTemplateId)
            || (!IsLocalId(request.Id) && !Exists(jobsiteId, "RequestList", request.Id))
            || Missing(jobsiteId, "Persons", request.RequestorId) || Missing(jobsiteId, "Projects", request.ProjectId)
            || Missing(jobsiteId, "Areas", request.AreaId) || Missing(jobsiteId, "Scaffolds", request.ScaffoldId)
            || Missing(jobsiteId, "CostCodes1", request.CostCode1Id) || Missing(jobsiteId, "CostCodes2", request.CostCode2Id)
            || Missing(jobsiteId, "CostCodes3", request.CostCode3Id) || Missing(jobsiteId, "Disciplines", request.DisciplineId)
            || Missing(jobsiteId, "ModTypeOfScaffoldList", request.ModTypeOfScaffoldId) || Missing(jobsiteId, "ModBuildDismantleRatioList", request.ModBuildDismantleRatioId)
            || (request.RequisitionTypeId != null && !RequisitionTypes.Contains(request.RequisitionTypeId))
            || equipment.Any(e => !Exists(jobsiteId, "EquipmentList", e.EquipmentId))
            || conditions.Any(c => !Exists(jobsiteId, "JobsiteAdditionalConditionList", c.JobsiteAdditionalConditionId)))
        {
            return result;
        }
        if (IsLocalId(request.Id))
        {
            string mobileId = request.Id;
            request.Id = NewId();
            request.MobileId ??= mobileId;
        }
        if (string.IsNullOrEmpty(request.Label))
        {
            request.Label = "R-" + request.Id;
        }
        // The workflow operation the person chose moves the request to its next status (1 new, 2 for rework, 3 for approval, 4 rejected, 5 approved).
        switch (request.WorkflowOperation)
        {
            case 1:
                request.RequestStatusId = "3";
                request.FirstStatusChangeFromNewToForApprovalDate ??= Today();
                break;
            case 2:
                request.RequestStatusId = "2";
                break;
            case 3:
                request.RequestStatusId = "5";
                request.ApprovedByUserId = userId;
                break;
            case 4:
                request.RequestStatusId = "4";
                break;
        }
        request.RequestStatusId ??= "1";
        request.RequestedDate ??= Today();
        request.WorkflowOperation = null;
        request.IsEdited = false;
        request.IsSavedWithStatusChange = false;
        request.IsValid = true;
        Put(jobsiteId, "RequestList", request);
        ReplaceLinks(jobsiteId, "RequestEquipmentList", request.Id, equipment.Cast<IBaseModel>().ToList(), link => ((RequestEquipmentModel)link).RequestId = request.Id);
        ReplaceLinks(jobsiteId, "RequestJobsiteAdditionalConditionList", request.Id, conditions.Cast<IBaseModel>().ToList(), link => ((RequestJobsiteAdditionalConditionModel)link).RequestId = request.Id);
        foreach (var signature in data.RequestSignatureList ?? [])
        {
            SaveFiles("signatures", $"request-{request.Id}-{signature.FileLabel}", [signature.Signature]);
        }
        Save();
        result.RequestId = request.Id;
        result.Label = request.Label;
        result.IsValid = true;
        return result;
    }

    /// <summary>The sent links are the request's whole list: new ones get server ids, stored ones no longer sent are marked deleted.</summary>
    void ReplaceLinks(string jobsiteId, string table, string requestId, List<IBaseModel> links, Action<IBaseModel> pointAtRequest)
    {
        foreach (var link in links)
        {
            if (IsLocalId(link.Id))
            {
                link.Id = NewId();
            }
            pointAtRequest(link);
            Put(jobsiteId, table, link);
        }
        foreach (JObject gone in Table(jobsiteId, table).Children<JObject>()
            .Where(r => (string)r["RequestId"] == requestId && !(bool)r["IsDeleted"] && links.All(l => l.Id != (string)r["Id"])).ToList())
        {
            gone["IsDeleted"] = true;
            gone[TickName] = NextTick();
        }
    }

    public bool UploadScaffoldWorkLog(string jobsiteId, ScaffoldWorkLogModel log)
    {
        if (log == null || !Exists(jobsiteId, "Scaffolds", log.ScaffoldId) || !DateTime.TryParse(log.Day, CultureInfo.InvariantCulture, out _))
        {
            return false;
        }
        log.Id = NewId();
        Put(jobsiteId, "ScaffoldWorkLogs", log);
        Save();
        return true;
    }

    /// <summary>Writes each byte array as a file in the data folder and returns the file names.</summary>
    public List<string> SaveFiles(string folder, string name, IEnumerable<byte[]> files)
    {
        string dir = Path.Combine(DataDir, folder);
        Directory.CreateDirectory(dir);
        var names = new List<string>();
        int n = 0;
        foreach (byte[] bytes in files.Where(b => b != null))
        {
            string file = $"{SafeName(name)}-{++n}.{(IsPng(bytes) ? "png" : IsJpeg(bytes) ? "jpg" : "bin")}";
            File.WriteAllBytes(Path.Combine(dir, file), bytes);
            names.Add(file);
        }
        return names;
    }

    public static string SafeName(string name) => Regex.Replace(name ?? "", @"[^A-Za-z0-9_.$@-]", "_").TrimStart('.');

    static bool IsPng(byte[] b) => b.Length > 4 && b[0] == 0x89 && b[1] == 0x50;

    static bool IsJpeg(byte[] b) => b.Length > 3 && b[0] == 0xFF && b[1] == 0xD8;
    #endregion
}
