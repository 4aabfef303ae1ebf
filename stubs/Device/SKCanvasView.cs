// Stand-in for SkiaSharp.Views.Forms: SKCanvasView draws through the real SkiaSharp onto a raster surface of the
// view's size (a fixed size before layout) whenever it is invalidated, raising PaintSurface as the phone's view does;
// the drawn picture stays for the screen to show.
using System;
using SkiaSharp;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info) { Surface = surface; Info = info; }
        public SKSurface Surface { get; }
        public SKImageInfo Info { get; }
    }

    public class SKCanvasView : View
    {
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        /// <summary>What the screen shows: the picture last drawn.</summary>
        public SKImage Picture { get; private set; }

        public void InvalidateSurface()
        {
            int width = Width > 0 ? (int)Width : 600, height = Height > 0 ? (int)Height : 200;
            var info = new SKImageInfo(width, height);
            using (var surface = SKSurface.Create(info))
            {
                PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
                Picture = surface.Snapshot();
            }
        }
    }
}
