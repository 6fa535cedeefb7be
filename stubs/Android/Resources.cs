// Stand-in of the Android host: resources read from the app's Resources/ folder (ids from its generated Resource class).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace AndroidStandIn
{
    internal static class ResTable
    {
        static readonly XNamespace A = "http://schemas.android.com/apk/res/android";
        static readonly ConcurrentDictionary<int, (string type, string name)> byId = new ConcurrentDictionary<int, (string, string)>();
        static readonly ConcurrentDictionary<(string, string), int> byName = new ConcurrentDictionary<(string, string), int>();
        static readonly ConcurrentDictionary<string, Dictionary<string, string>> values = new ConcurrentDictionary<string, Dictionary<string, string>>();
        static readonly ConcurrentDictionary<string, XElement> xml = new ConcurrentDictionary<string, XElement>();
        static int nextId = 0x7f0a8000;
        internal static string PackageName { get; private set; } = "com.fentevo.branono";
        static string versionName = "1.0";
        internal static string[] Authorities = new string[0];
        static string Dir => Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static void Load(Assembly app)
        {
            var res = app.GetTypes().FirstOrDefault(t => t.Name == "Resource" && !t.IsNested);
            foreach (var nested in res?.GetNestedTypes() ?? new Type[0])
                foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.IsLiteral && f.FieldType == typeof(int)))
                    Add(nested.Name.ToLowerInvariant(), f.Name, (int)f.GetRawConstantValue());
            var manifest = Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");
            if (File.Exists(manifest))
            {
                var m = XElement.Load(manifest);
                PackageName = (string)m.Attribute("package") ?? PackageName;
                versionName = (string)m.Attribute(A + "versionName") ?? versionName;
                Authorities = m.Descendants("provider").SelectMany(p => ((string)p.Attribute(A + "authorities") ?? "").Split(';')).ToArray();
            }
        }

        static void Add(string type, string name, int id) { byId[id] = (type, name); byName[(type, name)] = id; }

        internal static int Id(string type, string name) =>
            byName.TryGetValue((type, name), out var id) ? id : type == "id" ? byName.GetOrAdd((type, name), k => { var n = ++nextId; byId[n] = k; return n; }) : 0;
        internal static string Name(int id) => byId.TryGetValue(id, out var n) ? n.name : null;
        internal static string FullName(int id) =>
            byId.TryGetValue(id, out var n) ? PackageName + ":" + n.type + "/" + n.name : throw new Exception("Unable to find resource ID #0x" + id.ToString("x"));

        internal static Android.Content.PM.PackageInfo PackageInfo() =>
            new Android.Content.PM.PackageInfo { VersionName = versionName };

        static Dictionary<string, string> Values(string folder, string file, string element) => values.GetOrAdd(folder + "/" + file, _ =>
        {
            var path = Path.Combine(Dir, folder, file);
            return File.Exists(path)
                ? XElement.Load(path, LoadOptions.PreserveWhitespace).Elements(element).GroupBy(e => (string)e.Attribute("name")).ToDictionary(g => g.Key, g => g.Last().Value)
                : new Dictionary<string, string>();
        });

        internal static string String(int id, string language)
        {
            // Only the language "en" reads values-en before the default values folder, where
            // Android resolves any locale qualifier; a missing string throws a plain Exception
            // here instead of Resources.NotFoundException.
            var name = byId.TryGetValue(id, out var n) && n.type == "string" ? n.name : throw new Exception("String resource ID #0x" + id.ToString("x") + " not found");
            if (language == "en" && Values("values-en", "strings.xml", "string").TryGetValue(name, out var en)) return Unescape(en);
            return Values("values", "strings.xml", "string").TryGetValue(name, out var v) ? Unescape(v) : throw new Exception("String resource " + name + " not found");
        }

        // Java's %s / %1$s / %d placeholders.
        internal static string Format(string format, Java.Lang.Object[] args)
        {
            int next = 0;
            return Regex.Replace(format, @"%(?:(\d+)\$)?[sd]", m =>
            {
                int i = m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : next++;
                // An index past the arguments leaves the placeholder as written, where Java's
                // String.format throws MissingFormatArgumentException; specifiers other than %s
                // and %d are not replaced at all.
                return i < args.Length ? args[i]?.ToString() ?? "null" : m.Value;
            });
        }

        internal static int Color(int id)
        {
            var name = Name(id);
            // A color id or name that is not found gives opaque black here, where Android's
            // Resources.getColor throws Resources.NotFoundException.
            var v = name != null && Values("values", "colors.xml", "color").TryGetValue(name, out var c) ? c.Trim().TrimStart('#') : "FF000000";
            if (v.Length == 6) v = "FF" + v;
            return unchecked((int)Convert.ToUInt32(v, 16));
        }

        // Android's string rules: \n \t \uXXXX and \x escapes, quotes keep white space, other runs of white space become one space.
        internal static string Unescape(string raw)
        {
            raw = raw.Trim();
            var sb = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < raw.Length; i++)
            {
                char c = raw[i];
                if (c == '\\' && i + 1 < raw.Length)
                {
                    char e = raw[++i];
                    if (e == 'u' && i + 4 < raw.Length) { sb.Append((char)Convert.ToInt32(raw.Substring(i + 1, 4), 16)); i += 4; }
                    else sb.Append(e == 'n' ? '\n' : e == 't' ? '\t' : e);
                }
                else if (c == '"') quoted = !quoted;
                else if (!quoted && char.IsWhiteSpace(c)) { if (sb.Length == 0 || sb[sb.Length - 1] != ' ') sb.Append(' '); }
                else sb.Append(c);
            }
            return sb.ToString();
        }

        internal static XElement Xml(string folder, int id)
        {
            var name = Name(id) ?? throw new Exception("Resource ID #0x" + id.ToString("x") + " not found");
            return xml.GetOrAdd(folder + "/" + name, _ => XElement.Load(Path.Combine(Dir, folder, name + ".xml")));
        }

        internal static string Attr(XElement e, string name) => (string)e.Attribute(A + name);
    }

    internal static class Layouts
    {
        static readonly HashSet<AdapterView> pending = new HashSet<AdapterView>();
        static bool posted;

        internal static View Inflate(Context ctx, int layoutId) => Build(ctx, ResTable.Xml("layout", layoutId));

        static View Build(Context ctx, XElement e)
        {
            var tag = e.Name.LocalName;
            if (tag == "include")
                return Build(ctx, ResTable.Xml("layout", ResTable.Id("layout", ((string)e.Attribute("layout")).Split('/').Last())));
            var simple = tag.Split('.').Last();
            // A tag that names no concrete view type here becomes a LinearLayout if it has
            // children, else a plain View, where Android's LayoutInflater throws an
            // InflateException for a class it cannot load.
            var type = new[] { "Android.Widget.", "Android.Views." }.Select(ns => typeof(View).Assembly.GetType(ns + simple))
                .FirstOrDefault(t => t != null && !t.IsAbstract && typeof(View).IsAssignableFrom(t))
                ?? (e.HasElements ? typeof(LinearLayout) : typeof(View));
            var v = (View)Activator.CreateInstance(type, ctx);
            if (ResTable.Attr(e, "id") is string id) v.Id = ResTable.Id("id", id.Split('/').Last());
            if (v is TextView tv)
            {
                if (ResTable.Attr(e, "text") is string text) tv.Text = Text(ctx, text);
                if (ResTable.Attr(e, "hint") is string hint) tv.Hint = Text(ctx, hint);
            }
            if (v is CompoundButton cb && ResTable.Attr(e, "checked") == "true") cb.Checked = true;
            if ((ResTable.Attr(e, "src") ?? ResTable.Attr(e, "background")) is string src && src.StartsWith("@drawable/"))
                v.drawable = ResTable.Id("drawable", src.Substring(10));
            if (ResTable.Attr(e, "enabled") == "false") v.Enabled = false;
            v.Visibility = ResTable.Attr(e, "visibility") switch { "gone" => ViewStates.Gone, "invisible" => ViewStates.Invisible, _ => ViewStates.Visible };
            if (v is ViewGroup g && !(v is AdapterView))
                foreach (var child in e.Elements()) g.AddView(Build(ctx, child));
            return v;
        }

        static string Text(Context ctx, string value) =>
            value.StartsWith("@string/") ? ctx.GetString(ResTable.Id("string", value.Substring(8))) : ResTable.Unescape(value);

        // The layout pass: adapter views realise their rows after the current UI message.
        internal static void Schedule(AdapterView v)
        {
            lock (pending)
            {
                pending.Add(v);
                if (posted) return;
                posted = true;
            }
            UiThread.Post(() =>
            {
                AdapterView[] views;
                lock (pending) { views = pending.ToArray(); pending.Clear(); posted = false; }
                foreach (var av in views)
                    try { av.Layout(); } catch (Exception e) { Device.Crash(e); }
            });
        }

        internal static void InflateMenu(int menuRes, Menu menu)
        {
            // Descendants flattens the items of nested submenus into this one menu, and icons,
            // groups and ordering attributes are ignored, where Android's MenuInflater builds
            // submenus and applies them.
            foreach (var item in ResTable.Xml("menu", menuRes).Descendants("item"))
            {
                var title = ResTable.Attr(item, "title") ?? "";
                var i = (MenuItem)menu.Add(title.StartsWith("@string/") ? menu.context.GetString(ResTable.Id("string", title.Substring(8))) : title);
                if (ResTable.Attr(item, "id") is string id) i.id = ResTable.Id("id", id.Split('/').Last());
                i.SetVisible(ResTable.Attr(item, "visible") != "false").SetEnabled(ResTable.Attr(item, "enabled") != "false")
                    .SetCheckable(ResTable.Attr(item, "checkable") == "true").SetChecked(ResTable.Attr(item, "checked") == "true");
            }
        }
    }

    internal sealed class Menu : Java.Lang.Object, IMenu
    {
        internal readonly Context context;
        readonly PopupMenu popup;
        internal readonly List<MenuItem> items = new List<MenuItem>();
        internal Menu(Context context, PopupMenu popup) { this.context = context; this.popup = popup; }
        public IMenuItem Add(string title) { var i = new MenuItem(title); items.Add(i); return i; }
        public void Clear() => items.Clear();
        public void Close() => popup?.Dismiss();
        public IMenuItem GetItem(int index) => items[index];
        public int Size() => items.Count;
    }

    internal sealed class MenuItem : Java.Lang.Object, IMenuItem
    {
        internal int id;
        string title;
        internal MenuItem(string title) { this.title = title ?? ""; }
        public int ItemId => id;
        public Java.Lang.ICharSequence TitleFormatted => new Java.Lang.String(title);
        public bool IsChecked { get; private set; }
        public bool IsCheckable { get; private set; }
        public bool IsEnabled { get; private set; } = true;
        public bool IsVisible { get; private set; } = true;
        public IMenuItem SetTitle(string t) { title = t ?? ""; return this; }
        public IMenuItem SetChecked(bool c) { IsChecked = c; return this; }
        public IMenuItem SetCheckable(bool c) { IsCheckable = c; return this; }
        public IMenuItem SetEnabled(bool e) { IsEnabled = e; return this; }
        public IMenuItem SetVisible(bool v) { IsVisible = v; return this; }
        /// <summary>
        /// The icon id is ignored, where Android's setIcon changes the item's icon.
        /// </summary>
        public IMenuItem SetIcon(int iconRes) => this;
        public override string ToString() => title;
    }

    /// <summary>
    /// Holds plain text only, with no markup spans, unlike Android's spanned text, which can carry
    /// spans.
    /// </summary>
    internal sealed class Spanned : Java.Lang.Object, Android.Text.ISpanned
    {
        readonly string text;
        internal Spanned(string text) { this.text = text; }
        public int Length() => text.Length;
        public char CharAt(int index) => text[index];
        public override string ToString() => text;
    }
}
