/*
 * Asks the server whether the user has accepted the privacy policy, records acceptance, and shows
 * the policy PDF. IsAccepted and Accept both send a GET without cancellation and return the
 * boolean data of the server's response. View downloads the PDF into a local folder when network
 * devices are on and then opens whatever copy exists there, so a copy saved earlier is shown when
 * offline.
 */
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.CustomExceptions;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Communication;
using ZalreTia.Interfaces.Communication.SyncServices;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using System;
using System.IO;
using System.Threading.Tasks;

namespace ZalreTia.Communication.SyncServices
{
    public class PrivacyPolicyService : CancelableProcessBaseSyncService, IPrivacyPolicyService
    {
        private readonly IConnectionStateService _connectionStateService;
        private readonly ISyncWebClient _syncWebClient;
        private readonly IConstService _consts;
        private readonly IFileHelper _fileHelper;
        /// <summary>
        /// Because the name is fixed, each download overwrites the copy saved before it.
        /// </summary>
        private readonly string _fileName = "PrivacyPolicy.pdf";
        
        public PrivacyPolicyService(IAppSettingsHelper appSettings, ILoggerManager loggerManager, IConnectionStateService connectionStateService, ISyncWebClient syncWebClient, IConstService consts, IFileHelper fileHelper) : base(appSettings, loggerManager)
        {
            _appSettings = appSettings;
            _connectionStateService = connectionStateService;
            _syncWebClient = syncWebClient;
            // The timeout is set once, at construction, on the client instance this service
            // receives, and it applies to every request made through that instance.
            _syncWebClient.SetTimeout(20);
            _consts = consts;
            _fileHelper = fileHelper;
        }

        ///<summary>This method returns if user accepted the privacy policy</summary>        
        public async Task<bool> IsAccepted()
        {
            _loggerManager.Start();
            if (_connectionStateService.NetworkDevicesDisabled())
            {
                throw new NetworkException(ErrorCode.NetworkNotEnabled);
            }

            string methodWithParamsUrlPart = _consts.ApiEndpoints.IsAcceptedPrivacyPolicy;
            // The request goes without the cancellation source, so the cancel machinery of the
            // base class cannot stop it.
            CommunicationDto<bool> response = await _syncWebClient.GetWithoutCancellation<CommunicationDto<bool>>(methodWithParamsUrlPart);
            _loggerManager.End("3532052");
            return response.Data;
        }

        ///<summary>This method sets that user had accepted the privacy policy</summary>
        public async Task<bool> Accept()
        {
            _loggerManager.Start();
            if (_connectionStateService.NetworkDevicesDisabled())
            {
                throw new NetworkException(ErrorCode.NetworkNotEnabled);
            }

            string methodWithParamsUrlPart = _consts.ApiEndpoints.AcceptPrivacyPolicy;
            // Acceptance is also sent as a GET, and the boolean data of the response becomes the
            // result.
            CommunicationDto<bool> response = await _syncWebClient.GetWithoutCancellation<CommunicationDto<bool>>(methodWithParamsUrlPart);
            _loggerManager.End("4770022");
            return response.Data;
        }
        
        public async Task<bool> View()
        {
            string privacyPolicyFolderPath = _fileHelper.LocalPrivacyPolicyFolder;
            
            // Create the directory if it doesn't exist
            if (!_fileHelper.DirectoryExists(privacyPolicyFolderPath))
            {
                _fileHelper.CreateDirectory(privacyPolicyFolderPath);
            }

            string filePath = _fileHelper.PathCombine(privacyPolicyFolderPath, _fileName);

            // With network devices off, the download is skipped and only the locally saved copy is
            // checked.
            if (!_connectionStateService.NetworkDevicesDisabled())
            {
                Stream? fileStream = await _syncWebClient.DownloadFile(_consts.ApiEndpoints.GetPrivacyPolicy);
                if (fileStream == null)
                {
                    // A null stream returns false without opening a copy saved earlier.
                    return false;
                }
                
                string fullFilePath = _fileHelper.ResolvePath(filePath);
                // Save the file to your local storage
                await using (var localFile = new FileStream(fullFilePath, FileMode.Create, FileAccess.Write))
                {
                    await fileStream.CopyToAsync(localFile);
                }
            }

            if (_fileHelper.FileExists(filePath))
            {
                await OpenPdf();
            }

            // True is returned even when no file existed to open.
            return true;
        }

        /// <summary>
        /// The path is rebuilt and its existence checked again, so the method works the same when
        /// called alone.
        /// </summary>
        private async Task OpenPdf()
        {
            string privacyPolicyFolderPath = _fileHelper.LocalPrivacyPolicyFolder;
            string filePath = _fileHelper.PathCombine(privacyPolicyFolderPath, _fileName);

            if (_fileHelper.FileExists(filePath))
            {
                string fullFilePath = _fileHelper.ResolvePath(filePath);
                // The MAUI launcher hands the resolved file to whatever handler the platform
                // offers for it.
                await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(new Microsoft.Maui.ApplicationModel.OpenFileRequest
                {
                    File = new Microsoft.Maui.Storage.ReadOnlyFile(fullFilePath)
                });
            }
        }
    }
}
