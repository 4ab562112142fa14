// Stand-in for ZXing.Net.Maui.Controls' CameraBarcodeReaderView (package ZXing.Net.Maui.Controls), written for this build.
// There is no camera here: the host plays it and hands the view each code it "sees" through Detect.
namespace ZXing.Net.Maui.Controls;

/// <summary>A camera preview that reports the barcodes it reads through <see cref="BarcodesDetected"/>.</summary>
public class CameraBarcodeReaderView : View
{
    public static readonly BindableProperty OptionsProperty = BindableProperty.Create(
        nameof(Options), typeof(BarcodeReaderOptions), typeof(CameraBarcodeReaderView),
        defaultValueCreator: _ => new BarcodeReaderOptions());

    public static readonly BindableProperty IsDetectingProperty = BindableProperty.Create(
        nameof(IsDetecting), typeof(bool), typeof(CameraBarcodeReaderView), true);

    public static readonly BindableProperty IsTorchOnProperty = BindableProperty.Create(
        nameof(IsTorchOn), typeof(bool), typeof(CameraBarcodeReaderView), false);

    public event EventHandler<BarcodeDetectionEventArgs> BarcodesDetected;

    public BarcodeReaderOptions Options
    {
        get => (BarcodeReaderOptions)GetValue(OptionsProperty);
        set => SetValue(OptionsProperty, value);
    }

    /// <summary>While false, codes in front of the camera are not reported.</summary>
    public bool IsDetecting
    {
        get => (bool)GetValue(IsDetectingProperty);
        set => SetValue(IsDetectingProperty, value);
    }

    public bool IsTorchOn
    {
        get => (bool)GetValue(IsTorchOnProperty);
        set => SetValue(IsTorchOnProperty, value);
    }

    /// <summary>
    /// The camera reads <paramref name="value"/> in <paramref name="format"/>. Raises BarcodesDetected,
    /// on the calling thread, when the view is detecting and Options allow the format; returns whether it did.
    /// </summary>
    public bool Detect(string value, BarcodeFormat format = BarcodeFormat.QrCode)
    {
        var formats = Options?.Formats ?? new BarcodeReaderOptions().Formats;
        if (!IsDetecting || (formats & format) == 0)
            return false;

        var results = new[] { new BarcodeResult { Value = value, Format = format } };
        BarcodesDetected?.Invoke(this, new BarcodeDetectionEventArgs(results));
        return true;
    }
}
