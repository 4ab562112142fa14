/*
 * Manages per-jobsite database files named from the jobsite id plus ".db3", with paths built by
 * the file helper. CreateInitialDatabase copies an empty database packaged with the app to that
 * location, and DatabaseExists and GetDbPath let callers check for or locate the file.
 */
using System;
using System.Linq;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using System.IO;
using ZalreTia.Interfaces;
using Microsoft.Maui.Storage;
using System.Threading.Tasks;

namespace ZalreTia.DataAccess
{
	public class DbManager : IDbManager
	{
		readonly IFileHelper _fileHelper;
		readonly ILoggerManager _loggerManager;
		string ResourceDatabaseName { get { return "ZalreTia.DataAccess.Resources.EmptyAlsaRiaDatabase.db3"; } }

		public DbManager(IFileHelper fileHelper, ILoggerManager loggerManager)
		{
			_fileHelper = fileHelper;
			_loggerManager = loggerManager;
		}

		/// <summary>
		/// This returns only once the file is written, and an exception here, including the one
		/// for a null stream, reaches the caller.
		/// </summary>
		public void CreateInitialDatabase(string jobsiteId)
		{
			_loggerManager.Start();
			// Task.Run plus GetResult blocks until the async package read finishes, which keeps
			// this method synchronous.
			var stream = Task.Run(() => FileSystem.OpenAppPackageFileAsync("EmptyAlsaRiaDatabase.db3")).GetAwaiter().GetResult();
			if (stream == null)
			{
				//Assume the database must not be set up.
				throw new NullReferenceException("FileSystem.OpenAppPackageFileAsync(" +
				ResourceDatabaseName + ") returned null");
			}

			var buffer = new byte[1024 * 16];
			using (var memoryStream = new MemoryStream())
			{
				int read;
				// Read can return fewer bytes than the buffer holds, so only the count read is
				// written; the loop stops when Read returns 0 at the end of the stream.
				while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
				{
					memoryStream.Write(buffer, 0, read);
				}
				string destinationFilename = _fileHelper.GetLocalDbPath(jobsiteId + ".db3");
				_fileHelper.WriteAllBytes(destinationFilename, memoryStream.ToArray());
			}
			_loggerManager.End();
		}

		public void SetTestDatabase(string uiTestDbResourceName)
		{
		}

		public string GetDbPath(string jobsiteId)
		{
			// Unlike DatabaseExists, this also passes the local path through ResolvePath.
			return _fileHelper.ResolvePath(_fileHelper.GetLocalDbPath(jobsiteId + ".db3"));
		}

		public bool DatabaseExists(string jobsiteId)
		{
			return _fileHelper.CheckLocalDbExists($"{jobsiteId}.db3");
		}
	}
}
