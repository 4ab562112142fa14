/*
 * Carries the metadata and pass code strings for a device registration.
 */
using ZalreTia.Communication.Interfaces;
namespace ZalreTia.Communication;

public class DeviceRegistrationDto 
{
    public string Metadata { get; set; }
    public string PassCode { get; set; }
}
