/*
 * Holds the translation dictionaries in use and resolves composite keys to display text. The
 * constructor fills Texts from built-in dictionaries chosen by the saved culture setting, so
 * lookups work before any data is loaded. InitCulture picks the saved culture, or the subscription
 * default when none is saved, and hands it to ChangeCurrentCulture. ChangeCurrentCulture saves the
 * culture, replaces Texts, and loads the default culture's texts as a fallback when the chosen
 * culture differs from it. GetText looks in Texts first, then in DefaultTexts, and finally returns
 * a shortened key in angle brackets, logging a capped number of warnings for misses.
 */
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;


namespace ZalreTia.FENSALIX.Services
{
    /// <summary>
    /// Texts, DefaultTexts and CurrentCulture are readable by any caller but are set only inside
    /// this class.
    /// </summary>
    public class TranslationService : ITranslationService
    {
        readonly ILoggerManager _loggerManager;
        /// <summary>
        /// The translation helper supplies key building, the format check and the shortened-key
        /// fallback used by GetText.
        /// </summary>
        readonly ITranslationHelper _translationHelper;
        /// <summary>
        /// The data service supplies the subscription's default culture and the text dictionary for
        /// a culture code.
        /// </summary>
        readonly ITranslationDataService _translationDataService;
        /// <summary>
        /// The app settings hold the culture setting, which the constructor and InitCulture read
        /// and ChangeCurrentCulture writes.
        /// </summary>
        readonly IAppSettingsHelper _appSettings;
        readonly IConstService _consts;

        /// <summary>
        /// This is the text map for the culture in use. Each load replaces the whole dictionary
        /// instead of merging into it, so keys missing from a newly loaded set are no longer found
        /// here.
        /// </summary>
        public Dictionary<string, string> Texts { get; private set; }
        /// <summary>
        /// This stays null until a culture other than the subscription default has been loaded.
        /// </summary>
        public Dictionary<string, string> DefaultTexts { get; private set; }
        /// <summary>
        /// This stays null until ChangeCurrentCulture runs, even though the constructor may already
        /// have chosen German or Spanish texts from the saved setting.
        /// </summary>
        public string CurrentCulture { get; private set; }

        public TranslationService(ILoggerManager loggerManager, ITranslationHelper translationHelper,
            ITranslationDataService translationDataService, IAppSettingsHelper appSettings, IConstService consts)
        {
            _loggerManager = loggerManager;
            _translationHelper = translationHelper;
            _translationDataService = translationDataService;
            _appSettings = appSettings;
            _consts = consts;

            // Seeding here lets GetText return real text during startup, before InitCulture has
            // loaded texts from the data service.
            Texts = GetMockTexts();
        }

        /// <summary>
        /// Resolves the key built by GetCompositeKey for the error code through the same lookup
        /// order as string keys.
        /// </summary>
        public string GetText(ErrorCode errorCode)
        {
            string key = _translationHelper.GetCompositeKey(errorCode);
            return GetText(key);
        }

        /// <summary>
        /// Counts every missed lookup for the life of the instance and is never reset, so it also
        /// caps warnings across culture changes.
        /// </summary>
        int _logCount;

        #region Culture Changes
        /// <summary>
        /// The saved setting wins; the subscription default is fetched only when nothing is saved.
        /// Because ChangeCurrentCulture saves the culture, the next start finds it in settings.
        /// </summary>
        public async Task InitCulture()
        {
            _loggerManager.Start();

            // The empty-string default is what makes an absent setting fall through to the
            // subscription default.
            string currentCulture = _appSettings.GetAppSettingOrDefault(_consts.AppSettings.CURRENT_CULTURE, "");
            if (string.IsNullOrEmpty(currentCulture))
            {
                currentCulture = (await _translationDataService.GetDefaultCultureForSubscription()).Code;
            }

            // If this throws, the logger's End call below is skipped.
            await ChangeCurrentCulture(currentCulture);

            _loggerManager.End("7228124");
        }

        /// <summary>
        /// Validates the culture first, then sets and saves it before loading any texts. If
        /// GetTexts then fails, CurrentCulture and the saved setting already hold the new culture
        /// while Texts still holds the old dictionary.
        /// </summary>
        public async Task ChangeCurrentCulture(string culture)
        {
            _loggerManager.Start();

            if (string.IsNullOrEmpty(culture))
            {
                // This throw happens before any state changes, so an invalid call leaves the
                // culture, the setting and the dictionaries as they were.
                throw new ArgumentException($"{nameof(TranslationService)}.{nameof(ChangeCurrentCulture)}: The culture should not be empty or null.");
            }

            CurrentCulture = culture;

            // Saving here also stores a default culture that InitCulture picked, not only cultures
            // chosen by the user.
            _appSettings.SaveAppSetting(_consts.AppSettings.CURRENT_CULTURE, CurrentCulture);

            Texts = await _translationDataService.GetTexts(culture);

            // The default culture is queried on every change, so the InitCulture path asks for it
            // twice when nothing is saved.
            CultureModel defaultCulture = await _translationDataService.GetDefaultCultureForSubscription();
            // This is an ordinal, case-sensitive comparison, so "DE" against a default of "de"
            // counts as different and loads DefaultTexts. When the culture equals the default,
            // DefaultTexts is left as it was, which is either null or the dictionary from an
            // earlier non-default load.
            if (culture != defaultCulture.Code)
            {
                DefaultTexts = await _translationDataService.GetTexts(defaultCulture.Code);
            }

            _loggerManager.End("7178013");
        }
        #endregion

        /// <summary>
        /// Lookup order is Texts, then DefaultTexts, then the shortened key. Null, empty and badly
        /// formed keys throw ArgumentException instead of falling back.
        /// </summary>
        public string GetText(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException($"{nameof(TranslationService)}.{nameof(GetText)}: The key should not be empty or null.");
            }

            // A key such as "group:Web_Main;key:X" throws here. The check ignores case, but the
            // dictionary lookups below may not, so a key with different casing can pass this check
            // and still miss.
            if (!_translationHelper.IsCompositeKeyFormatCorrect(key))
            {
                throw new ArgumentException($"{nameof(TranslationService)}.{nameof(GetText)}: The key should have a format 'group:Mobile_*;key:*', actual value = " + key);
            }

            // A key that is present with an empty value, such as ChangeJobsitePage_LastSyncOn in
            // the built-in sets, returns the empty string and does not fall through.
            if (Texts != null && Texts.ContainsKey(key))
            {
                return Texts[key];
            }
            if (DefaultTexts != null && DefaultTexts.ContainsKey(key))
            {
                // Fallback text is wrapped in angle brackets so untranslated entries are visible;
                // "Welcome" from the default culture shows as "<Welcome>".
                return "<" + DefaultTexts[key] + ">";
            }

            // The counter rises on every miss but warns only while it is below 50, so at most 49
            // warnings are written per instance.
            _logCount++;
            if (_logCount < 50)
            {
                _loggerManager.Warning($"There is no translation for the key = '{key}' for language: {CurrentCulture}");
            }

            // For "group:Mobile_Main;key:LoginPage_Username" this returns "<Username>". Both
            // fallbacks are bracketed, but this one shows only the last '_' segment of the key.
            return _translationHelper.GetUserFriendlyKey(key);
        }


        /// <summary>
        /// Chooses the built-in set from the saved culture by exact, case-sensitive match on "de"
        /// or "es". Any other value, including an empty or absent setting, gets the English set.
        /// This runs in the constructor, so it reads the setting before InitCulture can change it.
        /// </summary>
        Dictionary<string, string> GetMockTexts()
        {
            string currentCulture = _appSettings.GetAppSettingOrDefault(_consts.AppSettings.CURRENT_CULTURE, "");
            if (currentCulture == "de")
            {
                return GetGermanMockTexts();
            }
            else if (currentCulture == "es")
            {
                return GetSpanishMockTexts();
            }
            // The English set is built as a new dictionary on each call, with the default key
            // comparer. Its keys mix the Mobile_Main, Mobile_Messages and Mobile_Settings groups,
            // and all of them pass IsCompositeKeyFormatCorrect.
            return new Dictionary<string, string>()
            {
                {"group:Mobile_Main;key:LoginPage_Username", "User name" },
                {"group:Mobile_Main;key:LoginPage_Welcome", "Welcome" },
                {"group:Mobile_Main;key:LoginPage_Password", "Password" },
                {"group:Mobile_Main;key:LoginPage_Register", "Register" },
                {"group:Mobile_Main;key:LoginPage_RegisterId", "ID" },
                {"group:Mobile_Main;key:LoginPage_RegisterPassword", "Password" },
                {"group:Mobile_Main;key:LoginPage_WrongPassCode", "Wrong pass code" },
                {"group:Mobile_Main;key:LoginPage_SynchronizingUsers", "Synchronizing users..." },
                {"group:Mobile_Main;key:LoginPage_SynchronizingDefaultLanguage", "Synchronizing default language..." },
                {"group:Mobile_Main;key:LoginPage_StayLoggedIn", "Stay logged-in" },
                {"group:Mobile_Main;key:LoginPage_CancelDownload", "Cancel" },
                {"group:Mobile_Main;key:LoginPage_Login", "Login" },
                {"group:Mobile_Main;key:LoginPage_Version", "Version" },
                {"group:Mobile_Main;key:Message_NoNetwork", "No network" },
                {"group:Mobile_Main;key:LoginPage_ProblemGettingDefaultLanguage", "Problem getting the default language" },
                {"group:Mobile_Main;key:CommonButton_Back", "Back" },
                {"group:Mobile_Main;key:LoginPage_Message_LanguageInitialisationCheckNetwork", "Language initialization failure check network" },
                {"group:Mobile_Messages;key:Message_FailedOperationTitle_FailedOperation", "Failed operation" },
                {"group:Mobile_Messages;key:Message_FailedOperation_FailedOperation", "Failed operation" },
                {"group:Mobile_Messages;key:Message_FailedOperation_FailedOperation_OK", "OK" },
                {"group:Mobile_Messages;key:Message_FailedOperation_FailedOperation_SendReport", "Send report" },
                {"group:Mobile_Main;key:SendingLogsPage_SendingLogs", "Sending logs..." },
                {"group:Mobile_Messages;key:Message_SendingLogs_Success", "Success" },
                {"group:Mobile_Messages;key:Message_SendingLogs_Failed", "Failed" },
                {"group:Mobile_Messages;key:Message_SendingLogs_LogsHasBeenSynchronizedSuccessfully", "Logs has been synchronized successfully" },
                {"group:Mobile_Messages;key:Message_SendingLogs_OK", "OK" },
                {"group:Mobile_Messages;key:Message_AnErrorHasOccurredDuringTheLastSession", "An error has occured during the last session" },
                {"group:Mobile_Main;key:PrivacyPolicyPage_PrivacyPolicyTitle", "Privacy Policy" },
                {"group:Mobile_Main;key:PrivacyPolicyPage_PrivacyPolicyView", "View" },
                {"group:Mobile_Main;key:PrivacyPolicyPage_PrivacyPolicyAccept", "Accept" },
                {"group:Mobile_Main;key:PrivacyPolicyPage_PrivacyPolicyClose", "Close application" },
                {"group:Mobile_Settings;key:SettingsPage_Message_UrlValidation_Information", "Information" },
                {"group:Mobile_Settings;key:SettingsPage_Message_UrlValidation_NoNetworkCantValidateUrlTheValueWillBeResetToThePrevious", "No network. Can't validate URL. The value will be reset to the previous one" },
                {"group:Mobile_Settings;key:SettingsPage_Message_UrlValidation_OK", "OK" },
                {"group:Mobile_Settings;key:SettingsPage_Message_UrlValidation_Validation", "Validation" },
                {"group:Mobile_Settings;key:SettingsPage_Message_UrlValidation_ValidationHasFailedOrWasNotPossiblePleaseTryAgainLater", "Validation has failed or was not possible. Please try again later" },
                {"group:Mobile_Messages;key:Message_PassCodeValidationTitle_Validation", "Pass-code validation" },
                {"group:Mobile_Messages;key:Message_PassCodeValidationMessage_MissingRegistrationInfo", "Please fill the id and password" },
                {"group:Mobile_Messages;key:Message_PassCodeValidation_OK", "OK" },
                {"group:Mobile_Messages;key:Message_InvalidApp_ThisApplicationIsInvalidPleaseInstalNewVersion", "This Application is invalid. Please instal new version" },
                {"group:Mobile_Messages;key:LandingDetailPage_LoadingData", "Data loading" },
                {"group:Mobile_Main;key:ChangeJobsitePage_ChangeJobsite", "Change jobsite" },
                {"group:Mobile_Main;key:ChangeJobsitePage_LoadingData", "Loading data" },
                {"group:Mobile_Main;key:ChangeJobsitePage_Choose", "Choose" },
                {"group:Mobile_Main;key:ChangeJobsitePage_LastSyncOn", "" },
                {"group:Mobile_Main;key:ChangeJobsitePage_SynchronizationInfoIsMissing", "Synchronization info is missing" },
                {"group:Mobile_Main;key:LandingMasterPage_ChangeJobsite", "Change Jobsite" },
                {"group:Mobile_Main;key:LandingMasterPage_PrivacyPolicy", "Privacy Policy" },
                {"group:Mobile_Main;key:LandingMasterPage_Help", "Help" },
                {"group:Mobile_Main;key:LandingMasterPage_About", "About" },
                {"group:Mobile_Main;key:LandingMasterPage_ViewLog", "View Log" },
                {"group:Mobile_Main;key:LandingMasterPage_Settings", "Settings" },
                {"group:Mobile_Main;key:LoginPage_ErrorGettingJobsitesData", "Error getting jobsite data" },
                {"group:Mobile_Main;key:LandingPage_Message_DeviceUnregisteredFromJobsite", "Device has been removed from jobsite" },
                {"group:Mobile_Main;key:LandingPage_Message_OK", "OK" }
            };
        }

        /// <summary>
        /// Returns the Spanish set when the saved culture is exactly "es".
        /// </summary>
        Dictionary<string, string> GetSpanishMockTexts()
        {
            // This set uses the same keys as the English one, so switching between built-in sets
            // never leaves a key unresolved.
            return new Dictionary<string, string>()
            {
                {"group:Mobile_Main;key:LoginPage_Username", "Nombre de usuario" },
                {"group:Mobile_Main;key:LoginPage_Welcome", "Bienvenido" },
                {"group:Mobile_Main;key:LoginPage_Password", "Contraseña" },
                {"group:Mobile_Main;key:LoginPage_Register", "Registrar" },
                {"group:Mobile_Main;key:LoginPage_RegisterId", "ID" },
                {"group:Mobile_Main;key:LoginPage_RegisterPassword", "Contraseña" },
                {"group:Mobile_Main;key:LoginPage_WrongPassCode", "Código de verificación incorrecto" },
                {"group:Mobile_Main;key:LoginPage_SynchronizingUsers", "Sincronizando usuarios..." },
                {"group:Mobile_Main;key:LoginPage_SynchronizingDefaultLanguage", "Sincronizando el idioma por defecto..." },
                {"group:Mobile_Main;key:LoginPage_StayLoggedIn", "Mensaje de error de estado" },
                {"group:Mobile_Main;key:LoginPage_CancelDownload", "Cancelar" },
                {"group:Mobile_Main;key:LoginPage_Login", "Acceder" },
                {"group:Mobile_Main;key:LoginPage_Version", "Versión" },
                {"group:Mobile_Main;key:Message_NoNetwork", "No hay red." },
                {"group:Mobile_Main;key:LoginPage_ProblemGettingDefaultLanguage", "Problemas con el idioma por defecto" },
                {"group:Mobile_Main;key:CommonButton_Back", "Volver" },
                {"group:Mobile_Main;key:LoginPage_Message_LanguageInitialisationCheckNetwork", "Problemas con el idioma por defecto" },
                {"group:Mobile_Messages;key:Message_FailedOperationTitle_FailedOperation", "La operación ha fallado" },
                {"group:Mobile_Messages;key:Message_FailedOperation_FailedOperation", "La operación ha fallado" },
                {"group:Mobile_Messages;key:Message_FailedOperation_FailedOperation_OK", "OK" },
                {"group:Mobile_Messages;key:Message_FailedOperation_FailedOperation_SendReport", "Enviar informe" },
                {"group:Mobile_Main;key:SendingLogsPage_SendingLogs", "Enviando logs..." },
                {"group:Mobile_Messages;key:Message_SendingLogs_Success", "Correcto" },
                {"group:Mobile_Messages;key:Message_SendingLogs_Failed", "Fallado" },
                {"group:Mobile_Messages;key:Message_SendingLogs_LogsHasBeenSynchronizedSuccessfully", "Logs han sido sincronizados correctamente" },
                {"group:Mobile_Messages;key:Message_SendingLogs_OK", "OK" },
                {"group:Mobile_Messages;key:Message_AnErrorHasOccurredDuringTheLastSession", "Se ha producido un error durante la última sesión" },
                {"group:Mobile_Main;key:PrivacyPolicyPage_PrivacyPolicyTitle", "Política de privacidad" },
                {"group:Mobile_Main;key:PrivacyPolicyPage_PrivacyPolicyView", "Vista" },
                {"group:Mobile_Main;key:PrivacyPolicyPage_PrivacyPolicyAccept", "Aceptar" },
                {"group:Mobile_Main;key:PrivacyPolicyPage_PrivacyPolicyClose", "Cerrar aplicación" },
                {"group:Mobile_Settings;key:SettingsPage_Message_UrlValidation_Information", "Información" },
                {"group:Mobile_Settings;key:SettingsPage_Message_UrlValidation_NoNetworkCantValidateUrlTheValueWillBeResetToThePrevious", "No hay red. No se puede validar la url. El valor será reiniciado al valor anterior." },
                {"group:Mobile_Settings;key:SettingsPage_Message_UrlValidation_OK", "OK" },
                {"group:Mobile_Settings;key:SettingsPage_Message_UrlValidation_Validation", "Validación" },
                {"group:Mobile_Settings;key:SettingsPage_Message_UrlValidation_ValidationHasFailedOrWasNotPossiblePleaseTryAgainLater", "La validación ha fallado. Inténtalo otra vezmás tarde. El valor será reiniciado al valor anterior." },
                {"group:Mobile_Messages;key:Message_PassCodeValidationTitle_Validation", "Validación del código de accesso" },
                {"group:Mobile_Messages;key:Message_PassCodeValidationMessage_MissingRegistrationInfo", "Por favor, introduzca el id y la contraseña" },
                {"group:Mobile_Messages;key:Message_PassCodeValidation_OK", "OK" },
                {"group:Mobile_Messages;key:Message_InvalidApp_ThisApplicationIsInvalidPleaseInstalNewVersion", "Esta plicación no es válida. Instale la nueva versión." },
                {"group:Mobile_Messages;key:LandingDetailPage_LoadingData", "Cargando datos" },
                {"group:Mobile_Main;key:ChangeJobsitePage_ChangeJobsite", "Cambiar obra" },
                {"group:Mobile_Main;key:ChangeJobsitePage_LoadingData", "Cargando datos" },
                {"group:Mobile_Main;key:ChangeJobsitePage_Choose", "Seleccionar" },
                {"group:Mobile_Main;key:ChangeJobsitePage_LastSyncOn", "" },
                {"group:Mobile_Main;key:ChangeJobsitePage_SynchronizationInfoIsMissing", "Falta información para la sincronización" },
                {"group:Mobile_Main;key:LandingMasterPage_ChangeJobsite", "Cambiar obra" },
                {"group:Mobile_Main;key:LandingMasterPage_PrivacyPolicy", "Política de Privacidad" },
                {"group:Mobile_Main;key:LandingMasterPage_Help", "Ayuda" },
                {"group:Mobile_Main;key:LandingMasterPage_About", "Sobre" },
                {"group:Mobile_Main;key:LandingMasterPage_ViewLog", "Ver Log" },
                {"group:Mobile_Main;key:LandingMasterPage_Settings", "Configuración" },
                {"group:Mobile_Main;key:LoginPage_ErrorGettingJobsitesData", "Error al recuperar datos sobre los sitios de trabajo" },
                {"group:Mobile_Main;key:LandingPage_Message_DeviceUnregisteredFromJobsite", "El dispositivo ha sido dado de baja de la obra" },
                {"group:Mobile_Main;key:LandingPage_Message_OK", "OK" }
            };
        }

        /// <summary>
        /// Returns the German set when the saved culture is exactly "de".
        /// </summary>
        Dictionary<string, string> GetGermanMockTexts()
        {
            // This set uses the same keys as the other built-in sets and is likewise a fresh
            // dictionary on each call.
            return new Dictionary<string, string>()
            {
                {"group:Mobile_Main;key:LoginPage_Username", "Benutzername" },
                {"group:Mobile_Main;key:LoginPage_Welcome", "Willkommen" },
                {"group:Mobile_Main;key:LoginPage_Password", "Passwort" },
                {"group:Mobile_Main;key:LoginPage_Register", "Register" },
                {"group:Mobile_Main;key:LoginPage_RegisterId", "ID" },
                {"group:Mobile_Main;key:LoginPage_RegisterPassword", "Passwort" },
                {"group:Mobile_Main;key:LoginPage_WrongPassCode", "Falscher Zugangscode" },
                {"group:Mobile_Main;key:LoginPage_SynchronizingUsers", "Synchronisierung Benutzer..." },
                {"group:Mobile_Main;key:LoginPage_SynchronizingDefaultLanguage", "Synchronisierung Standardsprache..." },
                {"group:Mobile_Main;key:LoginPage_StayLoggedIn", "Angemeldet bleiben" },
                {"group:Mobile_Main;key:LoginPage_CancelDownload", "Abbrechen" },
                {"group:Mobile_Main;key:LoginPage_Login", "Anmelden" },
                {"group:Mobile_Main;key:LoginPage_Version", "Version" },
                {"group:Mobile_Main;key:Message_NoNetwork", "Kein Netwerk" },
                {"group:Mobile_Main;key:LoginPage_ProblemGettingDefaultLanguage", "Problem beim abrufen der Standardsprache" },
                {"group:Mobile_Main;key:CommonButton_Back", "Zurück" },
                {"group:Mobile_Main;key:LoginPage_Message_LanguageInitialisationCheckNetwork", "Problem beim abrufen der Standardsprache" },
                {"group:Mobile_Messages;key:Message_FailedOperationTitle_FailedOperation", "Die Operation is fehlgeschlagen" },
                {"group:Mobile_Messages;key:Message_FailedOperation_FailedOperation", "Die Operation is fehlgeschlagen" },
                {"group:Mobile_Messages;key:Message_FailedOperation_FailedOperation_OK", "OK" },
                {"group:Mobile_Messages;key:Message_FailedOperation_FailedOperation_SendReport", "Bericht senden" },
                {"group:Mobile_Main;key:SendingLogsPage_SendingLogs", "Sende Protokolle..." },
                {"group:Mobile_Messages;key:Message_SendingLogs_Success", "Erfolg" },
                {"group:Mobile_Messages;key:Message_SendingLogs_Failed", "Fehlgeschlagen" },
                {"group:Mobile_Messages;key:Message_SendingLogs_LogsHasBeenSynchronizedSuccessfully", "Die Protokolle wurden erfolgreich synchronisiert" },
                {"group:Mobile_Messages;key:Message_SendingLogs_OK", "OK" },
                {"group:Mobile_Messages;key:Message_AnErrorHasOccurredDuringTheLastSession", "Während der letzten Sitzung ist ein Fehler aufgetreten" },
                {"group:Mobile_Main;key:PrivacyPolicyPage_PrivacyPolicyTitle", "Datenschutzerklärung" },
                {"group:Mobile_Main;key:PrivacyPolicyPage_PrivacyPolicyView", "Ansehen" },
                {"group:Mobile_Main;key:PrivacyPolicyPage_PrivacyPolicyAccept", "Akzeptieren" },
                {"group:Mobile_Main;key:PrivacyPolicyPage_PrivacyPolicyClose", "Anwendung schließen" },
                {"group:Mobile_Settings;key:SettingsPage_Message_UrlValidation_Information", "Information" },
                {"group:Mobile_Settings;key:SettingsPage_Message_UrlValidation_NoNetworkCantValidateUrlTheValueWillBeResetToThePrevious", "Kein Netzwerk. Die URL kann nicht validiert werden. Der Wert wird auf den vorherigen zurückgesetzt." },
                {"group:Mobile_Settings;key:SettingsPage_Message_UrlValidation_OK", "OK" },
                {"group:Mobile_Settings;key:SettingsPage_Message_UrlValidation_Validation", "Validierung" },
                {"group:Mobile_Settings;key:SettingsPage_Message_UrlValidation_ValidationHasFailedOrWasNotPossiblePleaseTryAgainLater", "Die Validierung ist fehlgeschlagen oder war nicht möglich. Bitte versuchen Sie es später noch einmal. Der Wert wird auf den vorherigen Wert zurückgesetzt." },
                {"group:Mobile_Messages;key:Message_PassCodeValidationTitle_Validation", "Zugangscode-Validierung" },
                {"group:Mobile_Messages;key:Message_PassCodeValidationMessage_MissingRegistrationInfo", "Bitte geben Sie die ID und das Passwort ein" },
                {"group:Mobile_Messages;key:Message_PassCodeValidation_OK", "OK" },
                {"group:Mobile_Messages;key:Message_InvalidApp_ThisApplicationIsInvalidPleaseInstalNewVersion", "Die Anwendung ist ungültig. Bitte installieren Sie die neue Version" },
                {"group:Mobile_Messages;key:LandingDetailPage_LoadingData", "Daten laden" },
                {"group:Mobile_Main;key:ChangeJobsitePage_ChangeJobsite", "Baustelle ändern" },
                {"group:Mobile_Main;key:ChangeJobsitePage_LoadingData", "Lade Daten" },
                {"group:Mobile_Main;key:ChangeJobsitePage_Choose", "Wählen" },
                {"group:Mobile_Main;key:ChangeJobsitePage_LastSyncOn", "" },
                {"group:Mobile_Main;key:ChangeJobsitePage_SynchronizationInfoIsMissing", "Synchronisierungsinformationen fehlen" },
                {"group:Mobile_Main;key:LandingMasterPage_ChangeJobsite", "Baustelle ändern" },
                {"group:Mobile_Main;key:LandingMasterPage_PrivacyPolicy", "Dateschutzerklärung" },
                {"group:Mobile_Main;key:LandingMasterPage_Help", "Hilfe" },
                {"group:Mobile_Main;key:LandingMasterPage_About", "Über" },
                {"group:Mobile_Main;key:LandingMasterPage_ViewLog", "Protokoll ansehen" },
                {"group:Mobile_Main;key:LandingMasterPage_Settings", "Einstellungen" },
                {"group:Mobile_Main;key:LoginPage_ErrorGettingJobsitesData", "Fehler beim Abrufen von Daten über Baustellen" },
                {"group:Mobile_Main;key:LandingPage_Message_DeviceUnregisteredFromJobsite", "Gerät wurde von der Baustelle abgemeldet" },
                {"group:Mobile_Main;key:LandingPage_Message_OK", "OK" }
            };
        }
    }
}
