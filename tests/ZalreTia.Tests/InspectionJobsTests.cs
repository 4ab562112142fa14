/*
 * Drives the inspection screens end to end through the StandIns host. Each test passes a
 * registered device and a script of commands, such as tap, pick, type, scan, draw, photo, answer,
 * back and wait, and gets back one text transcript. In it, each command is echoed on its own line
 * after "> ", followed by the screen printed after it. After cuts that transcript so assertions
 * can look for element dumps such as labels, ids and button states. The sync test then reads the
 * files the host's server wrote under the fixture folder. Png and Crc32 build a valid picture file
 * without any image library.
 */
using System.IO.Compression;
using System.Text.Json;

namespace ZalreTia.Tests;

/// <summary>
/// The inspection jobs (J40–J44) as an inspector runs them through the host, on the seed's open tasks
/// (2: scaffold 000005 today, 3: scaffold 000001 in two days) and the jobsite's three criteria.
/// </summary>
public class InspectionJobsTests : IClassFixture<StandIns>
{
    /// <summary>
    /// A single instance is shared by every test of this class through IClassFixture.
    /// </summary>
    private readonly StandIns _standIns;

    public InspectionJobsTests(StandIns standIns) => _standIns = standIns;

    [Fact]
    public void InspectionListFiltersByAreaAndOpensATask()
    {
        var screen = _standIns.Host(_standIns.Registered(),
            "tap InspectionListButton", "tap FilterItem", "pick AreaPicker HEX012", "tap SearchAgainButton",
            "pick AreaPicker HEX010", "tap \"000001\"");

        // Area HEX012 has no open tasks, so the empty indicator shows; HEX010 lists both seed
        // tasks.
        Assert.Contains("#EmptyListIndicator", After(screen, "pick AreaPicker HEX012"));
        var filtered = After(screen, "pick AreaPicker HEX010");
        Assert.Contains("\"000005\" #ScaffoldId", filtered);
        Assert.Contains("\"000001\" #ScaffoldId", filtered);
        var task = After(screen, "tap \"000001\"");
        Assert.Contains("InspectionTaskPage", task);
        Assert.Contains("editor \"Inspection after erection\"", task);
    }

    [Fact]
    public void InspectionTaskIsCreatedWithAScannedScaffoldAndMarkedReadyToSync()
    {
        var planned = DateTime.Today.AddDays(5).ToString("yyyy-MM-dd");
        var screen = _standIns.Host(_standIns.Registered(),
            "tap InspectionListButton", "tap AddButton", "tap DoneTick", "answer <OK>",
            "type InspectorPicker Lead", "pick InspectorPicker \"Leader Anna\"",
            "tap BarcodeScanButton", "scan 000005", $"type PlannedInspectionDatePicker {planned}",
            "type \"<Description>\" Railing check", "tap DoneTick", "toggle ReadyToSynchSwitcher", "back");

        // Index 0 is the first DoneTick, made before a scaffold was scanned, which must show the
        // mandatory-scaffold message.
        Assert.Contains("\"<ScaffoldIsMandatory>\"", After(screen, "tap DoneTick", 0));
        Assert.Contains("\"Scaffold 000005\" #SelectedScaffoldDescription", After(screen, "scan 000005"));
        var saved = After(screen, "toggle ReadyToSynchSwitcher");
        Assert.Contains("switch on #ReadyToSynchSwitcher", saved);
        Assert.Contains("button [] #3", saved);
        Assert.Contains("#RemoveInspectionTaskButton", After(screen, "back"));
    }

    [Fact]
    public void ChecklistOpensTheSummaryOnlyOnceEveryCriterionIsAnswered()
    {
        var screen = _standIns.Host(_standIns.Registered(),
            "tap InspectionListButton", "tap \"000005\"", "tap 1", "tap AnswerYes",
            "pick CriteriaDataPicker \"2. Guard rails complete\"", "tap AnswerNo", "tap 3",
            "pick CriteriaDataPicker \"3. Scaffold tag attached\"", "tap AnswerNotAssigned", "tap 3");

        Assert.Contains("label \"Base plates in place\"", After(screen, "tap 1"));
        // The first "tap 3" comes while criterion 3 is still unanswered, so the checklist page
        // stays. The last one, with all three criteria answered, opens the summary.
        Assert.Contains("InspectionCheckListPage_Android", After(screen, "tap 3", 0));
        var summary = After(screen, "tap 3");
        Assert.Contains("InspectionSummaryPage", summary);
        Assert.Contains("button [] #0", summary);
    }

    [Fact]
    public void PicturesFromCameraAndGalleryStayWithTheInspection()
    {
        // The picture is kept in the fixture folder so that the photo command can hand the same
        // file over twice: once for the camera and once for the gallery.
        var picture = Path.Combine(_standIns.Folder, "rail.png");
        File.WriteAllBytes(picture, Png());
        var device = _standIns.Registered();

        var screen = _standIns.Host(device,
            "tap InspectionListButton", "tap \"000001 > InspectionPhotoButton\"", "tap AddButton", "tap AddFromCameraByIcon",
            $"photo {picture}", "tap AddButton", "tap AddFromGalleryByIcon", $"photo {picture}", "back", "tap \"000001 > InspectionPhotoButton\"");

        Assert.Contains("<NoPhotoDocumentationYet>", After(screen, "tap \"000001 > InspectionPhotoButton\"", 0));
        // Task 000001's photo page is opened twice: index 0 is before any picture, and the last
        // opening is after both, when it must show two images.
        Assert.Equal(2, Count(After(screen, "tap \"000001 > InspectionPhotoButton\""), "image [StreamImageSource] (tap) #Image"));
    }

    [Fact]
    public void SummaryIsTaggedAndSignedByBothInspectorsAndSyncUploadsIt()
    {
        var screen = _standIns.Host(_standIns.Registered(),
            "tap InspectionListButton", "tap \"000001\"", "tap 1", "tap AnswerYes",
            "pick CriteriaDataPicker \"2. Guard rails complete\"", "tap AnswerNo",
            "pick CriteriaDataPicker \"3. Scaffold tag attached\"", "tap AnswerNotAssigned", "tap 3",
            "tap FirstSignatureButton", "tap ScaffoldTagGreenButton", "tap FirstSignatureButton", "draw SignatureView 10,10 50,40 90,10", "tap DoneTick",
            "pick SecondInspectorPicker \"Inspector Dora\"", "tap SecondSignatureButton", "draw 5,5 60,60", "tap DoneTick",
            "tap SecondSignatureButton", "back", "tap SecondSignatureRemove", "answer <OK>",
            "tap SecondSignatureButton", "draw 20,20 70,30", "tap DoneTick",
            "back", "back", "tap SynchronizationButton", "wait", "back", "tap InspectionListButton", "tap ShowTaggedAndUploadedInspectionsButton");

        // Index 0 is the first tap on FirstSignatureButton, made before a scaffold tag is chosen,
        // while the button is still disabled.
        Assert.Contains("(FirstSignatureButton is disabled)", After(screen, "tap FirstSignatureButton", 0));
        // Index 1 is the second tap on SecondSignatureButton, after the second inspector has
        // signed, which opens that signature read-only with its image.
        Assert.Contains("InspectionSignatureReadOnlyPage", After(screen, "tap SecondSignatureButton", 1));
        Assert.Contains("image [StreamImageSource]", After(screen, "tap SecondSignatureButton", 1));
        Assert.Contains("button [<Sign>] #SecondSignatureButton", After(screen, "answer <OK>"));
        var signed = After(screen, "tap DoneTick");
        Assert.Contains("button [<Signed>] #FirstSignatureButton", signed);
        Assert.Contains("button [<Signed>] #SecondSignatureButton", signed);
        // After sync, the tagged task drops out of the default list and shows only under
        // ShowTaggedAndUploadedInspectionsButton.
        Assert.DoesNotContain("\"000001\" #ScaffoldId", After(screen, "tap InspectionListButton"));
        Assert.Contains("\"000001\" #ScaffoldId", After(screen, "tap ShowTaggedAndUploadedInspectionsButton"));

        // The host's server keeps its data in store.json under the fixture folder, keyed by
        // jobsite id; task 3 is the one tagged and signed in this test.
        using var store = JsonDocument.Parse(File.ReadAllText(Path.Combine(_standIns.Folder, "server", "store.json")));
        var jobsite = store.RootElement.GetProperty("Jobsites").GetProperty("1");
        var task = jobsite.GetProperty("InspectionTaskList").EnumerateArray().Single(t => t.GetProperty("Id").GetString() == "3");
        Assert.Equal(2, task.GetProperty("ScaffoldTag").GetInt32());
        Assert.Equal("103", task.GetProperty("AdditionalInspectedBy").GetString());
        var states = jobsite.GetProperty("InspectionTaskCriteriaList").EnumerateArray()
            .Where(c => c.GetProperty("InspectionTaskId").GetString() == "3")
            .Select(c => c.GetProperty("CriteriaState").GetInt32()).OrderBy(s => s);
        // The three answers arrive as three distinct states, 0 to 2 once sorted, one for each
        // criterion.
        Assert.Equal(new[] { 0, 1, 2 }, states);
        // Both inspectors' signatures are uploaded as separate files named after the task.
        Assert.Equal(2, Directory.GetFiles(Path.Combine(_standIns.Folder, "server", "signatures"), "inspection-3-*").Length);
    }

    /// <summary>The screen printed after the last (or the given, counted from 0) run of the command.</summary>
    private static string After(string screen, string command, int? index = null)
    {
        // Splitting on each echoed command line makes part i+1 the screen after the i-th run of
        // that command; with no index, the last part is taken.
        var parts = screen.Split("\n> " + command + "\n");
        Assert.True(parts.Length > 1, $"no command {command}");
        var part = parts[index.HasValue ? index.Value + 1 : parts.Length - 1];
        // The part is cut at the next echoed command, if there is one, so only the screen printed
        // right after the command remains.
        var next = part.IndexOf("\n> ", StringComparison.Ordinal);
        return next < 0 ? part : part[..next];
    }

    /// <summary>
    /// Splitting on a text gives one more piece than it has non-overlapping matches.
    /// </summary>
    private static int Count(string text, string what) => text.Split(what).Length - 1;

    /// <summary>A small orange picture, as a phone's camera or gallery hands one over.</summary>
    private static byte[] Png()
    {
        using var png = new MemoryStream();
        // Writes a chunk as its data length, then type plus data, then the CRC of type plus data.
        // Length and CRC go most significant byte first, hence the reversal of BitConverter's
        // bytes.
        void Chunk(string type, byte[] data)
        {
            var body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            png.Write(BitConverter.GetBytes(data.Length).Reverse().ToArray());
            png.Write(body);
            png.Write(BitConverter.GetBytes(Crc32(body)).Reverse().ToArray());
        }
        png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
        Chunk("IHDR", new byte[] { 0, 0, 0, 32, 0, 0, 0, 24, 8, 2, 0, 0, 0 });
        var pixels = new MemoryStream();
        // Each of the 24 rows starts with a zero filter byte, followed by 32 pixels of the three
        // bytes 255, 128 and 0.
        for (var y = 0; y < 24; y++)
        {
            pixels.WriteByte(0);
            for (var x = 0; x < 32; x++)
                pixels.Write(new byte[] { 255, 128, 0 });
        }
        using var compressed = new MemoryStream();
        // leaveOpen is true so that compressed stays usable after the zlib stream is disposed;
        // disposing it first flushes the final block before ToArray.
        using (var zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
            zlib.Write(pixels.ToArray());
        Chunk("IDAT", compressed.ToArray());
        Chunk("IEND", Array.Empty<byte>());
        return png.ToArray();
    }

    private static uint Crc32(byte[] bytes)
    {
        // The reflected CRC-32 that PNG uses: it starts at all ones, shifts each bit through
        // polynomial 0xEDB88320 and inverts the result at the end.
        var crc = 0xFFFFFFFFu;
        foreach (var b in bytes)
        {
            crc ^= b;
            for (var k = 0; k < 8; k++)
                crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
        }
        return ~crc;
    }
}
