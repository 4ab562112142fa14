/*
 * Only holds a settable completion source; no code here creates or completes it.
 */
using ZalreTia.Interfaces.Helpers;
using System.Threading.Tasks;

namespace ZalreTia.Platforms.Android.Helpers
{
    public class PermissionHelper : IPermissionHelper
    {
        public TaskCompletionSource<bool> PermissionRequestTcs { get; set; }
    }
}
