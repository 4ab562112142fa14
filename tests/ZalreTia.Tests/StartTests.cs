/*
 * Starts the host with no commands and checks the first screen for an empty device and for a
 * registered copy.
 */
namespace ZalreTia.Tests;

public class StartTests : IClassFixture<StandIns>
{
    private readonly StandIns _standIns;

    public StartTests(StandIns standIns) => _standIns = standIns;

    [Fact]
    public void NewDeviceStartsOnTheLandingPageAskingToRegister()
    {
        // Each test class gets its own fixture and temp folder, so "new-device" starts empty.
        var screen = _standIns.Host("new-device");

        Assert.Contains("LandingDetailPage", screen);
        Assert.Contains("#RegisterButton", screen);
        Assert.DoesNotContain("crashed", screen);
    }

    [Fact]
    public void RegisteredDeviceOpensTheJobsItsRightsAllow()
    {
        // A registered copy already has the HEX jobsite's data, so synchronization is offered and
        // registration is not.
        var screen = _standIns.Host(_standIns.Registered());

        Assert.Contains("\"HEX jobsite\" LandingDetailPage", screen);
        Assert.Contains("#SynchronizationButton", screen);
        Assert.DoesNotContain("#RegisterButton", screen);
    }
}
