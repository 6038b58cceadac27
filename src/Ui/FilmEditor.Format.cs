/*
 * Edits a film's chapter marks, loads their thumbnails, builds track language rows, adds subtitle
 * files and lays out the Format section with its container cards, video codec choice and outcome
 * summary. The methods share the session's lists (marks, subs, audio), the thumbnail caches
 * (picOf, picLoading, picBox) and the chosen container in fmtPick. Most changes end with Rebuild,
 * which redraws the page from that state. Whole-list mark changes go through Replace, which keeps
 * the old list so the change can be undone.
 */
using System; using System.Collections.Generic; using System.ComponentModel; using System.Diagnostics; using System.Linq; using System.Windows; using System.Windows.Controls; using System.Windows.Controls.Primitives; using System.Windows.Input; using System.Windows.Media; using System.Windows.Media.Effects; using System.Windows.Media.Imaging; using System.Windows.Threading; using SolleBex.Core;
using System.Threading.Tasks;
using System.Windows.Automation;

namespace SolleBex.Ui;

public static partial class FilmEditor
{
    private sealed partial class Session
    {
        /// <summary>
        /// Puts the new mark at the middle of the widest gap between sorted starts, with 0 and the
        /// duration as the outer bounds. For example, marks at 0 and 600 in an 1800 s film give the
        /// gaps 0–600 and 600–1800, so the mark goes at 1200. With no marks it goes at 0. With
        /// marks but no known duration, nothing is added.
        /// </summary>
        internal void AddMark(){
            var now=SortedMarks();
            double at=0;
            if(now.Count>0 && f.Duration>0)
            {
                var cuts=new List<double>{0};
                cuts.AddRange(now.Select(m=>m.Start).Where(t=>t>0));
                cuts.Add(f.Duration);
                // On a tie, the earliest of the widest gaps wins, because the sort is stable and
                // First takes the first one.
                var (from,to)=cuts.Zip(cuts.Skip(1)).OrderByDescending(p=>p.Second-p.First).First();
                at=Math.Round((from+to)/2);
                // Math.Round rounds halves to even. A 0–1 gap gives 0, which clashes with a mark
                // at 0, so the three-decimal midpoint 0.5 is used instead.
                if(marks.Any(m=>Math.Abs(m.Start-at)<0.5)) at=Math.Round((from+to)/2,3);
            }
            else if(now.Count>0) return;
            var mark=new ChapterMark{Start=at};
            marks.Add(mark);
            marks.Sort((a,c)=>a.Start.CompareTo(c.Start));
            // The new mark is stored in focusMark before Rebuild.
            focusMark=mark;
            Rebuild();
        }

        /// <summary>
        /// The new list is used as given and is not sorted here. Before the swap, each old mark is
        /// snapshotted with Copy, and the undo action puts that snapshot back. badTime is cleared
        /// both ways.
        /// </summary>
        internal void Replace(List<ChapterMark> now, string said){
            var was=marks.Select(m=>m.Copy()).ToList();
            marks=now;
            badTime.Clear();
            Rebuild();
            OfferUndo(said,()=>{ marks=was; badTime.Clear(); Rebuild(); });
        }

        internal void Every(int min){
            var list=new List<ChapterMark>();
            // No mark starts within 30 s of the end. With 3600 s and min 10, marks fall at 0,
            // 600 … 3000. A film no longer than 30 s gets an empty list.
            for(double t=0; t<f.Duration-30; t+=min*60)
                list.Add(new ChapterMark{Start=t,Title=Words.T("ed.c.n",list.Count+1)});
            // Titles are numbered from 1 in time order, because list.Count+1 grows with each mark.
            Replace(list,Words.T("ed.u.every",min));
        }

        /// <summary>
        /// Keeps every start in sorted order and renames the marks 1…n by position.
        /// </summary>
        internal void Number()
            => Replace(SortedMarks().Select((m,i)=>new ChapterMark{Start=m.Start,Title=Words.T("ed.c.n",i+1)}).ToList(),Words.T("ed.u.number"));

        /// <summary>
        /// Restores copies of the marks read from the file, as one undoable change.
        /// </summary>
        internal void Original()
            => Replace(fileMarks.Select(m=>m.Copy()).ToList(),Words.T("ed.u.orig"));

        /// <summary>
        /// Sends the gaps between marks, taken from the starts and the duration, to the lookup
        /// dialog. The search guess uses the disc name or the file name, plus the title and artist
        /// tags.
        /// </summary>
        internal void AskMb(){
            var now=SortedMarks();
            var lengths=MbMatch.Lengths(now.Select(m=>m.Start).ToList(),f.Duration);
            var guess=MbMatch.Guess(f.Disc!=null?f.Disc.Name:System.IO.Path.GetFileName(f.Path),f.TagOf("title"),f.TagOf("artist","album_artist"));
            var got=MbPick.Show(w,guess,lengths,now.Select(m=>m.Title).ToList(),f,now.Select(m=>m.Start).ToList());
            if(got==null)
            {
                // A cancelled pick that was saved for later only shows a message; the null action
                // means it has nothing to undo.
                if(MbPick.SavedForLater) OfferUndo(Words.T("ed.u.mbSaved"),null);
                return;
            }
            mbUsed=true;
            // got.Names must have an entry for each mark index. A null name keeps that mark's
            // current title.
            var named=now.Select((m,i)=>new ChapterMark{Start=m.Start,Title=got.Names[i]??m.Title}).ToList();
            // Identical names add no undo entry.
            if(ChapterMark.Same(named,now)) return;
            Replace(named,Words.T("ed.u.mb",MbPick.Rtl(got.Release)?got.Release:L(got.Release)));
        }

        internal void ClearMarks()
            => Replace(new List<ChapterMark>(),Words.T("ed.u.clear"));

        internal void LoadPic(ChapterMark m){
            // The cache key is the start in tenths of a second, rounded, so 12.34 s becomes 123.
            // Marks that round to the same key share one thumbnail.
            long key=(long)Math.Round(m.Start*10);
            if(picOf.TryGetValue(key,out var img)){ ShowPic(m,img); return; }
            if(DevShots.On){ ShowPic(m,null); return; }
            // If the key is already in picLoading, a fetch is running, and it will update this
            // mark's box when it finishes.
            if(!picLoading.Add(key)) return;
            // The fetch is started and not awaited. Its result reaches the page through ShowPic.
            _=FetchPic(key,m.Start);
        }

        internal void ShowPic(ChapterMark m, BitmapSource? img){
            // A mark with no box on the current page is skipped.
            if(!picBox.TryGetValue(m,out var box)) return;
            FrameworkElement pic;
            if(img==null)
            {
                // With no image, a dash is shown. When DevShots is on, a gradient is drawn
                // instead, its second colour alternating with the mark's index.
                if(!DevShots.On)
                    pic=new TextBlock{Text="-",Foreground=R("Text2"),HorizontalAlignment=HorizontalAlignment.Center,VerticalAlignment=VerticalAlignment.Center};
                else
                    pic=new Border{Background=new LinearGradientBrush(C("#1E3A8A").Color,C(marks.IndexOf(m)%2==0?"#0EA5E9":"#14B8A6").Color,35)};
            }
            else pic=new Image{Source=img,Stretch=Stretch.UniformToFill};
            box.Child=pic;
        }

        internal async Task FetchPic(long key, double start){
            BitmapSource? img=null;
            // The frame is taken 2 s after the start but no later than 1 s before the end. For
            // example, start 0 in a 120 s film gives 2. When the film is 3 s or shorter, the frame
            // is taken at the start itself.
            try{ img=await Frames.At(f,Math.Min(start+2,f.Duration>3?f.Duration-1:start),stop.Token,256,false); }
            catch(OperationCanceledException){ picLoading.Remove(key); return; }
            catch{ img=null; }
            // A cancelled fetch caches nothing, so a later LoadPic tries again.
            picLoading.Remove(key);
            if(stop.IsCancellationRequested) return;
            // A null result is cached too. LoadPic then finds it and shows the placeholder without
            // fetching again.
            picOf[key]=img!;
            // Every box whose mark rounds to this key is updated. The loop runs over a copy of
            // picBox.
            foreach(var (m,_) in picBox.ToList())
                if((long)Math.Round(m.Start*10)==key) ShowPic(m,img);
        }

        internal UIElement LangRow(object key, bool removed, string lang, string title, Action<string> onLang, Action<string> onTitle){
            var grid=new Grid();
            // The five columns are: label, language box, 28 px gap, name label and a stretching
            // name box. The second row holds the language message under columns 1 to 4.
            grid.ColumnDefinitions.Add(new ColumnDefinition{Width=new GridLength(LabelW)});
            grid.ColumnDefinitions.Add(new ColumnDefinition{Width=new GridLength(150)});
            grid.ColumnDefinitions.Add(new ColumnDefinition{Width=new GridLength(28)});
            grid.ColumnDefinitions.Add(new ColumnDefinition{Width=GridLength.Auto});
            grid.ColumnDefinitions.Add(new ColumnDefinition{Width=new GridLength(1,GridUnitType.Star)});
            grid.RowDefinitions.Add(new RowDefinition{Height=GridLength.Auto});
            grid.RowDefinitions.Add(new RowDefinition{Height=GridLength.Auto});
            grid.Children.Add(Label(Words.T("ed.a.lang")));
            var l=new TextBox{Text=lang,FlowDirection=FlowDirection.LeftToRight,MaxLength=12,ToolTip=Words.T("tip.ed.lang")};
            AutomationProperties.SetName(l,Words.T("subs.lang"));
            Grid.SetColumn(l,1);
            grid.Children.Add(l);
            var nameLabel=Label(Words.T("ed.a.name"));
            nameLabel.Margin=new Thickness(0,0,16,0);
            Grid.SetColumn(nameLabel,3);
            grid.Children.Add(nameLabel);
            var t=new TextBox{Text=title,MaxLength=120,ToolTip=Words.T("tip.ed.name")};
            AutomationProperties.SetName(t,Words.T("subs.name"));
            t.TextChanged+=(_,_)=>onTitle(t.Text);
            Grid.SetColumn(t,4);
            grid.Children.Add(t);
            var lMsg=Check.Msg(new Thickness(0,10,0,0));
            Grid.SetRow(lMsg,1);
            Grid.SetColumn(lMsg,1);
            Grid.SetColumnSpan(lMsg,4);
            grid.Children.Add(lMsg);
            void CheckLang()=>Check.Lang(l,lMsg);
            // The language is checked before onLang hears the change. It is also checked once at
            // build time, so the message matches the starting text.
            l.TextChanged+=(_,_)=>{ CheckLang(); onLang(l.Text); };
            CheckLang();
            // Only rows for tracks that are kept register their language box in langBox.
            if(!removed) langBox[key]=l;
            return grid;
        }

        internal void AddSubs(object sender, RoutedEventArgs e){
            var dlg=new Microsoft.Win32.OpenFileDialog{Multiselect=true,Filter=Words.T("subs.filter")+"|*.srt;*.ass;*.ssa;*.vtt;*.sup"};
            var dir=f.Disc!=null?f.Disc.Root:System.IO.Path.GetDirectoryName(f.Path);
            // The dialog opens in the disc root or the film's folder, if that folder exists.
            if(dir!=null && System.IO.Directory.Exists(dir)) dlg.InitialDirectory=dir;
            if(dlg.ShowDialog(w)!=true) return;
            var errs=new List<string>();
            foreach(var p in dlg.FileNames)
            {
                // The U+200E prefix makes the file name read left to right inside right-to-left
                // text.
                var name="\u200E"+System.IO.Path.GetFileName(p);
                // Duplicates are matched case-insensitively. The check also covers files added
                // earlier in this same loop.
                if(subs.Any(x=>string.Equals(x.AddPath,p,StringComparison.OrdinalIgnoreCase)))
                {
                    errs.Add(Words.T("v.subs.dup",name));
                    continue;
                }
                long len;
                try{ len=new System.IO.FileInfo(p).Length; }
                catch{ len=0; }
                if(len==0)
                {
                    errs.Add(Words.T("v.subs.empty",name));
                    continue;
                }
                subs.Add(new SubEdit{AddPath=p,Codec=SubEdit.CodecOfFile(p),Lang=LangOf(p),Title=TitleOf(p),Bytes=len});
            }
            Rebuild();
            scroll.ScrollToBottom();
            // The errors are shown only when the footer isn't already showing a message.
            if(errs.Count>0 && footMsg.Visibility!=Visibility.Visible)
                Check.Mark(null,footMsg,string.Join(Environment.NewLine,errs),true);
        }

        internal void ApplyLangs(object sender, RoutedEventArgs e){
            Langs.Apply(audio,subs,myLangs);
            Rebuild();
        }

        internal void FormatRows(){
            // ---------------- format ----------------
            rows.Children.Add(Section(Words.T("ed.fo.t"),Words.T("ed.fo.x"),true));
            var own=OwnBox(); var outExt=OutBox();
            var kindOut=Box.KindOf(outExt);
            // Each build gets a fresh radio group name from the shared counter.
            var group="g"+(++FilmEditor.group);
            var cards=new List<UIElement>();
            // The film's own container gets its own card only when it is not one of the listed
            // kinds.
            if(!Box.Kinds.Contains(Box.KindOf(own)))
                cards.Add(OptCard(group, Box.Same(outExt,own), Words.T("ed.fo.own",Box.Name(own)), Words.T(Box.HoldsChapters(own)?"ed.fo.ownx":"ed.fo.ownxc",Box.Name(own)),
                    true, ()=>rows.Dispatcher.BeginInvoke(new Action(()=>PickFormat(Box.Same(outExt,own)?null:Box.KindOf(own)!))) ));
            void AddCard(string id, string name, string desc)
            {
                var k=Box.KindOf(id)!;
                // A box that would make an HDR picture again is shut, with the reason.
                cards.Add(OptCard(group, Box.Same(outExt,id), Words.T("ed.fo.plain",name), Protected(k)?Words.T("ed.fo.hdrNo"):desc, !Protected(k),
                    ()=>rows.Dispatcher.BeginInvoke(new Action(()=>PickFormat(Box.Same(outExt,id)?null:k ))) ));
            }
            AddCard("mkv","MKV",Words.T("ed.fo.mkv")); AddCard("mp4","MP4",Words.T("ed.fo.mp4"));
            AddCard("mov","MOV",Words.T("ed.fo.mov")); AddCard("avi","AVI",Words.T("ed.fo.avi"));
            AddCard("webm","WebM",Words.T("ed.fo.webm")); AddCard("gif","GIF",Words.T("ed.fo.gif"));
            rows.Children.Add(CardRow(cards));
            // The forced note is shown only when nothing was picked. It is skipped for an MKV that
            // is not from a disc.
            if(fmtPick==null && Box.Forced(f,need,video) && !(f.Disc==null
                    && Box.Same(System.IO.Path.GetExtension(f.Path),".mkv")))
                rows.Children.Add(Note(Words.T(f.Disc!=null||need.HasFlag(Need.FromDrive)?"ed.fo.disc":"ed.fo.enc")));

            // ---------------- video -------------------
            var want=Box.VideoTo(f,need,video,outExt);
            if(kindOut=="gif") AddGifSection();
            else if(src!=null)
            {
                rows.Children.Add(Section(Words.T("ed.fo.vt"),Words.T("ed.fo.vx"),false));
                // The empty code means "keep the source codec" and is listed first.
                var vopts=new List<(string,string)>{ ("",Words.T("ed.fo.v.same",L(CodecName(src.Codec)))) };
                vopts.AddRange(Box.Codings(outExt).Select(c=>(c,Encoder.NameOf(c))));
                var now=want??"";
                if(hdr) video.Codec="";                            // HDR cannot be made SDR
                rows.Children.Add(Seg(
                    vopts.Select(o=>(o.Item2,o.Item1==now, (Action)(()=>{ video.Codec=o.Item1; video.Encode=o.Item1.Length>0; rows.Dispatcher.BeginInvoke(new Action(()=>PickFormat(fmtPick)));}) )),
                    !hdr, vopts.Select(o=>Words.T("tip.ed.fo.v."+(o.Item1.Length==0?"same":o.Item1))).ToArray()));
                if(hdr) rows.Children.Add(Note(Words.T("ed.fo.v.hdr")));
                else if(want!=null && video.Codec.Length==0 && !video.Encodes && !f.Vc1Fix && !need.HasFlag(Need.Vc1Encode))
                    rows.Children.Add(Note(Words.T("ed.fo.v.must",Box.Name(outExt),L(CodecName(src.Codec)),Encoder.NameOf(want)!)));
            }

            // ---------------- what comes out of it ---------
            var bits=new List<string>();
            if(kindOut=="gif")
            {
                // The clip length is the GIF length, capped at what is left after GifFrom and
                // never less than 1 s. For example, a 100 s film with GifFrom 95 and GifLen 10
                // gives 5. With an unknown duration, GifLen is used as is.
                double clip=Math.Min(video.GifLen, f.Duration>0?Math.Max(1,f.Duration-video.GifFrom):video.GifLen);
                bits.Add(Words.T("ed.fo.o.gif", Math.Round(clip).ToString(Inv)));
                bits.Add(L(video.GifWidth.ToString(Inv)+" px"));
                // A GIF outcome lists only the clip length and width, and then the method stops.
                rows.Children.Add(Outcome(Words.T("ed.fo.out","GIF"),bits)); return;
            }
            if(src!=null) bits.Add(want!=null?Words.T("ed.fo.o.vc",Encoder.NameOf(want)!):Words.T("ed.fo.o.v",L(CodecName(src.Codec))));
            var shown=subs.Where(x=>!x.Remove).ToList();
            // lost counts kept subtitles that the output container cannot hold.
            int lost=shown.Count(x=>!Box.HoldsSub(outExt,x));
            int keptAudio=audio.Count(x=>!x.Remove), remade=audio.Count(Box.MadeAgain);
            if(keptAudio>0) bits.Add(Words.T("ed.fo.o.a",keptAudio));
            if(remade>0) bits.Add(Words.T("ed.fo.o.am",remade));
            if(!Box.HoldsSubs(outExt)) bits.Add(Words.T("ed.fo.o.s0"));
            else if(shown.Count-lost>0) bits.Add(Words.T("ed.fo.o.s",shown.Count-lost));
            var marksNow=SortedMarks();
            if(marksNow.Count>0) bits.Add(Box.HoldsChapters(outExt)?Words.T("ed.fo.o.c",marksNow.Count):Words.T("ed.fo.o.c0"));
            if(lost>0 && Box.HoldsSubs(outExt)) bits.Add(Words.T("ed.fo.o.lost",lost));
            if(kindOut!="mkv" && f.Streams.Any(s=>s.Type=="attachment")) bits.Add(Words.T("ed.fo.o.att"));
            // When no facts apply, one fallback line is shown.
            rows.Children.Add(Outcome(Words.T("ed.fo.out",Box.Name(outExt)),bits.Count>0?bits:new List<string>{Words.T("ed.fo.o.pic")}));
            if(lost>0 && Box.HoldsSubs(outExt)) rows.Children.Add(Note(Words.T("ed.fo.lostx")));
        }

        /// <summary>
        /// True only for HDR sources where the kind would give a video target that is not null and
        /// not "gif". Such cards are shut.
        /// </summary>
        internal bool Protected(string kind)
            => hdr && Box.VideoTo(f,need,video,"."+kind) is {} w && w!="gif";

        // A box was picked (null: the one it would be saved in anyway). The radio's Checked ends
        // first, then the page and the tab chips follow.
        internal void PickFormat(string? kind){
            fmtPick=kind;
            Rebuild();
        }

        // The format cards, three to a row, with the gap TwoCols leaves between its two.
        internal static UIElement CardRow(List<UIElement> cards){
            // The negative outer margin cancels the cards' 8 px margins at the left, top and right
            // edges.
            var g=new UniformGrid{Columns=3,Margin=new Thickness(-8,-8,-8,0)};
            foreach(var c in cards)
            {
                if(c is FrameworkElement fe) fe.Margin=new Thickness(8);
                g.Children.Add(c);
            }
            return g;
        }
    }
}
