// Stand-in of the Android device: starts the app's launcher activity and runs the start's commands against its screens.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace AndroidStandIn
{
    public static class Device
    {
        public const string Storage = "/storage/emulated/0";
        /// <summary>
        /// The culture is fixed to Polish for every run, whereas a real device uses the locale the
        /// user chose.
        /// </summary>
        internal static readonly CultureInfo Culture = new CultureInfo("pl-PL");
        static readonly ConcurrentQueue<string> scans = new ConcurrentQueue<string>(), picks = new ConcurrentQueue<string>();
        static readonly List<string> events = new List<string>(), crashes = new List<string>();
        static readonly Dictionary<string, Func<string, string>> extra = new Dictionary<string, Func<string, string>>();
        static readonly object logLock = new object();
        static bool quit;
        internal static bool CameraCancels;
        internal static bool Exited { get; private set; }

        public static void Start(Assembly app)
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = Culture;
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = Culture;
            ResTable.Load(app);
            foreach (var d in new[] { "/data/data/" + ResTable.PackageName + "/databases", "/data/local/tmp", Storage + "/Download", Storage + "/DCIM" })
                Directory.CreateDirectory(d);
            UiThread.Start();
            var main = app.GetTypes().First(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            UiThread.Invoke(() =>
            {
                Activities.Stack.Clear();
                Dialogs.Clear();
                Android.Content.Res.Resources.Shared.Configuration.Locale = Java.Util.Locale.Default;
                Exited = quit = false;
                return 0;
            });
            lock (events) { events.Clear(); crashes.Clear(); }
            Activities.Start(null, new Intent(Application.Instance, main), -1);
            UiThread.Drain(30000);
            idleBusy = int.MaxValue;
            for (int i = 0; i < 10; i++, Thread.Sleep(20))
                idleBusy = Math.Min(idleBusy, Busy() - (Thread.CurrentThread.IsThreadPoolThread ? 1 : 0));
        }

        public static void Run(TextReader input, TextWriter output)
        {
            string line;
            while (!quit && !Exited && (line = input.ReadLine()) != null)
            {
                output.Write(Execute(line));
                output.Flush();
            }
        }

        // Lets a later device stand-in (e.g. the RFID reader) add a command; the handler runs on the shell's thread.
        public static void RegisterCommand(string name, Func<string, string> handler) { lock (extra) extra[name] = handler; }

        public static bool WaitFor(Func<bool> condition, int ms)
        {
            var end = Environment.TickCount64 + ms;
            do { if (UiThread.Invoke(condition)) return true; Thread.Sleep(50); } while (Environment.TickCount64 < end);
            return false;
        }

        public static string Execute(string commandLine)
        {
            var line = (commandLine ?? "").Trim();
            if (line.Length == 0 || line.StartsWith("#")) return "";
            var parts = line.Split(new[] { ' ' }, 2);
            string verb = parts[0], rest = parts.Length > 1 ? parts[1].Trim() : "";
            string result;
            try
            {
                Func<string, string> handler;
                lock (extra) extra.TryGetValue(verb, out handler);
                result = verb switch
                {
                    "quit" => Set(() => quit = true),
                    "wait" => Settle(20000),
                    "scan" => Set(() => scans.Enqueue(rest)),
                    "pick" => Set(() => picks.Enqueue(rest)),
                    "camera" => Set(() => CameraCancels = rest == "cancel"),
                    "home" => Set(() => Activities.External(() => 0).Wait()),
                    "bt" => Set(() => File.AppendAllText(PrinterFile(rest), "")) + "printer " + rest + " paired; what it is sent is in " + PrinterFile(rest),
                    _ when handler != null => handler(rest),
                    _ => UiThread.Invoke(() => OnUi(verb, rest)),
                };
            }
            catch (Exception e) { result = "error: " + e.Message + "\n"; }
            if (result.Length > 0 && !result.EndsWith("\n")) result += "\n";
            UiThread.Drain(10000);
            lock (events)
            {
                result += string.Concat(crashes.Select(c => c + "\n"));
                crashes.Clear();
            }
            return result;
        }

        static string Set(Action a) { a(); return ""; }

        static string OnUi(string verb, string rest)
        {
            if (verb == "screen") return Screen.Print(TakeEvents());
            if (Exited) return "error: the app has ended\n";
            var a = Activities.Top;
            if (a == null) return "error: no activity is shown\n";
            var popup = Popups.Current;
            var dialog = Dialogs.Current;
            var args = rest.Split(' ');
            switch (verb)
            {
                case "menu":
                    if (popup == null) return "error: no popup menu is open\n";
                    var items = popup.menu.items.Where(i => i.IsVisible).ToList();
                    var item = items.FirstOrDefault(i => string.Equals(i.ToString().Trim(), rest, StringComparison.OrdinalIgnoreCase))
                        ?? items.FirstOrDefault(i => i.ToString().Trim().StartsWith(rest, StringComparison.OrdinalIgnoreCase))
                        ?? (int.TryParse(rest, out var n) && n >= 0 && n < items.Count ? items[n] : null);
                    if (item == null) return "error: the menu has no item '" + rest + "'\n";
                    if (!item.IsEnabled) return "error: the menu item '" + rest + "' is disabled\n";
                    popup.Choose(item);
                    return "";
                case "back":
                    if (popup != null) popup.Dismiss();
                    else if (dialog != null) { if (dialog.cancelable) dialog.Dismiss(); }
                    else
                    {
                        a.OnKeyDown(Keycode.Back, new KeyEvent(KeyEventActions.Down, Keycode.Back));
                        a.OnKeyUp(Keycode.Back, new KeyEvent(KeyEventActions.Up, Keycode.Back));
                    }
                    return "";
                case "dialog":
                    if (!(dialog is AlertDialog ad)) return "error: no dialog is open\n";
                    int which = rest switch { "positive" => -1, "negative" => -2, "neutral" => -3, _ => 0 };
                    if (!ad.buttons.ContainsKey(which)) return "error: the dialog has no " + rest + " button\n";
                    ad.Press(which);
                    return "";
            }
            if (popup != null) return "error: a popup menu is open (menu TITLE or back)\n";
            var v = Find(a, dialog, args[0], verb == "tap" || verb == "longtap" ? (args.Length > 1 && int.TryParse(args[1], out var nth) ? nth : 0) : 0, out var error);
            if (v == null) return error;
            if (!v.Enabled && verb != "item" && verb != "longitem") return "error: " + args[0] + " is disabled\n";
            switch (verb)
            {
                case "tap":
                    if (v is EditText) v.RequestFocus();
                    if (!v.HasClick && !(v is CompoundButton) && Row(v, out var lv, out var pos)) lv.PerformItemClick(RowView(lv, pos), pos, lv.GetItemIdAtPosition(pos));
                    else v.PerformClick();
                    return "";
                case "longtap":
                    if (!v.PerformLongClick() && Row(v, out var lv2, out var pos2)) lv2.PerformItemLongClick(RowView(lv2, pos2), pos2, lv2.GetItemIdAtPosition(pos2));
                    return "";
                case "type":
                    if (!(v is TextView tv)) return "error: " + args[0] + " is not a text field\n";
                    var text = rest.Length > args[0].Length ? rest.Substring(args[0].Length + 1) : "";
                    v.RequestFocus();
                    if (tv.Text.Length > 0) tv.Replace(0, tv.Text.Length, "", true);
                    foreach (var c in text) tv.Replace(tv.Text.Length, tv.Text.Length, c.ToString(), true);
                    return "";
                case "enter":
                    v.RequestFocus();
                    foreach (var act in new[] { KeyEventActions.Down, KeyEventActions.Up })
                    {
                        var ke = new KeyEvent(act, Keycode.Enter);
                        if (!v.DispatchKey(ke)) { if (act == KeyEventActions.Down) a.OnKeyDown(Keycode.Enter, ke); else a.OnKeyUp(Keycode.Enter, ke); }
                    }
                    return "";
                case "item":
                case "longitem":
                    if (!(v is AdapterView av)) return "error: " + args[0] + " is not a list\n";
                    if (args.Length < 2 || !int.TryParse(args[1], out var p) || p < 0 || p >= av.Count) return "error: " + args[0] + " has no row " + (args.Length > 1 ? args[1] : "") + "\n";
                    if (av is AbsSpinner) { av.SetSelection(p); return ""; }
                    var row = RowView(av, p);
                    if (verb == "item") av.PerformItemClick(row, p, av.GetItemIdAtPosition(p));
                    else av.PerformItemLongClick(row, p, av.GetItemIdAtPosition(p));
                    return "";
            }
            return "error: unknown command '" + verb + "'\n";
        }

        // The n-th shown view with that id: in the open dialog first; a modal dialog keeps the screen behind it from touches.
        static View Find(Activity a, Dialog dialog, string idName, int nth, out string error)
        {
            error = null;
            int id = ResTable.Id("id", idName);
            var inDialog = Screen.Shown((dialog as AlertDialog)?.view).Where(x => x.Id == id).ToList();
            if (inDialog.Count > nth) return inDialog[nth];
            var found = Screen.Shown(a.content).Where(x => x.Id == id).ToList();
            if (found.Count > nth && dialog != null) error = "error: a dialog is open (dialog positive|negative|neutral or back)\n";
            else if (found.Count > nth) return found[nth];
            else error = "error: no shown view '" + idName + "'" + (nth > 0 ? " #" + nth : "") + " on " + a.GetType().Name + "\n";
            return null;
        }

        static bool Row(View v, out AdapterView list, out int position)
        {
            for (var child = v; child?.parent != null; child = child.parent)
                if (child.parent is AbsListView l) { list = l; position = l.first + l.children.IndexOf(child); return true; }
            list = null; position = -1;
            return false;
        }

        static View RowView(AdapterView av, int position)
        {
            if (!(av is AbsListView)) return null;
            if (position < av.first || position >= av.first + av.children.Count) { av.first = position; av.Layout(); }
            return av.GetChildAt(position - av.first);
        }

        // Waits until the UI queue, the async handlers, the thread pool and timers have been quiet for a moment.
        static int idleBusy = int.MaxValue;

        static int Busy()
        {
            ThreadPool.GetMaxThreads(out int max, out _);
            ThreadPool.GetAvailableThreads(out int free, out _);
            return max - free;
        }

        static string Settle(int capMs)
        {
            long end = Environment.TickCount64 + capMs, quietSince = Environment.TickCount64;
            long timers = Timer.ActiveCount;
            int self = Thread.CurrentThread.IsThreadPoolThread ? 1 : 0;
            while (Environment.TickCount64 < end)
            {
                Thread.Sleep(20);
                long t = Timer.ActiveCount;
                // busy pool threads, not the count of finished items: a test host finishes small items all the time,
                // and may keep threads blocked for good, so the fewest seen busy since the app started counts as idle
                int busy = Busy() - self;
                idleBusy = Math.Min(idleBusy, busy);
                if (!UiThread.Settled || ThreadPool.PendingWorkItemCount > 0 || busy > idleBusy || t != timers)
                {
                    timers = t; quietSince = Environment.TickCount64;
                }
                else if (Environment.TickCount64 - quietSince >= 300) return "";
            }
            return "";
        }

        internal static void Exit(int status)
        {
            Exited = true;
            UiThread.Post(() => { Activities.Stack.Clear(); Dialogs.Clear(); });
        }

        internal static void Event(string kind, string text) { lock (events) events.Add(kind + ": " + text?.Replace("\n", "\n  ")); }

        static List<string> TakeEvents()
        {
            lock (events) { var e = events.ToList(); events.Clear(); return e; }
        }

        internal static void Crash(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            var at = e.StackTrace?.Split('\n').Select(s => s.Trim()).FirstOrDefault(s => s.Contains(" BranoNo.")) ?? "";
            var text = "app exception: " + e.GetType().FullName + ": " + e.Message + (at.Length > 0 ? " (" + at + ")" : "");
            lock (events) { crashes.Add(text); }
            Logcat("E", "AndroidRuntime", e.ToString());
        }

        internal static int Logcat(string level, string tag, string msg)
        {
            lock (logLock)
                try { File.AppendAllText("/data/local/tmp/logcat.txt", DateTime.Now.ToString("HH:mm:ss.fff ") + level + "/" + tag + ": " + msg + "\n"); }
                catch (IOException) { }
            return msg?.Length ?? 0;
        }

        internal static string NextScan() => scans.TryDequeue(out var s) ? s : null;
        internal static string NextPick() => picks.TryDequeue(out var s) ? s : null;
        // The paired printers: one capture file each, kept on the device like a pairing.
        internal static IEnumerable<string> Printers =>
            Directory.Exists(Storage + "/.bt") ? Directory.GetFiles(Storage + "/.bt", "*.prn").Select(Path.GetFileNameWithoutExtension) : new string[0];

        internal static string PrinterFile(string name)
        {
            Directory.CreateDirectory(Storage + "/.bt");
            return Storage + "/.bt/" + name + ".prn";
        }

        internal static string AndroidId()
        {
            const string path = "/data/local/android_id";
            if (!File.Exists(path))
            {
                Directory.CreateDirectory("/data/local");
                File.WriteAllText(path, string.Concat(Enumerable.Range(0, 16).Select(_ => "0123456789abcdef"[Random.Shared.Next(16)])));
            }
            return File.ReadAllText(path).Trim();
        }

        // A baseline JPEG of one mid-grey colour: one Huffman code of one bit for DC 0 and one for end-of-block.
        internal static byte[] BlankJpeg(int w, int h)
        {
            var o = new List<byte> { 0xFF, 0xD8, 0xFF, 0xDB, 0, 67, 0 };
            o.AddRange(Enumerable.Repeat((byte)1, 64));
            o.AddRange(new byte[] { 0xFF, 0xC0, 0, 11, 8, (byte)(h >> 8), (byte)h, (byte)(w >> 8), (byte)w, 1, 1, 0x11, 0 });
            foreach (byte table in new byte[] { 0x00, 0x10 })
            {
                o.AddRange(new byte[] { 0xFF, 0xC4, 0, 20, table, 1 });
                o.AddRange(new byte[16]);
            }
            o.AddRange(new byte[] { 0xFF, 0xDA, 0, 8, 1, 1, 0, 0, 63, 0 });
            int bits = ((w + 7) / 8) * ((h + 7) / 8) * 2;
            o.AddRange(new byte[bits / 8]);
            if (bits % 8 != 0) o.Add((byte)(0xFF >> (bits % 8)));
            o.AddRange(new byte[] { 0xFF, 0xD9 });
            return o.ToArray();
        }
    }

    // What a person would read on the screen.
    internal static class Screen
    {
        internal static string Print(List<string> events)
        {
            var sb = new StringBuilder();
            var a = Activities.Top;
            if (Device.Exited) sb.AppendLine("(the app has ended)");
            else if (a == null) sb.AppendLine("(no activity)");
            else
            {
                sb.AppendLine("activity: " + a.GetType().Name + (string.IsNullOrEmpty(a.Title) ? "" : " \"" + a.Title + "\""));
                PrintTree(a.content, sb, "  ");
                if (Popups.Current is PopupMenu p)
                {
                    sb.AppendLine("menu:");
                    foreach (var i in p.menu.items.Where(i => i.IsVisible))
                        sb.AppendLine("  \"" + i.ToString().Trim() + "\"" + (i.IsCheckable ? (i.IsChecked ? " [x]" : " [ ]") : "") + (i.IsEnabled ? "" : " (disabled)"));
                }
                if (Dialogs.Current is AlertDialog d) PrintDialog(d, sb);
            }
            foreach (var e in events) sb.AppendLine(e);
            return sb.ToString();
        }

        internal static void PrintDialog(AlertDialog d, StringBuilder sb)
        {
            sb.AppendLine((d is ProgressDialog ? "progress dialog: \"" : "dialog: \"") + d.title + "\"");
            if (!string.IsNullOrEmpty(d.message)) sb.AppendLine("  message: " + string.Join("\n           ", d.message.Split('\n')));
            PrintTree(d.view, sb, "  ");
            if (d.buttons.Count > 0)
                sb.AppendLine("  buttons: " + string.Join(" | ", d.buttons.Reverse().Select(b => (b.Key == -1 ? "positive" : b.Key == -2 ? "negative" : "neutral") + " \"" + b.Value.text + "\"")));
        }

        internal static IEnumerable<View> Shown(View v)
        {
            if (v == null || v.Visibility != ViewStates.Visible) yield break;
            yield return v;
            if (v is ViewGroup g)
                foreach (var c in g.children.ToArray())
                    foreach (var x in Shown(c)) yield return x;
        }

        static void PrintTree(View v, StringBuilder sb, string indent)
        {
            if (v == null || v.Visibility != ViewStates.Visible) return;
            if (v is AdapterView av)
            {
                sb.AppendLine(indent + Line(v) + (av is AbsSpinner ? "" : " (" + av.Count + " rows)"));
                if (av is AbsListView)
                    for (int i = 0; i < av.children.Count; i++) sb.AppendLine(indent + "  [" + (av.first + i) + "] " + RowText(av.children[i]));
                return;
            }
            bool group = v is ViewGroup;
            if ((!group && (v.Id != 0 || (v as TextView)?.Text.Length > 0) && (v is TextView || v is ImageView || v is ProgressBar || v.Id != 0))
                || (group && v.Id != 0 && v.HasClick))
                sb.AppendLine(indent + Line(v));
            if (v is ViewGroup g)
                foreach (var c in g.children.ToArray()) PrintTree(c, sb, indent);
        }

        static string Line(View v)
        {
            var name = v.Id != 0 ? ResTable.Name(v.Id) ?? "#" + v.Id : "-";
            var s = name + " " + v.GetType().Name;
            if (v is CompoundButton cb) s += cb.Checked ? " [x]" : " [ ]";
            if (v is TextView tv)
                s += tv.Text.Length > 0 || v is EditText ? " \"" + Quote(tv.Text) + "\"" : "";
            if (v is EditText && !string.IsNullOrEmpty(((TextView)v).Hint) && ((TextView)v).Text.Length == 0) s += " hint \"" + Quote(((TextView)v).Hint) + "\"";
            if (v is AbsSpinner sp) s += sp.Count > 0 ? " \"" + Quote(sp.SelectedItem?.ToString()) + "\" (" + sp.Count + " items)" : " (empty)";
            if (v is ProgressBar pb) s += " " + pb.Progress + "/" + pb.Max;
            if (v is ImageView && v.drawable > 0) s += " @drawable/" + ResTable.Name(v.drawable);
            if (!v.Enabled) s += " (disabled)";
            return s;
        }

        static string RowText(View row) => string.Join(" | ", Shown(row).Where(x => x is TextView t && (t.Text.Length > 0 || x is CompoundButton))
            .Select(x => (x is CompoundButton c ? (c.Checked ? "[x] " : "[ ] ") : "") + Quote(((TextView)x).Text)));

        static string Quote(string s) => (s ?? "").Replace("\n", "\\n");
    }
}
