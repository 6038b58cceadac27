/*
 * Builds the editor cards for the extra audio track, the audio conversion choice and each subtitle
 * track. Each builder creates a small scope object that holds the edited track, the session and
 * the controls it needs. The handlers on that scope change the track's model and then call
 * session.Rebuild. Subtitle handlers also share the session's subs list and shown set.
 * SubtitleCard registers its preview panel in hostOf and its card in cardsNow.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media;
using SolleBex.Core;
using static System.Math;
using static SolleBex.Ui.Check;

namespace SolleBex.Ui;
public static partial class FilmEditor
{
    private sealed partial class Session
    {
        /// <summary>The card for the extra (or replacing) audio track, with its place and the on/off switch.</summary>
        internal UIElement NewTrackCard(AudioEdit a)
        {
            // The place buttons and the switch reach the track and session through this scope
            // rather than through captured locals.
            var b = new NewTrackScope { session = this, a = a };
            var s = Settings.Now;
            // swap means the original audio is not kept, so the new track replaces it instead of
            // joining it; on is the inverse of NoAdd.
            bool swap = !s.KeepOriginal, on = !b.a.NoAdd;
            // Source channels are clamped to 2..6, so mono (1) gives 2 and 7.1 (8) gives 6; the
            // clamped value drives the name, the rate and the layout tag.
            int ch = Min(6, Max(2, b.a.Channels));
            string name = s.TrackName(ch);
            // truehd and mlp both show as TrueHD and dts as DTS; any other codec goes through
            // AudioKind, so codec "mlp" gives "TrueHD".
            string from = b.a.Codec is "truehd" or "mlp" ? "TrueHD" : b.a.Codec == "dts" ? "DTS" : AudioKind(b.a);
            // When on, the card gets the Info border and a horizontal gradient (angle 0) whose
            // colours depend on the light theme; when off it falls back to the Line and Chip
            // resources.
            var card = new Border
            {
                CornerRadius = new CornerRadius(12), BorderThickness = new Thickness(1.5), Padding = new Thickness(22, 20, 24, 20),
                Margin = new Thickness(Indent, 22, 0, 0), BorderBrush = on ? R("Info") : R("Line"),
                Background = on ? new LinearGradientBrush(light ? C("#ECE8FF").Color : Color.FromArgb(64, 106, 91, 240),
                    light ? C("#E2EEFF").Color : Color.FromArgb(38, 63, 127, 224), 0) : R("Chip")
            };
            // Three columns hold the art (auto), the text (takes the rest) and the switch (auto).
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var art = Art(HelpWindow.ArtSoundNew(swap), 68);
            art.Margin = new Thickness(0, 0, 22, 0);
            art.VerticalAlignment = VerticalAlignment.Center;
            art.Opacity = on ? 1 : 0.4;
            grid.Children.Add(art);
            var text = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
            Grid.SetColumn(text, 1);
            // The heading picks one of four keys: swap or add with the track name when on, offSwap
            // or off when off.
            text.Children.Add(new TextBlock
            {
                Text = on ? Words.T(swap ? "ed.n.swap.t" : "ed.n.add.t", name) : Words.T(swap ? "ed.n.offSwap.t" : "ed.n.off.t"),
                FontSize = 18, FontWeight = FontWeights.Bold, Foreground = R(on ? "Text" : "Text2"), TextWrapping = TextWrapping.Wrap
            });
            // Tags are shown only while the track is on.
            if (on)
            {
                var tags = new WrapPanel { Margin = new Thickness(0, 10, 0, 0) };
                tags.Children.Add(Tag(L(s.RateFor(ch).ToString(Inv) + " kb/s"), "Info"));
                // Because ch is already clamped, 3 to 5 source channels still read 2.0; for
                // example 4 channels gives ch 4 and the tag "2.0".
                tags.Children.Add(Tag(L(ch >= 6 ? "5.1" : "2.0"), "Info"));
                // The language tag appears only for a non-blank code; if Langs gives no name, or
                // null, the trimmed raw code is shown instead.
                if (b.a.Lang.Trim().Length > 0)
                {
                    string lang = Langs.NameOf(Langs.Norm(b.a.Lang));
                    tags.Children.Add(Tag(lang is { Length: > 0 } ? lang : L(b.a.Lang.Trim()), "Info"));
                }
                tags.Children.Add(Tag(Words.T("ed.n.def"), "Good"));
                // This tag mirrors the placement: first when AddAfter is false, otherwise instead
                // of or after the source format.
                tags.Children.Add(Tag(!b.a.AddAfter ? Words.T("ed.n.first") : Words.T(swap ? "ed.n.instead" : "ed.n.after", from), "Info"));
                text.Children.Add(tags);
            }
            // When off, the explanation turns Warn-coloured and semibold.
            text.Children.Add(new TextBlock
            {
                Text = on ? Words.T(swap ? "ed.n.swap.x" : "ed.n.add.x", name, from) : Words.T("ed.n.off.x", from),
                Margin = new Thickness(0, 10, 0, 0), FontSize = 13.5, LineHeight = 20, TextWrapping = TextWrapping.Wrap,
                Foreground = R(on ? "Text2" : "Warn"), FontWeight = on ? FontWeights.Normal : FontWeights.SemiBold
            });
            if (on)
            {
                var place = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 16, 0, 0) };
                place.Children.Add(new TextBlock
                {
                    Text = Words.T("ed.n.place"), FontSize = 13.5, FontWeight = FontWeights.SemiBold, Foreground = R("Text2"),
                    VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 16, 0)
                });
                string later = Words.T(swap ? "ed.n.instead" : "ed.n.after", from);
                // Exactly one of the two segments is selected because they use !AddAfter and
                // AddAfter; the tooltips follow the same order as the options.
                place.Children.Add(Seg(new (string, bool, Action)[]
                {
                    (Words.T("ed.n.first"), !b.a.AddAfter, b.PlaceFirst),
                    (later, b.a.AddAfter, b.PlaceAfter)
                }, true, new[] { Words.T("tip.ed.nFirst"), Words.T(swap ? "tip.ed.nInstead" : "tip.ed.nAfter", from) }));
                text.Children.Add(place);
            }
            grid.Children.Add(text);
            var right = new StackPanel { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(24, 0, 0, 0) };
            Grid.SetColumn(right, 2);
            b.box = Tip.Set(new CheckBox { Style = S("Switch"), IsChecked = on, HorizontalAlignment = HorizontalAlignment.Center }, "tip.ed.newSw");
            // The accessible name always uses the on-state heading key, even while the switch is
            // off.
            AutomationProperties.SetName(b.box, Words.T(swap ? "ed.n.swap.t" : "ed.n.add.t", name));
            // SwitchClicked reads the box's new state, which is why the box is stored on the
            // scope.
            b.box.Click += b.SwitchClicked;
            right.Children.Add(new TextBlock
            {
                Text = Words.T(on ? "ed.n.on" : "ed.n.off"), FontSize = 13, FontWeight = FontWeights.SemiBold,
                Foreground = R(on ? "Info" : "Text2"), HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 0, 0, 8)
            });
            right.Children.Add(b.box);
            grid.Children.Add(right);
            card.Child = grid;
            return card;
        }

        /// <summary>The choice of conversion and, when converting, the number of channels.</summary>
        internal UIElement ConversionRows(AudioEdit a)
        {
            var b = new ConversionScope { session = this, a = a };
            // The label column has the fixed width LabelW; row 0 holds the codec choice.
            var grid = new Grid { Margin = new Thickness(0, 18, 0, 0) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(LabelW) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.Children.Add(Label(Words.T("ed.a.conv")));
            // Each pair is (value, label); the empty value means keep as is. CodecOption turns
            // each pair into a selectable segment, and the tooltips match this order.
            var codecs = Seg(new (string, string)[]
            {
                ("", Words.T("ed.a.asIs")), ("ac3", "Dolby Digital"), ("eac3", "Dolby Digital Plus"), ("aac", "AAC")
            }.Select(b.CodecOption), true,
                new[] { Words.T("tip.ed.cAsIs"), Words.T("tip.ed.cAc3"), Words.T("tip.ed.cEac3"), Words.T("tip.ed.cAac") });
            Grid.SetColumn(codecs, 1);
            grid.Children.Add(codecs);
            // The channel row exists only while a conversion target is set.
            if (b.a.To.Length > 0)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                var label = Label(Words.T("ed.a.ch"));
                label.Margin = new Thickness(0, 12, 0, 0);
                Grid.SetRow(label, 1);
                grid.Children.Add(label);
                var chans = new WrapPanel { Margin = new Thickness(0, 12, 0, 0) };
                List<int> options = ChOptions(b.a.Channels);
                // Channel counts 2 and 6 have their own tooltips; any other count uses the generic
                // one with its Ch text.
                chans.Children.Add(Seg(options.Select(b.ChannelOption), true,
                    options.Select(c => c == 2 ? Words.T("tip.ed.ch2") : c == 6 ? Words.T("tip.ed.ch6") : Words.T("tip.ed.chN", L(Ch(c)))).ToArray()));
                // The summary shows the output name and bitrate for the current target and OutCh.
                chans.Children.Add(new TextBlock
                {
                    Text = Words.T("ed.a.to", L(AudioEdit.NameOf(b.a.To, b.a.OutCh) + "  ·  " + AudioEdit.RateOf(b.a.To, b.a.OutCh).ToString(Inv) + " kb/s")),
                    Foreground = R("Text2"), FontSize = 13, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(18, 0, 0, 0)
                });
                Grid.SetRow(chans, 1);
                Grid.SetColumn(chans, 1);
                grid.Children.Add(chans);
                // A third row with a note is added only for sources with more than 6 channels.
                if (b.a.Channels > 6)
                {
                    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    var note = new TextBlock { Text = Words.T("ed.a.71"), Foreground = R("Text2"), FontSize = 13, Margin = new Thickness(0, 10, 0, 0) };
                    Grid.SetRow(note, 2);
                    Grid.SetColumn(note, 1);
                    grid.Children.Add(note);
                }
            }
            return grid;
        }

        /// <summary>Sets the conversion; an automatic title follows along, a chosen title stays.</summary>
        internal void SetConversion(AudioEdit a, string to)
        {
            // This must be decided before To changes, since NameOf uses the old target. The title
            // counts as automatic if it is blank, matches the name the current conversion would
            // give, or matches CodingWords; && binds tighter than ||.
            bool auto = a.Title.Trim().Length == 0 || a.To.Length > 0 && a.Title == AudioEdit.NameOf(a.To, a.OutCh) || CodingWords.IsMatch(a.Title);
            a.To = to;
            // A chosen channel count that the source's options do not include is cleared to 0 once
            // a target is set.
            if (to.Length > 0 && a.ToCh > 0 && !ChOptions(a.Channels).Contains(a.ToCh)) a.ToCh = 0;
            if (!auto) return;
            // OutCh is read after the reset above. Turning conversion off restores the title
            // recorded in firstTitle.
            a.Title = to.Length > 0 ? AudioEdit.NameOf(to, a.OutCh) : firstTitle[a];
        }

        internal void AddSubtitleSection()
        {
            rows.Children.Add(Section(Words.T("ed.s.t"), Words.T("ed.s.x"), true));
            // The MP4 note appears only when the file is MP4 and at least one subtitle is PGS.
            if (f.IsMp4 && subs.Any(x => x.IsPgs)) rows.Children.Add(Note(Words.T("ed.s.mp4")));
            // With no subtitles, one plain line replaces the cards.
            if (subs.Count == 0)
            {
                rows.Children.Add(Plain(Words.T("subs.none")));
                return;
            }
            // The original order puts tracks from the file (Source >= 0) by Source, then added
            // tracks (Source < 0) in their current order; for example Sources [2, -1, 0] become
            // [0, 2, -1].
            OriginalOrder(subs, l => l.Where(x => x.Source >= 0).OrderBy(x => x.Source).Concat(l.Where(x => x.Source < 0)).ToList(), Words.T("ed.u.sOrder"));
            // Cards get a zero-based index; the heading shows i + 1.
            for (int i = 0; i < subs.Count; i++) rows.Children.Add(SubtitleCard(subs[i], i));
        }

        internal UIElement SubtitleCard(SubEdit x, int i)
        {
            var a = new SubtitleScope { session = this, x = x };
            var card = CardBox(a.x.Remove);
            // The second argument is true when the track is kept but its language fails
            // Check.LangOk.
            bool open = IsOpen(a.x, !a.x.Remove && !Check.LangOk(a.x.Lang));
            var body = new StackPanel();
            var head = new DockPanel();
            head.Children.Add(Open(a.x, open));
            // MoveButtons can return null, and then no move buttons are docked.
            var move = MoveButtons(subs, a.x, x => !x.Remove, "tip.ed.sUp", "tip.ed.sDown");
            if (move != null)
            {
                DockPanel.SetDock(move, Dock.Right);
                head.Children.Add(move);
            }
            var flags = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(16, 2, 0, 0) };
            // For a removed track both flag boxes show unchecked and disabled, whatever the model
            // holds.
            a.def = Tip.Set(new CheckBox { Content = Words.T("subs.default"), IsChecked = a.x.Default && !a.x.Remove, IsEnabled = !a.x.Remove }, "tip.ed.sDef");
            a.def.Click += a.DefaultClicked;
            a.forced = Tip.Set(new CheckBox
            {
                Content = Words.T("subs.forced"), IsChecked = a.x.Forced && !a.x.Remove, IsEnabled = !a.x.Remove, Margin = new Thickness(18, 0, 0, 0)
            }, "tip.ed.sForced");
            a.forced.Click += a.ForcedClicked;
            flags.Children.Add(a.def);
            flags.Children.Add(a.forced);
            DockPanel.SetDock(flags, Dock.Right);
            head.Children.Add(flags);
            // Right-docked items must be added before the keep box, because the DockPanel's last
            // child fills the remaining space.
            head.Children.Add(Grab(subs, card, !a.x.Remove));
            a.keep = Tip.Set(new CheckBox
            {
                IsChecked = !a.x.Remove,
                Content = Head(i + 1, L(SubKind(a.x)), a.x.Lang, a.x.Remove, a.x.IsText ? ("ed.s.text", "Good") : ("ed.s.pic", "Info")),
                VerticalAlignment = VerticalAlignment.Top
            }, "tip.ed.sKeep");
            AutomationProperties.SetName(a.keep, SubKind(a.x));
            a.keep.Click += a.KeepClicked;
            head.Children.Add(a.keep);
            body.Children.Add(head);
            // Lines appear only when Frames > 0. Size uses Bytes, or for an added track the size
            // of the file at AddPath, and is otherwise null.
            body.Children.Add(FactLine(new (string, string)[]
            {
                (Words.T("ed.s.linesL"), a.x.Frames > 0 ? L(a.x.Frames.ToString("#,0", Inv)) : null),
                (Words.T("ed.s.size"), a.x.Bytes > 0 ? L(Bytes(a.x.Bytes)) : a.x.Source < 0 ? L(Bytes(FileSize(a.x.AddPath))) : null),
                (Words.T("ed.s.from"), a.x.Source < 0 ? Words.T("ed.s.added") + "  ·  " + L(Path.GetFileName(a.x.AddPath)) : Words.T("ed.s.inFile"))
            }));
            // Details of a removed track stay visible but are disabled and faded to half opacity.
            var more = new StackPanel { Margin = new Thickness(Indent, 18, 0, 0), IsEnabled = !a.x.Remove, Opacity = a.x.Remove ? 0.5 : 1 };
            more.Children.Add(LangRow(a.x, a.x.Remove, a.x.Lang, a.x.Title, a.LangChanged, a.TitleChanged));
            // Text subtitles get a show/hide preview toggle; picture subtitles get only a note.
            if (a.x.IsText)
            {
                bool showing = shown.Contains(a.x);
                var show = Tip.Set(new Button
                {
                    Content = Words.T(showing ? "ed.s.hide" : "ed.s.show"), Style = S("Btn"), MinHeight = 34,
                    Padding = new Thickness(16, 5, 16, 5), HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(0, 16, 0, 0)
                }, showing ? "tip.ed.sHide" : "tip.ed.sShow");
                show.Click += a.ShowClicked;
                more.Children.Add(show);
                // The preview is built only when the track is in shown and its card is open.
                if (showing && open)
                {
                    var lines = new StackPanel();
                    more.Children.Add(new Border
                    {
                        Background = R("Chip"), BorderBrush = R("Line"), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(8),
                        Padding = new Thickness(18, 14, 18, 14), Margin = new Thickness(0, 12, 0, 0), Child = lines
                    });
                    // The preview panel is recorded under its track before ShowCues runs.
                    hostOf[a.x] = lines;
                    ShowCues(a.x);
                }
            }
            else more.Children.Add(new TextBlock { Text = Words.T("ed.s.picNote"), Foreground = R("Text2"), FontSize = 13, Margin = new Thickness(0, 14, 0, 0) });
            // Details are attached only while the card is open.
            if (open) body.Children.Add(more);
            // The removal notice uses a different key for added tracks than for tracks in the
            // file.
            if (a.x.Remove) body.Children.Add(Said(Words.T(a.x.Source < 0 ? "ed.s.dropAdded" : "ed.a.removed"), "Warn"));
            card.Child = body;
            // Each built card is recorded with its track in cardsNow.
            cardsNow.Add((a.x, card));
            return card;
        }
    }

    /// <summary>
    /// Holds what the audio card's handlers change: the track, its switch and the session.
    /// </summary>
    private sealed class NewTrackScope
    {
        public AudioEdit a;
        public CheckBox box;
        public Session session;

        /// <summary>
        /// Placement changes write AddAfter and rebuild so the tags and segments reflect it.
        /// </summary>
        internal void PlaceFirst()
        {
            a.AddAfter = false;
            session.Rebuild();
        }

        internal void PlaceAfter()
        {
            a.AddAfter = true;
            session.Rebuild();
        }

        internal void SwitchClicked(object sender, RoutedEventArgs e)
        {
            // An unset IsChecked counts as false, so the track is then not added.
            a.NoAdd = !box.IsChecked.GetValueOrDefault();
            session.Rebuild();
        }
    }

    private sealed class ConversionScope
    {
        public AudioEdit a;
        public Session session;

        /// <summary>
        /// An option is selected when To equals its value, so "as is" is selected when To is empty.
        /// </summary>
        internal (string, bool, Action) CodecOption((string, string) c)
        {
            var pick = new FormatChoice { choice = c, conversion = this };
            return (c.Item2, a.To == c.Item1, pick.Apply);
        }

        /// <summary>
        /// Selection compares with OutCh, not ToCh, so the segment shows the effective output
        /// count.
        /// </summary>
        internal (string, bool, Action) ChannelOption(int c)
        {
            var pick = new ChannelChoice { channels = c, conversion = this };
            return (L(Ch(c)), a.OutCh == c, pick.Apply);
        }
    }

    /// <summary>
    /// Binds one codec option to the conversion scope so its Apply knows which value to set.
    /// </summary>
    private sealed class FormatChoice
    {
        public (string, string) choice;
        public ConversionScope conversion;

        internal void Apply()
        {
            // SetConversion runs before Rebuild so the title and channel reset are already applied
            // when the card is rebuilt.
            conversion.session.SetConversion(conversion.a, choice.Item1);
            conversion.session.Rebuild();
        }
    }

    private sealed class ChannelChoice
    {
        public int channels;
        public ConversionScope conversion;

        internal void Apply()
        {
            // SetChannels is passed as the setter that writes this option's count into ToCh.
            EditChannels(conversion.a, SetChannels);
            conversion.session.Rebuild();
        }

        internal void SetChannels()
        {
            conversion.a.ToCh = channels;
        }
    }

    private sealed class SubtitleScope
    {
        public SubEdit x;
        public CheckBox def;
        public CheckBox forced;
        public CheckBox keep;
        public Session session;

        internal void DefaultClicked(object sender, RoutedEventArgs e)
        {
            x.Default = def.IsChecked.GetValueOrDefault();
            // Checking Default clears it on every other subtitle in subs; unchecking clears only
            // this one.
            if (x.Default)
            {
                foreach (var o in session.subs)
                    if (!ReferenceEquals(o, x))
                        o.Default = false;
            }
            session.Rebuild();
        }

        internal void ForcedClicked(object sender, RoutedEventArgs e)
        {
            x.Forced = forced.IsChecked.GetValueOrDefault();
            // Forced follows the same single-track rule as Default.
            if (x.Forced)
            {
                foreach (var o in session.subs)
                    if (!ReferenceEquals(o, x))
                        o.Forced = false;
            }
            session.Rebuild();
        }

        internal void KeepClicked(object sender, RoutedEventArgs e)
        {
            x.Remove = !keep.IsChecked.GetValueOrDefault();
            // Removing a track clears both flags, and keeping it again does not restore them.
            if (x.Remove)
            {
                x.Default = false;
                x.Forced = false;
            }
            session.Rebuild();
        }

        internal void LangChanged(string v)
        {
            // Language and title edits write straight to the model without a rebuild.
            x.Lang = v;
        }

        internal void TitleChanged(string v)
        {
            x.Title = v;
        }

        internal void ShowClicked(object sender, RoutedEventArgs e)
        {
            // Toggles membership: Remove returns false when the track was not shown, and then it
            // is added.
            if (!session.shown.Remove(x))
                session.shown.Add(x);
            session.Rebuild();
        }
    }
}
