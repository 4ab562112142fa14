/*
 * Exposes a settable TaskCompletionSource<bool>, so one party can await its Task while another
 * completes it with true or false.
 */
namespace ZalreTia.Interfaces.Helpers;

public interface IPermissionHelper
{
    TaskCompletionSource<bool> PermissionRequestTcs { get; set; }
}
