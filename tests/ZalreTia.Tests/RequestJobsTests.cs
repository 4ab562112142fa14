/*
 * Runs the request jobs end to end. Each test hands _standIns.Host a registered device and a
 * script of commands such as tap, pick, type, answer, draw, photo, back and wait. The host returns
 * a printed transcript in which each command opens with a line starting "> ". After and Last cut
 * that transcript into the screen shown after a command, and the assertions look for labels, ids
 * and statuses in it. J48 and J49 also read the server's store.json and its signatures and
 * pictures folders under _standIns.Folder, to check what the sync sent up.
 */
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using SkiaSharp;

namespace ZalreTia.Tests;

/// <summary>
/// The request jobs (J45–J49) as a person runs them through the host, on the seed's templates:
/// "Standard request" (General and Scaffold groups, Unit, Area and Requisition type mandatory) and
/// "Signed request" (requestor and approver sign).
/// </summary>
public class RequestJobsTests : IClassFixture<StandIns>
{
    /// <summary>
    /// These steps fill all three mandatory fields, so a script may close the form straight after
    /// them.
    /// </summary>
    private static readonly string[] NewErectRequestOnHex010 =
    [
        "tap NewRequestButton", "tap \"Standard request\"", "pick Unit HEX", "pick Area HEX010", "pick \"Requisition type\" Erect"
    ];

    private readonly StandIns _standIns;

    public RequestJobsTests(StandIns standIns) => _standIns = standIns;

    [Fact]
    public void J45_RequestListShowsEditsAndDeletesRequests()
    {
        // Creates two requests, edits HEX012's length to 12, reopens HEX012 and leaves it with a
        // confirmation, deletes HEX010, then shows completed requests.
        var screen = _standIns.Host(_standIns.Registered(),
        [
            .. NewErectRequestOnHex010, "tap DoneTick",
            "tap NewRequestButton", "tap \"Standard request\"", "pick Unit HEX", "pick Area HEX012", "pick \"Requisition type\" Erect",
            "type Length 10", "tap DoneTick",
            "tap RequestListButton", "tap \"HEX HEX012\"", "type Length 12", "tap DoneTick",
            "tap \"HEX HEX012\"", "back", "answer <OK>",
            "tap \"HEX HEX010 > RemoveRequestButton\"", "answer <OK>", "tap ShowCompletedRequestsButton"
        ]);

        // When the list first opens, both new requests are in it.
        Assert.Contains("list (2 items) #RequestList", After(screen, "tap RequestListButton"));
        // The second opening of HEX012 comes after the edit, so it shows the length 12 with two
        // decimals.
        Assert.Contains("number \"12.00\"", After(screen, "tap \"HEX HEX012\"", 2));
        var list = Last(screen);
        // After HEX010 is removed, one request remains, still in the New state.
        Assert.Contains("list (1 items) #RequestList", list);
        Assert.Contains("\"HEX HEX012\" #ProjectAreaNameLabel | \"<New>\"", list);
        Assert.Contains("#CompletedAreVisible", list);
    }

    [Fact]
    public void J46_NewRequestFromATemplateShowsItsGroupsAndFields()
    {
        var screen = _standIns.Host(_standIns.Registered(), [.. NewErectRequestOnHex010, "tap DoneTick", "tap RequestListButton"]);

        // The template picker lists both seeded templates.
        var templates = After(screen, "tap NewRequestButton");
        Assert.Contains("\"Standard request\"", templates);
        Assert.Contains("\"Signed request\"", templates);
        var form = After(screen, "pick \"Requisition type\" Erect");
        // (.|\n)* spans line breaks, because . alone does not match a newline. The pattern checks
        // the order: the General header, then the Area label, then the Scaffold header, then the
        // Length label.
        Assert.Matches("label \"General\"(.|\n)*#AreaControl_Label(.|\n)*label \"Scaffold\"(.|\n)*#ScaffoldLenghtControl_Label", form);
        Assert.Contains("\"HEX HEX010\" #ProjectAreaNameLabel | \"<New>\"", Last(screen));
    }

    [Fact]
    public void J47_RequestFormChecksMandatoryFieldsComputesAndRunsTheWorkflow()
    {
        // DoneTick is tapped before Area is picked, which brings up the mandatory alert. HEX010 is
        // then sent and rejected. HEX012 is sent, sent back for rework, edited, sent again and
        // approved.
        var screen = _standIns.Host(_standIns.Registered(),
        [
            "tap NewRequestButton", "tap \"Standard request\"", "pick Unit HEX", "pick \"Requisition type\" Erect",
            "tap DoneTick", "answer <OK>", "pick Area HEX010",
            "type PlannedDateControlPicker 2031-05-20", "pick Discipline TestDiscipline1", "type Description Stairs at pump 3",
            "type \"Contact name\" Ben", "type Length 10", "type Width 1.5", "type Height 4", "type \"Number of legs\" 6",
            "toggle Hoarding", "tap \"Night work\"", "tap AddButton", "tap SendButton",
            "tap NewRequestButton", "tap \"Standard request\"", "pick Unit HEX", "pick Area HEX012", "pick \"Requisition type\" Erect",
            "tap AddButton", "tap SendButton",
            "tap RequestListButton", "tap \"HEX HEX010\"", "tap AddButton", "tap RejectButton",
            "tap \"HEX HEX012\"", "tap AddButton", "tap ReworkButton",
            "tap \"HEX HEX012\"", "type Description Rails on both sides", "tap AddButton", "tap SendButton",
            "tap \"HEX HEX012\"", "tap AddButton", "tap ApproveButton", "tap ShowCompletedRequestsButton"
        ]);

        // Only the first DoneTick is checked, the one with Area still empty.
        Assert.Contains("alert: \"<Information>\" \"Area <IsMandatory>\"", After(screen, "tap DoneTick"));
        var form = After(screen, "tap \"Night work\"");
        // Each computed value must sit on the line right under its field label: 10 × 1.5 × 4 = 60
        // and 6 × 4 = 24.
        Assert.Matches("#VolumeControl_Label\n  number \"60.00\"", form);
        Assert.Matches("#LinearMetersControl_Label\n  number \"24.00\"", form);
        Assert.Contains("\"HEX HEX012\" #ProjectAreaNameLabel | \"<ForRework>\"", After(screen, "tap ReworkButton"));
        var list = Last(screen);
        Assert.Contains("\"HEX HEX012\" #ProjectAreaNameLabel | \"<Approved>\"", list);
        Assert.Contains("\"HEX HEX010\" #ProjectAreaNameLabel | \"<Rejected>\"", list);
    }

    [Fact]
    public void J48_SignedRequestIsSentWithItsSignatureAndComesBackFromTheServer()
    {
        // The request is signed after the first DoneTick, then synchronised, and the list is
        // reopened to read the label the request now has.
        var screen = _standIns.Host(_standIns.Registered(),
        [
            "tap NewRequestButton", "tap \"Signed request\"", "pick Unit HEX", "pick Area HEX010", "pick \"Requisition type\" Erect",
            "type Description Signed stairs", "tap AddButton", "tap SendButton",
            "tap DoneTick", "draw SignatureView 10,10 60,40 120,20", "tap DoneTick",
            "tap SynchronizationButton", "wait", "back", "tap RequestListButton"
        ]);

        // The first DoneTick after sending opens the signature page.
        Assert.Contains("RequestSignaturePage", After(screen, "tap DoneTick"));
        var list = Last(screen);
        // Group 1 captures the R-number label; with no match it is empty, and the next assertion
        // fails.
        var label = Regex.Match(list, "\"(R-\\d+)\" #RequestId \\| \"HEX HEX010\" #ProjectAreaNameLabel \\| \"<ForApproval>\"").Groups[1].Value;
        Assert.NotEmpty(label);
        var request = ServerRequest(label);
        Assert.Equal("3", (string)request["RequestStatusId"]);
        Assert.Equal("Signed stairs", (string)request["Description"]);
        // Exactly one signature file for this request's server Id has the Send_ prefix.
        Assert.Single(Directory.GetFiles(Path.Combine(_standIns.Folder, "server", "signatures"), $"request-{request["Id"]}-Send_*"));
    }

    [Fact]
    public void J49_RequestPicturesFromCameraAndGalleryGoUpWithTheRequest()
    {
        // CreateDirectory returns the folder even when it already exists.
        var pictures = Directory.CreateDirectory(Path.Combine(_standIns.Folder, "photos")).FullName;
        // Two JPEGs in different colours stand for the camera shot and the gallery pick.
        var camera = Picture(Path.Combine(pictures, "camera.jpg"), SKColors.Orange);
        var gallery = Picture(Path.Combine(pictures, "gallery.jpg"), SKColors.SteelBlue);
        var device = _standIns.Registered();

        // Night work and Safety net are ticked before closing the form, then one picture comes
        // from the camera and one from the gallery, and a sync sends everything up.
        var screen = _standIns.Host(device,
        [
            .. NewErectRequestOnHex010, "tap \"Night work\"", "tap \"Safety net\"", "tap DoneTick",
            "tap RequestListButton", "tap \"HEX HEX010 > RequestPhotoButton\"",
            "tap AddButton", "tap AddFromCameraByIcon", $"photo {camera}",
            "tap AddButton", "tap AddFromGalleryByIcon", $"photo {gallery}", "back",
            "back", "tap SynchronizationButton", "wait", "back", "tap RequestListButton"
        ]);

        // The photo page starts empty and stops showing the empty notice after the gallery
        // picture.
        Assert.Contains("<NoPhotoDocumentationYet>", After(screen, "tap \"HEX HEX010 > RequestPhotoButton\""));
        Assert.DoesNotContain("<NoPhotoDocumentationYet>", After(screen, $"photo {gallery}"));
        var label = Regex.Match(Last(screen), "\"(R-\\d+)\" #RequestId \\| \"HEX HEX010\"").Groups[1].Value;
        var request = ServerRequest(label);
        var store = JObject.Parse(File.ReadAllText(Path.Combine(_standIns.Folder, "server", "store.json")))["Jobsites"]["1"];
        // Rows are matched to this request by RequestId and compared after ordering: one
        // additional-condition row and two equipment rows.
        Assert.Equal(["1"], store["RequestJobsiteAdditionalConditionList"].Where(x => (string)x["RequestId"] == (string)request["Id"]).Select(x => (string)x["JobsiteAdditionalConditionId"]).Order());
        Assert.Equal(["1", "2"], store["RequestEquipmentList"].Where(x => (string)x["RequestId"] == (string)request["Id"]).Select(x => (string)x["EquipmentId"]).Order());
        // Both pictures arrive on the server under this request's Id.
        Assert.Equal(2, Directory.GetFiles(Path.Combine(_standIns.Folder, "server", "pictures"), $"1-request-{request["Id"]}-*").Length);
    }

    /// <summary>The request the server keeps under <paramref name="label"/>.</summary>
    private JToken ServerRequest(string label)
    {
        // Single throws if no request, or more than one, carries the label in jobsite "1".
        var store = JObject.Parse(File.ReadAllText(Path.Combine(_standIns.Folder, "server", "store.json")));
        return store["Jobsites"]["1"]["RequestList"].Single(x => (string)x["Label"] == label);
    }

    /// <summary>The screen printed after the <paramref name="occurrence"/>th time the command was given.</summary>
    private static string After(string output, string command, int occurrence = 1)
    {
        // Each pass searches from just after the previous hit, so occurrence 2 finds the second
        // line reading "> " + command. For example, it finds the second "tap \"HEX HEX012\"".
        var start = -1;
        for (var i = 0; i < occurrence; i++)
            start = output.IndexOf("> " + command + "\n", start + 1, StringComparison.Ordinal);
        Assert.True(start >= 0, $"no command {command}");
        // The slice runs from the command line up to the next command's "\n> ", or to the end of
        // the transcript when none follows.
        var end = output.IndexOf("\n> ", start + 1, StringComparison.Ordinal);
        return end < 0 ? output[start..] : output[start..end];
    }

    /// <summary>The screen after the last command before quitting.</summary>
    private static string Last(string output)
    {
        // The last "\n> " opens the quit line, and the one before it opens the final real command;
        // the slice between them is that command's screen.
        var end = output.LastIndexOf("\n> ", StringComparison.Ordinal);
        var start = output.LastIndexOf("\n> ", end - 1, StringComparison.Ordinal);
        return output[start..end];
    }

    private static string Picture(string file, SKColor color)
    {
        // Writes a plain 64 × 48 JPEG filled with the colour at quality 80, and returns its path
        // for use in a photo command.
        using var bitmap = new SKBitmap(64, 48);
        bitmap.Erase(color);
        using var image = SKImage.FromBitmap(bitmap);
        using var data = image.Encode(SKEncodedImageFormat.Jpeg, 80);
        File.WriteAllBytes(file, data.ToArray());
        return file;
    }
}
