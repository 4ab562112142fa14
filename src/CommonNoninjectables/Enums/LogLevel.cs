/*
 * Log levels numbered 1 to 5, each with a bracketed three-letter tag as its Description.
 */
using System.ComponentModel;

namespace ZalreTia.CommonNoninjectables.Enums;

public enum LogLevel
{
    [Description("[DBG]")] Debug = 1,
    [Description("[INF]")] Info = 2,
    [Description("[WRN]")] Warn = 3,
    [Description("[ERR]")] Error = 4,
    [Description("[FTL]")] Fatal = 5
}
