/*
 * Runs read queries against the local SQLite database: teams, workers, LEMs, work packages, worker
 * hours, movements, piecework, take-offs, standing material, requests and translations. Every
 * public method reads the Connection property, passes SQL with positional '?' placeholders plus a
 * matching argument list to sqlite-net, and gets rows mapped onto a DTO or model by column alias.
 * Where a query is assembled from optional fragments, the matching arguments are appended in the
 * same order, so placeholder and argument counts must stay in step. Fixed queries for the generic
 * Query<T> live in a static dictionary keyed by result type.
 */
using ZalreTia.Interfaces.Consts;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.Interfaces.Data;
using SQLite;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;

namespace ZalreTia.DataAccess
{
    /// <summary>
    /// Each method is a single round trip, or a short fixed sequence of them, with no state kept
    /// between calls beyond the injected services. Column aliases in every SELECT must match
    /// property names on the target type, because sqlite-net maps result columns onto properties by
    /// name.
    /// </summary>
    public class QueryDb : IQueryDb
    {
        private readonly IFileHelper _fileHelper;
        private readonly IDbManager _dbManager;
        private readonly ILoggerManager _loggerManager;
        private readonly IConstService _constService;
        private readonly IAppSettingsHelper _appSettings;

        /// <summary>
        /// Fixed SQL used by Query&lt;T&gt;, keyed by the row type it fills. Callers must pass
        /// arguments in placeholder order: LemListItemDto takes a team leader id and then a minimum
        /// LEM date. ArticleOfMovementListItemDto, ArticlesOfMovementModel and CountSheetItemDto
        /// each take one movement id. PieceworkCountSheetItemDto and PieceworkAccessoryListItemDto
        /// each take one work package id. The LEM summary totals hours with SUM(IFNULL(...,0)) and
        /// accepts a NULL IsDeleted on hours, so a LEM with no hours still appears with zero
        /// totals.
        /// </summary>
        private static readonly Dictionary<Type, string> QueryDictionary =
            new Dictionary<Type, string>()
            {
                {
                    typeof(LemListItemDto), $@"select tbDLems.Date as Date,
                        tbDLems.Id as LemId,
                        tbDLems.TeamId as TeamId,
                        tbDLems.Label as Label,
                        tbDTeams.Label as TeamName,
						SUM(IFNULL(tbDWorkerHours.StandardHours,0)) as StandardHours,
						SUM(IFNULL(tbDWorkerHours.Overtime,0)) as Overtime,
						SUM(IFNULL(tbDWorkerHours.DoubleTime,0)) as DoubleTime						{""}
                        from tbDLems
                        join tbDTeams on tbDLems.TeamId = tbDTeams.Id
                        left join tbDWorkPackages on tbDWorkPackages.LemId = tbDLems.Id
                        left join tbDWorkerHours on tbDWorkPackages.Id = tbDWorkerHours.WorkPackageId
                        where tbDLems.IsDeleted = 0 and tbDTeams.LeaderId = ? and (tbDWorkerHours.IsDeleted = 0 or tbDWorkerHours.IsDeleted IS NULL)
                        and tbDLems.Date >= ?
                        group by tbDLems.Date, tbDLems.Id, tbDLems.TeamId, tbDTeams.Label"
                },
                {
                    typeof(ArticleOfMovementListItemDto), @"SELECT artOfMov.Id as ArticleOfMovementId,  
	                      artOfMov.Quantity as Quantity,  
	                      utilizedArt.Id as JobsiteUtilizedArticleId,
                          art.Id as ArticleId,
                          art.Number as ArticleNumber,
                          art.Label as ArticleDescription,
                          art.Weight as ArticleWeight
                  FROM tbDMovements mov
                  INNER JOIN tbDMovementDetails det ON mov.Id = det.MovementId
                  INNER JOIN tbDArticlesOfMovement artOfMov ON det.Id = artOfMov.MovementDetailsId
                  LEFT JOIN tbDJobsiteUtilizedArticles utilizedArt ON utilizedArt.Id = artOfMov.JobsiteUtilizedArticleId
                  LEFT JOIN tbDArticle art ON art.Id = artOfMov.ArticleId
                  where mov.Id=? and artOfMov.IsDeleted = 0
                  ORDER BY utilizedArt.Number"
                },
                {
                    typeof(ArticlesOfMovementModel), @"SELECT artOfMov.Id as Id,
                         artOfMov.MovementDetailsId as MovementDetailsId,
                         artOfMov.ArticleId as ArticleId,
                         artOfMov.JobsiteUtilizedArticleId as JobsiteUtilizedArticleId,
                         artOfMov.Quantity as Quantity,
                         artOfMov.Weight as Weight,
                         artOfMov.IsDeleted as IsDeleted
                  FROM tbDMovements mov
                  INNER JOIN tbDMovementDetails det ON mov.Id = det.MovementId
                  INNER JOIN tbDArticlesOfMovement artOfMov ON det.Id = artOfMov.MovementDetailsId
                  where mov.Id=? and artOfMov.IsDeleted = 0"
                },
                {
                    typeof(CountSheetItemDto), @"select utilizedArt.Id as JobsiteUtilizedArticleId,
                    utilizedArt.ArticleId as ArticleId,
                    utilizedArt.Number as ArticleNumber,
                    utilizedArt.Label as ArticleDescription,
                    countshGr.Label as GroupName,			
                    case when artOfMov.Quantity is null then 0 else artOfMov.Quantity end as Quantity,
                    utilizedArt.Weight as WeightOfOneArticle
                    from tbLCountsheetGroupJobsiteUtilizedArticles countshGrUtilArt 
                    INNER JOIN tbDCountsheetGroup countshGr ON countshGrUtilArt.CountsheetGroupId = countshGr.Id
                    INNER JOIN tbDJobsiteUtilizedArticles utilizedArt ON countshGrUtilArt.JobsiteUtilizedArticleId = utilizedArt.Id
					LEFT JOIN 
					(SELECT artOfMov.JobsiteUtilizedArticleId, artOfMov.Quantity,mov.Id from tbDArticlesOfMovement artOfMov
					LEFT JOIN  tbDMovementDetails det ON artOfMov.MovementDetailsId = det.Id
					LEFT JOIN tbDMovements mov ON det.MovementId = mov.Id
					WHERE mov.Id = ?) artOfMov  ON utilizedArt.Id = artOfMov.JobsiteUtilizedArticleId
                    WHERE countshGr.IsDeleted = 0 and utilizedArt.IsDeleted = 0 and (utilizedArt.IsActive = 1 AND utilizedArt.IsMasterOrJobsiteSpecificArticleActive = 1)
                ORDER BY countshGr.GroupOrder,countshGrUtilArt.ArticleOrder"
                },
                {
                    typeof(PieceworkCountSheetItemDto), @"SELECT acc.Id as PieceworkAccessoryId,
                    acc.ArticleNumber,
                    acc.Label as Description,
                    countshGr.Label as GroupName,
                    case when piecework.Quantity is null then 0 else piecework.Quantity end as Quantity,
                    acc.MeasureUnitId as MeasureUnitId
                    FROM tbLPieceworkCountsheetGroupPieceworkAccessory countsgGrAcc
                    INNER JOIN tbDPieceworkCountsheetGroup countshGr ON countshGr.Id = countsgGrAcc.PieceworkCountsheetGroupId
                    INNER JOIN tbDPieceworkAccessory acc ON acc.Id = countsgGrAcc.PieceworkAccessoryId
                    LEFT JOIN
                    ( SELECT pwpDetails.PieceworkAccessoryId, pwpDetails.Quantity, pwp.WorkPackageId
                      FROM tbDPieceworkWorkPackageDetails pwpDetails
                      INNER JOIN tbDPieceworkWorkPackage pwp ON pwp.Id = pwpDetails.PieceworkWorkPackageId
                      WHERE pwp.WorkPackageId = ?    
                    ) piecework ON piecework.PieceworkAccessoryId = acc.Id
                    WHERE countshGr.IsDeleted = 0 AND countsgGrAcc.IsDeleted = 0 AND acc.IsDeleted = 0 and acc.IsActive = 1 
                    ORDER BY countshGr.Column, countshGr.[Order], countsgGrAcc.[Order]"
                },
                {
                    typeof(PieceworkAccessoryListItemDto), @"SELECT  details.Id as PieceworkWorkPackageDetailsId,
                          details.PieceworkAccessoryId as PieceworkAccessoryId,
                          accessory.ArticleNumber as ArticleNumber, 
                          accessory.Label as Label, 
                          details.Quantity as Quantity,
                          accessory.MeasureUnitId as MeasureUnitId
				  FROM tbDPieceworkWorkPackageDetails details
                  INNER JOIN tbDPieceworkAccessory accessory ON accessory.Id = details.PieceworkAccessoryId
                  INNER JOIN tbDPieceworkWorkPackage pieceworkWorkPackage ON pieceworkWorkPackage.Id = details.PieceworkWorkPackageId
				  WHERE details.IsDeleted = 0 AND
				  pieceworkWorkPackage.WorkPackageId =? 
                  ORDER BY accessory.Label"
                },
            };

        public QueryDb(IFileHelper fileHelper, IDbManager dbManager, ILoggerManager loggerManager, IConstService constService, IAppSettingsHelper appSettings)
        {
            _fileHelper = fileHelper;
            _dbManager = dbManager;
            _loggerManager = loggerManager;
            _constService = constService;
            _appSettings = appSettings;
        }
        /// <summary>
        /// Each read builds a new SQLiteAsyncConnection from the resolved local database path, so
        /// methods here hold no connection object of their own between calls.
        /// </summary>
        public SQLiteAsyncConnection Connection => new SQLiteAsyncConnection(_fileHelper.ResolvePath(_fileHelper.GetLocalDbPath()));

        /// <summary>
        /// Lists the teams led by personId. When notDeleted is true only teams with IsDeleted = 0
        /// are returned; when false, deleted teams are included too.
        /// </summary>
        public async Task<List<TeamModel>> GetTeamsQuery(string personId, bool notDeleted = false)
        {
            _loggerManager.Start(nameof(GetTeamsQuery));

            string query = @"select tbDTeams.Id as Id, 
                    tbDTeams.Label as Label,
                    tbDTeams.IsDeleted as IsDeleted
                    from tbDTeams                    
                    where tbDTeams.IsDeleted = 0 and tbDTeams.LeaderId = ?";

            string queryWithDeleted = @"select tbDTeams.Id as Id, 
                    tbDTeams.Label as Label,
                    tbDTeams.IsDeleted as IsDeleted
                    from tbDTeams                    
                    where tbDTeams.LeaderId = ?";

            // The flag only chooses between the two query texts; both take the leader id as their
            // single placeholder.
            List<TeamModel> teams = await Connection.QueryAsync<TeamModel>(notDeleted ? query : queryWithDeleted, personId);


            _loggerManager.End("3901749");

            return teams;
        }

        /// <summary>
        /// Finds active, non-deleted workers whose first or last name contains pattern and who are
        /// not currently on teamId. A worker with no team link passes through the null TeamId test,
        /// and a worker whose link to this team is deleted passes through the IsDeleted test.
        /// </summary>
        public async Task<List<WorkerListItemDto>> GetWorkerOutsideTeamQuery(string teamId, string pattern)
        {
            _loggerManager.Start(nameof(GetWorkerOutsideTeamQuery));

            // The query yields one row per team link, so a worker linked to several teams can
            // appear more than once, once for each link that passes the filter. The row for the
            // given team is dropped unless that link is marked deleted.
            string query = @"select tbDPerson.Id as PersonId,
	                tbDPerson.FirstName as WorkerFirstName,
	                tbDPerson.LastName as WorkerLastName,
	                tbDTeams.Id as TeamId,
	                tbDTeams.Label as TeamLabel,
                    tbLTeamWorker.IsDeleted as IsDeletedTeamWorker
                from tbDPerson
                left join tbLTeamWorker on tbLTeamWorker.PersonId = tbDPerson.Id
                left join tbDTeams on tbLTeamWorker.TeamId = tbDTeams.Id
                where tbDPerson.IsWorker == 1
				  and tbDPerson.IsDeleted == 0
				  and tbDPerson.IsActive == 1
                  and (tbLTeamWorker.TeamId is null or tbLTeamWorker.TeamId != ? or tbLTeamWorker.IsDeleted == 1) 
                  and (tbDPerson.FirstName LIKE '%' || ? || '%' or tbDPerson.LastName LIKE '%' || ? || '%')
                order by lower(WorkerLastName), lower(WorkerFirstName)";

            // pattern is passed twice because the name test has two placeholders, one for
            // FirstName and one for LastName. A null pattern becomes an empty string, so LIKE '%%'
            // matches every non-null name.
            List<WorkerListItemDto> result = await Connection.QueryAsync<WorkerListItemDto>(query, teamId, pattern ?? string.Empty, pattern ?? string.Empty);

            _loggerManager.End("0438122");

            return result;
        }

        /// <summary>
        /// Despite taking a LEM id, this returns the workers linked to the LEM's team: non-deleted
        /// team links, active non-deleted worker persons, and only when the LEM itself is not
        /// deleted. Results are sorted case-insensitively by last name and then first name.
        /// </summary>
        public async Task<List<PersonModel>> GetAllWorkersAssignToTeam(string lemId)
        {
            _loggerManager.Start(nameof(GetAllWorkersAssignToTeam));

            string query = @"select tbDPerson.Id as Id,
	                              tbDPerson.FirstName as FirstName,
	                              tbDPerson.LastName as LastName
                           from tbDPerson
                           join tbLTeamWorker on (tbLTeamWorker.PersonId = tbDPerson.Id and tbLTeamWorker.IsDeleted = 0)
                           join tbDLems on (tbLTeamWorker.TeamId = tbDLems.TeamId and tbDLems.IsDeleted = 0)
                           where tbDLems.Id = ? and tbDPerson.IsDeleted = 0 and tbDPerson.IsActive = 1 and tbDPerson.IsWorker == 1
                           order by lower(LastName), lower(FirstName)";
            List<PersonModel> result = await Connection.QueryAsync<PersonModel>(query, lemId ?? string.Empty);

            _loggerManager.End("8425673");

            return result;
        }

        /// <summary>
        /// Lists active, non-deleted persons who are either flagged as inspectors or lead at least
        /// one non-deleted team, leaving out currentPersonId.
        /// </summary>
        public async Task<List<PersonModel>> GetInspectorList(string currentPersonId)
        {
            _loggerManager.Start(nameof(GetInspectorList));

            // DISTINCT collapses the repeated rows that the left join produces for a person who
            // leads more than one team.
            string query = @"select distinct tbDPerson.Id as Id,
	                              tbDPerson.FirstName as FirstName,
	                              tbDPerson.LastName as LastName,
                                  tbDPerson.IsInspector as IsInspector  
                           from tbDPerson
                           left join tbDTeams on tbDTeams.LeaderId = tbDPerson.Id and tbDTeams.IsDeleted = 0
                           where tbDPerson.IsDeleted = 0 and tbDPerson.IsActive = 1 
                                 and (tbDPerson.IsInspector = 1 or tbDTeams.LeaderId is not null)
                                 and tbDPerson.Id <> ?
                           order by lower(LastName), lower(FirstName)";

            List<PersonModel> result = await Connection.QueryAsync<PersonModel>(query, currentPersonId);

            _loggerManager.End("6708752");

            return result;
        }


        /// <summary>
        /// Returns the non-deleted LEMs of teams led by personId. A LEM whose Id starts with an
        /// underscore is reported with IsLocalOnly = 1, and localOnly = true restricts the result
        /// to those.
        /// </summary>
        public async Task<List<LemModel>> GetLems(string personId, bool localOnly, DateTime? retentionDate = null)
        {
            _loggerManager.Start(nameof(GetLems));

            // In LIKE '\_%' escape '\', the escaped underscore matches a literal underscore, so
            // IsLocalOnly is 1 exactly when the Id begins with "_". The appended local-only
            // fragment filters on this computed column.
            string query = $@"select 	tbDLems.Id as Id,
		                            tbDLems.IsDeleted as IsDeleted,
		                            tbDLems.NightShift as NightShift,
		                            tbDLems.Date as Date,
		                            tbDLems.Weather as Weather,
		                            tbDLems.Date as Date,
		                            tbDLems.Temperature as Temperature,
		                            tbDLems.Comments as Comments,
		                            tbDLems.Label as Label,
		                            tbDLems.TeamId as TeamId,
		                            case when tbDLems.Id like '\_%' escape '\' then 1 else 0 end as IsLocalOnly
                        from tbDLems
                        join tbDTeams on tbDLems.TeamId = tbDTeams.Id
                        where tbDLems.IsDeleted = 0 and tbDTeams.LeaderId = ? {CreateIsLocalOnlyExpression(localOnly)}";

            List<object> parameters = new List<object> { personId };

            // The date condition is appended after any local-only fragment, and its value is added
            // right after personId, keeping arguments in placeholder order. With no retentionDate,
            // LEMs of every date are returned.
            if (retentionDate.HasValue)
            {
                query = query + " and tbDLems.Date >= ?";
                parameters.Add(retentionDate.Value.ToSqLiteDateFormat());
            }

            
            List<LemModel> result = await Connection.QueryAsync<LemModel>(query, parameters.ToArray());

            _loggerManager.End("5724512");

            return result;
        }

        /// <summary>
        /// Returns the non-deleted work packages on LEMs of teams led by personId, with the same
        /// underscore-prefix local-only flag and optional filter as GetLems, applied to the work
        /// package Id.
        /// </summary>
        public async Task<List<WorkPackageModel>> GetWorkPackages(string personId, bool localOnly)
        {
            _loggerManager.Start(nameof(GetWorkPackages));

            string query = $@"select   tbDWorkPackages.Id as Id,
		                            tbDWorkPackages.IsDeleted as IsDeleted,
		                            tbDWorkPackages.Comments as Comments,
		                            tbDWorkPackages.ScaffoldId as ScaffoldId,
		                            tbDWorkPackages.CostCode1Id as CostCode1Id,
		                            tbDWorkPackages.CostCode2Id as CostCode2Id,
		                            tbDWorkPackages.CostCode3Id as CostCode3Id,
		                            tbDWorkPackages.WorkTypeId as WorkTypeId,
		                            tbDWorkPackages.LemId as LemId,
		                            tbDWorkPackages.ProjectId as ProjectId,
		                            tbDWorkPackages.AreaId as AreaId,
		                            tbDWorkPackages.RequisitionId as RequisitionId,
		                            tbDWorkPackages.ScaffoldStatusId as ScaffoldStatusId,
		                            tbDWorkPackages.Completion as Completion,
		                            case when tbDWorkPackages.Id like '\_%' escape '\' then 1 else 0 end as IsLocalOnly
                            from tbDWorkPackages
                            join tbDLems on tbDLems.Id = tbDWorkPackages.LemId
                            join tbDTeams on tbDTeams.Id = tbDLems.TeamId
                            where tbDWorkPackages.IsDeleted = 0 and tbDTeams.LeaderId = ? {CreateIsLocalOnlyExpression(localOnly)}";

            List<WorkPackageModel> result = await Connection.QueryAsync<WorkPackageModel>(query, personId);

            _loggerManager.End("1259551");

            return result;
        }

        /// <summary>
        /// Lower bound for a work package's completion: the highest completion among the other
        /// non-deleted packages on the same scaffold and requisition whose LEM is dated on or
        /// before date. For example, earlier packages at 30 and 50 give 50.
        /// </summary>
        public async Task<int> GetMinPossibleWorkPackagesCompletion(string workPackageId, string scaffoldId, string requisitionId, DateTime date)
        {
            _loggerManager.Start(nameof(GetMinPossibleWorkPackagesCompletion));

            string query = @"select max(tbDWorkPackages.Completion) as Completion		                           
                            from tbDWorkPackages
                            join tbDLems on tbDLems.Id = tbDWorkPackages.LemId
                            where tbDWorkPackages.IsDeleted = 0 
                            and tbDWorkPackages.Id != ?
                            and tbDWorkPackages.ScaffoldId = ?
                            and tbDWorkPackages.RequisitionId = ?
                            and tbDLems.Date <= ?";

            // max() over no rows yields NULL, which is read here as a null string and marks that
            // no earlier package exists.
            string? minCompletionStr = await Connection.ExecuteScalarAsync<string>(query, workPackageId ?? string.Empty, scaffoldId ?? string.Empty, requisitionId ?? string.Empty, date.ToSqLiteDateFormat());

            // Fallback source: the requisition's own completion. A missing requisition also gives
            // null, and that is turned into 0 below.
            query = @"select tbDRequisitions.Completion	                           
                            from tbDRequisitions
                            where tbDRequisitions.Id = ?";

            var reqCompletionStr = await Connection.ExecuteScalarAsync<string>(query, requisitionId ?? string.Empty);

            int reqCompletion = reqCompletionStr == null ? 0 : Convert.ToInt32(reqCompletionStr);

            // With no earlier package, the requisition's completion is the minimum. For example,
            // no earlier rows and a requisition at 20 give 20; no earlier rows and no requisition
            // give 0.
            int minCompletion = minCompletionStr == null ? reqCompletion : Convert.ToInt32(minCompletionStr);

            _loggerManager.End("1259551");

            return minCompletion;
        }

        /// <summary>
        /// Upper bound for a work package's completion: the lowest completion among the other
        /// non-deleted packages on the same scaffold and requisition whose LEM is dated strictly
        /// after date. For example, later packages at 70 and 90 give 70.
        /// </summary>
        public async Task<int> GetMaxPossibleWorkPackagesCompletion(string workPackageId, string scaffoldId, string requisitionId, DateTime date)
        {
            _loggerManager.Start(nameof(GetMaxPossibleWorkPackagesCompletion));

            string query = @"select min(tbDWorkPackages.Completion) as Completion		                           
                            from tbDWorkPackages
                            join tbDLems on tbDLems.Id = tbDWorkPackages.LemId
                            where tbDWorkPackages.IsDeleted = 0 
                            and tbDWorkPackages.Id != ?
                            and tbDWorkPackages.ScaffoldId = ?
                            and tbDWorkPackages.RequisitionId = ?
                            and tbDLems.Date > ?";

            string? maxCompletionStr = await Connection.ExecuteScalarAsync<string>(query, workPackageId ?? string.Empty, scaffoldId ?? string.Empty, requisitionId ?? string.Empty, date.ToSqLiteDateFormat());

            // With no later package, min() returns NULL and the upper bound becomes 100.
            int maxCompletion = maxCompletionStr == null ? 100 : Convert.ToInt32(maxCompletionStr);

            _loggerManager.End("1259551");

            return maxCompletion;
        }

        /// <summary>
        /// Builds the hour rows shown for one LEM: one row per work package and worker, with work
        /// type, scaffold label, the worker's hours and whether the worker belongs to the LEM's
        /// team.
        /// </summary>
        public async Task<List<WorkPackageListItemDto>> GetWorkPackageListItemDto(string lemId)
        {
            _loggerManager.Start(nameof(GetWorkPackageListItemDto));

            // The left joins keep a work package that has no hours. Its worker columns come back
            // NULL, which the IS NULL alternatives on IsDeleted and IsWorker let through. The
            // outer GROUP BY PersonId, WorkPackageId leaves one row per worker per package, and a
            // package without hours forms a single group with a NULL PersonId.
            string query =
                @"select *
                    from (
	                    select  tbDWorkPackages.Id as WorkPackageId,
			                    tbDLems.Id as LemId,
			                    tbDWorkTypes.Label as WorkType,
			                    tbDScaffolds.Label as Scaffold,
			                    tbDPerson.Id as PersonId,
			                    tbDPerson.FirstName as WorkerFirstName,
			                    tbDPerson.LastName as WorkerLastName,
			                    tbDWorkerHours.Id as WorkerHoursId,
			                    tbDWorkerHours.StandardHours as StandardHours,
			                    tbDWorkerHours.DoubleTime as DoubleTime,
			                    tbDWorkerHours.Overtime as Overtime,
                                tbDWorkerHours.TimeFrom as TimeFrom,
                                tbDWorkerHours.TimeTo as TimeTo,
								tbLTeamWorker.TeamId is not null as BelongsToLemTeam
	                    from tbDWorkPackages
	                    join tbDLems on tbDLems.Id = tbDWorkPackages.LemId
	                    join tbDWorkTypes on tbDWorkPackages.WorkTypeId = tbDWorkTypes.Id
	                    left join tbDScaffolds on tbDWorkPackages.ScaffoldId = tbDScaffolds.Id 
	                    left join tbDWorkerHours on tbDWorkPackages.Id = tbDWorkerHours.WorkPackageId
	                    left join tbDPerson on tbDWorkerHours.PersonId = tbDPerson.Id
	                    left join tbLTeamWorker on tbLTeamWorker.PersonId = tbDPerson.Id and tbLTeamWorker.TeamId == tbDLems.TeamId and tbLTeamWorker.IsDeleted = 0
	                    where tbDWorkPackages.LemId = ? 
							  and tbDWorkPackages.IsDeleted = 0 
                              and (tbDWorkerHours.IsDeleted = 0 or tbDWorkerHours.IsDeleted IS NULL) 
                              and (tbDPerson.IsWorker == 1 or tbDPerson.IsWorker IS NULL)
	                    order by BelongsToLemTeam asc)
                    group by PersonId, WorkPackageId
                    order by WorkPackageId, lower(WorkerLastName), lower(WorkerFirstName)";

            List<WorkPackageListItemDto> result = await Connection.QueryAsync<WorkPackageListItemDto>(query, lemId ?? string.Empty);

            _loggerManager.End("7850663");

            return result;
        }

        /// <summary>
        /// Returns the non-deleted worker hours on LEMs of teams led by personId dated on or after
        /// retentionDate, optionally limited to one LEM. IsLocalOnly here is taken from the owning
        /// LEM's Id, not from the hours row's own Id.
        /// </summary>
        public async Task<List<WorkerHoursModel>> GetWorkerHoursList(string personId, bool localOnly, DateTime retentionDate, string? lemId = null)
        {
            _loggerManager.Start(nameof(GetWorkerHoursList));

            // Placeholder order is the leader id, the retention date, and then the LEM id only
            // when CreateLemIdExpression emitted its fragment.
            string query = $@"select   tbDWorkerHours.Id as Id,
		                            tbDWorkerHours.IsDeleted as IsDeleted,
		                            tbDWorkerHours.StandardHours as StandardHours,
		                            tbDWorkerHours.Overtime as Overtime,
		                            tbDWorkerHours.DoubleTime as DoubleTime,
		                            tbDWorkerHours.TimeFrom as TimeFrom,
		                            tbDWorkerHours.TimeTo as TimeTo,
                                    tbDWorkerHours.WorkPackageId as WorkPackageId,
		                            tbDWorkerHours.PersonId as PersonId,
		                            case when tbDLems.Id like '\_%' escape '\' then 1 else 0 end as IsLocalOnly
                        from tbDWorkerHours
                        join tbDWorkPackages on tbDWorkPackages.Id = tbDWorkerHours.WorkPackageId
                        join tbDLems on tbDLems.Id = tbDWorkPackages.LemId
                        join tbDTeams on tbDTeams.Id = tbDLems.TeamId
                        where tbDWorkerHours.IsDeleted = 0 and tbDTeams.LeaderId = ? {CreateIsLocalOnlyExpression(localOnly)}
                        and tbDLems.Date >= ? {CreateLemIdExpression(lemId)}";

            List<object> parameters = new List<object> { personId, retentionDate.ToSqLiteDateFormat() };

            // Uses the same null-or-empty test as CreateLemIdExpression, so the argument is added
            // exactly when its placeholder exists.
            if (!string.IsNullOrEmpty(lemId))
            {
                parameters.Add(lemId);
            }

            List<WorkerHoursModel> result = await Connection.QueryAsync<WorkerHoursModel>(query, parameters.ToArray());

            _loggerManager.End("2843664");

            return result;
        }

        /// <summary>
        /// Totals, per active non-deleted piecework accessory, the quantities of movement articles
        /// linked to it, across every movement of the given work package. Only non-deleted links
        /// and movement articles count, and rows are sorted by accessory label.
        /// </summary>
        public async Task<List<PieceworkFromMovementListItemDto>> GetPieceworkAccessoryListFromMovement(string workpackageId)
        {
            _loggerManager.Start(nameof(GetPieceworkAccessoryListFromMovement));

            string query = @"SELECT  accessory.Id as PieceworkAccessoryId,
                                      accessory.ArticleNumber as ArticleNumber, 
                                      accessory.Label as Label,
			                          sum(articlesOfMovement.Quantity) as Quantity,
                                      accessory.MeasureUnitId as MeasureUnitId
                              FROM tbDPieceworkAccessory accessory
                              INNER JOIN tbLPieceworkAccessoryJobsiteUtilizedArticle pieceworkAccessoryJobsiteUtilizedArticle ON pieceworkAccessoryJobsiteUtilizedArticle.PieceworkAccessoryId = accessory.Id
                              INNER JOIN tbDArticlesOfMovement articlesOfMovement ON articlesOfMovement.JobsiteUtilizedArticleId = pieceworkAccessoryJobsiteUtilizedArticle.JobsiteUtilizedArticlesId
                              INNER JOIN tbDMovementDetails movementDetails ON movementDetails.Id = articlesOfMovement.MovementDetailsId
                              INNER JOIN tbDMovements movement ON movement.Id = movementDetails.MovementId
                              WHERE pieceworkAccessoryJobsiteUtilizedArticle.IsDeleted = 0 
                                  AND articlesOfMovement.IsDeleted = 0 
                                  AND accessory.IsDeleted = 0 
                                  AND accessory.IsActive = 1 
                                  AND movement.WorkPackageId = ?
			                          GROUP BY accessory.Id
                              ORDER BY accessory.Label";

            List<PieceworkFromMovementListItemDto> result = await Connection.QueryAsync<PieceworkFromMovementListItemDto>(query, workpackageId ?? string.Empty);

            _loggerManager.End("6518048");

            return result;
        }

        /// <summary>
        /// Passing an empty id removes the request filter in the overload below, so every
        /// non-deleted request is checked.
        /// </summary>
        public async Task<List<RequestHarmInfoDto>> GetRequestHarmInfoDto()
        {
            return await GetRequestHarmInfoDto(string.Empty);
        }

        /// <summary>
        /// For each non-deleted request, computes flags that mark referenced data as unusable: a
        /// person, project, area, scaffold, cost code, requisition, discipline, modification type,
        /// ratio or form template that is deleted and, for some of them, also inactive.
        /// </summary>
        public async Task<List<RequestHarmInfoDto>> GetRequestHarmInfoDto(string requestId)
        {
            _loggerManager.Start(nameof(GetRequestHarmInfoDto));

            // The status ids are interpolated from the constants service directly into the SQL
            // text rather than bound as parameters. This text is reused inside the
            // RequisitionTypeIsHarmed expression.
            string rejectApproveDownloadStatusCondition = $" ( request.RequestStatusId = {_constService.RequestStatus.Approved} OR request.RequestStatusId = {_constService.RequestStatus.Rejected} OR request.RequestStatusId = {_constService.RequestStatus.RequisitionCreated} ) ";

            // A cost code counts as harmed only when it is inactive or deleted and the request's
            // requisition does not use that same cost code. A discipline's inactivity counts only
            // for requests whose Id starts with "_". RequisitionTypeIsHarmed is set when the
            // request has no requisition and another non-deleted requisition of a unique type
            // already exists on its scaffold, unless the request is approved, rejected or has a
            // requisition created and is not edited.
            string query =
                $@"SELECT 
                            request.Id AS RequestId,
                            (SELECT CASE WHEN IsActive = 0 OR IsDeleted = 1 THEN 1 ELSE 0 END FROM tbDPerson WHERE Id = request.RequestorId) AS RequestorIsHarmed,
                            (SELECT IsDeleted = 1 FROM tbDProjects WHERE Id = request.ProjectId) AS ProjectIsHarmed,
                            (SELECT IsDeleted = 1 FROM tbDAreas WHERE Id = request.AreaId) AS AreaIsHarmed,
                            (SELECT IsDeleted = 1 FROM tbDScaffolds WHERE Id = request.ScaffoldId) AS ScaffoldIsHarmed,
                            (SELECT CASE WHEN (IsActive = 0 OR IsDeleted = 1) 
                                    AND NOT ( requisition.Id IS NOT NULL AND requisition.CostCode1Id = Id ) 
                                    THEN 1 ELSE 0 END FROM tbDCostCode1 WHERE Id = request.CostCode1Id) AS CostCode1IsHarmed,
                            (SELECT CASE WHEN (IsActive = 0 OR IsDeleted = 1) 
                                    AND NOT ( requisition.Id IS NOT NULL AND requisition.CostCode2Id = Id ) 
                                    THEN 1 ELSE 0 END FROM tbDCostCode2 WHERE Id = request.CostCode2Id) AS CostCode2IsHarmed,
                            (SELECT CASE WHEN (IsActive = 0 OR IsDeleted = 1) 
                                    AND NOT ( requisition.Id IS NOT NULL AND requisition.CostCode3Id = Id ) 
                                    THEN 1 ELSE 0 END FROM tbDCostCode3 WHERE Id = request.CostCode3Id) AS CostCode3IsHarmed,
                            (SELECT IsDeleted = 1 FROM tbDRequisitions WHERE Id = request.RequisitionId) AS RequisitionIsHarmed,
                            (SELECT CASE WHEN IsDeleted = 1 OR (IsActive = 0 AND request.Id LIKE '\_%%' ESCAPE '\') THEN 1 ELSE 0 END FROM tbDDiscipline WHERE Id = request.DisciplineId) AS DisciplineIsHarmed,
                            (SELECT CASE WHEN IsActive = 0 OR IsDeleted = 1 THEN 1 ELSE 0 END FROM tbDModTypeOfScaffold WHERE Id = request.ModTypeOfScaffoldId) AS ModTypeOfScaffoldIsHarmed,
                            (SELECT CASE WHEN IsActive = 0 OR IsDeleted = 1 THEN 1 ELSE 0 END FROM tbDModBuildDismantleRatio WHERE Id = request.ModBuildDismantleRatioId) AS ModBuildDismantleRatioIsHarmed,
                            (SELECT EXISTS(SELECT * FROM tbDRequisitions r 
                                           JOIN tbDRequisitionByJobsite rbj ON r.RequisitionTypeId = rbj.RequisitionTypeId 
                                                                                AND rbj.IsUnique = 1
                                           WHERE r.ScaffoldId = request.ScaffoldId
                                           AND r.RequisitionTypeId = request.RequisitionTypeId
                                           AND request.RequisitionId is NULL
                                           AND r.IsDeleted = 0 ) 
                                    AND NOT ( {rejectApproveDownloadStatusCondition} AND request.IsEdited = 0 ) ) AS RequisitionTypeIsHarmed,
                            (SELECT IsDeleted = 1 FROM tbDRequestFormTemplate WHERE Id = request.RequestFormTemplateId) AS RequestFormTemplateIsHarmed
                            FROM tbDRequest request
                            LEFT JOIN tbDRequisitions requisition ON request.RequisitionId = requisition.Id
                            WHERE request.IsDeleted = 0";

            List<object> parameters = new List<object>();

            // With a requestId, one placeholder and its argument are added together. Otherwise the
            // argument list stays empty, matching the query's lack of placeholders.
            if (!string.IsNullOrEmpty(requestId))
            {
                query = query + " AND request.Id = ?";
                parameters.Add(requestId);
            }

            List<RequestHarmInfoDto> result = await Connection.QueryAsync<RequestHarmInfoDto>(query, parameters.ToArray());

            _loggerManager.End("6462529");

            return result;
        }

        /// <summary>
        /// Runs the dictionary query registered for T, binding parameters in placeholder order. A
        /// type without an entry throws KeyNotFoundException before any database access.
        /// </summary>
        public async Task<List<T>> Query<T>(params object[] parameters) where T : new()
        {
            _loggerManager.Start(nameof(Query));

            if (!QueryDictionary.TryGetValue(typeof(T), out var query))
            {
                throw new KeyNotFoundException($"No query definition for type {typeof(T)}.");
            }

            List<T> result = await Connection.QueryAsync<T>(query, parameters);

            _loggerManager.End("9349476");

            return result;
        }

        /// <summary>
        /// Loads all non-deleted translation phrases for a culture code. Each phrase is keyed by
        /// group and key description, so group "Common" and key "Save" give
        /// "group:Common;key:Save".
        /// </summary>
        public async Task<List<TranslationDto>> GetTranslationDtoList(string culture)
        {
            _loggerManager.Start(nameof(GetTranslationDtoList));

            string query = @"select 'group:'||tg.Description||';key:'||tk.Description as CompositeKey,
                                   tp.Phrase 
                           from tbDTranslationPhrase tp
                           join tbDTranslationKey tk
                           on tp.TranslationKey=tk.Id 
                           join tbDTranslationGroup tg
                           on tg.Id = tk.TranslationGroup
                           join tbDCulture tc
                           on tc.Id= tp.Culture
                           where tc.Code=? and tp.IsDeleted=0 and tk.IsDeleted=0 and tg.IsDeleted=0";

            List<TranslationDto> result = await Connection.QueryAsync<TranslationDto>(query, culture ?? string.Empty);

            _loggerManager.End("5170216");

            return result;
        }

        /// <summary>
        /// Returns the field definitions linked to one request form template group, in the links'
        /// stored order. The left joins keep a link whose criteria or field row is missing, with
        /// those columns returned as NULL.
        /// </summary>
        public async Task<List<RequestFormFieldDictionaryDto>> GetRequestFormFieldDictionaryModelsByGroupId(string groupId)
        {
            _loggerManager.Start(nameof(GetRequestFormFieldDictionaryModelsByGroupId));
            // "Order" is quoted because ORDER is an SQL keyword.
            string query = @"select  f.Id as Id,
                                    f.DatabaseFieldName as DatabaseFieldName,
                                    f.Name as Name,
                                    f.IsMandatoryChangeable as IsMandatoryChangeable,
                                    f.IsNameChangeable as IsNameChangeable,
                                    f.IsWorkflow1Changeable as IsWorkflow1Changeable,
                                    f.IsWorkflow2Changeable as IsWorkflow2Changeable,
                                    f.IsWorkflow3Changeable as IsWorkflow3Changeable,
                                    j.DefaultCriteria as DefaultCriteria,
                                    link.IsDeleted as IsDeleted
                            from tbLRequestFormTemplateGroupJobsiteCriteria as link
                            join tbdRequestFormTemplateGroup as gr on link.RequestFormTemplateGroupId = gr.Id
                            left join tbdJobsiteSpecificRequestFormCriteria as j on link.JobsiteSpecificRequestFormCriteriaId = j.Id
                            left join tbdRequestFormFieldDictionary as f on j.RequestFormFieldDictionaryId = f.Id
                            where link.RequestFormTemplateGroupId = ? and link.IsDeleted = 0
                            order by link.""Order""";
            List<RequestFormFieldDictionaryDto> result = await Connection.QueryAsync<RequestFormFieldDictionaryDto>(query, groupId);

            _loggerManager.End("9521713");

            return result;
        }

        /// <summary>
        /// Lists the take-off articles for the destination of a movement, as active non-deleted
        /// articles with their quantities sorted by article number.
        /// </summary>
        public async Task<List<TakeOffListItemDto>> GetTakeOffListItemDto(string movementId)
        {
            _loggerManager.Start(nameof(GetTakeOffListItemDto));

            string scaffoldIdSqlStatement = @"SELECT mov.ScaffoldToId as ScaffoldId
                                                         FROM tbDMovements mov
                                                         WHERE mov.Id = ?";

            string requisitionIdSqlStatement = @"SELECT mov.RequisitionToId as RequisitionId
                                                         FROM tbDMovements mov
                                                         WHERE mov.Id = ?";

            string siteSpecificComparisonSqlStatement = $@"takeOff.ScaffoldId = ({scaffoldIdSqlStatement})";

            // Single() requires the jobsite table to hold exactly one row and throws if it holds
            // none or several.
            JobsiteModel jobsite = (await Connection.QueryAsync<JobsiteModel>("SELECT * FROM tbdJobsites")).Single();

            // When requisitions are enabled, take-offs are matched on the movement's
            // RequisitionToId; otherwise on its ScaffoldToId. Either subquery has one placeholder,
            // bound to movementId.
            if (jobsite.IsRequisitionEnabled)
            {
                siteSpecificComparisonSqlStatement = $@"takeOff.RequisitionId = ({requisitionIdSqlStatement})";
            }

            string query = $@"SELECT  utilizedArt.Id as JobsiteUtilizedArticleId,
                                        utilizedArt.ArticleId as ArticleId,
                                        utilizedArt.Number as ArticleNumber,
                                        utilizedArt.Label as ArticleDescription,
                                        takeOff.Quantity as Quantity,
                                        utilizedArt.Weight as WeightOfOneArticle
                                FROM tbDTakeOff takeOff
                                INNER JOIN tbDJobsiteUtilizedArticles utilizedArt ON utilizedArt.Id = takeOff.JobsiteUtilizedArticleId
                                WHERE takeOff.IsDeleted = 0 
                                    AND utilizedArt.IsDeleted = 0 
                                    AND utilizedArt.IsActive = 1
                                    AND {siteSpecificComparisonSqlStatement}
                                ORDER BY utilizedArt.Number";

            List<TakeOffListItemDto> result = await Connection.QueryAsync<TakeOffListItemDto>(query, movementId ?? string.Empty);

            _loggerManager.End("7645994");

            return result;
        }

        /// <summary>
        /// Returns the piecework entries of all work packages on the given LEM, including deleted
        /// ones, since IsDeleted is only selected and not filtered. The WHERE on l.Id drops any row
        /// that did not reach a LEM through the left joins.
        /// </summary>
        public async Task<List<PieceworkWorkPackageModel>> GetPieceworkWorkPackagesList(string lemId)
        {
            _loggerManager.Start(nameof(GetPieceworkWorkPackagesList));

            string query = @"SELECT p.Id as Id,
	                                   p.WorkPackageId as WorkPackageId,
	                                   p.Label as Label,
	                                   p.MaterialBookingIsApplied as MaterialBookingIsApplied,
	                                   p.IsDeleted as IsDeleted
                                FROM tbDPieceworkWorkPackage as p
                                LEFT JOIN tbDWorkPackages as wp on p.WorkPackageId = wp.Id
                                LEFT JOIN tbdLems as l on wp.LemId = l.Id
                                WHERE l.Id = ?";

            List<PieceworkWorkPackageModel> result = await Connection.QueryAsync<PieceworkWorkPackageModel>(query, lemId ?? string.Empty);

            _loggerManager.End("1282368");

            return result;
        }

        /// <summary>
        /// Standing material on the scaffold a movement comes from: the movement's ScaffoldFromId
        /// is looked up by subquery and used as the scaffold filter.
        /// </summary>
        public async Task<List<StandingMaterialListItemDto>> GetStandingMaterialListItemDtoByMovementId(string movementId)
        {
            _loggerManager.Start(nameof(GetStandingMaterialListItemDtoByMovementId));

            List<StandingMaterialListItemDto> result = 
                await GetStandingMaterialListItemDto(@"(
		                SELECT mov.ScaffoldFromId as ScaffoldId 
		                FROM tbDMovements mov
		                WHERE mov.Id = ? 
                      )", movementId ?? string.Empty);

            _loggerManager.End("8836187");

            return result;
        }

        /// <summary>
        /// Same listing keyed directly by scaffold id, using a bare placeholder as the scaffold
        /// expression.
        /// </summary>
        public async Task<List<StandingMaterialListItemDto>> GetStandingMaterialListItemDtoByScaffoldId(string scaffoldId)
        {
            _loggerManager.Start(nameof(GetStandingMaterialListItemDtoByScaffoldId));

            List<StandingMaterialListItemDto> result = await GetStandingMaterialListItemDto("?", scaffoldId ?? string.Empty);

            _loggerManager.End("6803806");

            return result;
        }

        /// <summary>
        /// scaffoldIdQuery is spliced into the SQL as the right-hand side of the scaffold
        /// comparison and must contain exactly one placeholder, which id fills. Quantities are
        /// summed per article and only positive totals are kept; for example, rows of 5 and 3 give
        /// 8, while a total of 0 is dropped.
        /// </summary>
        private async Task<List<StandingMaterialListItemDto>> GetStandingMaterialListItemDto(string scaffoldIdQuery, string id)
        {
            string query = $@"SELECT *
                  FROM (
                      SELECT utilizedArt.Id as JobsiteUtilizedArticleId,
	                         utilizedArt.ArticleId as ArticleId,
	                         utilizedArt.Number as ArticleNumber,
	                         utilizedArt.Label as ArticleDescription,
	                         SUM(standingMaterial.Quantity) as Quantity,
	                         utilizedArt.Weight as WeightOfOneArticle
                      FROM tbDStandingMaterial standingMaterial
                      INNER JOIN tbDJobsiteUtilizedArticles utilizedArt ON utilizedArt.Id = standingMaterial.JobsiteUtilizedArticleId
                      WHERE standingMaterial.IsDeleted = 0 
                      AND utilizedArt.IsDeleted = 0 
                      AND utilizedArt.IsActive = 1
                      AND standingMaterial.ScaffoldId = {scaffoldIdQuery}
	                  GROUP BY utilizedArt.Id
                  ) sub
                  WHERE sub.Quantity > 0
                  ORDER BY sub.ArticleNumber";

            return await Connection.QueryAsync<StandingMaterialListItemDto>(query, id);
        }

        /// <summary>
        /// Returns the condition that keeps only rows whose computed IsLocalOnly column is 1, or
        /// nothing. It adds no placeholder.
        /// </summary>
        private string CreateIsLocalOnlyExpression(bool localOnly)
        {
            if (localOnly)
            {
                return "and IsLocalOnly = 1";
            }

            return string.Empty;
        }

        /// <summary>
        /// Emits a LEM id condition with one placeholder only for a non-empty lemId. The caller
        /// must add the argument under the same test.
        /// </summary>
        private string CreateLemIdExpression(string? lemId)
        {
            if(!string.IsNullOrEmpty(lemId))
            {
                return "and tbDLems.Id = ?";
            }

            return string.Empty;
        }
    }
}
