/*
 * Builds the interactive parts of the editor's cards: a subtitle preview that loads its lines in
 * the background, open/close toggles, up/down arrows, a button that restores the file's order, and
 * a drag grip for mouse and touch. A drag runs through the single DragRun held in drag. Start
 * records each card's top and height in rows coordinates, Moved lifts the card once the pointer
 * has gone 4 pixels and slides the neighbours aside, Turn auto-scrolls near the viewport edges,
 * and End animates the drop before it reorders the list and calls Rebuild. Every list change is
 * shown through Rebuild, and openCards, toggled and moved carry state across that rebuild.
 */
using System.Windows;
using System.Windows.Controls;
using SolleBex.Core;
using Point = System.Windows.Point;

namespace SolleBex.Ui;

public static partial class FilmEditor
{
    private sealed partial class Session
    {
        internal void ShowCues(SubEdit x) // the start of a subtitle, an excerpt in one go
        {
            // Only a subtitle with a registered host panel can be shown, and the panel is refilled
            // from scratch on every call, including the second call that Read makes once loading
            // ends.
            if (!hostOf.TryGetValue(x, out var panel)) return;
            panel.Children.Clear();
            // for the walk-through shots: one sample of each output, dummy lines
            if (DevShots.On && !cues.ContainsKey(x)) cues[x] = x.Source >= 0 ? ShotCues ?? [] : Cues.FromFile(x.AddPath, x.Lang);
            // There are three cached states: no entry means loading has not finished, a null list
            // means the read failed, and an empty list means the file had no lines.
            if (!cues.TryGetValue(x, out var list))
            {
                panel.Children.Add(new TextBlock { Text = Words.T("ed.s.reading"), Foreground = R("Text2"), FontSize = 13 });
                // The reading set keeps one Read per subtitle at a time, however often the panel
                // is redrawn while the read is pending.
                if (reading.Add(x)) Read(x);
                return;
            }
            if (list is not { Count: > 0 })
            {
                panel.Children.Add(new TextBlock { Text = Words.T(list is null ? "ed.s.fail" : "ed.s.noLines"), Foreground = R("Text2"), FontSize = 13 });
                return;
            }
            panel.Children.Add(new TextBlock { Text = Words.T("ed.s.first"), Foreground = R("Text2"), FontSize = 12.5, FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, 0, 0, 10) });
            foreach (var (t, text) in list)
            {
                // Any character from U+0590 to U+08FF turns the whole row right-to-left. The time
                // column below is forced back to left-to-right, so the timestamp digits keep their
                // order.
                bool heb = text.Any(ch => ch >= 0x590 && ch <= 0x8FF);
                var row = new Grid { FlowDirection = heb ? FlowDirection.RightToLeft : FlowDirection.LeftToRight, Margin = new Thickness(0, 0, 0, 8) };
                // With RightToLeft on the grid, the fixed 84-pixel time column sits at the right
                // edge and the text fills the rest.
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(84) });
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                row.Children.Add(new TextBlock { Text = t, Foreground = R("Text2"), FontSize = 12.5, FontFamily = new System.Windows.Media.FontFamily("Consolas"), FlowDirection = FlowDirection.LeftToRight, HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(0, 1, 0, 0) });
                var line = new TextBlock { Text = text, Foreground = R("Text"), FontSize = 14, TextWrapping = TextWrapping.Wrap, LineHeight = 20 };
                Grid.SetColumn(line, 1);
                row.Children.Add(line);
                panel.Children.Add(row);
            }
        }

        internal async Task Read(SubEdit x)
        {
            List<(string t, string text)>? r;
            // Cancellation through stop drops the subtitle from reading without caching anything,
            // so a later ShowCues can start a fresh read. Any other exception caches null, which
            // ShowCues shows as the failure message.
            try { r = await Cues.Read(f, x, stop.Token); }
            catch (OperationCanceledException) { reading.Remove(x); return; }
            catch { r = null; }
            reading.Remove(x);
            // After the session is stopped, nothing is cached and the panel is not touched.
            if (stop.IsCancellationRequested) return;
            cues[x] = r;
            // The second ShowCues call now finds the cached entry and draws the lines in place of
            // the loading text.
            ShowCues(x);
        }

        internal bool IsOpen(object item, bool must)
        {
            // With must set, the item is marked open and the result is true; otherwise this is
            // only a lookup.
            if (must) openCards.Add(item);
            return openCards.Contains(item);
        }

        // "toggled" survives the next pass over the rows and brings back the card just opened
        internal FrameworkElement Open(object item, bool open)
        {
            var b = Tip.Set(new Button { Style = S("IconBtnS"), Content = open ? "\uE70E" : "\uE70D", VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(14, 0, 0, 0) }, open ? "tip.ed.close" : "tip.ed.open");
            System.Windows.Automation.AutomationProperties.SetName(b, Words.T(open ? "ed.close" : "ed.open"));
            b.Click += (_, _) =>
            {
                // Remove returns false when the card was closed, so that branch opens it and marks
                // it as toggled. When Remove succeeds, the card is closed and nothing is marked.
                if (!openCards.Remove(item)) { toggled = item; openCards.Add(item); }
                Rebuild();
            };
            // This runs while Rebuild makes the button again for the card just opened. Settle is
            // posted at Loaded priority so the new card is in cardsNow and laid out before it
            // flashes.
            if (toggled == item) { toggled = null; w.Dispatcher.BeginInvoke(() => Settle(item), System.Windows.Threading.DispatcherPriority.Loaded); }
            DockPanel.SetDock(b, Dock.Right);
            return b;
        }

        // the drag-and-drop grip: a pull tab at the edge of the card
        internal Border Grab(System.Collections.IList list, Border card, bool can)
        {
            // Three rows of two 4-pixel dots spaced 6 pixels apart: the last dot ends at 6+4=10
            // across and 12+4=16 down, matching the canvas size.
            var dots = new Canvas { Width = 10, Height = 16, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, IsHitTestVisible = false };
            for (int r = 0; r < 3; r++) for (int k = 0; k < 2; k++)
            {
                var dot = new System.Windows.Shapes.Ellipse { Width = 4, Height = 4, Fill = R("Text2") };
                Canvas.SetLeft(dot, k * 6.0);
                Canvas.SetTop(dot, r * 6.0);
                dots.Children.Add(dot);
            }
            var g = new Border
            {
                Width = Indent, Height = 40, CornerRadius = new CornerRadius(8), Background = System.Windows.Media.Brushes.Transparent, Child = dots,
                Margin = new Thickness(-12, -6, 10, 0), VerticalAlignment = VerticalAlignment.Top, Cursor = System.Windows.Input.Cursors.SizeNS,
                Visibility = list.Count < 2 ? Visibility.Collapsed : can ? Visibility.Visible : Visibility.Hidden
            };
            Tip.Set(g, "tip.ed.drag");
            System.Windows.Automation.AutomationProperties.SetName(g, Words.T("ed.drag"));
            // The stylus press-and-hold, flick and tap-feedback gestures are turned off on the
            // grip so they do not compete with a touch drag.
            System.Windows.Input.Stylus.SetIsPressAndHoldEnabled(g, false);
            System.Windows.Input.Stylus.SetIsFlicksEnabled(g, false);
            System.Windows.Input.Stylus.SetIsTapFeedbackEnabled(g, false);
            // The dots fade on hover, to 0.7 when the card's border brush is a solid colour with
            // alpha above 80 and to 0.18 otherwise.
            g.MouseEnter += (_, _) => dots.Opacity = card.BorderBrush is System.Windows.Media.SolidColorBrush { Color.A: >80 } ? .7 : .18;
            g.MouseLeave += (_, _) => dots.Opacity = 1;
            // The mouse is captured only when Start accepts the drag, but the press is always
            // handled. The closure lets Turn read the pointer again during auto-scroll.
            g.MouseLeftButtonDown += (_, e) => { if (Start(list, card, g, e.GetPosition(rows).Y, null, () => e.GetPosition(rows))) g.CaptureMouse(); e.Handled = true; };
            // The mouse handlers act only on a mouse drag (Touch is null), so mouse events raised
            // during a touch drag cannot move or end it.
            g.MouseMove += (_, e) => { if (drag is not null && drag.Touch is null) Moved(e.GetPosition(rows).Y); };
            g.MouseLeftButtonUp += (_, _) => { if (drag is not null && drag.Touch is null) End(false); };
            // End releases capture itself, which raises this event. Ending is already set by then,
            // so that release is not treated as a cancel; any other loss of capture cancels the
            // drag.
            g.LostMouseCapture += (_, _) => { if (drag is not null && drag.Touch is null && !drag.Ending) End(true); };
            // A second finger cannot start a drag while one is running. The touch handlers below
            // only respond to the device that started it.
            g.TouchDown += (_, e) => { if (drag is null && Start(list, card, g, e.GetTouchPoint(rows).Position.Y, e.TouchDevice, () => e.GetTouchPoint(rows).Position)) { g.CaptureTouch(e.TouchDevice); e.Handled = true; } };
            g.TouchMove += TouchMoved;
            g.TouchUp += TouchUp;
            g.LostTouchCapture += TouchLost;
            DockPanel.SetDock(g, Dock.Left);
            return g;
        }

        internal void TouchMoved(object _, System.Windows.Input.TouchEventArgs e)
        {
            if (drag is not null && drag.Touch == e.TouchDevice) { Moved(e.GetTouchPoint(rows).Position.Y); e.Handled = true; }
        }

        internal void TouchUp(object _, System.Windows.Input.TouchEventArgs e)
        {
            if (drag is not null && drag.Touch == e.TouchDevice) { End(false); e.Handled = true; }
        }

        internal void TouchLost(object _, System.Windows.Input.TouchEventArgs e)
        {
            if (drag is not null && drag.Touch == e.TouchDevice && !drag.Ending) End(true);
        }

        internal bool Start(System.Collections.IList list, Border card, Border grip, double y, System.Windows.Input.TouchDevice? touch, Func<Point> where)
        {
            // Only one drag can run at a time; a second press while one is active is refused.
            if (drag is not null) return false;
            var order = cardsNow.Select(c => c.Item2).ToArray();
            int i = Array.IndexOf(order, card);
            // The drag is refused when the card is not among the shown cards, when there are fewer
            // than two, or when the shown cards do not match the list one for one. Card indexes
            // are later used directly as list indexes.
            if (i < 0 || order.Length < 2 || order.Length != list.Count) return false;
            // Tops are taken in rows coordinates, the same space as the pointer y. Scrolling moves
            // the pointer value but leaves the recorded tops valid. Gap is the dragged card's
            // bottom margin and serves as the spacing between all cards.
            drag = new DragRun { List = list, From = i, To = i, Card = card, Grip = grip, Cards = order, Touch = touch, Where = where, StartY = y, Gap = card.Margin.Bottom,
                                 Tops = order.Select(c => c.TranslatePoint(new Point(0, 0), rows).Y).ToArray(), Heights = order.Select(c => c.ActualHeight).ToArray(), Shift = new double[order.Length] };
            return true;
        }

        internal void Lifted(DragRun d) // the card lifts off its row, the shadow
        {
            d.Live = true;
            // Each other card gets its own fresh TranslateTransform, which Moved and End later
            // cast and animate.
            foreach (var x in d.Cards) if (x != d.Card) x.RenderTransform = new System.Windows.Media.TranslateTransform();
            var t = new System.Windows.Media.TransformGroup();
            // Scale comes before Move, so the card grows about its centre and is then moved by the
            // drag offset.
            t.Children.Add(d.Scale);
            t.Children.Add(d.Move);
            d.Card.RenderTransformOrigin = new Point(.5, .5);
            d.Card.RenderTransform = t;
            // The raised z-index keeps the dragged card drawn over the neighbours it slides
            // across.
            Panel.SetZIndex(d.Card, 50);
            d.Card.BorderBrush = R("Accent");
            var glow = new System.Windows.Media.Effects.DropShadowEffect { BlurRadius = 30, ShadowDepth = 10, Direction = 270, Color = System.Windows.Media.Colors.Black, Opacity = 0 };
            d.Card.Effect = glow;
            var ease = new System.Windows.Media.Animation.CubicEase { EasingMode = System.Windows.Media.Animation.EasingMode.EaseOut };
            // The shadow fades in to 0.22 when light is set and to 0.55 otherwise, over 140 ms,
            // together with the 1.2% scale-up.
            glow.BeginAnimation(System.Windows.Media.Effects.DropShadowEffect.OpacityProperty, new System.Windows.Media.Animation.DoubleAnimation(light ? .22 : .55, TimeSpan.FromMilliseconds(140)) { EasingFunction = ease });
            var lift = new System.Windows.Media.Animation.DoubleAnimation(1.012, TimeSpan.FromMilliseconds(140)) { EasingFunction = ease };
            d.Scale.BeginAnimation(System.Windows.Media.ScaleTransform.ScaleXProperty, lift);
            d.Scale.BeginAnimation(System.Windows.Media.ScaleTransform.ScaleYProperty, lift);
            if (d.Touch is null) System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.SizeNS;
        }

        internal void Moved(double y)
        {
            if (drag is not { Ending: false } d) return;
            // A move of under 4 pixels does not lift the card, so a plain click on the grip ends
            // in End as a no-op.
            if (!d.Live) { if (Math.Abs(y - d.StartY) < 4) return; Lifted(d); }
            int last = d.Cards.Length - 1;
            // Clamps the drag so the card stays between the first card's top and the last card's
            // bottom. With Tops [0, 60, 120], Heights [50, 50, 50] and From 1, move stays within
            // -60..60.
            double move = Math.Max(d.Tops[0] - d.Tops[d.From], Math.Min(d.Tops[last] + d.Heights[last] - d.Heights[d.From] - d.Tops[d.From], y - d.StartY));
            d.Move.Y = move;
            // span is the distance each passed neighbour moves, the dragged card's height plus the
            // gap. It opens exactly the space the dragged card leaves.
            double top = d.Tops[d.From] + move, bot = top + d.Heights[d.From], span = d.Heights[d.From] + d.Gap;
            int to = d.From; // the position where the row would be dropped, its centre passes there
            for (int i = 0; i <= last; i++) if (i != d.From)
            {
                double mid = d.Tops[i] + d.Heights[i] / 2;
                double shift = 0;
                // A card above steps down once the dragged card's top rises past its middle, and a
                // card below steps up once the bottom passes its middle. With Tops [0, 60, 120],
                // Heights 50, Gap 10, From 0 and move 40, bot is 90, which passes card 1's middle
                // at 85: card 1 shifts by -60 and to becomes 1.
                if (i < d.From && top < mid) { shift = span; to--; }
                else if (i > d.From && bot > mid) { shift = -span; to++; }
                // A neighbour is animated only when its target changes, so repeated moves do not
                // restart running animations.
                if (d.Shift[i] != shift)
                {
                    d.Shift[i] = shift;
                    Shift((System.Windows.Media.TranslateTransform)d.Cards[i].RenderTransform, shift, 180);
                }
            }
            d.To = to;
            // auto-scroll near the edges, at the top as at the bottom
            double at = rows.TranslatePoint(new Point(0, y), scroll).Y;
            scrollSpeed = at < 64 ? -16.0 * (64 - Math.Max(0, at)) / 64 : at > scroll.ActualHeight - 64 ? 16.0 * (64 - Math.Max(0, scroll.ActualHeight - at)) / 64 : 0;
            // The timer is started here but stopped only by Turn or End.
            if (scrollSpeed != 0 && !scrollTick.IsEnabled) scrollTick.Start();
        }

        internal void Turn(object? _, EventArgs e)
        {
            // The tick stops itself once the drag is over or the pointer has left the edge zones.
            if (drag is not { Live: true, Ending: false } || scrollSpeed == 0) { scrollTick.Stop(); return; }
            double top = scroll.VerticalOffset;
            scroll.ScrollToVerticalOffset(Math.Max(0, Math.Min(scroll.ScrollableHeight, top + scrollSpeed)));
            // The layout is updated so that Moved, called below, reads the pointer against the new
            // scroll offset.
            scroll.UpdateLayout();
            if (scroll.VerticalOffset == top) { scrollTick.Stop(); return; } // no more edge to scroll to
            // The pointer has not moved, but the content has scrolled under it, so its y in rows
            // coordinates has changed.
            Moved(drag.Where().Y); // and the row follows the pointer
        }

        internal void End(bool cancel)
        {
            if (drag is not { Ending: false } d) return;
            // Ending is set before capture is released so that the lost-capture handlers raised by
            // the release do not call End again as a cancel.
            d.Ending = true;
            scrollTick.Stop();
            scrollSpeed = 0;
            if (d.Touch is not null) d.Grip.ReleaseTouchCapture(d.Touch);
            else if (d.Grip.IsMouseCaptured) d.Grip.ReleaseMouseCapture();
            System.Windows.Input.Mouse.OverrideCursor = null;
            // An unlifted drag has no transforms or shadow to undo, so it is dropped at once.
            if (!d.Live) { drag = null; return; } // the release of a simple click: nothing moved
            // On a cancel, to equals From, both loops are skipped and move stays 0, so the card
            // slides back to its own place.
            int to = cancel ? d.From : d.To;
            double move = 0;
            // The final slide is the height plus gap of every card passed. From 1 to 3 gives Heights[2]
            // + Gap + Heights[3] + Gap; moving up subtracts instead.
            for (int i = d.From + 1; i <= to; i++) move += d.Heights[i] + d.Gap;
            // Moving up from 3 to 1 gives move = -(Heights[1] + Gap + Heights[2] + Gap).
            for (int i = to; i < d.From; i++) move -= d.Heights[i] + d.Gap;
            // On cancel the neighbours slide back. On a drop they keep their shift until Rebuild
            // rebuilds the rows.
            if (cancel) for (int i = 0; i < d.Cards.Length; i++) if (i != d.From && d.Shift[i] != 0)
                    Shift((System.Windows.Media.TranslateTransform)d.Cards[i].RenderTransform, 0, 170);
            var ease = new System.Windows.Media.Animation.CubicEase { EasingMode = System.Windows.Media.Animation.EasingMode.EaseOut };
            var back = new System.Windows.Media.Animation.DoubleAnimation(1, TimeSpan.FromMilliseconds(170)) { EasingFunction = ease };
            d.Scale.BeginAnimation(System.Windows.Media.ScaleTransform.ScaleXProperty, back);
            d.Scale.BeginAnimation(System.Windows.Media.ScaleTransform.ScaleYProperty, back);
            (d.Card.Effect as System.Windows.Media.Effects.DropShadowEffect)?
                .BeginAnimation(System.Windows.Media.Effects.DropShadowEffect.OpacityProperty, new System.Windows.Media.Animation.DoubleAnimation(0, TimeSpan.FromMilliseconds(170)));
            var slide = new System.Windows.Media.Animation.DoubleAnimation(move, TimeSpan.FromMilliseconds(170)) { EasingFunction = ease };
            slide.Completed += (_, _) =>
            {
                // The drag is cleared before Rebuild, so the rebuilt cards can start a new drag.
                // The list changes only after the slide finishes.
                drag = null;
                // The list still has its old order here, so From indexes the dragged item.
                var item = d.List[d.From];
                if (to != d.From) { d.List.RemoveAt(d.From); d.List.Insert(to, item); }
                Rebuild();
                // After a real move, the card that was dropped flashes in its new place.
                if (to != d.From && item is not null) Settle(item);
            };
            d.Move.BeginAnimation(System.Windows.Media.TranslateTransform.YProperty, slide);
        }

        internal void Settle(object item) // the card lights up in the accent for a moment, then returns to its colour
        {
            // An item not in cardsNow yields a default tuple with a null card, and the method
            // returns without doing anything.
            var card = cardsNow.FirstOrDefault(x => x.Item1 == item).Item2;
            if (card?.BorderBrush is not System.Windows.Media.SolidColorBrush from || R("Accent") is not System.Windows.Media.SolidColorBrush acc) return;
            // A fresh brush is set before animating so that only this card changes colour and no
            // brush other elements may share is affected.
            var now = new System.Windows.Media.SolidColorBrush(acc.Color);
            card.BorderBrush = now;
            // The border holds the accent colour for 250 ms and then fades back to its former
            // colour over 900 ms.
            now.BeginAnimation(System.Windows.Media.SolidColorBrush.ColorProperty,
                new System.Windows.Media.Animation.ColorAnimation(from.Color, TimeSpan.FromMilliseconds(900)) { BeginTime = TimeSpan.FromMilliseconds(250) });
        }

        internal void Keyed(object _, System.Windows.Input.KeyEventArgs e)
        {
            // Escape cancels only while a drag exists; otherwise the key is left unhandled.
            if (drag is not null && e.Key == System.Windows.Input.Key.Escape) { End(true); e.Handled = true; }
        }

        // a button to go back to the file's order when rows have been moved
        internal void OriginalOrder<T>(List<T> list, Func<List<T>, List<T>> fileOrder, string said) where T : class
        {
            var orig = fileOrder(list);
            // The button appears only when the current order differs from the file's order.
            if (orig.SequenceEqual(list)) return;
            var b = Tip.Set(new Button { Content = Words.T("ed.o.orig"), Style = S("Btn"), MinHeight = 36, Padding = new Thickness(16, 5, 16, 5), Margin = new Thickness(0, 0, 0, 16), HorizontalAlignment = HorizontalAlignment.Left }, "tip.ed.o.orig");
            b.Click += (_, _) =>
            {
                // A copy is taken before clearing, so the undo holds the old order.
                var was = list.ToList();
                list.Clear();
                // orig was computed when the button was built, so the click restores that order.
                list.AddRange(orig);
                Rebuild();
                // The undo puts back the copied order and rebuilds the rows.
                OfferUndo(said, () => { list.Clear(); list.AddRange(was); Rebuild(); });
            };
            rows.Children.Add(b);
        }

        // a card's up/down arrows: it swaps places with the nearest kept neighbour
        internal FrameworkElement? MoveButtons<T>(List<T> list, T item, Func<T, bool> kept, string upTip, string downTip) where T : class
        {
            int NextKept(int way)
            {
                // The search starts at the item's current index on each call, so it stays correct
                // after earlier swaps.
                for (var i = list.IndexOf(item) + way; i >= 0 && i < list.Count; i += way)
                    if (kept(list[i])) return i;
                return -1;
            }
            // A card that is not kept, or has no kept neighbour either way, gets no arrows.
            if (!kept(item) || NextKept(-1) < 0 && NextKept(1) < 0) return null;
            var box = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(10, 0, 0, 0) };
            var made = new List<Button>();
            foreach (int way in new[] { -1, 1 })
            {
                // An arrow with no kept card in its direction is shown but disabled, so the pair
                // keeps its layout at either end.
                var b = Tip.Set(new Button { Style = S("IconBtnS"), Content = way < 0 ? "\uE74A" : "\uE74B", IsEnabled = NextKept(way) >= 0, Margin = new Thickness(4, 0, 0, 0) }, way < 0 ? upTip : downTip);
                System.Windows.Automation.AutomationProperties.SetName(b, Words.T(way < 0 ? "ed.up" : "ed.down"));
                b.Click += (_, _) =>
                {
                    int cur = list.IndexOf(item), to = NextKept(way);
                    if (cur < 0 || to < 0) return;
                    (list[cur], list[to]) = (list[to], list[cur]);
                    moved = item;
                    movedWay = way;
                    Rebuild();
                };
                made.Add(b);
                box.Children.Add(b);
            }
            // On the rebuild after a move, the same arrow takes focus again, or the other one once
            // the card has reached an end. moved is cleared so this happens once.
            if (moved == item)
            {
                moved = null;
                // made[0] is the up arrow and made[1] the down arrow. When the card has reached an
                // end and the arrow just used is disabled, focus goes to the other one.
                var want = made[movedWay < 0 ? 0 : 1] is { IsEnabled: true } x ? x : made[movedWay < 0 ? 1 : 0];
                // Focus is posted at Loaded priority so the new button is in the visual tree
                // before it takes focus and scrolls into view.
                w.Dispatcher.BeginInvoke(() => { want.Focus(); want.BringIntoView(); }, System.Windows.Threading.DispatcherPriority.Loaded);
            }
            return box;
        }

        // the animation of a neighbouring card moving aside or back, smoothly
        internal void Shift(System.Windows.Media.TranslateTransform t, double to, int ms) =>
            t.BeginAnimation(System.Windows.Media.TranslateTransform.YProperty, new System.Windows.Media.Animation.DoubleAnimation(to, TimeSpan.FromMilliseconds(ms))
            { EasingFunction = new System.Windows.Media.Animation.CubicEase { EasingMode = System.Windows.Media.Animation.EasingMode.EaseOut } });

        /// <summary>
        /// A new list is returned sorted by Start; OrderBy is stable, so marks with equal starts
        /// keep their order in marks.
        /// </summary>
        internal List<ChapterMark> SortedMarks() => marks.OrderBy(m => m.Start).ToList();
    }
}
