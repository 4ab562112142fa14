/*
 * Supplies a get-only string for each named application setting, so callers take these names from
 * one implementation instead of repeating literals. Every member is typed string, including ones
 * whose names suggest flags, counts, tick values or sizes, so any conversion to bool, int, long or
 * double happens outside this interface. Callers can only read these members; nothing here lets
 * them change a name at run time.
 */
namespace ZalreTia.Interfaces.Consts
{
	public interface IAppSettings
	{
		string SERVER_URL { get; }
		string LOG_LEVEL { get; }
		string LAST_LEM_ID { get; }
		string LAST_SYNC_DATE_UTC_TICKS { get; }
		string UNSYNC_ITEMS_SUMMARY { get; }
		string SHOW_UPLOADED_LEMS { get; }
		string SHOW_UPLOADED_MOVEMENTS { get; }
		string SHOW_COMPLETED_REQUESTS { get; }
		string SHOW_UPLOADED_IMAGES { get; }
		string CURRENT_CULTURE { get; }
		string PICTURE_QUALITY { get; }
		string TIME_RECORDING_IS_SLIDER_VISIBLE { get; }
		string INSTALLATION_ID { get; }
		string LAST_LOGGED_IN_USER_ID { get; }
		string REGISTER_CODE { get; }
		string SYNC_UPCOMING_INSPECTION_TASKS_IN_DAYS { get; }
		string SYNC_DATA_RETENTION_PERIOD_IN_DAYS { get; }
		string SHOW_TAGGED_AND_UPLOADED_INSPECTIONS { get; }
		string INSPECTION_SYNC_DATE_UTC_TICKS { get; }
		string SYNC_DATA_RETENTION_PERIOD_DATE_UTC_TICKS { get; }
		string APP_VERSION { get; }
		string CURRENT_JOBSITE_MODEL { get;}
		string REGISTRATION_PROCESS_SUCCESS { get; }
		string REGISTRATION_AT_BACKEND_SUCCESS { get; }
		string IS_FIRST_DOWNLOAD { get; }
		string CURRENT_USER { get; }
		string CURRENT_JOBSITE { get; }
		string JOBSITES_INFO { get; }
		string WEB_CONFIG_SETTINGS { get; }
		string KEYBOARD_HEIGHT_IOS { get; }
		string JOBSITE_CHANGE_IN_PROCESS { get; }
		string JOBSITE_CHOICE_AT_REGISTRATION_IN_PROCESS { get; }

	}
}
