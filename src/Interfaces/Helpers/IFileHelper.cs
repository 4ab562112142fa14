/*
 * Declares a file-system interface with three parts. It holds folder paths for local images and
 * signatures, and handles local databases by name. It also wraps common file, directory and path
 * operations.
 */
namespace ZalreTia.Interfaces.Helpers;

public interface IFileHelper
{
    List<string> LocalImagesDirectoryList { get; }
    string LocalImagesFolder { get; }
    string LocalRequestFormImagesFolder { get; }
    string LocalLemSignaturesFolder { get; }
    string LocalInspectionSignaturesFolder { get; }
    string LocalPieceworkSignaturesFolder { get; }
    string LocalRequestSignaturesFolder { get; }
    string LocalPrivacyPolicyFolder { get; }
    string LocalMovementImagesFolder { get; }
    void RemoveAllFilesForJobsite(string jobsiteId);
    bool CheckLocalDbExists(string dbName);
    /// <summary>
    /// dbName defaults to null, so this can be called with no argument; the other database members
    /// here require a name.
    /// </summary>
    string GetLocalDbPath(string dbName = null);
    void RemoveLocalDb(string dbName);
    void ExchangeDbFiles(string dbSourceName, string dbTargetName);
    string PathCombine(string path1, string path2);
    bool DirectoryExists(string path);
    string[] GetDirectories(string path);
    byte[] ReadAllBytes(string path);
    void DeleteDirectory(string path, bool recursive);
    string GetDirectoryName(string path);
    void DeleteAllFilesInDirectory(string directoryPath);
    void DeleteFile(string path);
    IEnumerable<string> EnumerateDirectories(string path);
    string GetFileNameWithoutExtension(string path);
    string GetFileName(string path);
    string GetDirectoryRelativePath(string filePath);
    string GetExtension(string path);
    void MoveFile(string sourceFileName, string destFileName);
    void CopyFile(string sourceFileName, string destFileName);
    /// <summary>
    /// Overwrite behaviour is chosen by calling CopyFileWithOverwriting or CopyFile; neither member
    /// takes an overwrite flag.
    /// </summary>
    void CopyFileWithOverwriting(string sourceFileName, string targetFileName);
    bool FileExists(string path);
    string ReadAllText(string path);
    void WriteAllBytes(string path, byte[] bytes);
    /// <summary>
    /// CreateDirectory and GetDirectoryInfo return System.IO DirectoryInfo objects, so callers of
    /// these two still deal with System.IO types.
    /// </summary>
    DirectoryInfo CreateDirectory(string path);
    void WriteAllText(string path, string contents);
    /// <summary>
    /// OpenWrite and OpenRead hand back FileStream objects that hold an open file handle. The
    /// caller owns each stream and must dispose it.
    /// </summary>
    FileStream OpenWrite(string path);
    FileStream OpenRead(string path);
    string[] GetFiles(string directoryPath);
    DirectoryInfo GetDirectoryInfo(string path);
    string ResolvePath(string relativePath);
    /// <summary>
    /// The library JSON members take a file name, not a full path like most other members here.
    /// </summary>
    void WriteLibraryJsonFile(string fileName, string jsonString);
    string ReadLibraryJsonFile(string fileName);
    bool CheckLibraryJsonFileExists(string fileName);
    List<string> GetSortedFilesPathList(string containingDirName);
}
