/*
 * A plain holder for a dictionary of named string settings.
 */
using System.Collections.Generic;

namespace ZalreTia.Services.Helpers;

public class FileSettings
{
    public Dictionary<string, string> Settings;
}
