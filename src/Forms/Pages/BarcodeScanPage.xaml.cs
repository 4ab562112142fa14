/*
 * Builds a camera scanning page and limits its reader to QR codes, one per frame, including
 * rotated codes, with the slower, more thorough search.
 */
using ZalreTia.Forms.Pages.Custom;
using ZalreTia.ViewModel.Common;
using ZXing.Net.Maui;

namespace ZalreTia.Forms.Pages;

public partial class BarcodeScanPage : TelvavikPathContentPage
{
	public BarcodeScanPage(PageViewModel pageViewModel) : base(pageViewModel)
	{
		InitializeComponent();

        // Must follow InitializeComponent, since the XAML creates this reader view.
        cameraBarcodeReaderView.Options = new BarcodeReaderOptions
        {
            Formats = BarcodeFormat.QrCode,
            AutoRotate = true,
            Multiple = false,
            TryHarder = true
        };
    }
}
