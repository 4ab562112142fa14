/*
 * Plain row data for one package license: name, version, license type and link.
 */
namespace ZalreTia.ViewModel.About
{
    public class PackageLicenseViewModel
    {
        public string PackageName { get; set; }

        public string PackageVersion { get; set; }

        public string LicenseType { get; set; }

        public string LicenseUrl { get; set; }
    }
}
