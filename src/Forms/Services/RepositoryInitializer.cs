/*
 * Makes sure the database for a given jobsite id exists, creating the initial database only when
 * the database manager reports none. The manager and logger are fetched from the service locator
 * on every call. IO errors are logged and rethrown unchanged; any other exception is replaced by
 * an ApplicationException.
 */
using AutoMapper;
using CommonServiceLocator;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.Interfaces.Services.Request;
using SQLite;
using System;
using Unity;
using Unity.Injection;
using Unity.Resolution;
namespace ZalreTia.Forms.Services
{
    public static class RepositoryInitializer
    {
        public static void InitializeDatabase(string jobsiteId)
        {
            var _dbManager = ServiceLocator.Current.GetInstance<IDbManager>();
            var _logger = ServiceLocator.Current.GetInstance<ILoggerManager>();
            try
            {
                if (!_dbManager.DatabaseExists(jobsiteId))
                {
                    _dbManager.CreateInitialDatabase(jobsiteId);
                }
            }
            catch (System.IO.IOException exception)
            {
                _logger.Error("Error when initializing database file.", exception);
                throw; //Rethrow the exception so that caller knows when to show the error view
            }
            catch (Exception exception)
            {
                // The original exception travels only as its ToString text, not as an inner
                // exception, so callers catching it cannot inspect the original type.
                throw new ApplicationException(exception.ToString());

            }
        }
    }
}
