/*
 * Three download states; Downloading is zero and so the default value.
 */
namespace ZalreTia.CommonNoninjectables.Enums;

public enum DownloadStateEnum
{
    Downloading,
    DownloadSucceeded,
    DownloadFailed,
}
