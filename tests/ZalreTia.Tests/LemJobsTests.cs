/*
 * Drives the LEM screens, both time recording and piecework, end to end through the StandIns host
 * on a registered device. Each test joins shared step arrays, starting with NewLem, into one
 * command script through Run, then checks the text transcript. This class's After takes everything
 * from the last echo of a command to the end, so screens after it are included too. The upload
 * test finishes by reading the server's store.json and the signature files under the fixture
 * folder.
 */
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace ZalreTia.Tests;

/// <summary>
/// The LEM jobs (time recording and piecework) as a person runs them through the host, on the
/// seed's HEX jobsite.
/// </summary>
public class LemJobsTests : IClassFixture<StandIns>
{
    /// <summary>
    /// Opens the LEM list and adds a LEM; every test starts with these two steps.
    /// </summary>
    private static readonly string[] NewLem = { "tap LemListButton", "tap AddLemFromList" };

    // A work package on scaffold 000005 for its add-on requisition, with the team added.
    private static readonly string[] AddOnPackage =
    {
        "tap <WorkPackages>", "tap AddWkpgButton", "pick ScaffoldPicker 000005", "pick WorkTypePicker \"% Add-On\"",
        "pick RequisitionPicker \"0% - 000005-AD-01 / Team Anna\"", "type CompletionSlider 5", "tap AddWorkersAutomatically", "tap DoneTick"
    };

    // A mobilization package (no scaffold) with Ben and Dora, who is from outside the team.
    private static readonly string[] MobilizationPackage =
    {
        "tap <WorkPackages>", "tap AddWkpgButton", "pick WorkTypePicker Mobilization", "tap DoneTick",
        "tap \"Mobilization > WkpgWorkersManagementButton\"", "tap \"Worker Ben\"", "tap WorkerAdd",
        "type WorkerSearch Do", "tap \"Outside Dora\"", "tap DoneTick"
    };

    // A return of three anchors (article 100000) from that package, ready to sync.
    private static readonly string[] ReturnFromPackage =
    {
        "tap \"% Add-On - 000005 > EllipsisButton\"", "tap ReturnButton", "pick YardPicker \"Standing scaffolds\"", "tap DoneTick", "tap 1",
        "tap AddButton", "tap AddArticle", "pick ArticleNumberPicker 100000", "type QuantityInput 3", "tap DoneTick", "tap 0",
        "toggle ReadyToSynchSwitcher", "back"
    };

    /// <summary>
    /// Opens the add-on package's piecework and adds an entry from the material booked on it.
    /// ReturnFromPackage must run first, so that there is a booking to use.
    /// </summary>
    private static readonly string[] PieceworkFromMaterialBooking =
    {
        "tap \"% Add-On - 000005 > EllipsisButton\"", "tap WkpgPieceWorkButton", "tap AddButton", "tap UseMaterialBooking", "tap ApplyButton"
    };

    // A day the date picker allows, as the picker and the list show it.
    private static readonly DateTime Yesterday = DateTime.Today.AddDays(-1);
    /// <summary>
    /// Date pickers take the day typed as yyyy-MM-dd, while the list groups show the same day as
    /// M/d/yyyy.
    /// </summary>
    private static readonly string Typed = Yesterday.ToString("yyyy-MM-dd");

    private readonly StandIns _standIns;

    public LemJobsTests(StandIns standIns) => _standIns = standIns;

    /// <summary>
    /// Flattens the step arrays in order, so the shared sequences can be combined freely ahead of
    /// test-specific steps.
    /// </summary>
    private string Run(params string[][] steps) => _standIns.Host(_standIns.Registered(), steps.SelectMany(s => s).ToArray());

    /// <summary>
    /// The cut runs from the last occurrence of the command to the end of the transcript, and it
    /// matches the command as a prefix, so "photo" finds "photo &lt;path&gt;". If the command never
    /// ran, LastIndexOf gives -1 and the range throws.
    /// </summary>
    private static string After(string screen, string command) => screen[screen.LastIndexOf("> " + command, StringComparison.Ordinal)..];

    [Fact]
    public void LemListAddsGroupsByDateAndDeletes()
    {
        var screen = Run(NewLem, new[] { $"type DatePicker {Typed}", "back", "tap RemoveLemButton", "answer <OK>" });

        // After leaving the new LEM, the list groups it under its date and shows its team.
        Assert.Contains($"group \"{Yesterday:M/d/yyyy}\"", After(screen, "back"));
        Assert.Contains("- \"Team Anna\" #TeamLabel", After(screen, "back"));
        // Confirming the removal with OK leaves the list empty.
        Assert.Contains("list (0 items) #LemList", After(screen, "answer <OK>"));
    }

    [Fact]
    public void MetadataKeepsDateAndNotes()
    {
        // Leaving and then reopening the LEM through its team entry checks that the date and notes
        // were saved, not just shown.
        var screen = Run(NewLem, new[] { $"type DatePicker {Typed}", "type NotesEditor first day", "back", "tap \"Team Anna\"", "tap <Metadata>" });

        var reopened = After(screen, "tap <Metadata>");
        Assert.Contains($"date {Typed} #DatePicker", reopened);
        Assert.Contains("editor \"first day\" #NotesEditor", reopened);
    }

    [Fact]
    public void WeatherTakesSkyAndTemperature()
    {
        var screen = Run(NewLem, new[]
        {
            "tap <Weather>", "tap SunnyIcon", "tap TemperatureButton", "type TemperatureSlider 21",
            "back", "tap \"Team Anna\"", "tap <Weather>", "tap TemperatureButton", "back", "tap \"Team Anna\"", "tap <Weather>"
        });

        // Both checks use the screen after the slider, where choosing the sky has also filled the
        // comment editor.
        Assert.Contains("label \"21 °\"", After(screen, "type TemperatureSlider"));
        Assert.Contains("editor \"<Sunny>\" #CommentEditor", After(screen, "type TemperatureSlider"));
        // Turning the temperature off alone is kept.
        Assert.Contains("(disabled) #TemperatureSlider", After(screen, "tap <Weather>"));
    }

    [Fact]
    public void PeopleShowEachWorkerWithTotal()
    {
        var screen = Run(NewLem, MobilizationPackage, new[] { "tap <People>" });

        var people = After(screen, "tap <People>");
        // The team's worker is listed with a total of two hours, and the worker from outside the
        // team is listed as well.
        Assert.Contains("group \"Worker Ben\" #PeopleWorkerName | \"02<h> 00'\" #PeopleTotalTime", people);
        Assert.Contains("group \"Outside Dora\" #PeopleWorkerName", people);
    }

    [Fact]
    public void WorkPackageOnAScaffoldTakesTheTeam()
    {
        var screen = Run(NewLem, AddOnPackage);

        var list = After(screen, "tap DoneTick");
        // AddWorkersAutomatically brings the team into a package on a scaffold; the package total
        // then reads 24 hours and lists a team worker.
        Assert.Contains("group \"% Add-On - 000005\" #LabelToDisplayLabel | \"<Total>\" | \"24<h> 00'\"", list);
        Assert.Contains("- \"Worker Carl\" #PeopleWorkPackageName", list);
    }

    [Fact]
    public void ErectPackageAddsADeliveryForItsRequisition()
    {
        var screen = Run(NewLem, new[]
        {
            "tap <WorkPackages>", "tap AddWkpgButton", "pick ScaffoldPicker 000001", "pick WorkTypePicker \"% Erected\"",
            "pick RequisitionPicker \"0% - 000001-E-01 / Team Anna\"", "type CompletionSlider 5", "tap DoneTick",
            "tap \"% Erected - 000001 > EllipsisButton\"", "tap DeliveryButton"
        });

        // An erect package offers a delivery but no return.
        Assert.DoesNotContain("#ReturnButton", After(screen, "tap \"% Erected - 000001 > EllipsisButton\""));
        Assert.Contains("DeliveryMovementPage", After(screen, "tap DeliveryButton"));
        // The delivery page opens with the package's requisition preselected and locked.
        Assert.Contains("combo *000001-E-01* (disabled) #RequisitionPicker", After(screen, "tap DeliveryButton"));
    }

    [Fact]
    public void WorkPackageShowsItsFieldsAndWantsAWorkType()
    {
        var screen = Run(NewLem, new[] { "tap <WorkPackages>", "tap AddWkpgButton", "pick ScaffoldPicker 000001", "tap DoneTick" });

        var page = After(screen, "pick ScaffoldPicker");
        // Picking a scaffold fills in its project, locked, and its cost code; saving without a
        // work type is refused with an alert.
        Assert.Contains("combo *HEX* (disabled) #ProjectPicker", page);
        Assert.Contains("combo *Cost code 1* | Cost code 1b #CostCode1Picker", page);
        Assert.Contains("alert: \"<Information>\" \"<WorkTypeIsMandatory>\"", After(screen, "tap DoneTick"));
    }

    [Fact]
    public void WorkPackageScaffoldComesFromTheBarcode()
    {
        var screen = Run(NewLem, new[] { "tap <WorkPackages>", "tap AddWkpgButton", "tap BarcodeScanButton", "scan 000005", "tap BarcodeScanButton", "scan 999999" });

        // A scanned number that matches a scaffold selects it in the picker, while an unknown
        // number brings a not-found message that names it.
        Assert.Contains("combo *000005* | 000001 #ScaffoldPicker", After(screen, "scan 000005"));
        Assert.Contains("\"<Scaffold999999NotFound>\"", After(screen, "scan 999999"));
    }

    [Fact]
    public void CrewTakesAWorkerFromOutsideTheTeam()
    {
        var screen = Run(NewLem, MobilizationPackage, new[] { "tap \"Mobilization > WkpgWorkersManagementButton\"" });

        var crew = After(screen, "tap \"Mobilization > WkpgWorkersManagementButton\"");
        // Carriage returns are removed so that the two-line checkbox-and-label match holds
        // whatever line endings the transcript uses. The outside worker is checked and the other
        // team worker is not.
        Assert.Contains("checkbox [x] #WorkerMarked\n      label \"Outside Dora\"", crew.Replace("\r", ""));
        Assert.Contains("checkbox [ ] #WorkerMarked\n      label \"Worker Carl\"", crew.Replace("\r", ""));
    }

    [Fact]
    public void TimesheetRecalculatesAndStaysUsableWhenATimeIsConfirmedUnchanged()
    {
        var screen = Run(NewLem, MobilizationPackage, new[]
        {
            "tap \"Worker Ben\"", "type \"Worker Ben > WorkerTimeFrom\" 07:00", "type \"Worker Ben > WorkerTimeTo\" 15:00", "answer <Yes>",
            "type \"Worker Ben > WorkerTimeFrom\" 07:00", "back"
        });

        // A span from 07:00 to 15:00, confirmed with Yes, shows 8 standard hours.
        Assert.Contains("label \"08<h> 00\" #WorkerStandardTime", After(screen, "answer <Yes>"));
        // Re-entering the same start time must not lock the page: back still returns to the
        // timesheet, whose total then reads 16 hours.
        Assert.Contains("TimeRecordingTabPage", After(screen, "back"));
        Assert.Contains("\"16<h> 00'\" #TotalHours", After(screen, "back"));
    }

    [Fact]
    public void WorkerHoursTakeOvertime()
    {
        var screen = Run(NewLem, MobilizationPackage, new[] { "tap \"Worker Ben\"", "tap \"Worker Ben\"", "type OTDTOvertimeSlider 4", "tap DoneTick" });

        Assert.Contains("WorkerHoursPage", After(screen, "tap \"Worker Ben\""));
        Assert.Contains("\"05<h> 00'\" #TotalHours", After(screen, "tap DoneTick"));
    }

    [Fact]
    public void WorkPackageHoursGoToEveryWorker()
    {
        var screen = Run(NewLem, MobilizationPackage, new[] { "tap \"Worker Ben\"", "tap HoursWkpgButton", "type OTDTDoubleTimeSlider 4", "tap DoneTick" });

        var sheet = After(screen, "tap DoneTick");
        // Double time set on the package goes to both of its workers, so the double-time entry
        // appears exactly twice.
        Assert.Contains("\"06<h> 00'\" #TotalHours", sheet);
        Assert.Equal(2, sheet.Split("time 01:00 #WorkerDoubleTime").Length - 1);
    }

    [Fact]
    public void WorkerOutsideTheTimeFrameIsTold()
    {
        var screen = Run(NewLem, MobilizationPackage, new[]
        {
            "tap \"Worker Ben\"", "type \"Worker Ben > WorkerTimeFrom\" 07:00", "type \"Worker Ben > WorkerTimeTo\" 08:00", "answer <No>",
            "tap \"Worker Ben > WorkerValidationButton\""
        });

        // After a one-hour span answered with No, the worker's validation button reports an issue
        // asking for the working hours to be cut by one hour.
        Assert.Contains("\"<WorkPackageIssues>\" \"<PleaseDecreaseTheWorkingHoursBy01:00>\"", After(screen, "tap \"Worker Ben > WorkerValidationButton\""));
    }

    [Fact]
    public void PicturesTakeAPhotoFromTheCameraThatOpensAndIsDeleted()
    {
        var photo = Path.Combine(_standIns.Folder, "photo.png");
        // A small picture file for the photo command to hand back as the camera's shot.
        File.WriteAllBytes(photo, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAACgAAAAeCAIAAADRv8uKAAAAKUlEQVR4nO3NoQ0AAAwCMP5/ensBh2lS31wysVnFYrFYLBaLxWKxWFx5Pp2rjeB5c/4AAAAASUVORK5CYII="));

        var screen = Run(NewLem, AddOnPackage, new[]
        {
            "tap \"% Add-On - 000005 > EllipsisButton\"", "tap WkpgPicturesButton", "tap AddButton", "tap AddFromCameraByIcon", $"photo {photo}", "tap Image", "tap <U+F2ED>", "answer <OK>"
        });

        // The pictures page starts empty, shows the photo as a tappable image, opens PicturePage
        // on tap, and is empty again once the deletion is confirmed.
        Assert.Contains("<NoPhotoDocumentationYet>", After(screen, "tap WkpgPicturesButton"));
        Assert.Contains("image [StreamImageSource] (tap) #Image", After(screen, "photo"));
        Assert.Contains("PicturePage", After(screen, "tap Image"));
        Assert.Contains("<NoPhotoDocumentationYet>", After(screen, "answer <OK>"));
    }

    [Fact]
    public void SignaturesAreKeptPerKind()
    {
        var screen = Run(NewLem, MobilizationPackage, new[]
        {
            "tap <Signatures>", "tap CustomerSignatureButton", "draw SignatureView 10,10 50,40 90,20", "tap DoneTick"
        });

        // The signature page's title names the kind of signature being taken.
        Assert.Contains("\"<Signature> - <Customer>\" SignaturePage", After(screen, "tap CustomerSignatureButton"));
        var tab = After(screen, "tap DoneTick");
        // Only the customer signature is marked signed; the foreman's still shows Sign.
        Assert.Contains("button [<Sign>] #ForemanSignatureButton", tab);
        Assert.Contains("button [<Signed>] #CustomerSignatureButton", tab);
    }

    [Fact]
    public void PieceworkTakesAnAccessoryAndTheCountSheet()
    {
        var screen = Run(NewLem, AddOnPackage, new[]
        {
            "tap \"% Add-On - 000005 > EllipsisButton\"", "tap WkpgPieceWorkButton", "tap AddButton", "tap AddAccessory", "tap DoneTick", "answer <OK>",
            "pick DescriptionPicker Anchor", "type QuantityValue 3", "tap DoneTick", "tap AddButton", "tap UseCountSheet",
            "type \"Anchor > QuantityValue\" 5", "back"
        });

        // The description-mandatory message comes from the first DoneTick, not the last, so it is
        // searched for across the whole transcript.
        Assert.Contains("<DescriptionIsMandatory>", screen);
        Assert.Contains("label \"Anchor\" #Label", After(screen, "tap UseCountSheet"));
        // The count sheet edits the same Anchor line, and its quantity of 5 remains after going
        // back.
        Assert.Contains("number \"5\" #QuantityValue", After(screen, "back"));
    }

    [Fact]
    public void PieceworkTakesTheMaterialBookedOnTheWorkPackageOnce()
    {
        var screen = Run(NewLem, AddOnPackage, ReturnFromPackage, PieceworkFromMaterialBooking, new[] { "tap AddButton" });

        // The booking offered is the three anchors returned in ReturnFromPackage. Applying it
        // fills in a quantity of 3 and disables the button, so the booking can be taken only once.
        Assert.Contains("\"Anchor\" #ArticleDescriptionLabel | \"3\" #QuantityLabel", After(screen, "tap UseMaterialBooking"));
        Assert.Contains("number \"3\" #QuantityValue", After(screen, "tap ApplyButton"));
        Assert.Contains("button [<UseMaterialBooking>] (disabled)", After(screen, "tap ApplyButton"));
    }

    [Fact]
    public void UnsignedPieceworkIsToldAsWhatKeepsThePackageFromSync()
    {
        var screen = Run(NewLem, AddOnPackage, new[]
        {
            "tap \"% Add-On - 000005 > EllipsisButton\"", "tap WkpgPieceWorkButton", "tap AddButton", "tap AddAccessory",
            "pick DescriptionPicker Anchor", "type QuantityValue 3", "tap DoneTick", "back", "tap \"% Add-On - 000005 > SyncBreakingsButton\""
        });

        // The package's sync-breakings button names unsigned piecework as what keeps it from sync.
        Assert.Contains("alert: \"<WorkPackageIssues>\" \"<PieceworkIsNotSigned>\"", After(screen, "tap \"% Add-On - 000005 > SyncBreakingsButton\""));
    }

    [Fact]
    public void PieceworkIsSigned()
    {
        var screen = Run(NewLem, AddOnPackage, new[]
        {
            "tap \"% Add-On - 000005 > EllipsisButton\"", "tap WkpgPieceWorkButton", "tap AddButton", "tap AddAccessory",
            "pick DescriptionPicker Anchor", "type QuantityValue 3", "tap DoneTick", "tap 1", "tap SignatureButton",
            "draw SignatureView 10,10 40,40 80,10", "tap DoneTick"
        });

        // Drawing on the piecework's signature view and confirming marks the piecework signed.
        Assert.Contains("button [<Signed>] #SignatureButton", After(screen, "tap DoneTick"));
    }

    [Fact]
    public void ReadyLemIsUploadedWithItsPartsAndComesBackLockedUnderItsServerId()
    {
        // Signs the piecework and the foreman signature, goes back, and runs sync with a wait
        // before reopening the uploaded LEMs.
        var screen = Run(NewLem, AddOnPackage, ReturnFromPackage, PieceworkFromMaterialBooking, new[]
        {
            "tap 1", "tap SignatureButton", "draw SignatureView 10,10 40,40 80,10", "tap DoneTick", "back",
            "tap <Signatures>", "tap ForemanSignatureButton", "draw SignatureView 10,10 50,40 90,20", "tap DoneTick",
            "back", "back", "tap LemListButton", "back", "tap SynchronizationButton", "wait 3", "back", "tap LemListButton", "tap ShowUploadedLemsButton", "tap PadlockIcon"
        });

        var list = After(screen, "tap ShowUploadedLemsButton");
        Assert.Contains("<TimeRecordingIsReadOnlyAfterSynchronization>", After(screen, "tap PadlockIcon"));
        // The uploaded LEM's label carries its server id, which is what links it to the store's
        // rows.
        var id = Regex.Match(list, "\"<LEMLabelId> : (\\d+)\" #LemLabel").Groups[1].Value;
        // An uploaded LEM shows a padlock and can no longer be removed; tapping the padlock says
        // time recording is read-only.
        Assert.Contains("#PadlockIcon", list);
        Assert.DoesNotContain("#RemoveLemButton", list);
        var store = JObject.Parse(File.ReadAllText(Path.Combine(_standIns.Folder, "server", "store.json")))["Jobsites"]["1"];
        var package = (string)store["WorkPackages"].Single(w => (string)w["LemId"] == id)["Id"];
        // The package is expected to have three worker-hour rows, one movement from the return and
        // one piecework entry, and the foreman's signature file is named with the LEM's server id.
        Assert.Equal(3, store["WorkerHours"].Count(h => (string)h["WorkPackageId"] == package));
        Assert.Single(store["MovementList"], m => (string)m["WorkPackageId"] == package);
        Assert.Single(store["PieceworkWorkPackageList"], p => (string)p["WorkPackageId"] == package);
        Assert.True(File.Exists(Path.Combine(_standIns.Folder, "server", "signatures", $"lem-{id}-1.png")));
    }
}
