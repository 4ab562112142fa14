/*
 * Drives the app's material movement screens end to end: each test gets a fresh device from the
 * shared StandIns fixture, feeds the host a script of user commands and checks the text the host
 * printed, sometimes also the device's SQLite file. Run, Last, Day and Movements are the shared
 * helpers; Last cuts the printed text down to what followed one command, so assertions look at a
 * single screen. A test that calls Host a second time with the same device name works on the state
 * the first script left. MovementRulesTests instead calls the app's services directly, through the
 * AppCollection fixture.
 */
using SkiaSharp;
using SQLite;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.DataServices;
using static ZalreTia.Tests.AppFixture;

namespace ZalreTia.Tests;

/// <summary>
/// The material movement jobs (J28–J39) as a person runs them through the host, on the seed's data.
/// </summary>
public class MovementJobsTests : IClassFixture<StandIns>
{
    /// <summary>
    /// Opening script shared by the delivery tests: it creates and saves a delivery for one yard,
    /// scaffold and requisition. Tests append their own commands after it with a collection spread.
    /// </summary>
    private static readonly string[] NewDelivery =
    [
        "tap MovementListButton", "tap AddButton", "tap AddDeliveryMovement",
        "pick YardPicker \"Standing scaffolds\"", "type ScaffoldPicker 0000", "pick ScaffoldPicker 000005",
        "pick RequisitionPicker 000005-E-01", "tap DoneTick"
    ];

    /// <summary>
    /// Return counterpart of NewDelivery. It already ends with "tap 1", which the delivery tests
    /// add themselves after their spread.
    /// </summary>
    private static readonly string[] NewReturn =
    [
        "tap MovementListButton", "tap AddButton", "tap AddReturnMovement",
        "type ScaffoldPicker 0000", "pick ScaffoldPicker 000005", "pick RequisitionPicker 000005-PD-01",
        "pick YardPicker \"Standing scaffolds\"", "tap DoneTick", "tap 1"
    ];

    private readonly StandIns _standIns;

    /// <summary>
    /// xUnit builds one StandIns per class and passes the same instance to every test, so tests
    /// stay apart only because Run registers a new device each time.
    /// </summary>
    public MovementJobsTests(StandIns standIns) => _standIns = standIns;

    [Fact]
    public void J28_MovementListGroupsPerDayAndDeletesAMovement()
    {
        // Saves a transfer dated two days back and an inflow for today, then cancels a delete.
        // Only the second Host call below confirms the delete.
        var screen = Run(out var device,
            "tap MovementListButton", "tap AddButton", "tap AddTransferMovement",
            "pick YardFromPicker \"Main yard\"", "pick YardToPicker \"Standing scaffolds\"", "type DatePicker " + Day(-2), "tap DoneTick", "back",
            "tap AddButton", "tap AddInflowMovement", "pick SupplierFromPicker \"Scaffold Supply Ltd\"", "pick YardToPicker \"Main yard\"", "tap DoneTick", "back",
            "tap \"Standing scaffolds > RemoveMovementButton\"", "answer <Cancel>", "back", "tap MovementListButton");

        var list = Last(screen, "> tap MovementListButton");
        // Movements are grouped under their short date, so both days must show up as separate
        // groups.
        Assert.Contains("group \"" + DateTime.Today.ToShortDateString() + "\"", list);
        Assert.Contains("group \"" + DateTime.Today.AddDays(-2).ToShortDateString() + "\"", list);
        Assert.Contains("#TransferTruckIcon", list);
        Assert.Contains("#InflowIcon", list);

        // Same device, so the two movements saved above are still there; answering OK removes the
        // transfer and leaves the inflow.
        screen = _standIns.Host(device, "tap MovementListButton", "tap \"Standing scaffolds > RemoveMovementButton\"", "answer <OK>");
        Assert.Contains("<AreYouSureToDeleteMovement>", screen);
        Assert.DoesNotContain("#TransferTruckIcon", Last(screen, "> answer <OK>"));
        Assert.Contains("#InflowIcon", Last(screen, "> answer <OK>"));
    }

    [Fact]
    public void J29_DeliveryNeedsAYardTakesAScannedScaffoldAndIsDeleted()
    {
        // The first DoneTick, with no yard picked, must show the mandatory message. The scaffold
        // then arrives through a scan instead of typing.
        var screen = Run(out var device,
            "tap MovementListButton", "tap AddButton", "tap AddDeliveryMovement", "tap DoneTick", "answer <OK>",
            "pick YardPicker \"Standing scaffolds\"", "tap BarcodeScanButton", "scan 000005",
            "pick RequisitionPicker 000005-E-01", "type CommentEditor first delivery", "tap DoneTick");

        Assert.Contains("\"<FromYardIsMandatory>\"", screen);
        var saved = Last(screen, "> tap DoneTick");
        Assert.Contains("autocomplete \"000005\"", saved);
        Assert.Contains("combo *000005-E-01*", saved);
        Assert.Contains("#ReadyToSynchSwitcher", saved);
        Assert.Contains("label \"<Articles>\"", saved);

        // Reopening the movement and confirming DeleteTick must leave the list empty.
        screen = _standIns.Host(device, "tap MovementListButton", "tap \"Standing scaffolds\"", "tap DeleteTick", "answer <OK>");
        Assert.Contains("list (0 items) #MovementList", Last(screen, "> answer <OK>"));
    }

    [Fact]
    public void J30_ReturnCountSheetCapsAQuantityAboveWhatStandsOnTheScaffold()
    {
        // 20 is typed for article 100000, but the check below expects it to be capped at 12 with a
        // message, and 12 to be the quantity that gets saved.
        var screen = Run(out _, [.. NewReturn, "tap AddButton", "tap UseCountSheet", "type \"100000 > QuantityInput\" 20", "answer OK", "back"]);

        // Only a scaffold with a requisition that a return books against is offered.
        Assert.Contains("autocomplete \"0000\" (placeholder \"<IsRequired>\") suggestions: 000005 #ScaffoldPicker", screen);
        Assert.Contains("\"<QuantityCannotExceedStandingMaterial>: 12\"", screen);
        var articles = Last(screen, "> back");
        Assert.Contains("#ReturnTruckIcon", articles);
        Assert.Contains("number \"12\" #QuantityValue", articles);
    }

    [Fact]
    public void J31_TransferOffersOnlyAnotherYardAndKeepsItsFields()
    {
        // Picking Main yard as the target while it is already the source must fail; the host
        // prints that the picker has no such item. Reopening the movement afterwards shows the
        // fields were kept.
        var screen = Run(out _,
            "tap MovementListButton", "tap AddButton", "tap AddTransferMovement", "tap DoneTick", "answer <OK>",
            "pick YardFromPicker \"Main yard\"", "pick YardToPicker \"Main yard\"", "pick YardToPicker \"Standing scaffolds\"",
            "type DatePicker " + Day(-1), "tap DoneTick", "back", "tap \"Main yard\"");

        Assert.Contains("\"<YardFromIsMandatory>\"", screen);
        Assert.Contains("(YardToPicker has no item Main yard)", screen);
        var reopened = Last(screen, "> tap \"Main yard\"");
        Assert.Contains("combo *Main yard* #YardFromPicker", reopened);
        Assert.Contains("combo *Standing scaffolds* #YardToPicker", reopened);
        Assert.Contains("date " + Day(-1) + " #DatePicker", reopened);
        Assert.Contains("#DeleteTick", reopened);
    }

    [Fact]
    public void J32_InflowWithADeliveryNumberTakenOnTheServerStaysOnThePhone()
    {
        // Builds one inflow that carries the delivery number DN-32 and one article, made ready to
        // sync. It is called twice with different articles, so two movements share that number.
        string[] inflow(string article) =>
        [
            "tap AddButton", "tap AddInflowMovement", "pick SupplierFromPicker \"Scaffold Supply Ltd\"", "pick YardToPicker \"Main yard\"",
            "type DeliveryNumberEntry DN-32", "type PONumberEntry PO-1", "tap DoneTick", "tap 1", "tap AddButton", "tap AddArticle",
            "pick ArticleNumberPicker " + article, "type QuantityInput 2", "tap DoneTick", "tap 0", "toggle ReadyToSynchSwitcher", "back"
        ];
        // Starts with an empty save, which must be refused for lack of a supplier; after that
        // comes "back" and a confirming answer before the two inflows are added, and then a sync
        // is started and awaited.
        var screen = Run(out var device, ["tap MovementListButton", "tap AddButton", "tap AddInflowMovement", "tap DoneTick", "answer <OK>", "back", "answer <OK>",
            .. inflow("100000"), .. inflow("100001"), "back", "tap SynchronizationButton", "wait"]);

        Assert.Contains("\"<SupplierFromIsMandatory>\"", screen);
        var movements = Movements(device);
        // Both DN-32 movements must remain in the database, and exactly one of them must have an
        // Id that does not start with '_'.
        Assert.Equal(2, movements.Count(m => m.DeliveryNumber == "DN-32"));
        Assert.Single(movements, m => m.DeliveryNumber == "DN-32" && !m.Id.StartsWith('_'));
        Assert.Single(movements, m => m.DeliveryNumber == "DN-32" && m.Id.StartsWith('_'));
    }

    [Fact]
    public void J33_OutflowMadeReadyToSyncThroughItsTabsStaysInTheList()
    {
        // After the refused first save, the delivery number OUT-1 must show as a disabled entry
        // once saved, and the one movement must be ready to sync.
        var screen = Run(out var device,
            "tap MovementListButton", "tap AddButton", "tap AddOutflowMovement", "tap DoneTick", "answer <OK>",
            "pick YardFromPicker \"Main yard\"", "pick SupplierToPicker \"Scaffold Supply Ltd\"", "type DeliveryNumberEntry OUT-1",
            "tap DoneTick", "tap 1", "tap AddButton", "tap AddArticle", "pick ArticleNumberPicker 100001", "type QuantityInput 2", "tap DoneTick",
            "tap 0", "toggle ReadyToSynchSwitcher", "back");

        Assert.Contains("\"<YardFromIsMandatory>\"", screen);
        Assert.Contains("entry \"OUT-1\" (disabled) #DeliveryNumberEntry", screen);
        Assert.Contains("#OutflowIcon", Last(screen, "> back"));
        Assert.True(Movements(device).Single().IsReadyToSync);
    }

    [Fact]
    public void J34_J35_ArticlesOfAMovementWithQuantitiesAndWeight()
    {
        // A DoneTick on an article with no number must be refused. The first article is picked by
        // number and the second by description, so both pickers are covered.
        var screen = Run(out _, [.. NewDelivery, "tap 1", "tap AddButton", "tap AddArticle", "tap DoneTick", "answer <OK>",
            "pick ArticleNumberPicker 100000", "type QuantityInput 5",
            "tap DoneTick", "tap AddButton", "tap AddArticle", "pick ArticleDescriptionPicker \"ROHR 2M\"", "type QuantityInput 3", "tap DoneTick"]);

        Assert.Contains("\"<NumberIsMandatory>\"", screen);
        // The total weight label is checked after the first quantity and again once the second
        // article is added.
        Assert.Contains("label \"23.050\" #TotalWeightLabel", Last(screen, "> type QuantityInput 5"));
        var articles = Last(screen, "> tap DoneTick");
        Assert.Contains("label \"48.550\" #TotalWeightLabel", articles);
        Assert.Contains("number \"5\" #QuantityValue", articles);
        Assert.Contains("label \"ROHR 2M\" #ArticleLabel", articles);
    }

    [Fact]
    public void J36_CountSheetOfADeliveryShowsItsGroupAndSavesOnBack()
    {
        // Quantities are typed into two rows of the count sheet, and only "back" saves them to the
        // delivery.
        var screen = Run(out _, [.. NewDelivery, "tap 1", "tap AddButton", "tap UseCountSheet",
            "type \"100000 > QuantityInput\" 7", "type \"100001 > QuantityInput\" 1", "back"]);

        Assert.Contains("group \"Tubes and heads\"", screen);
        var articles = Last(screen, "> back");
        Assert.Contains("number \"7\" #QuantityValue", articles);
        Assert.Contains("number \"1\" #QuantityValue", articles);
    }

    [Fact]
    public void J37_TakeOffAddsItsQuantitiesToTheDelivery()
    {
        // Applying the take-off must copy its quantity for article 100000, seen on the take-off
        // screen as 12, into the delivery.
        var screen = Run(out _, [.. NewDelivery, "tap 1", "tap AddButton", "tap UseTakeOff", "tap ApplyButton"]);

        Assert.Contains("\"12\" #QuantityLabel", Last(screen, "> tap UseTakeOff"));
        var articles = Last(screen, "> tap ApplyButton");
        Assert.Contains("label \"100000\" #ArticleNumber", articles);
        Assert.Contains("number \"12\" #QuantityValue", articles);
    }

    [Fact]
    public void J38_StandingMaterialFillsTheReturn()
    {
        // After applying the standing material, adding another article must report that every
        // article is already assigned.
        var screen = Run(out _, [.. NewReturn, "tap AddButton", "tap UseStandingMaterial", "tap ApplyButton", "tap AddButton", "tap AddArticle"]);

        var articles = Last(screen, "> tap ApplyButton");
        Assert.Contains("number \"12\" #QuantityValue", articles);
        Assert.Contains("number \"6\" #QuantityValue", articles);
        Assert.Contains("\"<AllArticlesAreAssigned>\"", Last(screen, "> tap AddArticle"));
    }

    [Fact]
    public void J39_PicturesOfAMovementFromCameraAndGallery()
    {
        // Writes a 16×16 orange JPEG at quality 80 into the fixture folder, and both the camera
        // and the gallery get this same file.
        var photo = Path.Combine(_standIns.Folder, "photo.jpg");
        using (var bitmap = new SKBitmap(16, 16))
        {
            bitmap.Erase(SKColors.Orange);
            File.WriteAllBytes(photo, SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Jpeg, 80).ToArray());
        }
        var screen = Run(out var device,
            "tap MovementListButton", "tap AddButton", "tap AddTransferMovement", "pick YardFromPicker \"Main yard\"",
            "pick YardToPicker \"Standing scaffolds\"", "tap DoneTick", "back", "tap \"Main yard > MovementPhotoButton\"",
            "tap AddButton", "tap AddFromCameraByIcon", "photo " + photo, "tap AddButton", "tap AddFromGalleryByIcon", "photo " + photo);

        Assert.Contains("<NoPhotoDocumentationYet>", Last(screen, "> tap \"Main yard > MovementPhotoButton\""));
        Assert.Contains("camera: waiting for a picture", screen);
        Assert.DoesNotContain("<NoPhotoDocumentationYet>", Last(screen, "> photo"));
        Assert.DoesNotContain("crashed", screen);
        // Exactly one MovementImages_ folder must exist for the device. It must hold one file per
        // picture whose name starts with "2".
        var folder = Directory.GetDirectories(Path.Combine(_standIns.Folder, device, "files"), "MovementImages_*").Single();
        Assert.Equal(2, Directory.GetFiles(folder, "2*.jpg").Length);
    }

    [Fact]
    public void SyncUploadsAMovementThatComesBackUnderItsServerIdLocked()
    {
        // The movement is given take-off quantities, made ready to sync and synced; then the
        // uploaded list is opened and its padlock is tapped.
        var screen = Run(out var device, [.. NewDelivery, "tap 1", "tap AddButton", "tap UseTakeOff", "tap ApplyButton",
            "tap 0", "toggle ReadyToSynchSwitcher", "back", "back", "tap SynchronizationButton", "wait", "back",
            "tap MovementListButton", "tap ShowUploadedMovementsButton", "tap \"000005 > PadlockIcon\""]);

        // Single() also checks that the sync left exactly one undeleted movement, and its Id must
        // no longer contain '_'.
        var id = Movements(device).Single().Id;
        Assert.DoesNotContain("_", id);
        // Once synced, the movement leaves the default list and shows only among the uploaded
        // ones, locked against editing.
        Assert.Contains("list (0 items) #MovementList", Last(screen, "> tap MovementListButton"));
        var uploaded = Last(screen, "> tap ShowUploadedMovementsButton");
        Assert.Contains($"\"{id}\" #MovementId", uploaded);
        Assert.Contains("#PadlockIcon", uploaded);
        Assert.Contains("\"<MovementIsReadOnlyAfterSynchronization>\"", Last(screen, "> tap \"000005 > PadlockIcon\""));
    }

    /// <summary>Runs the commands on a new copy of the registered device; returns what the host printed.</summary>
    private string Run(out string device, params string[] commands)
    {
        device = _standIns.Registered();
        return _standIns.Host(device, commands);
    }

    /// <summary>What the host printed after the last <paramref name="command"/> line, up to the next command.</summary>
    private static string Last(string screen, string command)
    {
        // Slices from the last occurrence of the command, so a repeated command yields only its
        // final screen. If the command never appears, LastIndexOf returns -1 and the range throws,
        // which fails the test.
        var rest = screen[screen.LastIndexOf(command, StringComparison.Ordinal)..];
        // The search starts after the command text, so it does not stop at the command's own
        // prefix. A "\n> " begins the next command line.
        var next = rest.IndexOf("\n> ", command.Length, StringComparison.Ordinal);
        // When no later command exists, the output runs to the end of the text.
        return next < 0 ? rest : rest[..next];
    }

    /// <summary>
    /// Gives today shifted by a number of days in the yyyy-MM-dd form the DatePicker command is
    /// typed with; Day(-2) is two days before today.
    /// </summary>
    private static string Day(int days) => DateTime.Today.AddDays(days).ToString("yyyy-MM-dd");

    private List<MovementRow> Movements(string device)
    {
        // Opens the device's own database file directly. The using statement closes it before the
        // test goes on.
        using var db = new SQLiteConnection(Path.Combine(_standIns.Folder, device, "files", "Library", "Databases", "1.db3"));
        // Rows marked deleted are left out, so a deleted movement does not count.
        return db.Query<MovementRow>("select Id, DeliveryNumber, IsReadyToSync from tbDMovements where IsDeleted = 0");
    }

    /// <summary>
    /// sqlite-net fills these properties by matching them to the selected column names.
    /// </summary>
    private sealed class MovementRow
    {
        public string Id { get; set; }
        public string DeliveryNumber { get; set; }
        public bool IsReadyToSync { get; set; }
    }
}

/// <summary>Rules the movement jobs rest on, through the app's services.</summary>
[Collection(nameof(AppCollection))]
public class MovementRulesTests
{
    [Fact]
    public async Task ArticlesOfAMovementAreReadBackFromItsDetails()
    {
        var repositories = Get<IRepositorySet>();
        await repositories.MovementsRepository.InsertAsync(new MovementModel { Id = "_701", Date = "2026-01-05 00:00:00", MovementTypeId = "10000003" });
        await repositories.MovementDetailsRepository.InsertAsync(new MovementDetailsModel { Id = "_702", MovementId = "_701" });
        // The article is saved only against the movement Id, and no details Id is passed.
        await Get<IArticlesOfMovementDataService>().Save(new ArticlesOfMovementModel { ArticleId = "1", JobsiteUtilizedArticleId = "1", Quantity = 4 }, "_701");

        var article = Assert.Single(await Get<IArticlesOfMovementDataService>().GetAll("_701"));

        Assert.Equal(4, article.Quantity);
        // The read-back article must point to the one details row inserted for "_701".
        Assert.Equal("_702", article.MovementDetailsId);
    }
}
