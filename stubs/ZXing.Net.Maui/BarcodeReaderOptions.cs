// Stand-in for ZXing.Net.Maui's BarcodeReaderOptions (package ZXing.Net.Maui), written for this build.
namespace ZXing.Net.Maui;

public class BarcodeReaderOptions
{
    private static readonly BarcodeFormat AllFormats =
        Enum.GetValues<BarcodeFormat>().Aggregate((BarcodeFormat)0, (all, f) => all | f);

    /// <summary>The formats the reader reports; all of them unless set.</summary>
    public BarcodeFormat Formats { get; set; } = AllFormats;

    public bool AutoRotate { get; set; }

    /// <summary>When false, one detection event carries at most one code.</summary>
    public bool Multiple { get; set; }

    public bool TryHarder { get; set; }
}
