/*
 * Drives the app through the host process with scripted taps, typed entries and menu answers, then
 * checks the printed screen text for the expected pages, controls and alerts. Each test uses
 * either a fresh copy of a registered device from the shared StandIns fixture or a new empty data
 * folder, so no test sees another's device files. Most assertions cut the output with After, so
 * each check sees only what one command produced. RegisteredPointingAt rewrites a copied device's
 * stored server port to test servers that refuse or never answer.
 */
namespace ZalreTia.Tests;

/// <summary>
/// The setup and housekeeping jobs (J0–J10) run through the host as a person runs them.
/// </summary>
public class SetupJobsTests : IClassFixture<StandIns>
{
    /// <summary>
    /// One fixture instance serves every test in this class, so its server and its registered
    /// device are set up only once.
    /// </summary>
    private readonly StandIns _standIns;

    public SetupJobsTests(StandIns standIns) => _standIns = standIns;

    // A registered device whose stored server address names another port of this machine.
    private string RegisteredPointingAt(int port)
    {
        // Registered hands back a new copied folder on each call, so rewriting its settings leaves
        // other tests' devices untouched.
        var device = _standIns.Registered();
        var settings = Path.Combine(_standIns.Folder, device, "files", "currentJobsiteAppSettings.json");
        // Every ":{Port}/" in the stored settings becomes ":{port}/". If the file holds no such
        // text, nothing changes and the device still points at the running server.
        File.WriteAllText(settings, File.ReadAllText(settings).Replace($":{_standIns.Port}/", $":{port}/"));
        return device;
    }

    /// <summary>
    /// Keeps the output from the last echo "&gt; command" to the end. With a repeated command, only
    /// the text from its final use is kept. A command never echoed gives -1, and the slice throws,
    /// which fails the test.
    /// </summary>
    private static string After(string screen, string command) => screen[screen.LastIndexOf("> " + command, StringComparison.Ordinal)..];

    [Fact]
    public void LandingMenuOffersTheJobsAndOpensItsActions()
    {
        // Answering About closes the action sheet, so only the part after that answer should show
        // the About page.
        var screen = _standIns.Host(_standIns.Registered(), "tap Menu", "answer About");

        Assert.Contains("button [Inspections] #InspectionListButton", screen);
        Assert.Contains("action sheet: \"Menu\" answers: [Change Jobsite] [Settings] [View Log] [Privacy Policy] [Help] [About] [Cancel]", screen);
        Assert.Contains("\"Application information\" AboutPage", After(screen, "answer About"));
    }

    [Fact]
    public void RegisterRefusesAnUnknownSiteCodeAndAWrongPasswordThenOffersTheUsersJobsites()
    {
        // A new GUID folder name gives the host an empty data folder, so this device starts
        // unregistered. The first attempt uses an unknown site code and raises the validation
        // alert that "answer OK" dismisses. The second uses a wrong password, and the third uses
        // the right one.
        var screen = _standIns.Host("register-" + Guid.NewGuid().ToString("N"),
            "tap RegisterButton", "type RegisterIdEntry nope", "type RegisterPasswordEntry hex-2024", "tap RegisterButton",
            "answer OK", "type RegisterIdEntry hex", "type RegisterPasswordEntry wrong", "tap RegisterButton",
            "type RegisterPasswordEntry hex-2024", "tap RegisterButton");

        Assert.Contains("\"Validation\" \"Validation has failed or was not possible. Please try again later\"", screen);
        // The window runs from typing the wrong password up to the final retyping of the password.
        // It covers only the refused attempt.
        var refused = screen[screen.IndexOf("> type RegisterPasswordEntry wrong", StringComparison.Ordinal)..screen.LastIndexOf("> type RegisterPasswordEntry", StringComparison.Ordinal)];
        // Carriage returns are stripped so the newline in the expected text also matches output
        // with CRLF line endings. A refused tap must leave the Register page showing.
        Assert.Contains("> tap RegisterButton\n=== \"Register\" RegisterPage", refused.Replace("\r", ""));
        Assert.DoesNotContain("ChangeJobsitePage", refused);
        // The last tap of RegisterButton is the successful third attempt.
        var chooser = After(screen, "tap RegisterButton");
        Assert.Contains("ChangeJobsitePage", chooser);
        Assert.Contains("\"HEX jobsite\"", chooser);
        Assert.Contains("\"Second jobsite\"", chooser);
    }

    [Fact]
    public void ChangeJobsiteStartsTheAppOnTheChosenJobsite()
    {
        var screen = _standIns.Host(_standIns.Registered(),
            "tap Menu", "answer \"Change Jobsite\"", "tap \"Second jobsite > Choose\"", "tap Menu", "answer \"Change Jobsite\"");

        // The landing text is cut off at the next Menu tap so that only the freshly chosen
        // jobsite's page is checked.
        var landing = After(screen, "tap \"Second jobsite > Choose\"");
        landing = landing[..landing.IndexOf("> tap Menu", StringComparison.Ordinal)];
        // Second jobsite has not been downloaded yet, so the download control shows and the
        // synchronization control does not.
        Assert.Contains("#DownloadButton", landing);
        Assert.DoesNotContain("#SynchronizationButton", landing);
        // On the second visit, the chosen jobsite shows as the current label and the other jobsite
        // as a row.
        var chooser = After(screen, "answer \"Change Jobsite\"");
        Assert.Contains("label \"Second jobsite\"", chooser);
        Assert.Contains("| \"HEX jobsite\" |", chooser);
    }

    [Fact]
    public void PrivacyPolicyOpensThePdfAndAcceptGoesBack()
    {
        var screen = _standIns.Host(_standIns.Registered(), "tap Menu", "answer \"Privacy Policy\"", "tap ViewButton", "tap AcceptButton");

        Assert.Contains("(the phone opens file ", screen);
        Assert.Contains("PrivacyPolicy.pdf)", screen);
        Assert.Contains("\"HEX jobsite\" LandingDetailPage", After(screen, "tap AcceptButton"));
    }

    [Fact]
    public void FirstDownloadOfTheSecondJobsiteOpensItsJobs()
    {
        var screen = _standIns.Host(_standIns.Registered(),
            "tap Menu", "answer \"Change Jobsite\"", "tap \"Second jobsite > Choose\"", "tap DownloadButton", "back");

        // The download is judged by the sync label on the page that the download tap opened.
        Assert.Contains("label \"Completed\" #SyncLabel", After(screen, "tap DownloadButton"));
        // After the download, going back shows the Second jobsite landing page, which now offers
        // synchronization.
        var landing = After(screen, "back");
        Assert.Contains("\"Second jobsite\" LandingDetailPage", landing);
        Assert.Contains("#SynchronizationButton", landing);
    }

    [Fact]
    public void SynchronizeUploadsANewInspectionAndShowsTheSummary()
    {
        // This creates one inspection for scaffold 000001, found by typing 0000 in the picker. Its
        // planned date is three days ahead. It is marked ready to sync, and the test visits the
        // chooser before and after synchronizing.
        var screen = _standIns.Host(_standIns.Registered(),
            "tap InspectionListButton", "tap AddButton", "type ScaffoldPicker 0000", "pick ScaffoldPicker 000001",
            "type PlannedInspectionDatePicker " + DateTime.Today.AddDays(3).ToString("yyyy-MM-dd"), "toggle ReadyToSynchSwitcher", "back", "back",
            "tap Menu", "answer \"Change Jobsite\"", "back", "tap SynchronizationButton", "back", "tap Menu", "answer \"Change Jobsite\"");

        // This check runs on the whole output, because the pending count shows before the
        // synchronization. The last chooser visit, after it, must read Fully synchronized instead.
        Assert.Contains("\"1 unsynchronized items, including inspections: 1\"", screen);
        var summary = After(screen, "tap SynchronizationButton");
        Assert.Contains("\"Summary\" SynchronizationPage", summary);
        Assert.Contains("group \"Inspection ID ", summary);
        Assert.Contains("label \"Fully synchronized\"", After(screen, "answer \"Change Jobsite\""));
    }

    [Fact]
    public void SynchronizeTellsWhenTheServerIsNotReachable()
    {
        // The copied device is pointed at loopback port 1, and the test expects the unreachable
        // alert.
        var device = RegisteredPointingAt(1);

        var screen = _standIns.Host(device, "tap SynchronizationButton");

        Assert.Contains("alert: \"Server not reachable\" \"Please try again later\"", After(screen, "tap SynchronizationButton"));
    }

    [Fact]
    public void SynchronizeIsCancelledWhileTheServerDoesNotAnswer()
    {
        // Port 0 lets the system pick a free port. The listener queues connections but never reads
        // or replies, so the app's request hangs instead of failing. The using declaration keeps
        // it open until the test ends.
        using var silent = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        silent.Start();
        var device = RegisteredPointingAt(((System.Net.IPEndPoint)silent.LocalEndpoint).Port);

        // A 2-second settle time, instead of the default 10, lets the host print while the request
        // still hangs, before Cancel is tapped.
        var screen = _standIns.Host(device, 2, "tap SynchronizationButton", "tap Cancel");

        Assert.Contains("label \"Checking internet connection...\"", After(screen, "tap SynchronizationButton"));
        Assert.Contains("label \"Cancelling...\"", After(screen, "tap Cancel"));
    }

    [Fact]
    public void SettingsRefuseAnUnreachableServerAndResetTheApp()
    {
        var device = _standIns.Registered();
        // The typed address names port 1. The validation alert is answered with OK, and then the
        // app is reset.
        var screen = _standIns.Host(device,
            "tap Menu", "answer Settings", "type ServerUrlEntry https://127.0.0.1:1/jobsite-hex/api/", "answer OK", "tap ResetAppButton");
        // A second run with no commands shows what the reset left in the same data folder.
        var restarted = _standIns.Host(device);

        Assert.Contains("alert: \"Validation\"", screen);
        // The refused address is not kept, and the entry shows the fixture's real server port
        // again.
        Assert.Contains($"entry \"https://127.0.0.1:{_standIns.Port}/jobsite-hex/api/\" #ServerUrlEntry", After(screen, "answer OK"));
        Assert.Contains("the app closed itself", After(screen, "tap ResetAppButton"));
        Assert.Contains("#RegisterButton", restarted);
    }

    [Fact]
    public void RegisteringAgainAfterAResetOffersTheJobsites()
    {
        var device = _standIns.Registered();
        // The reset run's output is not needed here, only its effect on the device folder.
        _standIns.Host(device, "tap Menu", "answer Settings", "tap ResetAppButton");

        // This registers with the same site code and password that Registered uses.
        var screen = _standIns.Host(device,
            "tap RegisterButton", "type RegisterIdEntry hex", "type RegisterPasswordEntry hex-2024", "tap RegisterButton");

        var chooser = After(screen, "tap RegisterButton");
        Assert.Contains("| \"HEX jobsite\" |", chooser);
        Assert.Contains("| \"Second jobsite\" |", chooser);
    }

    [Fact]
    public void SendLogsUploadsTheLogsAndSaysSo()
    {
        var screen = _standIns.Host(_standIns.Registered(), "tap Menu", "answer \"View Log\"", "tap SendLogs");

        Assert.Contains("alert: \"Success\" \"Logs has been synchronized successfully\"", After(screen, "tap SendLogs"));
    }

    [Fact]
    public void ViewLogShowsTheLastLogAndFiltersItsLevels()
    {
        // Turning ShowInfosSwitch off after reading the last log should hide its information rows.
        var screen = _standIns.Host(_standIns.Registered(), "tap Menu", "answer \"View Log\"", "tap ReadLastLogButton", "toggle ShowInfosSwitch");

        // The log's first information line shows when the last log is read.
        Assert.Contains("\"[INF]\" | \"DiagnosticService.InitializeLoggerManager: Creating new log file\"", After(screen, "tap ReadLastLogButton"));
        Assert.DoesNotContain("\"[INF]\"", After(screen, "toggle ShowInfosSwitch"));
    }

    [Fact]
    public void AboutShowsTheVersionAndTheThirdPartyLicences()
    {
        // Tapping a library row opens its licence address.
        var screen = _standIns.Host(_standIns.Registered(), "tap Menu", "answer About", "tap \"Libraries and licenses\"", "tap Newtonsoft.Json");

        Assert.Contains("label \"Version 1.0.0\"", screen);
        var licences = After(screen, "tap \"Libraries and licenses\"");
        Assert.Contains("- \"Newtonsoft.Json\" | \"13.0.4\" | \"MIT\"", licences);
        Assert.Contains("- \"Telerik.Maui.Controls\" | \"stand-in\"", licences);
        // Newtonsoft.Json's MIT licence maps to the public NuGet licence page.
        Assert.Contains("(the phone opens https://licenses.nuget.org/MIT)", After(screen, "tap Newtonsoft.Json"));
    }

    [Fact]
    public void HelpOpensTheHelpPageWithAToken()
    {
        var screen = _standIns.Host(_standIns.Registered(), "tap Menu", "answer Help");

        // Only the address prefix, built from the fixture's port, is checked, so the token's value
        // does not matter.
        Assert.Contains($"(the phone opens https://127.0.0.1:{_standIns.Port}/jobsite-hex/MobileHelp/HelpForMobile?token=", screen);
    }
}
