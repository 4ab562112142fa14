/*
 * Drawing surface that keeps every stroke. After each completed line it renders all strokes onto a
 * white background at the view's current size and publishes the image bytes through BitmapData,
 * whose setter invokes the OnBitmapPropertyChanged callback.
 */
using CommunityToolkit.Maui.Views;

namespace ZalreTia.Forms.Controls
{
    public class DrawableImageView : DrawingView
    {
        public Action<byte[]> OnBitmapPropertyChanged;

        private byte[] _bitmapData;

        public DrawableImageView()
        {
            IsMultiLineModeEnabled = true;
            ShouldClearOnFinish = false;
            BackgroundColor = MauiConsts.Colors.Transparent.Color;

            DrawingLineCompleted += async (s, e) =>
            {
                // Lines holds every stroke drawn so far, because ShouldClearOnFinish is false.
                // Each snapshot therefore contains the whole drawing, not just the latest line.
                using var strim = await GetImageStream(Lines, new Size(Width, Height), MauiConsts.Colors.White);

                using (var br = new BinaryReader(strim))
                {
                    BitmapData = br.ReadBytes((int)strim.Length);
                }
            };
        }

        public byte[] BitmapData
        {
            get { return _bitmapData; }
            set
            {
                _bitmapData = value;
                OnBitmapPropertyChanged?.Invoke(value);
            }
        }
    }
}
