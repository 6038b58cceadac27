using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace SolleBex.Ui;

/// Logging into a share right there, without Explorer. One window, two
/// boxes. Wrong password or name comes back under the right box, red,
/// and the window stays up.
public static class Connect
{
    static Brush R(string k) => (Brush)Application.Current.Resources[k]!;

    /// the host\folder part of a path, the thing you log into, or empty
    public static string ShareOf(string path)
    {
        if (!path.StartsWith(@"\\")) return "";
        // "\\srv\data\in\a" gives "\\srv\data". A path with no folder after the host gives "".
        var parts = path[2..].Split('\\');
        return parts.Length < 2 || parts[1].Length == 0 ? "" : @"\\" + parts[0] + @"\" + parts[1];
    }

    /// true when the login worked and you should try the path again.
    /// read picks the other explanation text.
    public static bool Ask(Window owner, string share, bool read = false)
    {
        // No frame and a transparent back, so only the rounded Border shows.
        var w = new Window
        {
            Owner = owner, WindowStyle = WindowStyle.None, AllowsTransparency = true,
            Background = Brushes.Transparent, SizeToContent = SizeToContent.WidthAndHeight,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            ResizeMode = ResizeMode.NoResize, ShowInTaskbar = false,
            FontFamily = owner.FontFamily, FontSize = 15,
        };
        // Set only by a successful login. Cancel, Escape or any other close returns false.
        bool ok = false;
        var box = new Border
        {
            Background = R("Panel"), BorderBrush = R("Line"), BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(12), Padding = new Thickness(36, 32, 36, 30),
            Width = 520, FlowDirection = owner.FlowDirection,
        };
        var stack = new StackPanel();
        stack.Children.Add(new TextBlock { Text = Words.T("cn.t"), FontSize = 22,
            FontWeight = FontWeights.Bold, Foreground = R("Text"), TextWrapping = TextWrapping.Wrap });
        stack.Children.Add(new TextBlock { Text = Words.T(read ? "cn.xr" : "cn.x"),
            Margin = new Thickness(0, 14, 0, 0), Foreground = R("Text2"), TextWrapping = TextWrapping.Wrap,
            LineHeight = 23 });
        // Left to right even in a right-to-left form, so the backslashes read in order.
        stack.Children.Add(new TextBlock { Text = share, Margin = new Thickness(0, 10, 0, 0),
            Foreground = R("Text"), FontWeight = FontWeights.SemiBold, FlowDirection = FlowDirection.LeftToRight,
            HorizontalAlignment = HorizontalAlignment.Left });
        stack.Children.Add(new TextBlock { Text = Words.T("cn.user"), Margin = new Thickness(0, 20, 0, 8), Foreground = R("Text2") });
        var user = Tip.Set(new TextBox { FlowDirection = FlowDirection.LeftToRight, MaxLength = 100 }, "tip.cn.user");
        stack.Children.Add(user);
        var userMsg = Check.Msg();
        stack.Children.Add(userMsg);
        stack.Children.Add(new TextBlock { Text = Words.T("cn.pass"), Margin = new Thickness(0, 16, 0, 8), Foreground = R("Text2") });
        var pass = new PasswordBox { FlowDirection = FlowDirection.LeftToRight, MinHeight = 44,
            Padding = new Thickness(14, 0, 14, 0), VerticalContentAlignment = VerticalAlignment.Center,
            Background = R("Panel2"), Foreground = R("Text"), BorderBrush = R("Line"),
            CaretBrush = R("Text"), FontSize = 15 };
        Tip.Set(pass, "tip.cn.pass");
        stack.Children.Add(pass);
        var err = Check.Msg();
        stack.Children.Add(err);
        var row = new StackPanel { Orientation = Orientation.Horizontal,
            Margin = new Thickness(0, 26, 0, 0), HorizontalAlignment = HorizontalAlignment.Left };
        var go = new Button { Content = Words.T("cn.go"), Style = (Style)Application.Current.Resources["BtnMain"]!,
            MinWidth = 130, IsDefault = true };
        var no = new Button { Content = Words.T("ask.no"), Style = (Style)Application.Current.Resources["Btn"]!,
            MinWidth = 110, Margin = new Thickness(12, 0, 0, 0), IsCancel = true };
        Tip.Set(go, "tip.cn.go"); Tip.Set(no, "tip.cancel");
        row.Children.Add(go); row.Children.Add(no);
        stack.Children.Add(row);
        box.Child = stack;
        w.Content = box;

        no.Click += (_, _) => w.Close();

        // one mistake at a time: the wrong name comes back under the box it
        // belongs to, and either box moves on without the other having to.
        user.TextChanged += (_, _) => Check.Clear(user, userMsg);
        pass.PasswordChanged += (_, _) => Check.Clear(pass, err);
        go.Click += async (_, _) =>
        {
            // The name is trimmed but the password is not: spaces in a password count.
            string u = user.Text.Trim();
            if (u.Length == 0)
            {
                Check.Mark(user, userMsg, Words.T("v.user.empty"));
                Check.Shake(user); user.Focus(); return;
            }
            // A second click cannot start another login while one is running.
            go.IsEnabled = no.IsEnabled = false;
            go.Content = Words.T("cn.going");
            string pw = pass.Password;
            // The await comes back on the UI thread, so the controls below can be touched
            // directly.
            string? bad = await Task.Run(() => Login(share, u, pw));
            go.IsEnabled = no.IsEnabled = true;
            go.Content = Words.T("cn.go");
            if (bad == null) { ok = true; w.Close(); return; }
            // Only a password error reddens the password box. Other errors just show the line, and
            // the whole panel shakes.
            Check.Mark(bad == "cn.e.pass" ? pass : null, err, Words.T(bad));
            Check.Shake(bad == "cn.e.pass" ? pass : box);
            // The password stays selected, so typing replaces it at once.
            pass.Focus(); pass.SelectAll();
        };
        // Escape, like the cancel button, waits for a running login to come back.
        w.KeyDown += (_, e) => { if (e.Key == Key.Escape && no.IsEnabled) w.Close(); };
        w.Loaded += (_, _) => user.Focus();
        // With DevShots.On the window saves a picture of the panel once rendering is idle, then
        // closes, so Ask returns false.
        if (DevShots.On) w.ContentRendered += (_, _) => w.Dispatcher.BeginInvoke(() =>
        {
            DevShots.Save(box, DevShots.Out);
            w.Close();
        }, System.Windows.Threading.DispatcherPriority.ContextIdle);
        w.ShowDialog();
        return ok;
    }

    /// null on success, an L10n key otherwise. Runs off the UI thread:
    /// net use can sit for seconds when the server is dead.
    static string? Login(string share, string user, string pass)
    {
        // The share must start with two backslashes, as ShareOf gives it. The host is the part
        // before the next backslash.
        string host = share[2..].Split('\\')[0];
        // Both deletes run before the login, and their results are ignored, so a missing entry
        // changes nothing.
        Net("use", share, "/delete", "/y");                 // a stale entry must not win
        Net("use", $"\\\\{host}\\IPC$", "/delete", "/y");   // and neither must the other login
        var (code, raw) = Net("use", share, pass, "/user:" + user, "/persistent:no");
        if (code == 0) return null;
        if (raw.Contains("error 1219")) return "cn.e.other"; // already connected as someone else
        // The space after 86 keeps "error 860" and the like from matching.
        if (raw.Contains("error 1326") || raw.Contains("error 86 ")) return "cn.e.pass";
        return "cn.e.any";
    }

    /// Arguments go in one by one, nothing is ever joined into a line: a
    /// password with a space in it must stay one argument.
    static (int Code, string Text) Net(params string[] args)
    {
        try
        {
            // Shell execute must be off for the output to be redirected.
            var psi = new System.Diagnostics.ProcessStartInfo("net")
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, CreateNoWindow = true,
            };
            foreach (var a in args) psi.ArgumentList.Add(a);
            using var p = System.Diagnostics.Process.Start(psi)!;
            // Both streams are joined, so an error number in either one is found.
            string raw = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
            p.WaitForExit(20000);
            return (p.ExitCode, raw);
        }
        catch (Exception ex) { return (-1, ex.Message); }
    }
}
