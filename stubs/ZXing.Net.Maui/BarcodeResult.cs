// Stand-in for ZXing.Net.Maui's BarcodeResult (package ZXing.Net.Maui), written for this build.
namespace ZXing.Net.Maui;

public class BarcodeResult
{
    /// <summary>The decoded text of the code.</summary>
    public string Value { get; set; }

    public BarcodeFormat Format { get; set; }
}
