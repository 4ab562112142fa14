/*
 * Runs the scaffold gallery, search, detail, estimation, picture and barcode jobs through
 * _standIns.Host, passing the commands as separate arguments, and checks the printed screens.
 * Picture writes one shared PNG into the fixture folder under a lock on the fixture. Last drops a
 * trailing quit line and keeps the last command line together with its screen. After finds the
 * last occurrence of a command and starts just past its line.
 */
using SkiaSharp;

namespace ZalreTia.Tests;

/// <summary>
/// The scaffold jobs and the shared picture and scan tools (J50–J56), run through the host as a
/// person runs them on a registered device with the seed's data.
/// </summary>
public class ScaffoldJobsTests : IClassFixture<StandIns>
{
    private readonly StandIns _standIns;

    public ScaffoldJobsTests(StandIns standIns) => _standIns = standIns;

    [Fact]
    public void GalleryAddsScaffoldsByScanAndSearchAndTakesPicturesFromCameraAndGallery()
    {
        // Scans the unknown code 999999, then scans 000005 and takes a photo. It then searches
        // "1", picks 000001 and adds a photo, collapses all groups and reopens 000001.
        var picture = Picture();
        var screen = _standIns.Host(_standIns.Registered(),
            "tap ScaffoldGalleryButton",
            "tap AddButton", "tap BarcodeScan", "scan 999999", "answer <OK>",
            "tap AddButton", "tap BarcodeScan", "scan 000005", $"photo {picture}", "tap TakePhoto",
            "tap AddButton", "tap AddScaffold", "type ScaffoldSearchBar 1", "tap 000001", "tap AddPhoto", $"photo {picture}",
            "tap <Collapse>", "tap GalleryScaffoldId");

        Assert.Contains("\"<Scaffold999999NotFound>\"", screen);
        var last = Last(screen);
        Assert.Contains("ScaffoldGalleryPage", last);
        Assert.Contains("\"000001\" #GalleryScaffoldId", last);
        Assert.Contains("\"000005\" #GalleryScaffoldId", last);
        // Collapsed all, then opened 000001 again: only its picture shows.
        Assert.Equal(1, Count(last, "#Image"));
        // After takes the last photo command, the one for 000001, when both scaffolds' pictures
        // are still showing.
        Assert.Equal(2, Count(After(screen, $"photo {picture}"), "#Image"));
    }

    [Fact]
    public void GalleryHidesUploadedPicturesUntilAskedToShowThem()
    {
        // A picture taken for 000005 is uploaded by the sync before the gallery is opened again.
        var screen = _standIns.Host(_standIns.Registered(),
            "tap ScaffoldGalleryButton", "tap AddButton", "tap AddScaffold", "type ScaffoldSearchBar 5", "tap 000005",
            $"photo {Picture()}", "tap TakePhoto", "back", "tap SynchronizationButton", "back",
            "tap ScaffoldGalleryButton", "tap ShowUploadedButton");

        // The last gallery opening is the one after the sync, when uploaded pictures are hidden.
        var beforeShow = After(screen, "tap ScaffoldGalleryButton");
        Assert.Contains("\"<UploadedImagesAreHidden>\"", beforeShow);
        Assert.DoesNotContain("#Image", beforeShow);
        Assert.Contains("\"<UploadedImagesAreVisible>\"", Last(screen));
        Assert.Contains("#Image", Last(screen));
    }

    [Fact]
    public void ScaffoldSearchFindsScaffoldsByLabel()
    {
        // "42" matches no scaffold, while "0000" matches both 000001 and 000005.
        var screen = _standIns.Host(_standIns.Registered(),
            "tap ScaffoldDetailSearchButton", "type ScaffoldSearchBar 42", "type ScaffoldSearchBar 0000");

        // The no-result label must follow on the line right below the search bar.
        Assert.Contains("search \"42\" #ScaffoldSearchBar\n  label \"<NoScaffoldsFound>\"", screen);
        var last = Last(screen);
        Assert.Contains("list (2 items) #ScaffoldList", last);
        Assert.Contains("- \"000001\" | \"Scaffold 000001\" | \"HEX / HEX010\"", last);
        Assert.Contains("- \"000005\" | \"Scaffold 000005\" | \"HEX / HEX010\"", last);
    }

    [Fact]
    public void ScaffoldDetailShowsTheScaffoldRefreshesAndLogsTheDaysWorkForTheSync()
    {
        // Scans the unknown 777, then opens 000005, switches tabs and refreshes. The first
        // work-log tap is confirmed with Yes; the second only reports that the day is already
        // logged. A sync then sends the log.
        var screen = _standIns.Host(_standIns.Registered(),
            "tap ScaffoldDetailBarcodeButton", "scan 777", "answer <OK>",
            "tap ScaffoldDetailBarcodeButton", "scan 000005", "tap <StandingMaterial>", "tap <ScaffoldDetail>",
            "tap <DisplayedDataMayNotBeUpToDateTapToUpdate>",
            "tap ScaffoldWorkLogButton", "answer <Yes>", "tap ScaffoldWorkLogButton", "answer <OK>",
            "back", "tap SynchronizationButton");

        Assert.Contains("\"<Scaffold777NotFound>\"", screen);
        Assert.Contains("=== \"<ScaffoldDetail> - 000005\"", screen);
        Assert.Contains("- \"<LocationOnJobsite>\" | \"Pipe rack 5\"", screen);
        Assert.Contains("- \"100000\" #ArticleNumberLabel | \"55.320\" #CalculatedWeightLabel | \"KOPFSTIEL UVH 100\" #ArticleDescriptionLabel | \"12\" #QuantityLabel", screen);
        // Tapping the out-of-date banner refreshes the detail, so the banner is gone.
        Assert.DoesNotContain("<DisplayedDataMayNotBeUpToDateTapToUpdate>", After(screen, "tap <DisplayedDataMayNotBeUpToDateTapToUpdate>"));
        Assert.Contains("\"<DailyScaffoldUseIsAlreadyLogged>\"", screen);
        var store = File.ReadAllText(Path.Combine(_standIns.Folder, "server", "store.json"));
        // {{ escapes a brace in the interpolated pattern. The server must hold a log for scaffold
        // "5" dated today in yyyy-MM-dd form.
        Assert.Matches($"\"ScaffoldWorkLogs\": \\[\\s*\\{{\\s*\"ScaffoldId\": \"5\",\\s*\"Day\": \"{DateTime.Today:yyyy-MM-dd}\"", store);
    }

    [Fact]
    public void EstimationsOfTheScaffoldAreGroupedByRequisition()
    {
        // 000001 has no estimations, while 000005's estimations are listed and one of them is
        // opened.
        var screen = _standIns.Host(_standIns.Registered(),
            "tap ScaffoldDetailSearchButton", "type ScaffoldSearchBar 1", "tap 000001", "tap xr_app_invoke.png", "back", "back",
            "tap ScaffoldDetailSearchButton", "type ScaffoldSearchBar 5", "tap 000005", "tap xr_app_invoke.png", "tap \"Estimate 000005-AD-01\"");

        Assert.Contains("label \"<ListIsEmpty>\" #EmptyListIndicator", screen);
        var last = Last(screen);
        Assert.Contains("(the phone opens cyterex://estimationid/2/)", last);
        // The raw string loses the indentation set by its closing quotes, and Replace("\r", "")
        // leaves the "\n" line ends the transcript uses.
        Assert.Contains("""
                group "000005-E-01"
                  - "Estimate 000005-E-01" | "Erection estimate"
                group "000005-AD-01"
                  - "Estimate 000005-AD-01" | "Add-on estimate"
                group "<NotAssigned>"
                  - "Estimate 000005 stair" | "Stair tower, no requisition yet"
            """.Replace("\r", ""), last);
        Assert.DoesNotContain("Estimate 000005 draft", last);
    }

    [Fact]
    public void PictureShowsItsCommentAndIsDeletedOnceConfirmed()
    {
        // The same delete tap is answered first with Cancel and then with OK.
        var screen = _standIns.Host(_standIns.Registered(),
            "tap ScaffoldGalleryButton", "tap AddButton", "tap BarcodeScan", "scan 000005", $"photo {Picture()}", "tap TakePhoto",
            "tap Image", "type <Comment> north side", "back", "tap Image", "tap <U+F2ED>", "answer <Cancel>", "tap <U+F2ED>", "answer <OK>");

        // The last "tap Image" reopens the picture, which shows the comment typed before going
        // back.
        Assert.Contains("entry \"north side\"", After(screen, "tap Image"));
        Assert.Contains("PicturePage", After(screen, "answer <Cancel>"));
        var last = Last(screen);
        Assert.Contains("ScaffoldGalleryPage", last);
        // Once deletion is confirmed, the gallery shows no picture.
        Assert.DoesNotContain("#Image", last);
    }

    [Fact]
    public void DrawingOnAPictureSavesTheStrokesIntoIt()
    {
        // The device name is kept to find its files folder after the run.
        var device = _standIns.Registered();
        var screen = _standIns.Host(device,
            "tap ScaffoldGalleryButton", "tap AddButton", "tap BarcodeScan", "scan 000005", $"photo {Picture()}", "tap TakePhoto",
            "tap Image", "tap <U+F304>", "draw 5,5 20,20", "back", "answer <Cancel>", "tap <U+F00C>");

        // Going back with unsaved strokes asks first. Cancel stays on the page, and the next tap
        // saves the drawing.
        Assert.Contains("\"<GoBackAndLooseChanges>\"", screen);
        Assert.Contains("PicturePage", Last(screen));
        // The saved picture is the one .jpg under the device's files that is not a thumbnail, and
        // Single throws otherwise.
        var file = Directory.GetFiles(Path.Combine(_standIns.Folder, device, "files"), "*.jpg", SearchOption.AllDirectories).Single(f => !Path.GetFileName(f).StartsWith("thumbnail."));
        using var image = SKBitmap.Decode(file);
        // The stroke runs from (5,5) to (20,20) on screen, 2.625 pixels a unit: through pixel (30,30).
        Assert.True(image.GetPixel(30, 30).Red < 100, "the stroke is in the saved picture");
        // Pixel (5,40) lies away from the stroke and keeps Picture's light blue, whose blue
        // channel is 240.
        Assert.True(image.GetPixel(5, 40).Blue > 200, "the picture is still there around it");
    }

    [Fact]
    public void BarcodeScanHandsTheCodeToTheJobThatAskedOrNothingOnBack()
    {
        var screen = _standIns.Host(_standIns.Registered(),
            "tap ScaffoldDetailBarcodeButton", "back", "tap ScaffoldDetailBarcodeButton", "scan 000001");

        // While the scanner waits, it prints its hint for the scan command.
        Assert.Contains("camera (scanning: scan <code>)", screen);
        // Going back from the scanner returns to the page with the button, without opening any
        // scaffold.
        Assert.Contains("#ScaffoldDetailBarcodeButton", After(screen, "back"));
        Assert.Contains("=== \"<ScaffoldDetail> - 000001\" ScaffoldDetailTabPage", Last(screen));
    }

    /// <summary>A light blue 64 x 48 picture in the test's folder.</summary>
    private string Picture()
    {
        var file = Path.Combine(_standIns.Folder, "picture.png");
        // The lock makes the existence check and the write one step for every caller sharing the
        // fixture, so the file is written once.
        lock (_standIns)
        {
            if (!File.Exists(file))
            {
                using var bitmap = new SKBitmap(64, 48);
                bitmap.Erase(new SKColor(100, 180, 240));
                using var data = bitmap.Encode(SKEncodedImageFormat.Png, 100);
                File.WriteAllBytes(file, data.ToArray());
            }
        }
        return file;
    }

    /// <summary>What the screen showed after the last command.</summary>
    private static string Last(string screen)
    {
        // A trailing quit line is dropped first. The slice then starts at the "> " of the last
        // command, so it includes that command's line.
        screen = screen.EndsWith("> quit\n") ? screen[..^"> quit\n".Length] : screen;
        return screen[(screen.LastIndexOf("\n> ", StringComparison.Ordinal) + 1)..];
    }

    /// <summary>What the screen showed after the last <paramref name="command"/>.</summary>
    private static string After(string screen, string command)
    {
        var line = "\n> " + command + "\n";
        // The slice starts just after the command line. Searching for the next prompt from start -
        // 1 includes the newline that ends that line, so a command followed directly by another
        // gives an empty screen.
        var start = screen.LastIndexOf(line, StringComparison.Ordinal) + line.Length;
        var end = screen.IndexOf("\n> ", start - 1, StringComparison.Ordinal);
        return end < 0 ? screen[start..] : screen[start..end];
    }

    /// <summary>
    /// Split gives one piece more than there are matches: "a#Imageb#Image" splits into three
    /// pieces, which counts as 2.
    /// </summary>
    private static int Count(string text, string part) => text.Split(part).Length - 1;
}
