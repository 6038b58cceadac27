/*
 * Builds the picture page of the film editor and the chrome shared by all of its pages: the tab
 * counts and tints, the help card, the check before saving, and the rebuild cycle. Rebuild clears
 * the row panel and the per-build control lookups, calls the builder for the open page, then calls
 * Recount, which refreshes the five tabs and the header chip. The picture page's option handlers
 * change the shared video edit and call Rebuild, so every choice redraws the page from that state.
 * Validate reads the same audio, subtitle and chapter edits, and uses the lookups filled by the
 * last build to reach the offending field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using SolleBex.Core;

namespace SolleBex.Ui;

public static partial class FilmEditor
{
    private sealed partial class Session
    {
        /// <summary>
        /// Refreshes every tab's label and tint from the current edits. Counts come from KeptOf:
        /// with three audio tracks and one removed, the Sound tab shows "2/3".
        /// </summary>
        internal void Recount()
        {
            TextBlock pictureCount = tabOf[Page.Picture].Item2;
            // With no source stream the Picture tab shows "-" instead of a resolution class.
            string resolution = src == null ? "-" : ResClass(src.Width, src.Height);
            pictureCount.Text = resolution;
            Tint(Page.Picture, video.Changed || f.Vc1Fix ? "Accent" : null);
            HeadChip();
            bool badAudio = audio.Any((AudioEdit track) => !track.Remove && !Check.LangOk(track.Lang));
            tabOf[Page.Sound].Item2.Text = KeptOf(audio.Count((AudioEdit track) => !track.Remove), audio.Count);
            string soundTone;
            // Sound is Bad when a kept track has a bad language, or when there are tracks and all
            // of them are removed; an empty track list is not Bad.
            if (!badAudio && (audio.Count <= 0 || !audio.All((AudioEdit track) => track.Remove))) { soundTone = null; } else { soundTone = "Bad"; }
            Tint(Page.Sound, soundTone);
            bool badSubs = subs.Any((SubEdit sub) => !sub.Remove && !Check.LangOk(sub.Lang));
            tabOf[Page.Subs].Item2.Text = KeptOf(subs.Count((SubEdit sub) => !sub.Remove), subs.Count);
            Tint(Page.Subs, badSubs ? "Bad" : null);
            tabOf[Page.Chapters].Item2.Text = marks.Count.ToString(Inv);
            // A bad chapter time wins over Accent, and Accent shows only when the sorted marks
            // differ from the ones read from the file.
            Tint(Page.Chapters, badTime.Count > 0 ? "Bad" : !ChapterMark.Same(SortedMarks(), fileMarks) ? "Accent" : null);
            tabOf[Page.Format].Item2.Text = Box.Name(OutBox());
            Tint(Page.Format, fmtPick != null ? "Accent" : null);
        }

        /// <summary>
        /// Colours one tab's chip and label. A tab that is not open takes the tone's brush, or
        /// "Chip" when there is no tone, and its label turns white for any tone. The open tab keeps
        /// red for Bad, uses White(51) with no tone and plain white for other tones; its label is
        /// the Accent colour only for Accent.
        /// </summary>
        internal void Tint(Page tab, string tone)
        {
            (RadioButton, TextBlock, Border) entry = tabOf[tab];
            TextBlock label = entry.Item2;
            Border chip = entry.Item3;
            bool current = tab == page;
            Brush back;
            if (!current) { back = tone == null ? R("Chip") : R(tone); } else if (tone != "Bad") { if (tone == null) { back = White(51); } else { back = Brushes.White; } } else { back = R("Bad"); }
            chip.Background = back;
            label.Foreground = current ? tone == "Accent" ? R("Accent") : Brushes.White : tone == null ? R("Text") : Brushes.White;
        }

        internal void ToggleHelp()
        {
            // The card shows while the help button is checked or Ctrl is held. When hidden it
            // returns before building, so its old content is left in place.
            helpCard.Visibility = (helpBtn.IsChecked ?? false) || ctrlHeld ? Visibility.Visible : Visibility.Collapsed;
            if (helpCard.Visibility != Visibility.Visible) { return; }
            string letter;
            // The letter selects the help text keys; Chapters falls to the default "c".
            switch (page)
            {
                case Page.Picture: { letter = "v"; break; }
                case Page.Sound: { letter = "a"; break; }
                case Page.Subs: { letter = "s"; break; }
                case Page.Format: { letter = "f"; break; }
                default: { letter = "c"; break; }
            }
            string key = letter;
            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            switch (page)
            {
                // Each page gets its own picture, with the same size and margins, in the first
                // column.
                case Page.Picture: { Canvas art = HelpWindow.ArtScreen(); FrameworkElement artBox = Art(art, 84); artBox.Margin = new Thickness(0, 2, 26, 0); artBox.VerticalAlignment = VerticalAlignment.Top; grid.Children.Add(artBox); break; }
                case Page.Sound: { Canvas art = HelpWindow.ArtSound(); FrameworkElement artBox = Art(art, 84); artBox.Margin = new Thickness(0, 2, 26, 0); artBox.VerticalAlignment = VerticalAlignment.Top; grid.Children.Add(artBox); break; }
                case Page.Subs: { Canvas art = HelpWindow.ArtSubs(); FrameworkElement artBox = Art(art, 84); artBox.Margin = new Thickness(0, 2, 26, 0); artBox.VerticalAlignment = VerticalAlignment.Top; grid.Children.Add(artBox); break; }
                case Page.Format: { Canvas art = HelpWindow.ArtFormat(); FrameworkElement artBox = Art(art, 84); artBox.Margin = new Thickness(0, 2, 26, 0); artBox.VerticalAlignment = VerticalAlignment.Top; grid.Children.Add(artBox); break; }
                default: { Canvas art = HelpWindow.ArtChapters(); FrameworkElement artBox = Art(art, 84); artBox.Margin = new Thickness(0, 2, 26, 0); artBox.VerticalAlignment = VerticalAlignment.Top; grid.Children.Add(artBox); break; }
            }
            StackPanel text = new StackPanel();
            Grid.SetColumn(text, 1);
            text.Children.Add(new TextBlock { Text = Words.T("ed.h." + key + ".t"), FontSize = 16, FontWeight = FontWeights.Bold, Foreground = R("Text"), Margin = new Thickness(0, 0, 0, 12) });
            int count = 1;
            while (Words.Has("ed.h." + key + "." + (count + 1).ToString())) { count++; }
            for (int line = 1; line <= count; line++)
            {
                Grid row = new Grid();
                // Only the last row gets no bottom margin.
                row.Margin = new Thickness(0, 0, 0, line < count ? 8 : 0);
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                row.Children.Add(new Ellipse { Width = 7, Height = 7, Fill = R("Info"), VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(0, 7, 14, 0) });
                TextBlock lineText = new TextBlock { Text = Words.T("ed.h." + key + "." + line.ToString()), Foreground = R("Text"), Opacity = .88, FontSize = 13.5, TextWrapping = TextWrapping.Wrap, LineHeight = 20 };
                Grid.SetColumn(lineText, 1);
                row.Children.Add(lineText);
                text.Children.Add(row);
            }
            grid.Children.Add(text);
            helpCard.Child = grid;
        }

        internal void HelpClicked(object sender, RoutedEventArgs e)
        {
            ToggleHelp();
        }

        /// <summary>
        /// Returns true when nothing blocks the save. Checks run in order: all audio removed, a bad
        /// audio language, a bad subtitle language, then a bad chapter time. Only the first problem
        /// found is reported.
        /// </summary>
        internal bool Validate(bool saving)
        {
            if (audio.Count > 0)
            {
                if (audio.All((AudioEdit track) => track.Remove))
                {
                    // The tab is switched only when saving; the message is set and false is
                    // returned either way.
                    if (saving && page != Page.Sound) { tabOf[Page.Sound].Item1.IsChecked = true; }
                    Check.Mark(null, footMsg, Words.T("v.audio.none"), false);
                    return false;
                }
            }

            object badLang = audio.FirstOrDefault((AudioEdit track) => !track.Remove && !Check.LangOk(track.Lang));
            if (badLang == null) { badLang = subs.FirstOrDefault((SubEdit sub) => !sub.Remove && !Check.LangOk(sub.Lang)); }
            object wrong = badLang;
            if (wrong == null) { wrong = marks.FirstOrDefault((ChapterMark mark) => badTime.ContainsKey(mark)); }
            // When not saving, the message is cleared even if a problem exists, and the result
            // still reports it.
            if (wrong == null || !saving) { Check.Clear(null, footMsg); return wrong == null; }
            // The object's type chooses the page; anything that is neither audio nor a chapter is
            // a subtitle.
            Page target = wrong is AudioEdit ? Page.Sound : wrong is ChapterMark ? Page.Chapters : Page.Subs;
            if (page != target) { tabOf[target].Item1.IsChecked = true; }
            Check.Mark(null, footMsg, Words.T("v.fix"), false);
            ChapterMark wrongMark = wrong as ChapterMark;
            TextBox timeText;
            // Chapter errors are looked up in timeBox and language errors in langBox, both keyed
            // by the edit object and filled during the last build. If no box is found, only the
            // message is shown.
            if (wrongMark != null && timeBox.TryGetValue(wrongMark, out timeText)) { timeText.BringIntoView(); Check.Shake(timeText); timeText.Focus(); }
            else if (langBox.TryGetValue(wrong, out TextBox langText)) { langText.BringIntoView(); Check.Shake(langText); langText.Focus(); }
            return false;
        }

        /// <summary>
        /// Without a source stream the page holds only the heading and a note. When the stream has
        /// no bit rate, the rate is estimated from the whole file: 1,500,000,000 bytes over 6000 s
        /// gives 2,000,000 bits per second, labelled as a file figure.
        /// </summary>
        internal void PictureRows()
        {
            rows.Children.Add(Section(Words.T("ed.v.t"), Words.T("ed.v.x"), true));
            if (src == null) { rows.Children.Add(Plain(Words.T("ed.v.none"))); return; }
            rows.Children.Add(Facts((Words.T("ed.f.codec"), L(CodecName(src.Codec) + (src.Profile.Length > 0 ? " · " + src.Profile : ""))), (Words.T("ed.f.res"), L(src.Width.ToString(Inv) + " × " + src.Height.ToString(Inv) + "  ·  " + ResClass(src.Width, src.Height))), (Words.T("ed.f.dar"), L(DarText(src))), (Words.T("ed.f.sar"), Square(src.Sar) ? Words.T("ed.f.square") : Words.T("ed.f.nsq", L(src.Sar))), (Words.T("ed.f.fps"), src.Fps > 0 ? L(src.Fps.ToString("0.###", Inv)) : Words.T("ed.unknown")), (Words.T("ed.f.depth"), Words.T("ed.bits", Depth(src)) + (src.PixFmt.Length > 0 ? "  ·  " + L(src.PixFmt) : "")), (Words.T("ed.f.hdr"), L(HdrName(src))), (Words.T("ed.f.rate"), src.BitRate > 0 ? L(Mbps(src.BitRate)) : f.Size > 0 && f.Duration > 0 ? L("≈ " + Mbps((long)(f.Size * 8 / f.Duration))) + "  ·  " + Words.T("ed.file") : Words.T("ed.unknown")), (Words.T("ed.f.scan"), Words.T(f.Interlaced ? "ed.scan.i" : "ed.scan.p")), (Words.T("ed.f.len"), f.Duration > 0 ? L(Len(f.Duration)) : Words.T("ed.unknown"))));
            rows.Children.Add(Section(Words.T("ed.v.pic"), null, false));
            string target = Box.VideoTo(f, need, video, OutBox());
            // Producing a gif does not count as encoding the picture.
            bool encode = target != null && target != "gif";
            // The shared counter gives the two option cards a fresh radio group name on each
            // build.
            FilmEditor.group++;
            string groupName = "g" + FilmEditor.group.ToString();
            rows.Children.Add(TwoCols(OptCard(groupName, !encode, Words.T("ed.v.keep"), Words.T("ed.v.keepx"), !f.Vc1Fix, KeepVideo), OptCard(groupName, encode, Words.T("ed.v.enc"), Words.T("ed.v.encx"), !hdr, EncodeVideo)));
            if (f.Vc1Fix) { rows.Children.Add(Note(Words.T("ed.v.vc1"))); }
            if (hdr) { rows.Children.Add(Note(Words.T("ed.v.hdr", L(HdrName(src))))); }

            #region SIZE

            rows.Children.Add(Section(Words.T("ed.v.size"), Words.T("ed.v.sizex"), false));
            List<(int Height, string Text)> sizes = new List<(int Height, string Text)> { (0, Words.T("ed.v.asIs") + "  " + L(src.Width.ToString(Inv) + " × " + src.Height.ToString(Inv))) };
            // Each cap allows a width of cap × 16 / 9: 1920 for 1080 and 1280 for 720. A cap is
            // skipped when the source already fits inside it.
            int[] caps = { 1080, 720 };
            for (int index = 0; index < caps.Length; index++)
            {
                int cap = caps[index];
                int maxWidth = (((cap) * 16) / 9);
                if (src.Width <= maxWidth && src.Height <= cap) { continue; }
                // The smaller factor keeps the shape inside both limits, and each side is rounded
                // down to an even number. For 4096 × 2160, the 1080 cap uses 0.46875 and gives
                // 1920 × 1012; the 720 cap uses 0.3125 and gives 1280 × 674.
                double scale = Math.Min((double)maxWidth / src.Width, (double)cap / src.Height);
                int width = ((int)(src.Width * scale) / 2) * 2;
                int height = ((int)(src.Height * scale) / 2) * 2;
                sizes.Add((cap, L(cap.ToString(Inv) + "p  ·  " + width.ToString(Inv) + " × " + height.ToString(Inv))));
            }
            // A stored height that is no longer offered falls back to 0, which means keeping the
            // size as it is.
            if (!sizes.Any(s => s.Height == video.Height)) { video.Height = 0; }
            // When no cap applies, only the as-is entry exists, so a note replaces the selector.
            if (sizes.Count == 1) { rows.Children.Add(Plain(Words.T("ed.v.small"))); }
            else { rows.Children.Add(Seg(sizes.Select(s => (s.Text, video.Height == s.Height, (Action)(() => { video.Height = s.Height; Rebuild(); }))), !hdr, sizes.Select(s => s.Height == 0 ? Words.T("tip.ed.vAsIs") : Words.T("tip.ed.vH", s.Height)).ToArray())); }

            #endregion

            #region SHAPE

            rows.Children.Add(Section(Words.T("ed.v.shape"), Words.T("ed.v.shapex"), false));
            double dar = Dar(src);
            List<(string Aspect, string Text)> shapes = new List<(string Aspect, string Text)> { ("", Words.T("ed.v.asIs") + "  " + L(DarShort(src))) };
            foreach (string aspect in new[] { "16:9", "4:3", "1.85:1", "2.39:1" })
            {
                (int num, int den) = VideoEdit.Ratio(aspect);
                // An aspect is offered only when it differs from the source's by more than 1.2
                // percent. A 16:9 source hides 16:9, while 1.85:1 is about 4 percent off and
                // stays. An unknown ratio (0 or less) offers all four.
                if (dar <= 0 || Math.Abs((double)num / den - dar) / dar > .012) { shapes.Add((aspect, L(aspect))); }
            }
            // A stored aspect that is no longer offered is cleared back to the source shape.
            if (!shapes.Any(s => s.Aspect == video.Aspect)) { video.Aspect = ""; }
            DockPanel shapeRow = new DockPanel();
            (int pickNum, int pickDen) = VideoEdit.Ratio(video.Aspect);
            // The preview frame shows the picked ratio, or the source ratio when nothing is picked
            // or the pick has a zero denominator.
            FrameworkElement frame = ShapeFrame(video.Aspect.Length > 0 && pickDen > 0 ? (double)pickNum / pickDen : dar, video.Aspect.Length > 0 ? video.Aspect : DarShort(src)); frame.Margin = new Thickness(24, 0, 0, 0); DockPanel.SetDock(frame, Dock.Right); shapeRow.Children.Add(frame);
            // The preview's cached frames show the old shape, and the shape is not in their key.
            shapeRow.Children.Add(Seg(shapes.Select(s => (s.Text, video.Aspect == s.Aspect, (Action)(() => { video.Aspect = s.Aspect; pvShots.Clear(); Rebuild(); }))), true, shapes.Select(s => s.Aspect.Length == 0 ? Words.T("tip.ed.shape0") : Words.T("tip.ed.shapeN", s.Aspect)).ToArray()));
            rows.Children.Add(shapeRow);

            #endregion

            if (f.Interlaced) { rows.Children.Add(Note(Words.T("ed.v.inter"))); }
            if (encode)
            {
                rows.Children.Add(Section(Words.T("ed.v.q"), Words.T("ed.v.qx"), false));
                // Level 0 means following the quality from the settings, shown as setLvl.
                int setLvl = Encoder.Level(Settings.Now.Quality);
                List<(int Level, string Text)> qs = new List<(int, string)> { (0, Words.T("ed.v.qSet", setLvl)) };
                qs.AddRange(Encoder.Levels.Select(q => (q, Words.T("set.q.w" + q.ToString(Inv)))));
                // A stored level that is not in Encoder.Levels falls back to the settings.
                if (video.Quality > 0 && !Encoder.Levels.Contains(video.Quality)) { video.Quality = 0; }
                rows.Children.Add(Seg(qs.Select(q => (q.Text, video.Quality == q.Level, (Action)(() => { video.Quality = q.Level; Rebuild(); }))), true, qs.Select(q => q.Level == 0 ? Words.T("tip.ed.qSet", setLvl) : Words.T("tip.ed.qN", q.Level, Words.T("set.q.w" + q.Level.ToString(Inv)))).ToArray()));
                int lvl = PvLevel();
                TextBlock qualityLine = new TextBlock { Margin = new Thickness(2, 12, 2, 0), Foreground = R("Text2"), TextWrapping = TextWrapping.Wrap, LineHeight = 20 };
                qualityLine.Inlines.Add(new Run(L(lvl.ToString(Inv) + "%")) { FontWeight = FontWeights.SemiBold, Foreground = R("Text") });
                // The size note appears only below 100 percent, as the SizeOf fraction turned into
                // a rounded percentage.
                qualityLine.Inlines.Add(new Run("   " + Words.T("set.q.w" + lvl.ToString(Inv)) + (lvl < 100 ? "  ·  " + Words.T("set.q.sizex", (int)Math.Round(Encoder.SizeOf(lvl) * 100)) : "")));
                rows.Children.Add(qualityLine);
            }

            List<string> summary = new List<string>();
            // Computed again because the size and shape lists above may have reset video.Height or
            // video.Aspect.
            string outTo = Box.VideoTo(f, need, video, OutBox());
            bool encodes = outTo != null && outTo != "gif";
            summary.Add(encodes ? Encoder.NameOf(outTo) : L(CodecName(src.Codec)));
            // First cannot fail here, since the height was reset above unless it matches an entry.
            string sizeText = video.Height <= 0 ? L(src.Width.ToString(Inv) + " × " + src.Height.ToString(Inv)) : sizes.First(s => s.Height == video.Height).Text;
            summary.Add(sizeText);
            summary.Add(L(video.Aspect.Length > 0 ? video.Aspect : DarShort(src)));
            if (hdr) { summary.Add(Words.T("ed.v.hdrKept", L(HdrName(src)))); }
            if (encodes && f.Interlaced) { summary.Add(Words.T("ed.scan.p")); }
            if (encodes) { summary.Add(Words.T("ed.v.q") + " " + L(PvLevel().ToString(Inv) + "%")); }
            // When nothing is encoded and the video is unchanged, the codec entry is replaced by
            // the "same" text.
            rows.Children.Add(Outcome(Words.T("ed.v.out"), encodes || video.Changed ? summary : new List<string> { Words.T("ed.v.same") }.Concat(summary.Skip(1)).ToList()));
            rows.Children.Add(Section(Words.T("ed.v.pv"), Words.T(encodes ? "ed.v.pvx" : "ed.v.pvx0"), false));
            rows.Children.Add(pvHost);
            ShowPreview();
        }

        /// <summary>
        /// Going back to keeping the stream also clears the size, quality and codec choices made
        /// for encoding.
        /// </summary>
        internal void KeepVideo()
        {
            video.Encode = false;
            video.Height = 0;
            video.Quality = 0;
            video.Codec = "";
            Rebuild();
        }

        /// <summary>
        /// Only the flag changes; the other choices are rebuilt from the new state.
        /// </summary>
        internal void EncodeVideo()
        {
            video.Encode = true;
            Rebuild();
        }

        // The header chip: the box the film is saved in, and why, by the rule of Box.ExtOf.
        internal void HeadChip()
        {
            string ext = OutBox();
            ((TextBlock)fmt.Child).Text = Words.T("ed.fmt", Box.Name(ext));
            // The reason takes precedence in order: a known box picked by hand, then no change
            // forced, then a disc source or a drive read, and otherwise encoding.
            string why = fmtPick != null && Box.Kinds.Contains(fmtPick) ? "pick"
                : !Box.Forced(f, need, video) ? "same"
                : f.Disc != null || need.HasFlag(Need.FromDrive) ? "disc" : "enc";
            Tip.Set(fmt, "tip.ed.fmt." + why, Box.Name(ext));
        }

        // A tab's count: the kept tracks, and the whole number when some are removed.
        internal static string KeptOf(int kept, int all)
            => L(kept == all ? kept.ToString(Inv) : kept.ToString(Inv) + "/" + all.ToString(Inv));

        // The box the film is saved in, and the box it comes in.
        internal string OutBox() => Box.ExtOf(f, need, video, fmtPick!);
        /// <summary>
        /// Path.GetExtension keeps the leading dot, and it returns an empty string when the path
        /// has no extension.
        /// </summary>
        internal string OwnBox() => System.IO.Path.GetExtension(f.Path);

        // Shows the help card while Ctrl is held; letting go hides it again unless the help
        // button is on.
        internal void ShowCtrlHelp()
        {
            // ctrlHeld stays set after this; only ToggleHelp reads it here.
            ctrlHeld = true;
            ToggleHelp();
        }

        // A tab was picked: its page is built from the top, and the help follows it.
        internal void OpenPage(Page p)
        {
            // Both the current and the last page are set before the build, and the help card is
            // rebuilt afterwards for the new page.
            page = p;
            lastPage = p;
            Rebuild();
            // A newly picked page starts at the top, whereas Rebuild on its own keeps the offset.
            scroll.ScrollToTop();
            ToggleHelp();
        }

        // The first build of the page the editor opens on.
        internal void Build()
        {
            Rebuild();
            ToggleHelp();
        }

        // Builds the open page again from the edits, keeping the view where it was.
        internal void Rebuild()
        {
            // The offset is saved before clearing so the view returns to the same place after the
            // page is rebuilt.
            double at = scroll.VerticalOffset;
            rows.Children.Clear();
            // The lookups are cleared along with the rows so that Validate and the handlers never
            // reach controls from the previous build.
            cardsNow.Clear(); langBox.Clear(); hostOf.Clear(); timeBox.Clear(); nameBox.Clear(); lenOf.Clear(); picBox.Clear();
            switch (page)
            {
                case Page.Picture: PictureRows(); break;
                case Page.Sound: AudioRows(); break;
                case Page.Subs: AddSubtitleSection(); break;
                case Page.Chapters: ChapterRows(); break;
                default: FormatRows(); break;
            }
            // Recount runs after the page builder, since the builders can reset the edits it
            // reads.
            Recount();
            scroll.ScrollToVerticalOffset(at);
        }
    }
}
