/*
 * Single asynchronous call returning a list of PackageLicense entries.
 */
using ZalreTia.CommonNoninjectables.Classes; 

namespace ZalreTia.Interfaces.Services;

public interface ILicenseService
{
    Task<List<PackageLicense>> Get();
}
