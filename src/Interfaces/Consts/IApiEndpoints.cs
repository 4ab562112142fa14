/*
 * Gathers the server endpoint names the app uses behind one interface, so callers read each one
 * through an implementation rather than repeating literals. Every member is a get-only string, and
 * the implementing class decides the actual values.
 */
namespace ZalreTia.Interfaces.Consts
{
	public interface IApiEndpoints
	{
		string GetSyncData { get; }
		string NewDataExists { get; }
		string LogsEndpoint { get; }
		string LogsAsStreamEndpoint { get; }
		string UsersEndpoint { get; }
		string DefaultTranslationEndpoint { get; }
		string UploadLemData { get; }
		string UploadPictures { get; }
		string RegisterDevice { get; }
		string IsServerConnectionAvailable { get; }

		string GetPrivacyPolicy { get; }
		string IsAcceptedPrivacyPolicy { get; }
		string AcceptPrivacyPolicy { get; }
		string UploadMovementData { get; }
		string UploadInspectionData { get; }
		string UploadRequestData { get; }
		string ClearMessageFromBackend { get; }
		string AuthenticateHelpUser { get; }
		string MobileHelp { get; }
		string UploadScaffoldWorkLogData { get; }

		string AssignedJobsites { get; }

	}
}
