/*
 * Builds the picture-preview and audio-track parts of the film editor session. Picking an aspect
 * or quality empties the preview cache and rebuilds the page. ShowPreview picks a card from the
 * session state: an offer until the user asks for a preview, then a cached shot, a failure card
 * for a null entry, or a waiting card while MakePreview builds in the background. When the build
 * finishes it stores the shot and calls ShowPreview again. Audio cards write their check boxes
 * back into each track, so that Default and Forced stay on at most one track each.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SolleBex.Core;

namespace SolleBex.Ui;

public static partial class FilmEditor
{
    private sealed partial class Session
    {
        /// <summary>
        /// Returns the label, whether it is the current aspect, and the action to choose it. The
        /// action empties pvShots because the preview key below holds moment, height and level but
        /// not the aspect, so an old shot would otherwise be shown for the new shape.
        /// </summary>
        internal (string Name, bool Pick, Action Go) AspectChoice((string Key, string Name) s) => 
            (s.Name, video.Aspect == s.Key, () => 
            {
                video.Aspect = s.Key;
                pvShots = [];
                Rebuild();
            });
        /// <summary>
        /// Empties every cached shot, not only those at the old level, then rebuilds.
        /// </summary>
        internal (string Name, bool Pick, Action Go) QualityChoice((int Key, string Name) x) => 
            (x.Name, video.Quality == x.Key, () => 
            {
                video.Quality = x.Key;
                pvShots = [];
                Rebuild();
            });
        internal bool IsHeight((int H, string _) s) => s.H == video.Height;
        /// <summary>
        /// A quality of zero or below means "not set" and falls back to the global setting before
        /// being mapped to an encoder level.
        /// </summary>
        internal int PvLevel() => Encoder.Level(video.Quality > 0 ? video.Quality : Settings.Now.Quality);

        /// <summary>
        /// The preview moment is a fraction of the duration taken from PvMoments, cycling by
        /// modulo. With a 3-entry table, pvMoment 4 uses entry 1. A zero duration gives time 0.
        /// </summary>
        internal double PvTime() => f.Duration > 0 ? f.Duration * PvMoments[pvMoment % PvMoments.Length] : 0;
        internal void ShowPreview()
        {
            if (src is null) return;
            // Without encoding the stream is copied, so the preview shows a single scene with no
            // compressed version beside it.
            bool enc = f.Vc1Fix || video.Encodes;
            int lvl = PvLevel();

            if (!pvOn) { pvHost.Child = PreviewOffer(enc); return; }

            // The key names what the shot depends on: moment 2, height 720, level 5 gives
            // "2|720|5", and a copy at moment 2 gives "2|copy". Height and level are left out for
            // copies.
            var key = pvMoment.ToString(Inv) + "|" + (enc ? video.Height.ToString(Inv) + "|" + lvl.ToString(Inv) : "copy");
            // With DevShots on, the entry is filled at once from QualityArt pictures instead of a
            // real build.
            if (DevShots.On && !pvShots.ContainsKey(key))
                pvShots[key] = enc ? new(QualityArt.Squeezed(lvl), QualityArt.Scene(), PvTime())
                                   : new(QualityArt.Scene(), null, PvTime());
            if (pvShots.TryGetValue(key, out var shot)) 
            { 
                // A stored null means the build failed, so the failure card with its retry button
                // is shown.
                pvHost.Child = shot != null ? PreviewShown(shot, enc, lvl) : PreviewFailed(key); 
                return; 
            }

            pvHost.Child = Waiting();
            // Only one build runs at a time. When it finishes it calls ShowPreview, which starts
            // the build for whatever key is current if that key has no entry yet.
            if (!pvBusy) _ = MakePreview(key, enc, video.Height, lvl, PvTime());
        }

        internal async Task MakePreview(string key, bool encoded, int h, int lvl, double t)
        {
            // Set before the first await so that ShowPreview calls during the build show the
            // waiting card instead of starting another.
            pvBusy = true;
            Preview.Shot? shot;
            // Cancellation stores nothing. Any other error stores null, so that key shows the
            // failure card until it is retried.
            // A build that a retry has replaced by a new source leaves pvBusy and the cache to the
            // new build.
            var mine = stop!;
            try { shot = await Preview.Make(f, hdr, encoded, h, lvl, t, mine.Token); }
            catch (OperationCanceledException) { if (mine == stop) pvBusy = false; return; }
            catch { shot = null; }
            if (mine != stop) return;
            pvBusy = false;
            if (stop!.IsCancellationRequested) return;          // tab changed: keep nothing that can't be used
            // A null stored here is what makes ShowPreview show the failure card for this key.
            pvShots[key] = shot;
            if (page == Page.Picture) ShowPreview();              // if it finished while untouched, show it right away
        }

        internal UIElement PreviewOffer(bool encoded)
        {
            var box = new DockPanel();

            var go = Tip.Set<Button>(new() { Content = Words.T("ed.v.pvGo"), Style = S("Btn"), MinWidth = 180,
                VerticalAlignment = VerticalAlignment.Center, Margin = new(20, 0, 0, 0) }, "tip.ed.pvGo");
            // pvOn stays set, so later calls to ShowPreview go past the offer straight to a shot
            // or a build.
            go.Click += (_, _) => { pvOn = true; ShowPreview(); };
            DockPanel.SetDock(go, Dock.Right);
            box.Children.Add(go);

            var art = Art(HelpWindow.ArtScreen(), 46);
            art.Margin = new(0, 0, 18, 0);
            DockPanel.SetDock(art, Dock.Left);
            box.Children.Add(art);
            box.Children.Add(new TextBlock
            {
                Text = Words.T(encoded ? "ed.v.pvGox" : "ed.v.pvGox0"), Foreground = R("Text2"), TextWrapping = TextWrapping.Wrap,
                VerticalAlignment = VerticalAlignment.Center, LineHeight = 20,
            });
            return Card(box);
        }

        internal UIElement PreviewFailed(string key)
        {
            var box = new DockPanel();
            var retry = Tip.Set<Button>(new() { Content = Words.T("ed.v.pvAgain"), Style = S("Btn"), MinWidth = 150,
                VerticalAlignment = VerticalAlignment.Center, Margin = new(20, 0, 0, 0) }, "tip.ed.pvGo");
            retry.Click += (_, _) => 
            { 
                // A live source is cancelled and pvBusy cleared so that ShowPreview may start a
                // fresh build. The new source makes any build still running see mine != stop and
                // drop its result.
                if (stop is null || !stop.IsCancellationRequested) { stop?.Cancel(); pvBusy = false; }
                stop = new CancellationTokenSource();
                pvShots.Remove(key);                            // clear the entry that held the empty slot
                ShowPreview();                                  // makes one if there is no entry (the condition for making just one)
            };
            DockPanel.SetDock(retry, Dock.Right);
            box.Children.Add(retry);
            box.Children.Add(new TextBlock
            {
                Text = Words.T("ed.v.pvErr"), Foreground = R("Bad"), FontWeight = FontWeights.SemiBold,
                TextWrapping = TextWrapping.Wrap, VerticalAlignment = VerticalAlignment.Center,
            });
            return Card(box);
        }

        internal UIElement PreviewShown(Preview.Shot shot, bool encoded, int lvl)
        {
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new() { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new() { Width = new(1, GridUnitType.Star) });

            var (num, den) = VideoEdit.Ratio(video.Aspect);
            // The same ratio as the summary (the chosen one; failing that the source's; failing that the capture's own width×height).
            double dar = video.Aspect.Length > 0 && num > 0 ? (double)num / den
                       : Dar(src) > 0 ? Dar(src) : (double)shot.Made.PixelWidth / Math.Max(1, shot.Made.PixelHeight);
            // Width is 300 times the ratio, capped at 560. At 16/9 that is 533 × 300.
            double w = Math.Min(560, 300 * dar);
            // Stretch.Fill with a width and height taken from the display ratio shows captures
            // with non-square pixels at their intended shape.
            var img = new Image { Source = shot.Made, Stretch = Stretch.Fill, Width = w, Height = w / dar, FlowDirection = FlowDirection.LeftToRight };
            RenderOptions.SetBitmapScalingMode(img, BitmapScalingMode.HighQuality);
            var whole = new Border { Child = img, Background = Brushes.Black, VerticalAlignment = VerticalAlignment.Top };
            // The rounded clip is rebuilt on every size change, because the clip geometry does not
            // follow the border's size by itself.
            whole.SizeChanged += (_, ev) => whole.Clip = new RectangleGeometry(new(ev.NewSize), 8, 8);
            grid.Children.Add(whole);

            var side = new StackPanel { Margin = new(26, 2, 0, 0), VerticalAlignment = VerticalAlignment.Top };
            Grid.SetColumn(side, 1);
            side.Children.Add(new TextBlock { Text = Words.T("ed.v.pvAt", L(Len(shot.At))), FontSize = 15, FontWeight = FontWeights.SemiBold, Foreground = R("Text") });
            var ori = video.Aspect.Length > 0 ? video.Aspect : DarShort(src);
            var made = MadeSize();
            side.Children.Add(new TextBlock
            {
                Text = Words.T("ed.v.pvShape", L(ori), L(made)), Margin = new(0, 8, 0, 0),
                Foreground = R("Text2"), TextWrapping = TextWrapping.Wrap, LineHeight = 20,
            });
            var again = Tip.Set<Button>(new() { Content = Words.T("ed.v.pvNext"), Style = S("Btn"), MinWidth = 150,
                Margin = new(0, 18, 0, 0), HorizontalAlignment = HorizontalAlignment.Left }, "tip.ed.pvNext");
            again.Click += (_, _) => { pvMoment++; ShowPreview(); };    // another scene; one already made is not made again
            side.Children.Add(again);
            grid.Children.Add(side);

            var box = new StackPanel();
            box.Children.Add(grid);

            // The side-by-side zoom is only offered for encoded previews that also carry the
            // unencoded original to compare with.
            if (encoded && shot.Orig != null)
            {
                // The crop is at most 270 × 152 and never larger than the made picture.
                // Preview.Busiest picks its place on the original, and the same rectangle is cut
                // from both pictures.
                int cw = Math.Min(270, shot.Made.PixelWidth), ch = Math.Min(152, shot.Made.PixelHeight);
                var rect = Preview.Busiest(shot.Orig, cw, ch);
                var g = new UniformGrid { Columns = 2, Margin = new(0, 22, 0, 0) };
                g.Children.Add(ZoomPane(CropShot(shot.Orig, rect, cw, ch), Words.T("ed.v.pvOrig"), cw, ch, new Thickness(0, 0, 12, 0)));
                g.Children.Add(ZoomPane(CropShot(shot.Made, rect, cw, ch), Words.T("ed.v.pvMade", lvl), cw, ch, new Thickness(12, 0, 0, 0)));
                box.Children.Add(g);
                box.Children.Add(new TextBlock { Text = Words.T("ed.v.pvZoom"), Margin = new(2, 10, 2, 0), Foreground = R("Text2"), FontSize = 13 });
            }
            return box;
        }

        internal string MadeSize()
        {
            if (src is null) return "";
            // With no target height, or a source that already fits the box, the size is unchanged.
            if (video.Height <= 0 || (src.Width <= video.BoxWidth && src.Height <= video.Height))
                return src.Width.ToString(Inv) + " × " + src.Height.ToString(Inv);
            // The scale is the smaller of the two ratios, so both sides fit, and each side is
            // rounded down to an even number. A 1920 × 800 source in a 1280 × 720 box gets z =
            // min(0.667, 0.9), which gives 1280 × 533 and then 1280 × 532.
            double z = Math.Min((double)video.BoxWidth / src.Width, (double)video.Height / src.Height);
            return ((int)(src.Width * z) / 2 * 2).ToString(Inv) + " × " + ((int)(src.Height * z) / 2 * 2).ToString(Inv);
        }

        // The panel that holds each state of the preview (offer, waiting, failed)
        static UIElement Card(UIElement inner) => new Border
        {
            Background = R("Panel2"), BorderBrush = R("Line"), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(10),
            Padding = new Thickness(22, 18, 22, 18), Child = inner,
        };

        // while it is being made
        static UIElement Waiting()
        {
            var box = new StackPanel { Orientation = Orientation.Horizontal };
            box.Children.Add(new ProgressBar { IsIndeterminate = true, Width = 120, Height = 4, VerticalAlignment = VerticalAlignment.Center, Margin = new(0, 0, 18, 0) });
            box.Children.Add(new TextBlock { Text = Words.T("ed.v.pvBusy"), Foreground = R("Text2"), VerticalAlignment = VerticalAlignment.Center });
            return Card(box);
        }

        /// <summary>
        /// The w×h part at rect; moved inside the picture when the picture is smaller, so both panes
        /// always show a part of the same size.
        /// </summary>
        static BitmapSource CropShot(BitmapSource img, Int32Rect rect, int w, int h)
        {
            w = Math.Min(w, img.PixelWidth);
            h = Math.Min(h, img.PixelHeight);
            // If the chosen rectangle would run past the right or bottom edge, its corner is
            // pulled back so the full w × h part still fits inside the picture.
            var part = new CroppedBitmap(img, new Int32Rect(Math.Min(rect.X, img.PixelWidth - w), Math.Min(rect.Y, img.PixelHeight - h), w, h));
            // Freezing makes the cropped bitmap read-only, so it can be shared across threads.
            part.Freeze();
            return part;
        }

        // The same part at double size: enlarged pixel for pixel so compression traces show
        static UIElement ZoomPane(BitmapSource crop, string caption, int w, int h, Thickness margin)
        {
            var box = new StackPanel { Margin = margin };
            var img = new Image { Source = crop, Stretch = Stretch.Uniform, MaxWidth = w * 2, MaxHeight = h * 2, FlowDirection = FlowDirection.LeftToRight };
            // Nearest-neighbour scaling keeps each pixel a hard-edged block when the image is
            // enlarged up to twice its size, instead of smoothing away the artefacts being shown.
            RenderOptions.SetBitmapScalingMode(img, BitmapScalingMode.NearestNeighbor);
            var frame = new Border { Child = img, Background = Brushes.Black, CornerRadius = new CornerRadius(6), ClipToBounds = true };
            box.Children.Add(frame);
            box.Children.Add(new TextBlock { Text = caption, Foreground = R("Text2"), FontSize = 13, FontWeight = FontWeights.SemiBold, Margin = new(2, 8, 2, 0) });
            return box;
        }

        // Normalised to a three-letter language code ("EN " → "eng")
        static string Lang3(string lang) => Langs.Norm(lang);

        internal void AudioRows()
        {
            rows.Children.Add(Section(Words.T("ed.a.t"), Words.T("ed.a.x"), first: true));
            // With no audio tracks the section shows a single note and no cards.
            if (audio.Count == 0) { rows.Children.Add(Plain(Words.T("trk.noAudio"))); return; }
            // Offers a way back to file order by sorting the tracks by their Source index.
            OriginalOrder(audio, l => [.. l.OrderBy(a => a.Source)], Words.T("ed.u.aOrder")); // from the arrangement back to file order
            for (int i = 0; i < audio.Count; i++) rows.Children.Add(AudioCard(audio[i], i));
        }

        internal UIElement AudioCard(AudioEdit a, int i)
        {
            var c = CardBox(a.Remove);
            // A card starts open when the track is kept and its language fails the check, so the
            // problem is visible without a click.
            bool open = IsOpen(a, !a.Remove && !Check.LangOk(a.Lang));
            var body = new StackPanel();

            var pick = new DockPanel();
            pick.Children.Add(Open(a, open));
            // MoveButtons may return nothing, hence the pattern match before docking it.
            if (MoveButtons(audio, a, a => !a.Remove, "tip.ed.aUp", "tip.ed.aDown") is { } mv) { DockPanel.SetDock(mv, Dock.Right); pick.Children.Add(mv); }
            var act = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Top, Margin = new(16, 2, 0, 0) };
            // A removed track shows both boxes unchecked and disabled, whatever flags it still
            // holds.
            var def = Tip.Set(new CheckBox { Content = Words.T("subs.default"), IsChecked = a.Default && !a.Remove, IsEnabled = !a.Remove }, "tip.ed.aDef");
            var aForced = Tip.Set(new CheckBox { Content = Words.T("ed.a.forced"), IsChecked = a.Forced && !a.Remove, IsEnabled = !a.Remove, Margin = new(18, 0, 0, 0) }, "tip.ed.aForced");
            act.Children.Add(def); act.Children.Add(aForced);
            DockPanel.SetDock(act, Dock.Right);
            pick.Children.Add(act);
            pick.Children.Add(Grab(audio, c, !a.Remove));
            var keep = Tip.Set(new CheckBox
            { 
                IsChecked = !a.Remove, 
                Content = Head(i + 1, L(AudioKind(a)), a.Lang, a.Remove, null),
                VerticalAlignment = VerticalAlignment.Top,
            }, "tip.ed.aKeep");
            System.Windows.Automation.AutomationProperties.SetName(keep, AudioKind(a));
            // Subscribed once all three boxes exist, since Touch reads them.
            def.Click += (_, _) => Touch(false);
            aForced.Click += (_, _) => Touch(true);
            keep.Click += (_, _) => Touch(true);
            pick.Children.Add(keep);

            // The boxes are read back into the track: Default and Forced each go to one track only,
            // and a track that is not kept loses both. Only a change rebuilds the page, so typing a
            // name or a language keeps its box.
            void Touch(bool _)
            {
                var was = (a.Default, a.Forced, a.Remove);
                a.Remove = keep.IsChecked != true;
                a.Default = !a.Remove && def.IsChecked == true;
                a.Forced = !a.Remove && aForced.IsChecked == true;
                if ((a.Default, a.Forced, a.Remove) == was) return;
                // Only a flag that this track has just gained is cleared on the others. Turning
                // Default off here leaves the other tracks as they were.
                foreach (var o in audio)
                    if (o != a) { if (a.Default) o.Default = false; if (a.Forced) o.Forced = false; }
                Rebuild();
            }
            body.Children.Add(pick);

            // The layout is appended only when it differs from the channel name. Sample rates
            // print as kHz with one optional decimal, so 48000 gives "48 kHz" and 44100 gives
            // "44.1 kHz". Zero rates, bits and bit rates pass null.
            body.Children.Add(FactLine(
                (Words.T("ed.f.ch"), L(Ch(a.Channels) + (a.Layout.Length > 0 && a.Layout != Ch(a.Channels) ? "  ·  " + a.Layout : ""))),
                (Words.T("ed.f.sr"), a.SampleRate > 0 ? L((a.SampleRate / 1000.0).ToString("0.#", Inv) + " kHz") : null),
                (Words.T("ed.f.bitsA"), a.Bits > 0 ? Words.T("ed.bits", a.Bits) : null),
                (Words.T("ed.f.rate"), a.BitRate > 0 ? L(Kbps(a.BitRate)) : null)));

            if (open)
            {
                var opt = new StackPanel { Margin = new(Indent, 18, 0, 0), IsEnabled = !a.Remove, Opacity = a.Remove ? .5 : 1 };
                // Language and title edits go through Touch, which rebuilds only when Default,
                // Forced or Remove changed, so the text box being typed in is kept.
                opt.Children.Add(LangRow(a, a.Remove, a.Lang, a.Title, v => { a.Lang = v; Recount(); Touch(true); }, v => { a.Title = v; Touch(true); }));
                opt.Children.Add(ConversionRows(a));
                body.Children.Add(opt);
            }

            // The first track asked to gain a Dolby version. The notice shows only when no other
            // kept track shares its three-letter language.
            var dolbyFrom = audio.FirstOrDefault(x => x.AddDolby);
            // For example, if the Dolby source is "eng" and another kept track is also "eng",
            // alone is false and no notice is shown on either card.
            bool alone = dolbyFrom != null && !audio.Any(x => x != dolbyFrom && !x.Remove && Lang3(x.Lang) == Lang3(dolbyFrom.Lang));
            if (a.Remove)
                body.Children.Add(Said(Words.T("ed.a.removed"), "Warn"));
            else if (a == dolbyFrom && alone)
            {
                // An open card shows the full new-track card. A closed one shows a one-line notice
                // unless NoAdd is set. The notice names the track by channel count clamped to 2–6,
                // so mono is named as 2 and 8 channels as 6.
                if (open) body.Children.Add(NewTrackCard(a));
                else if (!a.NoAdd)
                    body.Children.Add(Said(Words.T(Settings.Now.KeepOriginal ? "ed.n.addS" : "ed.n.swapS",
                        Settings.Now.TrackName(Math.Min(6, Math.Max(2, a.Channels)))), "Info"));
            }

            c.Child = body;
            // cardsNow pairs each track with the card built for it on this page build.
            cardsNow.Add((a, c));
            return c;
        }
    }
}
