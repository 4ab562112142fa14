/*
 * Builds ScaffoldDto records that join a scaffold with its current phase's state, its equipment,
 * that phase's additional conditions and the id of its project. Both public builders first fill
 * the same private lookup lists. The async batch path queries repositories and services for
 * non-deleted rows, while the single-scaffold path takes the lists the app data container already
 * holds. PrepareFullScaffoldData reads only those lists, so a fill must run before it.
 * GetScaffoldPhase then picks Planned unless the actual state holds data.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;

namespace ZalreTia.Services.Services;

public class ScaffoldService : IScaffoldService
{
  private readonly IAppDataContainer _data;
  private readonly IConstService _consts;

  /// <summary>
  /// These lookup lists are filled by FillDataAsync or FillData and read by every later step. They
  /// stay null until one of those has run.
  /// </summary>
  private List<ScaffoldModel> _scaffoldModels;
  private List<ScaffoldAdditionalConditionModel> _scaffoldAdditionalConditionModels;
  private List<JobsiteAdditionalConditionModel> _jobsiteAdditionalConditionModels;
  private DefaultsModel _defaultsModel;
  private List<ScaffoldStateModel> _scaffoldStateModels;
  private List<AreaModel> _areaModels;
  private List<ProjectModel> _projectModels;
  private List<ScaffoldEquipmentModel> _scaffoldEquipmentModels;
  private readonly IRepositorySet _repositorySet;
  private readonly IDefaultsDataService _defaultsDataService;
  private readonly IJobsiteManager _jobsiteManager;
  private readonly ILoggerManager _loggerManager;

  public ScaffoldService(
    IAppDataContainer data,
    IConstService consts,
    IRepositorySet repositorySet,
    IDefaultsDataService defaultsDataService,
    IJobsiteManager jobsiteManager,
    ILoggerManager loggerManager
  )
  {
    _data = data;
    _consts = consts;
    _repositorySet = repositorySet;
    _defaultsDataService = defaultsDataService;
    _jobsiteManager = jobsiteManager;
    _loggerManager = loggerManager;
  }

  /// <summary>
  /// Loads fresh data once and then builds one DTO per id, in list order. An empty or unknown id
  /// throws and aborts the whole batch.
  /// </summary>
  public async Task<List<ScaffoldDto>> GetAllFullScaffoldDataAsync(List<string> scaffoldIdList)
  {
    _loggerManager.Start();

    var scaffoldDtoList = new List<ScaffoldDto>();
    await FillDataAsync();

    foreach (var scaffoldId in scaffoldIdList)
    {
      var scaffoldDto = GetFullScaffoldDataAsync(scaffoldId);
      scaffoldDtoList.Add(scaffoldDto);
    }
    _loggerManager.End("2605184");
    return scaffoldDtoList;
  }

  /// <summary>
  /// Uses the container's in-memory lists instead of repository queries, so the result reflects
  /// whatever the container holds at this moment.
  /// </summary>
  public ScaffoldDto GetFullScaffoldData(string id)
  {
    _loggerManager.Start();
    FillData();
    var scaffoldDto = PrepareFullScaffoldData(id);
    _loggerManager.End("8003985");
    return scaffoldDto;
  }

  /// <summary>
  /// Returns false only when all six measurements are null or zero. For example, Length null,
  /// Height 0 and Width 2.5 gives true.
  /// </summary>
  public bool AnyDimensionExistOnScaffold(ScaffoldDto fullScaffoldData)
  {
    if (
      !FieldIsNotEmpty(fullScaffoldData.ScaffoldStateModel.Length)
      && !FieldIsNotEmpty(fullScaffoldData.ScaffoldStateModel.Height)
      && !FieldIsNotEmpty(fullScaffoldData.ScaffoldStateModel.Width)
      && !FieldIsNotEmpty(fullScaffoldData.ScaffoldStateModel.Volume)
      && !FieldIsNotEmpty(fullScaffoldData.ScaffoldStateModel.LinearMeter)
      && !FieldIsNotEmpty(fullScaffoldData.ScaffoldStateModel.NoLegs)
    )
    {
      return false;
    }

    return true;
  }

  /// <summary>
  /// Runs synchronously despite its name, and relies on FillDataAsync having already filled the
  /// lists.
  /// </summary>
  private ScaffoldDto GetFullScaffoldDataAsync(string id)
  {
    _loggerManager.Start();
    var scaffoldDto = PrepareFullScaffoldData(id);
    _loggerManager.End("2605184");
    return scaffoldDto;
  }

  private async Task FillDataAsync()
  {
    _loggerManager.Start();

    // Each repository query excludes soft-deleted rows. The awaits run one after another, not in
    // parallel.
    var scaffoldModels = await _repositorySet.ScaffoldRepository.GetAllAsync(x => !x.IsDeleted);
    _scaffoldModels = scaffoldModels;

    var scaffoldAdditionalConditionModels = await _repositorySet.ScaffoldAdditionalConditionRepository.GetAllAsync(x => !x.IsDeleted);
    _scaffoldAdditionalConditionModels = scaffoldAdditionalConditionModels;

    var jobsiteAdditionalConditionModels = await _repositorySet.JobsiteAdditionalConditionRepository.GetAllAsync(x => !x.IsDeleted);
    _jobsiteAdditionalConditionModels = jobsiteAdditionalConditionModels;

    var defaultsModel = await _defaultsDataService.GetDefaultsModel();
    _defaultsModel = defaultsModel;

    var scaffoldStateModels = await _repositorySet.ScaffoldStateRepository.GetAllAsync(x => !x.IsDeleted);
    _scaffoldStateModels = scaffoldStateModels;

    var areaModels = await _jobsiteManager.GetAreaList(true);
    _areaModels = areaModels;

    var projectModels = await _jobsiteManager.GetProjectList(true);
    _projectModels = projectModels;

    var scaffoldEquipmentModels = await _repositorySet.ScaffoldEquipmentRepository.GetAllAsync(x => !x.IsDeleted);
    _scaffoldEquipmentModels = scaffoldEquipmentModels;
    _loggerManager.End("5177019");
  }

  private void FillData()
  {
    _loggerManager.Start();
    _scaffoldModels = _data.ScaffoldModels;
    _scaffoldAdditionalConditionModels = _data.ScaffoldAdditionalConditionModels;
    _jobsiteAdditionalConditionModels = _data.JobsiteAdditionalConditionModels;
    _defaultsModel = _data.DefaultsModel;
    _scaffoldStateModels = _data.ScaffoldStateModels;
    _areaModels = _data.AreaModels;
    _projectModels = _data.ProjectModels;
    _scaffoldEquipmentModels = _data.ScaffoldEquipmentModels;
    _loggerManager.End("9712890");
  }

  private ScaffoldDto PrepareFullScaffoldData(string id)
  {
    _loggerManager.Start();

    if (string.IsNullOrEmpty(id))
    {
      throw new ArgumentException("id is null or empty");
    }

    // Throws unless exactly one scaffold has this id.
    var scaffoldModel = _scaffoldModels.Single(x => x.Id == id);
    // GetScaffoldStateModel also uses Single, so every scaffold needs exactly one planned and
    // exactly one actual state row.
    var plannedScaffoldStateModel = GetScaffoldStateModel(id, _consts.ScaffoldPhase.Planned);
    var actualScaffoldStateModel = GetScaffoldStateModel(id, _consts.ScaffoldPhase.Actual);
    var scaffoldPhase = GetScaffoldPhase(id, plannedScaffoldStateModel, actualScaffoldStateModel);

    // UnitId is the project id reached by joining projects to areas and areas to scaffolds.
    // Distinct collapses repeated matches. SingleOrDefault yields the default value when the chain
    // finds nothing, and throws if it finds two different projects.
    var scaffoldDto = new ScaffoldDto
    {
      ScaffoldModel = scaffoldModel,
      ScaffoldStateModel = scaffoldPhase == _consts.ScaffoldPhase.Planned ? plannedScaffoldStateModel : actualScaffoldStateModel,
      UnitId = _projectModels.Join(_areaModels, p => p.Id, a => a.ProjectId, (p, a) => new { p, a })
      .Join(_scaffoldModels, a => a.a.Id, s => s.AreaId, (a, s) => new { a, s })
      .Where(a => a.s.Id == scaffoldModel.Id)
      .Select(a => a.a.p.Id)
      .Distinct().SingleOrDefault()
    };

    // Equipment is taken for the scaffold whatever the phase, while the additional conditions
    // below are limited to the chosen phase.
    scaffoldDto.ScaffoldEquipmentModelList = _scaffoldEquipmentModels.Where(x => x.ScaffoldId == id).ToList();

    scaffoldDto.ScaffoldAdditionalConditionModelList = _scaffoldAdditionalConditionModels.Where(x => x.ScaffoldId == id && x.ScaffoldPhaseId == scaffoldPhase).ToList();
    _loggerManager.End("1436261");
    return scaffoldDto;
  }

  /// <summary>
  /// If the scaffold does not have a modified scaffold state in the actual phase and the field values in the actual phase are empty and no additional condition, then the phase is planned, otherwise actual
  /// </summary>
  private string GetScaffoldPhase(string scaffoldId, ScaffoldStateModel plannedStateModel, ScaffoldStateModel actualStateModel)
  {
    // This query is deferred and runs only when Any() is reached, which happens only if every
    // earlier condition holds. Conditions whose jobsite condition is inactive are ignored.
    var activeScaffoldAdditionalConditionIdListOnScaffold = _scaffoldAdditionalConditionModels
    .Join(_jobsiteAdditionalConditionModels, scaffoldAdditionalCondition => scaffoldAdditionalCondition.JobsiteAdditionalConditionId, jobsiteAdditionalCondition => jobsiteAdditionalCondition.Id, (scaffoldAdditionalCondition, jobsiteAdditionalCondition) => new { scaffoldAdditionalCondition, jobsiteAdditionalCondition })
    .Where(a => a.scaffoldAdditionalCondition.ScaffoldPhaseId == _consts.ScaffoldPhase.Actual &&
                a.scaffoldAdditionalCondition.ScaffoldId == scaffoldId &&
                a.jobsiteAdditionalCondition.IsActive)
    .Select(a => a.scaffoldAdditionalCondition.Id);

    // The dimension and distance checks use > 0, so null, zero and negative values all count as
    // empty, while Elevation must be exactly null or 0. For example, actual Width 0 and Height
    // null, with default type and ratio and no active conditions, gives Planned, whereas Width 1.2
    // alone gives Actual.
    if (plannedStateModel != null &&
        !(actualStateModel.Length > 0) &&
        !(actualStateModel.Width > 0) &&
        !(actualStateModel.Height > 0) &&
        !(actualStateModel.Volume > 0) &&
        !(actualStateModel.NoLegs > 0) &&
        !(actualStateModel.LinearMeter > 0) &&
        actualStateModel.TypeOfScaffoldId == _defaultsModel.ModTypeOfScaffoldId &&
        actualStateModel.BuildDismantleRatioId == _defaultsModel.ModBuildDismantleRatioId &&
        (actualStateModel.Elevation ?? 0) == 0 &&
        !(actualStateModel.MobilizationDistance > 0) &&
        !activeScaffoldAdditionalConditionIdListOnScaffold.Any())
    {
      return _consts.ScaffoldPhase.Planned;
    }
    else
    {
      return _consts.ScaffoldPhase.Actual;
    }
  }

  private ScaffoldStateModel GetScaffoldStateModel(string scaffoldId, string scaffoldPhase)
  {
    // Throws when no state row, or more than one, matches the scaffold and phase.
    return _scaffoldStateModels.Single(x => x.ScaffoldId == scaffoldId && x.ScaffoldPhaseId == scaffoldPhase);
  }

  /// <summary>
  /// Null and zero count as empty; any other value, negatives included, counts as filled.
  /// </summary>
  private bool FieldIsNotEmpty(decimal? field)
  {
    return field != null && field.Value != decimal.Zero;
  }
}
