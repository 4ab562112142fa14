using ZalreTia.Forms.Pages.Custom;
using ZalreTia.ViewModel.Common;

namespace ZalreTia.Forms.Pages.LEM.PieceWork;

public partial class PieceWorkSignaturePage : TelvavikPathContentPage
{
    /// <summary>
    /// Carries the drawing's image bytes to the view model's SignBitmapData (one way to source).
    /// </summary>
    public static readonly BindableProperty SignBitmapDataProperty =
        BindableProperty.Create(nameof(SignBitmapData), typeof(byte[]), typeof(PieceWorkSignaturePage), null, BindingMode.OneWayToSource);

    public PieceWorkSignaturePage(PageViewModel pageViewModel) : base(pageViewModel)
    {
        InitializeComponent();

        SetBinding(SignBitmapDataProperty, new Binding("SignBitmapData", BindingMode.OneWayToSource));
        // The drawing view reports its bytes after each stroke; they are passed on to the binding.
        SignatureView.OnBitmapPropertyChanged = data => SignBitmapData = data;
    }

    public byte[] SignBitmapData
    {
        get => (byte[])GetValue(SignBitmapDataProperty);
        set => SetValue(SignBitmapDataProperty, value);
    }
}
