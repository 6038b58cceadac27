using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SolleBex.Ui;

/// <summary>
/// The open hand over a song that can be moved and the closed hand while it is dragged. WPF has
/// no grab cursor, so the hand is drawn and made into a cursor at the window's DPI.
/// </summary>
public static class HandCursor
{
    /// <summary>Drawn once per hand and size; MbPick asks again for every cell it builds.</summary>
    static readonly Dictionary<(bool Closed, int Size), Cursor> made = new();

    public static Cursor Open(Window owner) => Make(false, owner);

    public static Cursor Closed(Window owner) => Make(true, owner);

    /// <summary>
    /// The same hand as a picture, for screenshots: a real cursor does not show in a rendered
    /// bitmap.
    /// </summary>
    public static ImageSource Picture(bool closed, int size)
    {
        // The hand is drawn in a 32 by 32 box and scaled to the size asked for.
        var dv = new DrawingVisual();
        using (var dc = dv.RenderOpen())
        {
            dc.PushTransform(new ScaleTransform(size / 32.0, size / 32.0));
            dc.DrawGeometry(Brushes.White, new Pen(Brushes.Black, 1.3) { LineJoin = PenLineJoin.Round }, Hand(closed));
            dc.Pop();
        }
        var bmp = new RenderTargetBitmap(size, size, 96, 96, PixelFormats.Pbgra32);
        bmp.Render(dv);
        bmp.Freeze();
        return bmp;
    }

    static Cursor Make(bool closed, Window owner)
    {
        // 32 px at 100%, 48 at 150%.
        int size = (int)Math.Round(32 * VisualTreeHelper.GetDpi(owner).DpiScaleX);
        if (made.TryGetValue((closed, size), out var c))
            return c;
        c = new Cursor(new MemoryStream(Cur((BitmapSource)Picture(closed, size), size / 2, size / 2)));
        made[(closed, size)] = c;
        return c;
    }

    /// <summary>
    /// The hand's outline: a palm with four fingers and a thumb, open or curled into a grip.
    /// </summary>
    static Geometry Hand(bool closed)
    {
        static Geometry Part(double x, double y, double w, double h, double angle = 0)
        {
            var g = new RectangleGeometry(new Rect(x, y, w, h), Math.Min(w, h) / 2, Math.Min(w, h) / 2);
            if (angle != 0) g.Transform = new RotateTransform(angle, x + w, y + h / 2);
            return g;
        }

        var parts = new List<Geometry> { new RectangleGeometry(new Rect(8, 13, 16, 15), 5, 5) };
        if (closed)
        {
            // Curled fingers show only their knuckles above the palm.
            parts.Add(Part(8.5, 9.5, 3, 7));
            parts.Add(Part(12.5, 8.5, 3, 8));
            parts.Add(Part(16.5, 9, 3, 8));
            parts.Add(Part(20.5, 10.5, 3, 7));
            parts.Add(Part(5, 15.5, 7, 3.6, 25));
        }
        else
        {
            parts.Add(Part(8.5, 5, 3, 12));
            parts.Add(Part(12.5, 3, 3, 14));
            parts.Add(Part(16.5, 4, 3, 13));
            parts.Add(Part(20.5, 7, 3, 10));
            parts.Add(Part(2, 14, 10, 3.6, 35));
        }
        // The union leaves one outline, so no line is drawn where a finger meets the palm; the
        // fingers stand one unit apart, which the outline fills in as the line between them.
        Geometry hand = parts[0];
        foreach (var p in parts.Skip(1))
            hand = Geometry.Combine(hand, p, GeometryCombineMode.Union, null);
        hand.Freeze();
        return hand;
    }

    /// <summary>
    /// A .cur file holding one 32-bit image with its hot spot: the header, one directory entry,
    /// then the bitmap bottom row first and an empty AND mask, since the alpha already gives the
    /// shape.
    /// </summary>
    static byte[] Cur(BitmapSource pic, int hotX, int hotY)
    {
        int w = pic.PixelWidth, h = pic.PixelHeight;
        // Cursor files keep straight alpha, so the premultiplied picture is converted.
        var src = new FormatConvertedBitmap(pic, PixelFormats.Bgra32, null, 0);
        var px = new byte[w * h * 4];
        src.CopyPixels(px, w * 4, 0);
        int maskRow = (w + 31) / 32 * 4;
        int dib = 40 + px.Length + maskRow * h;
        using var ms = new MemoryStream();
        using var o = new BinaryWriter(ms);
        o.Write((short)0); o.Write((short)2); o.Write((short)1);
        o.Write((byte)(w >= 256 ? 0 : w)); o.Write((byte)(h >= 256 ? 0 : h)); o.Write((byte)0); o.Write((byte)0);
        o.Write((short)hotX); o.Write((short)hotY); o.Write(dib); o.Write(6 + 16);
        // BITMAPINFOHEADER: the height counts the image and the mask together.
        o.Write(40); o.Write(w); o.Write(h * 2); o.Write((short)1); o.Write((short)32);
        o.Write(0); o.Write(px.Length + maskRow * h); o.Write(0); o.Write(0); o.Write(0); o.Write(0);
        for (int y = h - 1; y >= 0; y--)
            o.Write(px, y * w * 4, w * 4);
        o.Write(new byte[maskRow * h]);
        o.Flush();
        return ms.ToArray();
    }
}
