// Stand-in for ZXing.Net.Maui's BarcodeFormat (package ZXing.Net.Maui), written for this build.
namespace ZXing.Net.Maui;

/// <summary>Barcode symbologies; flags, so a reader can be set to several at once.</summary>
[Flags]
public enum BarcodeFormat
{
    Aztec = 1 << 0,
    CodaBar = 1 << 1,
    Code39 = 1 << 2,
    Code93 = 1 << 3,
    Code128 = 1 << 4,
    DataMatrix = 1 << 5,
    Ean8 = 1 << 6,
    Ean13 = 1 << 7,
    Itf = 1 << 8,
    MaxiCode = 1 << 9,
    Pdf417 = 1 << 10,
    QrCode = 1 << 11,
    Rss14 = 1 << 12,
    RssExpanded = 1 << 13,
    UpcA = 1 << 14,
    UpcE = 1 << 15,
    UpcEanExtension = 1 << 16,
}
