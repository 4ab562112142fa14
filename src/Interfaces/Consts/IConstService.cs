/*
 * Bundles the constant groups declared alongside it, such as endpoints, settings, request states,
 * movement types and units, into one service, so a consumer takes a single dependency and reaches
 * each group through a property. It also carries a few loose values, numeric limits and the
 * simulator id lookup.
 */
namespace ZalreTia.Interfaces.Consts
{
	public interface IConstService
	{
		IGlobalConfig GlobalConfig { get; }
		IAppSettings AppSettings { get; }
		IMovementType MovementType { get; }
		IRequisitionType RequisitionType { get; }
		IScaffoldPhase ScaffoldPhase { get; }
		IRequestStatus RequestStatus { get; }
		IRequestWorkflowOperation RequestWorkflowOperation { get; }
		IMovementReason MovementReason { get; }
		IApiEndpoints ApiEndpoints { get; }
		IUnitOfMeasurement UnitOfMeasurement { get; }
		ILicenseResourceConsts LicenseResource { get; }

		string NONE { get; }
		string APP_IS_ASLEEP { get; }

		/// <summary>
		/// Return the ids of the iOS and/or Android simulators
		/// for the given hardware id.
		/// </summary>
		(string DeviceId, string JobsiteUrl) GetSimulatorIds(string hardwareId);

		string TESTCLOUD_DEVICE_ID { get; }
		int MOVEMENT_CLEAN_UP_DAYS { get; }
		int TIME_RECORDING_TIME_MAX { get; }
		/// <summary>
		/// Typed decimal rather than int, unlike the other limits, so fractional hour totals keep
		/// their precision.
		/// </summary>
		decimal TIME_RECORDING_WORKER_TOTAL_HOURS_MAX { get; }
	}
}
