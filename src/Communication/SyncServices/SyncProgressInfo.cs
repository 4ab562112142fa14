/*
 * Holds sync progress: the current step, the total item count and the number of the item being
 * processed.
 */
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Communication.SyncServices;

namespace ZalreTia.Communication.SyncServices;

public class SyncProgressInfo : ISyncProgressInfo
{
    public SyncStep SyncStep { get; set; }
    public int ItemsTotal { get; set; }
    public int ItemNumber { get; set; }
}
