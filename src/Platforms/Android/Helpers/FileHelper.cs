/*
 * Android file access rooted at the MyDocuments special folder: most methods turn a relative path
 * into an absolute one with ResolvePath before calling System.IO. Databases live in
 * Library/Databases under that root, and each per-jobsite folder name ends with the current
 * jobsite id, read from the jobsites info JSON every time a name is asked for. That JSON and other
 * library JSON files are read and written under one static reader-writer lock with bounded
 * retries. RemoveAllFilesForJobsite walks the whole root and deletes by whole-token name match.
 */
using Newtonsoft.Json;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Services.Helpers;
using System.Collections.Generic;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Path = System.IO.Path;
using ServiceLocator = CommonServiceLocator.ServiceLocator;
using File = System.IO.File;

namespace ZalreTia.Platforms.Android.Helpers
{
    public class FileHelper : IFileHelper
    {
        private readonly ILoggerManager _loggerManager;
        private readonly IConstService _constService;
        /// <summary>
        /// Static, so every FileHelper instance shares it. ReaderWriterLockSlim forbids recursion
        /// by default, so a thread that tries to enter it again while already holding it gets
        /// LockRecursionException.
        /// </summary>
        private static ReaderWriterLockSlim locker = new ReaderWriterLockSlim();

        /// <summary>
        /// Built fresh on each get, so one access reads and parses the jobsite info file three
        /// times and throws if no current jobsite is set.
        /// </summary>
        public List<string> LocalImagesDirectoryList =>
            new List<string> {
                LocalImagesFolder,
                LocalRequestFormImagesFolder,
                LocalMovementImagesFolder
            };

        /// <summary>
        /// Each name reads the jobsite info JSON on every access; e.g. with current jobsite 12 this
        /// yields Images_12.
        /// </summary>
        public string LocalImagesFolder => $"Images_{GetCurrentJobsiteId()}";
        public string LocalRequestFormImagesFolder => $"RequestFormImages_{GetCurrentJobsiteId()}";
        public string LocalInspectionSignaturesFolder => $"InspectionSignatures_{GetCurrentJobsiteId()}";
        public string LocalLemSignaturesFolder => $"LemSignatures_{GetCurrentJobsiteId()}";
        public string LocalPieceworkSignaturesFolder => $"PieceworkSignatures_{GetCurrentJobsiteId()}";
        public string LocalRequestSignaturesFolder => $"RequestSignatures_{GetCurrentJobsiteId()}";
        public string LocalPrivacyPolicyFolder => $"PrivacyPolicy_{GetCurrentJobsiteId()}";
        public string LocalMovementImagesFolder => $"MovementImages_{GetCurrentJobsiteId()}";

        /// <summary>
        /// Relative to the personal folder; callers pass it through ResolvePath to get the absolute
        /// folder.
        /// </summary>
        private string DbFolderPath => Path.Combine("Library", "Databases");
        private string PersonalFolder => Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

        /// <summary>
        /// Both dependencies come from the service locator, so it must already be able to supply
        /// ILoggerManager and IConstService when this is constructed.
        /// </summary>
        public FileHelper()
        {
            _loggerManager = ServiceLocator.Current.GetInstance<ILoggerManager>();
            _constService = ServiceLocator.Current.GetInstance<IConstService>();
        }

        /// <summary>
        /// A name matches when it holds the id as a whole token, so with id "4" "Images_4" matches
        /// and "Images_42" does not. A matching folder is deleted whole, and any other folder is
        /// searched recursively.
        /// </summary>
        private static void DeleteFilesAndFoldersContainingString(string directoryPath, string searchString)
        {
            // A missing directory is a no-op, not an error, which also stops the recursion below.
            if(Directory.Exists(directoryPath))
            {
                var dirInfo = new DirectoryInfo(directoryPath);

                foreach (var file in dirInfo.GetFiles())
                {
                    if (NameContainsId(file.Name, searchString))
                    {
                        file.Delete();
                    }
                }

                foreach (var subDir in dirInfo.GetDirectories())
                {
                    if (NameContainsId(subDir.Name, searchString))
                    {
                        // A matching folder is removed with everything inside it, without checking
                        // the inner names.
                        subDir.Delete(true);
                    }
                    else
                    {
                        DeleteFilesAndFoldersContainingString(subDir.FullName, searchString);
                    }
                }
            }
        }

        /// <summary>
        /// Checks every occurrence, not just the first. Example: name Images_42_4 and id 4: the hit
        /// at index 7 fails because '2' follows it, the next search from 8 finds index 10, preceded
        /// by '_' and ending the name, so it matches. Any non-letter, non-digit character, such as
        /// '.' or '_', counts as a boundary, so 4.db3 matches.
        /// </summary>
        private static bool NameContainsId(string name, string id)
        {
            var index = name.IndexOf(id, StringComparison.Ordinal);
            while (index >= 0)
            {
                var end = index + id.Length;
                if ((index == 0 || !char.IsLetterOrDigit(name[index - 1])) &&
                    (end == name.Length || !char.IsLetterOrDigit(name[end])))
                {
                    return true;
                }
                index = name.IndexOf(id, index + 1, StringComparison.Ordinal);
            }
            return false;
        }

        private string GetCurrentJobsiteId()
        {
            // No caching: every call reads under the shared read lock and deserializes the whole
            // file again.
            var fileSettings = JsonConvert.DeserializeObject<FileSettings>(ReadLibraryJsonFile(JobsitesInfoHelper.JobsitesInfoFileName));
            
            // A missing key and an empty value both fall through to the exception.
            if (fileSettings.Settings.TryGetValue(_constService.AppSettings.CURRENT_JOBSITE, out var currentJobsiteId) && !string.IsNullOrEmpty(currentJobsiteId))
            {
                return currentJobsiteId;
            }

            throw new Exception("No info about current jobsite !!!");
        }

        public void RemoveAllFilesForJobsite(string jobsiteId)
        {
            // Deletes every file and folder under the personal folder whose name holds the id as a
            // whole token, including databases named after it.
            DeleteFilesAndFoldersContainingString(PersonalFolder, jobsiteId);
        }

        public bool CheckLocalDbExists(string dbName)
        {
            // True only for a non-empty name whose file exists directly in the database folder.
            return !string.IsNullOrEmpty(dbName) && Directory.Exists(ResolvePath(DbFolderPath)) &&
                   File.Exists(Path.Combine(ResolvePath(DbFolderPath), dbName))
                ? true
                : false;
        }

        /// <summary>
        /// Example: current jobsite A1 gives A1.db3; with no current jobsite and default main it
        /// gives main.db3. A missing id does not throw here, unlike GetCurrentJobsiteId.
        /// </summary>
        public string GetDbName(string defaultValue = "")
        {
            var fileSettings = JsonConvert.DeserializeObject<FileSettings>(ReadLibraryJsonFile(JobsitesInfoHelper.JobsitesInfoFileName));

            fileSettings.Settings.TryGetValue(_constService.AppSettings.CURRENT_JOBSITE, out string currentDb);

            string dbName = string.IsNullOrEmpty(currentDb) ? defaultValue : currentDb;

            return dbName + ".db3";
        }

        /// <summary>
        /// Returns the path relative to the personal folder, not an absolute one, though it creates
        /// the absolute database folder first. A null or empty name falls back to GetDbName()
        /// without a default.
        /// </summary>
        public string GetLocalDbPath(string dbName = null)
        {
            if (string.IsNullOrEmpty(dbName))
            {
                dbName = GetDbName();
            }

            if (!Directory.Exists(ResolvePath(DbFolderPath)))
            {
                Directory.CreateDirectory(ResolvePath(DbFolderPath));
            }

            return Path.Combine(DbFolderPath, dbName);
        }

        public void RemoveLocalDb(string dbName)
        {
            // Start and End bracket the delete; an exception from File.Delete skips End.
            _loggerManager.Start();

            if (Directory.Exists(ResolvePath(DbFolderPath)) && File.Exists(Path.Combine(ResolvePath(DbFolderPath), dbName)))
            {
                File.Delete(Path.Combine(ResolvePath(DbFolderPath), dbName));
            }

            _loggerManager.End("3228088");
        }

        public void ExchangeDbFiles(string dbSourceName, string dbTargetName)
        {
            _loggerManager.Start();

            // Copies only when both files already exist: the target is overwritten with the
            // source's contents, the source stays in place and nothing is copied back.
            if (Directory.Exists(ResolvePath(DbFolderPath)) &&
                File.Exists(Path.Combine(ResolvePath(DbFolderPath), dbSourceName)) &&
                File.Exists(Path.Combine(ResolvePath(DbFolderPath), dbTargetName)))
            {
                File.Copy(Path.Combine(ResolvePath(DbFolderPath), dbSourceName),
                    Path.Combine(ResolvePath(DbFolderPath), dbTargetName), true);
            }

            _loggerManager.End("5219652");
        }

        public void CopyFileWithOverwriting(string sourceFileName, string targetFileName)
        {
            // Both names are taken relative to the personal folder; a missing source does nothing
            // and reports nothing.
            if (!string.IsNullOrEmpty(sourceFileName) &&
                !string.IsNullOrEmpty(targetFileName) &&
                Directory.Exists(ResolvePath(PersonalFolder)) &&
                File.Exists(Path.Combine(ResolvePath(PersonalFolder), sourceFileName)))
            {
                var sourceFilePath = Path.Combine(ResolvePath(PersonalFolder), sourceFileName);
                var targetFilePath = Path.Combine(ResolvePath(PersonalFolder), targetFileName);

                // targetFilePath is already absolute, and Path.Combine returns a rooted second
                // path unchanged, so FileExists checks the same file.
                if (FileExists(targetFilePath))
                {
                    File.Delete(targetFilePath);
                }

                File.Copy(sourceFilePath, targetFilePath);
            }
        }

        public bool CheckLibraryJsonFileExists(string fileName)
        {
            return File.Exists(Path.Combine(ResolvePath(PersonalFolder), fileName));
        }

        public void WriteLibraryJsonFile(string fileName, string jsonString)
        {
            // A null or empty file name is ignored without error.
            if (!string.IsNullOrEmpty(fileName))
            {
                if (!Directory.Exists(ResolvePath(PersonalFolder)))
                {
                    Directory.CreateDirectory(ResolvePath(PersonalFolder));
                }

                string path = Path.Combine(ResolvePath(PersonalFolder), fileName);
                bool done = false;
                try
                {
                    const int timeout = 200;
                    for (int i = 0; i < 10; i++) //10*200 = 2000 = 2 seconds
                    {
                        if (locker.TryEnterWriteLock(timeout))
                        {
                            WriteAllText(path, jsonString);
                            done = true;
                            // Returning inside try still runs finally, which releases the write
                            // lock; done is set first so finally does not throw.
                            return;
                        }
                    }
                }
                finally
                {
                    // Guarded because the loop may end without the lock ever being taken.
                    if (locker.IsWriteLockHeld) locker.ExitWriteLock();
                    // This also runs when WriteAllText throws, since done is still false, and the
                    // InvalidOperationException then replaces that original exception.
                    if (!done)
                    {
                        throw new InvalidOperationException("Could not write settings file");
                    }
                }
            }
        }

        /// <summary>
        /// No existence check: a missing file makes ReadAllText throw, done stays false, and
        /// finally releases the read lock and throws InvalidOperationException in place of the
        /// original error.
        /// </summary>
        public string ReadLibraryJsonFile(string fileName)
        {
            string path = Path.Combine(ResolvePath(PersonalFolder), fileName);
            string value = string.Empty;
            bool done = false;
            try
            {
                const int timeout = 100;
                for (int i = 0; i < 10; i++) // 10*100 = 1000 = 1 second
                {
                    if (locker.TryEnterReadLock(timeout))
                    {
                        // path is already absolute, so the second ResolvePath inside ReadAllText
                        // leaves it unchanged.
                        value = ReadAllText(path);
                        done = true;
                        break;
                    }
                }
            }
            finally
            {
                if (locker.IsReadLockHeld) locker.ExitReadLock();
                if (!done)
                {
                    throw new InvalidOperationException("Could not read settings file");
                }
            }

            return value;
        }

        public string PathCombine(string path1, string path2)
        {
            return Path.Combine(path1, path2);
        }

        public bool DirectoryExists(string path)
        {
            return Directory.Exists(ResolvePath(path));
        }

        public string[] GetDirectories(string path)
        {
            return Directory.GetDirectories(ResolvePath(path));
        }

        public byte[] ReadAllBytes(string path)
        {
            return File.ReadAllBytes(ResolvePath(path));
        }

        public void DeleteDirectory(string path, bool recursive)
        {
            Directory.Delete(ResolvePath(path), recursive);
        }

        public string GetDirectoryName(string path)
        {
            return Path.GetDirectoryName(ResolvePath(path));
        }

        /// <summary>
        /// Unlike GetDirectoryName, the path is not resolved, so a relative input gives a relative
        /// result.
        /// </summary>
        public string GetDirectoryRelativePath(string filePath)
        {
            return Path.GetDirectoryName(filePath);
        }

        /// <summary>
        /// Deletes only the top-level files; subfolders and their contents stay. GetFiles returns
        /// absolute paths, which DeleteFile's ResolvePath leaves as they are.
        /// </summary>
        public void DeleteAllFilesInDirectory(string directoryPath)
        {
            var filesInDirectory = GetFiles(directoryPath);

            foreach (var file in filesInDirectory)
            {
                DeleteFile(file);
            }
        }


        public void DeleteFile(string path)
        {
            File.Delete(ResolvePath(path));
        }

        public IEnumerable<string> EnumerateDirectories(string path)
        {
            return Directory.EnumerateDirectories(ResolvePath(path));
        }

        public string GetFileNameWithoutExtension(string path)
        {
            return Path.GetFileNameWithoutExtension(path);
        }

        public string GetFileName(string path)
        {
            return Path.GetFileName(path);
        }

        /// <summary>
        /// Newest first by creation time, as absolute paths.
        /// </summary>
        public List<string> GetSortedFilesPathList(string containingDirName)
        {
            var dirInfo = new DirectoryInfo(ResolvePath(containingDirName));
            return dirInfo.GetFiles().OrderByDescending(x => x.CreationTime).Select(x => x.FullName).ToList();
        }

        public string GetExtension(string path)
        {
            return Path.GetExtension(path);
        }

        public void MoveFile(string sourceFileName, string destFileName)
        {
            File.Move(ResolvePath(sourceFileName), ResolvePath(destFileName));
        }

        public void CopyFile(string sourceFileName, string destFileName)
        {
            File.Copy(ResolvePath(sourceFileName), ResolvePath(destFileName));
        }

        public bool FileExists(string path)
        {
            return File.Exists(ResolvePath(path));
        }

        public string ReadAllText(string path)
        {
            return File.ReadAllText(ResolvePath(path));
        }

        public void WriteAllBytes(string path, byte[] bytes)
        {
            File.WriteAllBytes(ResolvePath(path), bytes);
        }

        public DirectoryInfo CreateDirectory(string path)
        {
            return Directory.CreateDirectory(ResolvePath(path));
        }

        public void WriteAllText(string path, string contents)
        {
            File.WriteAllText(ResolvePath(path), contents);
        }

        /// <summary>
        /// File.OpenWrite does not truncate an existing file, so writing fewer bytes leaves the old
        /// tail; the caller must dispose the stream.
        /// </summary>
        public FileStream OpenWrite(string path)
        {
            return File.OpenWrite(ResolvePath(path));
        }

        public FileStream OpenRead(string path)
        {
            return File.OpenRead(ResolvePath(path));
        }

        public string[] GetFiles(string directoryPath)
        {
            return Directory.GetFiles(ResolvePath(directoryPath));
        }

        /// <summary>
        /// Not resolved against the personal folder, unlike most methods here, so a relative path
        /// is taken from the process's current directory.
        /// </summary>
        public DirectoryInfo GetDirectoryInfo(string path)
        {
            return new DirectoryInfo(path);
        }

        /// <summary>
        /// Example: Images_4 becomes the personal folder joined with Images_4; a rooted input comes
        /// back unchanged because Path.Combine keeps a rooted second path. Null or empty gives
        /// null, so DirectoryExists and FileExists then return false.
        /// </summary>
        public string ResolvePath(string relativePath)
        {
            if (string.IsNullOrEmpty(relativePath))
            {
                return null;
            }
            else
            {
                return Path.Combine(PersonalFolder, relativePath);
            }
        }
    }
}
