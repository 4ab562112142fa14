/*
 * Loads license entries for the app's packages from JSON embedded resources in this assembly,
 * choosing the Android or the iOS list of resource names. Get reloads all resources into the
 * shared _packageLicenses field on every call, then replaces that field with a copy holding one
 * entry per package name and version.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Reflection;
using Newtonsoft.Json;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.Enums;
using Platform = ZalreTia.CommonNoninjectables.Enums.Platform;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Services;

namespace ZalreTia.Services.Services;

public class LicenseService : ILicenseService
{
    #region -----Class members-----

    private readonly IConstService _constService;
    private readonly IDeviceHelper _deviceHelper;
    /// <summary>
    /// Result of the latest Get; replaced on each call.
    /// </summary>
    private List<PackageLicense> _packageLicenses;

    #endregion


    #region -----Constructors-----

    public LicenseService(
        IConstService constService,
        IDeviceHelper deviceHelper)
    {
        _constService = constService;
        _deviceHelper = deviceHelper;
    }

    #endregion


    #region -----Public methods-----

    public async Task<List<PackageLicense>> Get()
    {
        await ReadLicensesFile();
        // Has to run after loading, since it works on the field ReadLicensesFile fills.
        RemoveDuplicates();
        return _packageLicenses;
    }

    #endregion


    #region -----Private methods-----

    public async Task ReadLicensesFile()
    {
        _packageLicenses = new List<PackageLicense>();
        // Any platform other than Android takes the iOS list.
        string[] resources = _deviceHelper.Platform == Platform.Android
            ? _constService.LicenseResource.AndroidSpecificNames
            : _constService.LicenseResource.iOSSpecificNames;
        foreach (string path in resources)
        {
            var assembly = typeof(LicenseService).GetTypeInfo().Assembly;
            using (Stream stream = assembly.GetManifestResourceStream(path))
            {
                // A missing resource stops the whole load with an exception.
                if (stream == null)
                {
                    throw new NullReferenceException($"assembly.GetManifestResourceStream({path}) returned null");
                }

                string data;
                using (var reader = new StreamReader(stream))
                {
                    data = await reader.ReadToEndAsync();
                }

                List<PackageLicense> packageLicensesDeserialized = JsonConvert.DeserializeObject<List<PackageLicense>>(data);
                // Entries from all resources are appended in resource order, duplicates included.
                _packageLicenses.AddRange(packageLicensesDeserialized);
            }
        }
    }

    private void RemoveDuplicates()
    {
        List<PackageLicense> packageLicensesDistinct = new List<PackageLicense>();
        // GroupBy keeps first-appearance order, so the first entry of each name and version
        // survives. Example: (Foo 1.0), (Bar 3), (Foo 1.0), (Foo 2.0) gives (Foo 1.0), (Foo 2.0),
        // (Bar 3).
        var groupedByName = _packageLicenses.GroupBy(x => x.PackageName).ToList();
        foreach (var group in groupedByName)
        {
            var groupedByVersion = group.GroupBy(x => x.PackageVersion).ToList();
            foreach (var subGroup in groupedByVersion)
            {
                packageLicensesDistinct.Add(subGroup.First());
            }
        }

        _packageLicenses = packageLicensesDistinct;
    }

    #endregion
}
