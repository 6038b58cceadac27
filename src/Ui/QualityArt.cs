using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SolleBex.Core;

namespace SolleBex.Ui;

/// <summary>
/// A drawn stand-in for a moment of a film, and the same scene as a compression level leaves it,
/// with the loss made larger than in a real film so it is easy to see. The settings' quality page
/// shows them side by side, and the editor's preview uses them in screenshots.
/// </summary>
public static class QualityArt
{
    const int W = 960, H = 540;
    static BitmapSource? scene;
    static readonly Dictionary<int, BitmapSource> squeezed = [];

    /// <summary>
    /// The picture score against the original for a level, out of 100: an estimate per strength
    /// step, as Encoder.SizeOf gives the size.
    /// </summary>
    public static double Score(int level) => Encoder.Step(level) switch { 1 => 96.5, 2 => 94.5, 3 => 92, 4 => 89, 5 => 85.5, _ => 98 };

    /// <summary>The drawn scene: sky, sun, hills, a lake, trees and a house, with fine detail.</summary>
    public static BitmapSource Scene()
    {
        if (scene != null) return scene;
        var dv = new DrawingVisual();
        using (var dc = dv.RenderOpen())
        {
            Color C(string hex) => (Color)ColorConverter.ConvertFromString(hex);
            dc.DrawRectangle(new LinearGradientBrush(C("#1E3A8A"), C("#F59E0B"), 90), null, new Rect(0, 0, W, H * 0.62));
            dc.DrawEllipse(new RadialGradientBrush(C("#FFF7D6"), C("#FBBF24")), null, new Point(690, 250), 58, 58);
            Geometry Hill(params double[] xy)
            {
                var g = new StreamGeometry();
                using (var c = g.Open())
                {
                    c.BeginFigure(new Point(0, H * 0.62), true, true);
                    for (int i = 0; i + 1 < xy.Length; i += 2) c.LineTo(new Point(xy[i], xy[i + 1]), true, true);
                    c.LineTo(new Point(W, H * 0.62), true, true);
                }
                g.Freeze();
                return g;
            }
            dc.DrawGeometry(new SolidColorBrush(C("#475569")), null, Hill(0, 240, 140, 170, 260, 230, 400, 130, 560, 250, 720, 190, 860, 260, W, 210));
            dc.DrawGeometry(new SolidColorBrush(C("#166534")), null, Hill(0, 300, 180, 262, 340, 300, 520, 250, 700, 300, 820, 272, W, 295));
            // The lake, with rows of light on the water.
            dc.DrawRectangle(new LinearGradientBrush(C("#0F766E"), C("#0C4A6E"), 90), null, new Rect(0, H * 0.62, W, H * 0.38));
            var glint = new Pen(new SolidColorBrush(Color.FromArgb(150, 255, 236, 179)), 1.4);
            for (int r = 0; r < 22; r++)
                for (int k = 0; k < 9; k++)
                {
                    double y = H * 0.64 + r * 9, x = 560 + ((r * 37 + k * 53) % 260) - 130 + k * 6;
                    dc.DrawLine(glint, new Point(x, y), new Point(x + 10 + (r + k) % 14, y));
                }
            // Trees along the shore.
            for (int t = 0; t < 14; t++)
            {
                double x = 20 + t * 31 + (t % 3) * 7, h = 50 + (t * 17) % 40, y = H * 0.62;
                var g = new StreamGeometry();
                using (var c = g.Open())
                {
                    c.BeginFigure(new Point(x, y - h), true, true);
                    c.LineTo(new Point(x + 14, y), true, true);
                    c.LineTo(new Point(x - 14, y), true, true);
                }
                dc.DrawGeometry(new SolidColorBrush(C(t % 2 == 0 ? "#14532D" : "#15803D")), new Pen(new SolidColorBrush(C("#052E16")), 1), g);
            }
            // A house with a tiled roof and a window grid: fine lines show compression first.
            dc.DrawRectangle(new SolidColorBrush(C("#E5E7EB")), new Pen(Brushes.Black, 1), new Rect(520, 262, 120, 74));
            var roof = new StreamGeometry();
            using (var c = roof.Open())
            {
                c.BeginFigure(new Point(508, 264), true, true);
                c.LineTo(new Point(580, 222), true, true);
                c.LineTo(new Point(652, 264), true, true);
            }
            dc.DrawGeometry(new SolidColorBrush(C("#B91C1C")), new Pen(Brushes.Black, 1), roof);
            var tile = new Pen(new SolidColorBrush(C("#7F1D1D")), 1);
            for (int i = 1; i < 5; i++) dc.DrawLine(tile, new Point(580 - i * 14.4, 222 + i * 8.4), new Point(580 + i * 14.4, 222 + i * 8.4));
            var line = new Pen(new SolidColorBrush(C("#334155")), 1);
            foreach (double wx in new[] { 534.0, 596.0 })
            {
                dc.DrawRectangle(new SolidColorBrush(C("#FDE68A")), line, new Rect(wx, 278, 28, 28));
                dc.DrawLine(line, new Point(wx + 14, 278), new Point(wx + 14, 306));
                dc.DrawLine(line, new Point(wx, 292), new Point(wx + 28, 292));
            }
            // A fence of thin posts in front.
            var post = new Pen(new SolidColorBrush(C("#78350F")), 2);
            for (double x = 480; x < 700; x += 8) dc.DrawLine(post, new Point(x, 336), new Point(x, 352));
            dc.DrawLine(post, new Point(476, 342), new Point(700, 342));
        }
        var rtb = new RenderTargetBitmap(W, H, 96, 96, PixelFormats.Pbgra32);
        rtb.Render(dv);
        rtb.Freeze();
        return scene = rtb;
    }

    /// <summary>
    /// The scene as the level leaves it: each step smooths more of the detail into blocks and
    /// bands the colours, more strongly than a real film shows.
    /// </summary>
    public static BitmapSource Squeezed(int level)
    {
        int step = Encoder.Step(level);
        if (squeezed.TryGetValue(step, out var kept)) return kept;
        var px = Pixels(Scene());
        var outPx = (byte[])px.Clone();
        int b = 2 + 2 * step, q = 1 + 3 * step;
        double mix = 0.2 + 0.13 * step;
        for (int by = 0; by < H; by += b)
            for (int bx = 0; bx < W; bx += b)
            {
                int bw = Math.Min(b, W - bx), bh = Math.Min(b, H - by);
                for (int ch = 0; ch < 3; ch++)
                {
                    int sum = 0;
                    for (int y = by; y < by + bh; y++) for (int x = bx; x < bx + bw; x++) sum += px[(y * W + x) * 4 + ch];
                    double avg = (double)sum / (bw * bh);
                    for (int y = by; y < by + bh; y++)
                        for (int x = bx; x < bx + bw; x++)
                        {
                            int i = (y * W + x) * 4 + ch;
                            int v = (int)Math.Round(px[i] * (1 - mix) + avg * mix);
                            outPx[i] = (byte)Math.Min(255, v / q * q + q / 2);
                        }
                }
            }
        var bmp = BitmapSource.Create(W, H, 96, 96, PixelFormats.Bgra32, null, outPx, W * 4);
        bmp.Freeze();
        return squeezed[step] = bmp;
    }

    /// <summary>
    /// Half the scene as it is and half as the level leaves it. The original half is on the side
    /// where the reading starts: the left, or the right when rtl.
    /// </summary>
    public static ImageSource Split(int level, bool rtl)
    {
        var orig = Pixels(Scene());
        var made = Pixels(Squeezed(level));
        var px = new byte[W * H * 4];
        for (int y = 0; y < H; y++)
            for (int x = 0; x < W; x++)
            {
                int i = (y * W + x) * 4;
                var from = (x < W / 2) != rtl ? orig : made;
                // A thin light line between the halves.
                bool seam = Math.Abs(x - W / 2) < 1;
                for (int ch = 0; ch < 4; ch++) px[i + ch] = seam ? (byte)255 : from[i + ch];
            }
        var bmp = BitmapSource.Create(W, H, 96, 96, PixelFormats.Bgra32, null, px, W * 4);
        bmp.Freeze();
        return bmp;
    }

    static byte[] Pixels(BitmapSource img)
    {
        var px = new byte[W * H * 4];
        new FormatConvertedBitmap(img, PixelFormats.Bgra32, null, 0).CopyPixels(px, W * 4, 0);
        return px;
    }
}
