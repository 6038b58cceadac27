/*
 * Builds the chapter-marks tab of the film editor and keeps it in step while marks are edited.
 * ChapterRows lays out the tools, then the proportional timeline from TimeHead and one card per
 * mark from Row. Each card registers its boxes and labels in maps keyed by mark (timeBox, lenOf,
 * nameBox, picBox), which other members read later. A typed start time goes through CheckTime. A
 * valid one updates the mark and redraws only the lengths and the timeline. An invalid one is kept
 * as text in badTime, so the next Rebuild shows it again. Deleting, sorting and toggling pictures
 * end in Rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media;
using SolleBex.Core;

namespace SolleBex.Ui;

/// <summary>The tab where the film's chapter marks are set — one
/// table (time · picture · name · length), preset spreads to replace
/// it, and the number of chapters as you go.</summary>
public static partial class FilmEditor
{
    private sealed partial class Session
    {
        /// <summary>
        /// Fills rows with the tab for the current marks in two stages. The tools are always added;
        /// the timeline, the cards and the count only when at least one mark exists. Of the
        /// session's fields it writes only timeHost and focusMark itself; the cards it adds fill
        /// the per-mark maps.
        /// </summary>
        internal void ChapterRows()
        {
            #region Layout

            rows.Children.Add(Section(Words.T("ed.c.t"), Words.T("ed.c.x"), true));

            /* A container the converter cannot write chapters into gets its
               own warning above the rows. */
            bool holds = Box.HoldsChapters(OutBox());
            if (!holds)
            {
                rows.Children.Add(Note(Words.T("ed.c.cant", Box.Name(OutBox()))));
                rows.Children.Add(new Border { Height = 16 });
            }

            StackPanel c = new();
            // When the output container cannot hold chapters, the whole block stays visible but is
            // disabled and faded to 55 percent, so the existing marks can still be read.
            c.IsEnabled = holds; c.Opacity = holds ? 1 : .55;
            rows.Children.Add(c);

            // Film length in seconds. Zero or less counts as unknown below: it turns off the
            // minute spreads, and it turns off adding once marks exist.
            double total = f.Duration;

            var tools = new WrapPanel { Margin = new Thickness(0, 0, -10, 8) };
            // One tool button in the row.
            Button Tool(string text, string tip, Action act, bool on = true)
            {
                var b = Tip.Set(new Button { Content = text, Style = S("Btn"), MinHeight = 36, Padding = new Thickness(16, 5, 16, 5), Margin = new Thickness(0, 0, 10, 10), IsEnabled = on }, tip);
                b.Click += (_, _) => act();
                tools.Children.Add(b);
                return b;
            }
            string MinTip(int n) => Words.T("tip.ed.c.every", n);
            // On an unknown length, adding stays possible only while the list is empty, so a first
            // mark can still be made.
            Tool(Words.T("ed.c.add"), "tip.ed.c.add",
              AddMark, total > 0 || marks.Count == 0);

            StackPanel spread = new()
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(0, 0, 10, 10),
            };
            spread.Children.Add(new TextBlock
            {
                Text = Words.T("ed.c.every"),
                Foreground = R("Text2"),
                FontSize = 13,
                FontWeight = FontWeights.SemiBold,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 10, 0),
            });
            // The source chip shows as selected when the sorted marks equal the marks read from
            // the file.
            bool fromFile = ChapterMark.Same(SortedMarks(), fileMarks);

            // Seg gets one entry for the file's marks and one per minute spread, each as label,
            // selected flag and action, plus a tip array in the same order. The file chip's tip
            // changes when the file had no chapters.
            Border mins = Seg(new[] { (Words.T("ed.c.src"), fromFile, new Action(FromFile)) }.Concat(
                       new[] { 5, 10, 15 }.Select(MinuteChip)
                   ), true, new[] { Words.T(fileMarks.Count == 0 ? "tip.ed.c.src0" : "tip.ed.c.src") }.Concat(
                         new[] { 5, 10, 15 }.Select(MinTip)).ToArray());

            /* The minute spreads need a film longer than two minutes. */
            if (mins.Child is StackPanel row)
                foreach (RadioButton b in row.Children.OfType<RadioButton>().Skip(1))
                    b.IsEnabled = total > 2 * 60;
            spread.Children.Add(mins);
            tools.Children.Add(spread);

            if (marks.Count > 0)
              Tool(Words.T("ed.c.number"), "tip.ed.c.number",
                Number, true);
            if (marks.Count > 0)
              Tool(Words.T("ed.c.mb"), "tip.ed.c.mb", AskMb, true);

            if (marks.Count > 0 && Probe.Ready && f.Video != null)
            {
                // The label and tip name what the click will do: hide pictures when they are on,
                // show them when they are off.
                Tool(Words.T(pics ? "ed.c.noPics" : "ed.c.pics"),
                  pics ? "tip.ed.c.noPics" : "tip.ed.c.pics",
                  TogglePics, true);
            }

            if (marks.Count > 0)
              Tool(Words.T("ed.c.clear"), "tip.ed.c.clear", ClearMarks, true);
            c.Children.Add(tools);

            // With no marks there are no rows, no timeline and no length labels, so the method
            // returns before TimeHead and ShowLengths, which expect them.
            if (marks.Count == 0)
            {
                c.Children.Add(Plain(Words.T(fileMarks.Count == 0 ? "ed.c.none" : "ed.c.noneNow")));
                c.Children.Add(AddButton(total > 0 || marks.Count == 0));
                rows.Children.Add(Outcome(Words.T("ed.c.out"), new()
                {
                    Words.T(fileMarks.Count == 0 ? "ed.c.same0" : "ed.c.zero"),
                }));
                return;
            }
            #endregion
            #region Rows
            // The timeline host is kept in a field because TimeHead replaces its child again each
            // time a valid start changes, without a full rebuild.
            timeHost = new Border { Margin = new Thickness(0, 6, 0, 22),
                                       FlowDirection = FlowDirection.LeftToRight };
            c.Children.Add(timeHost);

            TimeHead();

            // Cards follow the order of marks, which may differ from start order until Fast sorts
            // the list. So card numbers come from the list index, while the timeline and Play use
            // sorted positions.
            for (int i = 0; i < marks.Count; i++)
                c.Children.Add(Row(marks[i], i));
            c.Children.Add(AddButton(total > 0));
            // Lengths are filled only after all cards exist, because each card registers an empty
            // label in lenOf and leaves it blank.
            ShowLengths();
            fromFile = ChapterMark.Same(SortedMarks(), fileMarks);
            {
                var o = new List<string> { Words.T("ed.c.count", marks.Count) };
                o.AddRange((IEnumerable<string>)(fromFile
                    ? new[] { Words.T("ed.c.same") }
                    : Array.Empty<string>()));
                rows.Children.Add(Outcome(Words.T("ed.c.out"), o.ToList()));

                // A mark flagged for focus gets its name box focused once. The flag is cleared
                // first, so later rebuilds leave focus alone. The call waits for Loaded priority
                // because the new box has not been laid out yet.
                if (focusMark != null && nameBox.TryGetValue(focusMark, out TextBox fb))
                {
                    focusMark = null;
                    w.Dispatcher.BeginInvoke(new Action(() => fb.Focus()),
                                             System.Windows.Threading.DispatcherPriority.Loaded);
                }
            }
            #endregion
        }
        /// <summary>
        /// Restores the file's marks through Original, and does nothing when they already match, so
        /// clicking the selected chip again has no effect.
        /// </summary>
        internal void FromFile()
        {
            if (!ChapterMark.Same(SortedMarks(), fileMarks)) Original();
        }
        /// <summary>
        /// One spread chip for Seg: the label for n minutes, never preselected, and a click that
        /// spreads marks with Every(n).
        /// </summary>
        internal (string, bool, Action) MinuteChip(int n)
        {
            return (Words.T("ed.c.min", n), false, () => Every(n));
        }
        internal void TogglePics()
        {
            // A full rebuild is needed because the picture column exists only in cards built while
            // pics is on.
            pics = !pics;
            Rebuild();
        }
        /// <summary>
        /// The larger add button below the list. Its content is an icon-and-text panel, so the
        /// automation name is set separately to the plain label.
        /// </summary>
        internal UIElement AddButton(bool on)
        {
            Canvas plus = new()
            {
                Width = 12,
                Height = 12,
                FlowDirection = FlowDirection.LeftToRight,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 10, 0),
            };
            plus.Children.Add(new System.Windows.Shapes.Path
            {
                Data = Geometry.Parse("M6,1 L6,11 M1,6 L11,6"),
                Stroke = R("Accent"),
                StrokeThickness = 2.2,
                StrokeStartLineCap = PenLineCap.Round,
                StrokeEndLineCap = PenLineCap.Round,
            });

            StackPanel body = new() { Orientation = Orientation.Horizontal };
            body.Children.Add(plus);
            body.Children.Add(new TextBlock { Text = Words.T("ed.c.add"), VerticalAlignment = VerticalAlignment.Center });

            Button b = Tip.Set(new Button
            {
                Content = body,
                Style = S("Btn"),
                MinHeight = 38,
                Padding = new Thickness(18, 6, 20, 6),
                Margin = new Thickness(0, 8, 0, 6),
                HorizontalAlignment = HorizontalAlignment.Left,
                IsEnabled = on,
            }, "tip.ed.c.addEnd");
            AutomationProperties.SetName(b, Words.T("ed.c.add"));
            b.Click += (_, _) => AddMark();
            return b;
        }
        /// <summary>
        /// Event-handler form of AddMark.
        /// </summary>
        internal void OnAdd(object sender, RoutedEventArgs e) => AddMark();
        /// <summary>
        /// Redraws the timeline in timeHost as a grid of star columns, one per span between sorted
        /// starts, with the film's start and end times underneath. A first mark later than half a
        /// second gets an unnumbered lead-in block. For example, a 100 s film with marks at 20 and
        /// 60 gives columns of 20, 40 and 40 stars; the last two are numbered 1 and 2. With no
        /// length or no marks the bar stays empty, but the end labels still show.
        /// </summary>
        internal void TimeHead()
        {
            double len = f.Duration;
            StackPanel tower = new();

            Grid g = new() { Height = 34 };
            List<ChapterMark> sorted = SortedMarks();
            if (len > 0 && sorted.Count > 0)
            {
                List<double> cut = sorted.Select(m => m.Start).ToList();
                if (cut[0] > .5) Step(cut[0], null, 0);
                // A mark at or past the end, or two marks with the same start, give a span of zero
                // or less that Step drops, so that chapter's number is missing from the bar.
                for (int i = 0; i < cut.Count; i++)
                    Step((i + 1 < cut.Count ? cut[i + 1] : len) - cut[i], i + 1, i);
            }
            tower.Children.Add(g);

            DockPanel feet = new() { Margin = new Thickness(0, 6, 0, 0) };
            TextBlock end = new()
            {
                Text = L(Clock(len, false)),
                Foreground = R("Text2"),
                FontSize = 12.5,
            };
            DockPanel.SetDock(end, Dock.Right);
            feet.Children.Add(end);
            feet.Children.Add(new TextBlock
            {
                Text = L(Clock(0, false)),
                Foreground = R("Text2"),
                FontSize = 12.5,
            });
            tower.Children.Add(feet);
            // Setting Child replaces the previous timeline, so repeated calls never stack bars.
            timeHost.Child = tower;

            // One stretch of the bar, as wide as its seconds. Spans of 30 and 90 take a quarter
            // and three quarters of the bar; zero or negative spans get no column.
            void Step(double secs, int? n, int i)
            {
                if (secs <= 0) return;
                g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(secs, GridUnitType.Star) });
                var block = new Border
                {
                    CornerRadius = new CornerRadius(5),
                    Margin = new Thickness(1.5, 0, 1.5, 0),
                    ClipToBounds = true,
                    Background = !n.HasValue ? R("Chip") : new LinearGradientBrush(C(i % 2 == 0 ? "#38BDF8" : "#2DD4BF").Color, C(i % 2 == 0 ? "#6366F1" : "#3B82F6").Color, 90),
                    ToolTip = !n.HasValue ? null : new ToolTip
                    {
                        Content = Words.T("ed.c.n", n.Value) + "  " + L(Clock(sorted[n.Value - 1].Start, false)),
                        FlowDirection = Words.He ? FlowDirection.RightToLeft : FlowDirection.LeftToRight
                    }
                };
                if (n.HasValue)
                    block.Child = new TextBlock
                    {
                        Text = n.Value.ToString(Inv), Foreground = Brushes.White, FontSize = 12.5,
                        FontWeight = FontWeights.Bold, HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center
                    };
                // Each block goes into the column just added, so blocks line up with their spans
                // in order.
                Grid.SetColumn(block, g.ColumnDefinitions.Count - 1);
                g.Children.Add(block);
            }
        }
        /// <summary>
        /// Writes each mark's length into the label its card registered in lenOf, measured to the
        /// next sorted start or to the film's end. Marks at 10 and 40 in a 100 s film get 30 and 60
        /// seconds. A length of zero or less, such as a last mark when the film length is 0, shows
        /// a dash. Marks without a registered label are skipped.
        /// </summary>
        internal void ShowLengths()
        {
            List<ChapterMark> sorted = SortedMarks();
            for (int i = 0; i < sorted.Count; i++)
                if (lenOf.TryGetValue(sorted[i], out var t))
                    {
                        double end = i + 1 < sorted.Count
                            ? sorted[i + 1].Start : f.Duration;
                        t.Text = end > sorted[i].Start ? L(Clock(end - sorted[i].Start, false)) : "-";
                    }
        }
        /// <summary>
        /// Builds one mark's card: picture when pics is on, number button, start box, length label,
        /// name box, play and delete buttons, and a message line under the fields. Edits in the
        /// card write straight back to the mark object it was built for.
        /// </summary>
        internal UIElement Row(ChapterMark m, int i)
        {
            /* A raised card, not a flat line: it gets the same panel and
               border the other lists draw their items with. */
            Border panel = new()
            {
                Background = R("Panel2"),
                BorderBrush = R("Line"),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(10),
                Padding = new Thickness(18, 14, 14, 14),
                Margin = new Thickness(0, 0, 0, 10),
            };

            Grid g = new();
            // Seven columns: picture, number, start, length, name taking the remaining width,
            // play, delete. The message on the second row spans start through delete.
            foreach (var w in new[] { GridLength.Auto, GridLength.Auto, new GridLength(150), new GridLength(110),
                                      new GridLength(1, GridUnitType.Star), GridLength.Auto, GridLength.Auto })
                g.ColumnDefinitions.Add(new ColumnDefinition { Width = w });
            g.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            g.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            if (pics)
            {
                Border pic = new()
                {
                    Width = 128, Height = 72,
                    CornerRadius = new CornerRadius(6),
                    Background = R("Chip"),
                    Margin = new Thickness(0, 0, 18, 0),
                    VerticalAlignment = VerticalAlignment.Center,
                    ClipToBounds = true,
                };
                picBox[m] = pic;
                Grid.SetRowSpan(pic, 2);
                g.Children.Add(pic);
                LoadPic(m);
            }

            // Playback needs the probe or DevShots, a known length, and a start inside the film.
            // Both the number button and the play button use this flag.
            bool ok = (Probe.Ready || DevShots.On) && f.Duration > 0 && m.Start < f.Duration;
            int n = i + 1;
            Button num = new()
            {
                Content = n.ToString(Inv),
                Style = S("ChNum"),
                Width = Indent, Height = Indent,
                Margin = new Thickness(0, 0, 16, 0),
                VerticalAlignment = VerticalAlignment.Bottom,
                IsEnabled = ok,
            };
            AutomationProperties.SetName(Tip.Set(num, "tip.ch.play"), $"{Words.T("ch.play")}, {Words.T("ed.c.n", i + 1)}");
            num.Click += (_, _) => Play();
            Grid.SetColumn(num, 1);
            g.Children.Add(num);

            StackPanel timeBar = new() { Margin = new Thickness(0, 0, 16, 0) };
            timeBar.Children.Add(Caption(Words.T("ed.c.start")));
            // A start that failed its check keeps the typed text across rebuilds instead of
            // falling back to the mark's stored time.
            TextBox tb = new TextBox
            {
                Text = badTime.TryGetValue(m, out string bad) ? bad : Clock(m.Start, true),
                FlowDirection = FlowDirection.LeftToRight, MaxLength = 14,
                ToolTip = Words.T("tip.ed.c.start"),
            };
            AutomationProperties.SetName(tb, $"{Words.T("ed.c.start")} {(i + 1).ToString(Inv)}");
            timeBar.Children.Add(tb);
            timeBox[m] = tb;
            Grid.SetColumn(timeBar, 2);
            g.Children.Add(timeBar);

            StackPanel lenBox = new() { Margin = new Thickness(0, 0, 16, 0) };
            lenBox.Children.Add(Caption(Words.T("ed.c.len")));
            TextBlock len = new()
            {
                Foreground = R("Text"),
                FontSize = 14, FontWeight = FontWeights.SemiBold,
                Margin = new Thickness(0, 7, 0, 0),
            };
            lenOf[m] = len;
            lenBox.Children.Add(len);
            Grid.SetColumn(lenBox, 3);
            g.Children.Add(lenBox);

            StackPanel nameBar = new() { Margin = new Thickness(0, 0, 14, 0) };
            nameBar.Children.Add(Caption(Words.T("ed.c.name")));
            FlowDirection nameDir = Words.He ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            // The box's direction comes from MbPick.Dir, given the title text and the interface
            // language's direction, and Name updates it as the text changes.
            TextBox nb = new()
            {
                Text = m.Title, MaxLength = 120,
                ToolTip = Words.T("tip.ed.c.name"),
                FlowDirection = MbPick.Dir(m.Title, nameDir),
            };
            AutomationProperties.SetName(nb, $"{Words.T("ed.c.name")} {(i + 1).ToString(Inv)}");
            nb.TextChanged += (_, _) => Name(m, nb);
            nameBox[m] = nb;
            nameBar.Children.Add(nb);
            Grid.SetColumn(nameBar, 4);
            g.Children.Add(nameBar);

            Canvas cross = new()
            {
                Width = 12, Height = 12,
                FlowDirection = FlowDirection.LeftToRight,
            };
            cross.Children.Add(new System.Windows.Shapes.Path
            {
                Data = Geometry.Parse("M1,1 L11,11 M11,1 L1,11"),
                Stroke = R("Text2"),
                StrokeThickness = 2, StrokeStartLineCap = PenLineCap.Round,
                StrokeEndLineCap = PenLineCap.Round,
            });
            Button del = new()
            {
                Content = cross, Style = S("Btn"),
                Width = 36, Height = 36, MinHeight = 36, Padding = new Thickness(0),
                VerticalAlignment = VerticalAlignment.Bottom, ToolTip = Words.T("tip.ed.c.del"),
            };
            AutomationProperties.SetName(del, $"{Words.T("ed.c.del")} {(i + 1).ToString(Inv)}");
            del.Click += (_, _) => Drop(m, del);
            Grid.SetColumn(del, 6);
            g.Children.Add(del);

            Canvas go = new() { Width = 12, Height = 12, FlowDirection = FlowDirection.LeftToRight };
            go.Children.Add(new System.Windows.Shapes.Path
            {
                Data = Geometry.Parse("M2.5,0.5 L11.5,6 L2.5,11.5 Z"),
                Fill = R("Accent"),
            });

            Button play = Tip.Set(new Button
            {
                Content = go, Style = S("Btn"),
                Width = 36, Height = 36, MinHeight = 36, Padding = new Thickness(0),
                Margin = new Thickness(0, 0, 10, 0),
                VerticalAlignment = VerticalAlignment.Bottom, IsEnabled = ok,
            }, "tip.ed.c.play");
            AutomationProperties.SetName(play, $"{Words.T("ed.c.play")} {(i + 1).ToString(Inv)}");
            play.Click += (_, _) => Play();
            Grid.SetColumn(play, 5);
            g.Children.Add(play);

            // The message block sits on the second row, under the start, length, name and button
            // columns.
            var msg = Check.Msg(new Thickness(0, 10, 0, 0));
            Grid.SetRow(msg, 1);
            Grid.SetColumn(msg, 2);
            Grid.SetColumnSpan(msg, 5);
            g.Children.Add(msg);

            // These handlers are attached only after the box is filled, so setting its first text
            // runs no check. A kept bad text is checked once on the next line instead.
            tb.TextChanged += (_, _) => Time(m);
            tb.LostFocus += (_, _) => Fast(m);

            /* Carried over from the last Rebuild: a Start that could not be
               changed still shows its own message. */
            if (badTime.ContainsKey(m)) Time(m);

            panel.Child = g;
            return panel;

            // A small caption above a field.
            UIElement Caption(string text) => new TextBlock
            {
                Text = text, Foreground = R("Text2"), FontSize = 12.5, FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, 0, 0, 6),
            };

            // The mark's position in start order is looked up at click time, so a card whose list
            // order is stale still plays the right chapter number.
            void Play() => ChapterPlay.Show(w, f, m.Start, SortedMarks().IndexOf(m) + 1, m.Title,
                SortedMarks().Select(x => x.Start).ToList(), null);

            void Name(ChapterMark m, TextBox nb)
            {
                // The title is written straight to the mark with no rebuild, so the box keeps
                // focus while typing.
                m.Title = nb.Text;
                Recount();
                var dir = MbPick.Dir(nb.Text, nameDir);
                if (nb.FlowDirection != dir) nb.FlowDirection = dir;
            }

            void Drop(ChapterMark m, Button del)
            {
                // The index is taken before removal so the undo can put the mark back where it
                // was.
                int at = marks.IndexOf(m);
                marks.Remove(m);
                // Dropping its kept bad text means the removed mark is no longer treated as
                // invalid, for example by CheckTime.
                badTime.Remove(m);
                Rebuild();
                // The list may have shrunk since the delete, so the index is capped at the count.
                OfferUndo(Words.T("ed.u.del", at + 1), () => { marks.Insert(Math.Min(at, marks.Count), m); Rebuild(); });
            }

            void Time(ChapterMark m)
            {
                // Runs on every keystroke in the start box.
                var error = CheckTime(tb.Text, m, out var at);
                if (error == null)
                {
                    badTime.Remove(m);
                    Check.Clear(tb, msg);
                    // Changes under half a millisecond are ignored, the same tolerance CheckTime
                    // uses for duplicates. A real change redraws only the lengths and the
                    // timeline, not the cards, so typing is not interrupted.
                    if (Math.Abs(at - m.Start) > 0.0005)
                    {
                        m.Start = at;
                        ShowLengths();
                        TimeHead();
                    }
                }
                else
                {
                    // The raw text is kept so that a Rebuild before it is corrected redraws the
                    // same text and message.
                    badTime[m] = tb.Text;
                    Check.Mark(tb, msg, Words.T(error), false);
                }
                // Both calls run for valid and invalid text alike, so the count and the overall
                // check follow every edit.
                Recount();
                Validate(false);
            }

            void Fast(ChapterMark m)
            {
                // Sorting waits until focus leaves, so a row does not jump while its time is still
                // being typed. It is skipped while the text is invalid or the order already
                // matches the sorted order.
                if (!badTime.ContainsKey(m) && marks.IndexOf(m) != SortedMarks().IndexOf(m))
                {
                    // Sorting by Start reorders the list itself, so after the Rebuild the card
                    // numbers match the timeline again.
                    marks.Sort((a, b) => a.Start.CompareTo(b.Start));
                    Rebuild();
                }
            }
        }
        /// <summary>
        /// Checks typed start text and returns a message key, or null when the text is valid, with
        /// the parsed seconds in v. The key is v.time.bad if the text cannot be parsed, and
        /// v.time.end if it is at or past a known film end. It is v.time.dup if another mark starts
        /// within half a millisecond; marks whose own text is currently invalid are skipped because
        /// their Start is stale.
        /// </summary>
        internal string CheckTime(string text, ChapterMark m, out double v)
        {
            if (!ParseClock(text, out v)) return "v.time.bad";
            if (f.Duration > 0 && v >= f.Duration) return "v.time.end";
            // An out parameter cannot be used inside a lambda, so its value is copied to a local
            // for the Any test.
            double at = v;
            if (marks.Any(o => !ReferenceEquals(o, m) && !badTime.ContainsKey(o) && Math.Abs(o.Start - at) < .0005))
                return "v.time.dup";
            return null;
        }
    }
}
