namespace ZalreTia.CommonNoninjectables.Classes
{
    /// <summary>
    /// One third-party package as listed in the embedded licence files.
    /// </summary>
    public class PackageLicense
    {
        public string PackageName { get; set; }
        public string PackageVersion { get; set; }
        public string LicenseType { get; set; }
        public string LicenseUrl { get; set; }
    }
}
