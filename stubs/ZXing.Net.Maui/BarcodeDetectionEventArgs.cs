// Stand-in for ZXing.Net.Maui's BarcodeDetectionEventArgs (package ZXing.Net.Maui), written for this build.
namespace ZXing.Net.Maui;

public class BarcodeDetectionEventArgs : EventArgs
{
    public BarcodeDetectionEventArgs(BarcodeResult[] results) => Results = results;

    public BarcodeResult[] Results { get; }
}
