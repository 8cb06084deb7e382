// Stand-in for Android's resource system (Android.Content.Res.Resources, the platform's own
// Android.Resource ids, Material's snackbar ids), on the stand-in Android host: reads the app's
// res/ folder beside the build output, names ids through the app's Resource class, and applies the
// device's resource overlay to the strings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.Graphics.Drawables;
using Android.Host;

namespace Android
{
    public static class Resource
    {
        public static class String { public const int Ok = 0x0104000a; }
        public static class Layout { public const int SimpleSpinnerItem = 0x01090008; public const int SimpleSpinnerDropDownItem = 0x01090009; }
    }
}

namespace Google.Android.Material
{
    public static class Resource
    {
        public static class Id { public const int snackbar_text = 0x7e0b0001; internal const int snackbar_action = 0x7e0b0002; }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        internal static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android", AppNs = "http://schemas.android.com/apk/res-auto";
        internal const int Text1 = 0x01020014;
        static readonly Dictionary<int, (string Kind, string Name)> platform = new()
        {
            [global::Android.Resource.String.Ok] = ("String", "android:ok"),
            [global::Android.Resource.Layout.SimpleSpinnerItem] = ("Layout", "simple_spinner_item"),
            [global::Android.Resource.Layout.SimpleSpinnerDropDownItem] = ("Layout", "simple_spinner_dropdown_item"),
            [Google.Android.Material.Resource.Id.snackbar_text] = ("Id", "snackbar_text"),
            [Google.Android.Material.Resource.Id.snackbar_action] = ("Id", "snackbar_action"),
            [Text1] = ("Id", "text1"),
        };

        static Dictionary<int, (string Kind, string Name)> names = new(platform);
        static Dictionary<(string Kind, string Name), int> ids = new();
        static Dictionary<string, string> strings = new(), dimens = new();
        static Dictionary<string, Dictionary<string, string>> plurals = new();

        public static Resources System { get; } = new Resources();

        internal static void Load(Assembly app)
        {
            Reset();
            var resource = app.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.DeclaringType == null && t.GetNestedTypes().Length > 0);
            foreach (var kind in resource?.GetNestedTypes() ?? Type.EmptyTypes)
                foreach (var f in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                {
                    int id = (int)f.GetValue(null);
                    names[id] = (kind.Name, f.Name);
                    ids[(kind.Name, f.Name)] = id;
                }
            // A fixed English text, where Android gives the platform's OK in the device language.
            strings["android:ok"] = "OK";
            // Only the unqualified values folder and the overlay are read, so folders with locale
            // or other qualifiers are never chosen. Android picks the best-matching folder for the
            // device configuration.
            var values = Path.Combine(DeviceSettings.ResourcesFolder, "values");
            if (Directory.Exists(values))
                foreach (var file in Directory.GetFiles(values, "*.xml").OrderBy(f => f, StringComparer.Ordinal)) ReadValues(file, false);
            if (!string.IsNullOrEmpty(DeviceSettings.ResourceOverlay) && File.Exists(DeviceSettings.ResourceOverlay))
                ReadValues(DeviceSettings.ResourceOverlay, true);
        }

        internal static void Reset()
        {
            names = new(platform); ids = new(); strings = new(); dimens = new(); plurals = new();
        }

        static void ReadValues(string file, bool overlay)
        {
            // Only string, plurals and dimen elements are kept. Colors, bools, integers, arrays
            // and styles are skipped, though Android would compile them all as resources.
            foreach (var e in XDocument.Load(file).Root.Elements())
            {
                var name = ((string)e.Attribute("name"))?.Replace('.', '_');
                if (name == null) continue;
                switch (e.Name.LocalName)
                {
                    case "string": strings[name] = e.Value; break;
                    case "plurals" when !overlay: plurals[name] = e.Elements("item").ToDictionary(i => (string)i.Attribute("quantity"), i => i.Value); break;
                    case "dimen" when !overlay: dimens[name] = e.Value.Trim(); break;
                }
            }
        }

        // Kind and name of an id, e.g. ("Id", "showDrawsButton").
        internal static (string Kind, string Name) Lookup(int id) =>
            names.TryGetValue(id, out var n) ? n : throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
        internal static string NameOf(int id) => names.TryGetValue(id, out var n) ? n.Name : null;
        internal static int IdOf(string kind, string name) =>
            ids.TryGetValue((kind, name.Replace('.', '_')), out var id) ? id : platform.FirstOrDefault(p => p.Value == (kind, name)).Key;

        // The folder file of a layout, menu, drawable or mipmap resource.
        internal static string FileOf(int id)
        {
            var (kind, name) = Lookup(id);
            var root = DeviceSettings.ResourcesFolder;
            if (!Directory.Exists(root)) throw new NotFoundException("No resources folder: " + root);
            foreach (var dir in Directory.GetDirectories(root).Where(d => Path.GetFileName(d).Split('-')[0].Equals(kind, StringComparison.OrdinalIgnoreCase)).OrderBy(d => d.Length))
            {
                var file = Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileName(f).Split('.')[0] == name);
                if (file != null) return file;
            }
            throw new NotFoundException($"{kind} resource '{name}' has no file");
        }

        // A reference like "@string/x" or a literal.
        internal static string ResolveText(string value)
        {
            if (value == null || !value.StartsWith("@")) return value;
            var m = Regex.Match(value, @"^@(?:\+?android:)?string/(.+)$");
            return m.Success ? Text(m.Groups[1].Value) : value;
        }

        static string Text(string name, int depth = 0)
        {
            if (!strings.TryGetValue(name, out var raw)) throw new NotFoundException("String resource '" + name + "' not found");
            var text = Unescape(raw);
            var m = Regex.Match(text, @"^@string/(.+)$");
            return m.Success && depth < 10 ? Text(m.Groups[1].Value, depth + 1) : text;
        }

        // As aapt compiles a string: whitespace collapsed outside quotes, quotes removed, escapes resolved.
        static string Unescape(string raw)
        {
            var sb = new StringBuilder();
            bool quoted = false, space = false;
            raw = raw.Trim();
            for (int i = 0; i < raw.Length; i++)
            {
                char c = raw[i];
                if (c == '\\' && i + 1 < raw.Length)
                {
                    char n = raw[++i];
                    if (n == 'u' && i + 4 < raw.Length) { sb.Append((char)Convert.ToInt32(raw.Substring(i + 1, 4), 16)); i += 4; }
                    else sb.Append(n switch { 'n' => '\n', 't' => '\t', _ => n });
                    space = false;
                }
                else if (c == '"') quoted = !quoted;
                else if (!quoted && char.IsWhiteSpace(c)) { if (!space) sb.Append(' '); space = true; }
                else { sb.Append(c); space = false; }
            }
            return sb.ToString();
        }

        public string GetString(int id)
        {
            var (kind, name) = Lookup(id);
            if (kind != "String") throw new NotFoundException("Not a string resource: " + name);
            return Text(name);
        }

        public string GetString(int id, params Java.Lang.Object[] formatArgs) => JavaFormat(GetString(id), formatArgs);

        public string GetText(int id) => GetString(id);

        public string GetQuantityString(int id, int quantity)
        {
            var name = Lookup(id).Name;
            if (!plurals.TryGetValue(name, out var items)) throw new NotFoundException("Plurals resource '" + name + "' not found");
            // Greek and English: "one" for exactly 1, "other" for everything else.
            var text = quantity == 1 && items.TryGetValue("one", out var one) ? one : items.TryGetValue("other", out var other) ? other : items.Values.First();
            var resolved = Unescape(text);
            var m = Regex.Match(resolved, @"^@string/(.+)$");
            return m.Success ? Text(m.Groups[1].Value) : resolved;
        }

        public string GetQuantityString(int id, int quantity, params Java.Lang.Object[] formatArgs) => JavaFormat(GetQuantityString(id, quantity), formatArgs);

        public float GetDimension(int id)
        {
            var name = Lookup(id).Name;
            if (!dimens.TryGetValue(name, out var value)) throw new NotFoundException("Dimension resource '" + name + "' not found");
            // The unit is matched but not applied: 2in gives 2 and 10mm gives 10, and sp ignores
            // the font scale. Android converts every unit to pixels.
            var m = Regex.Match(value, @"^(-?[\d.]+)\s*(dp|dip|sp|px|pt|in|mm)?$");
            if (!m.Success) throw new NotFoundException("Bad dimension '" + value + "'");
            // A density of 1: one dp is one pixel on this screen.
            return float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
        }

        public Drawable GetDrawable(int id) => new Drawable(Lookup(id).Name, FileOf(id));

        // java.util.Formatter, for what resource strings use: %s %d %f %x %c %b %n %% with index, flags, width, precision.
        internal static string JavaFormat(string format, object[] args)
        {
            int next = 0;
            return Regex.Replace(format, @"%(?:(\d+)\$)?([-#+ 0,(]*)(\d+)?(?:\.(\d+))?([a-zA-Z%])", m =>
            {
                char conversion = m.Groups[5].Value[0];
                if (conversion == '%') return "%";
                if (conversion == 'n') return "\n";
                int index = m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : next++;
                if (args == null || index >= args.Length) throw new Java.Lang.IllegalArgumentException("Format specifier '" + m.Value + "' has no argument");
                object arg = args[index] is Java.Lang.Object o && o.Boxed != null ? o.Boxed : args[index];
                string flags = m.Groups[2].Value;
                int? precision = m.Groups[4].Success ? int.Parse(m.Groups[4].Value) : null;
                var culture = CultureInfo.CurrentCulture;
                // Java's other conversions, such as %o, %g, %h and the date ones, throw here, and
                // the flags '#', ' ' and '(' are accepted but ignored. %x widens to 64 bits, so an
                // int of -1 prints as ffffffffffffffff where Java prints ffffffff for an Integer.
                string text = char.ToLowerInvariant(conversion) switch
                {
                    's' => arg is bool b ? (b ? "true" : "false") : arg?.ToString() ?? "null",
                    'b' => arg is bool bb ? (bb ? "true" : "false") : (arg != null ? "true" : "false"),
                    'c' => Convert.ToChar(arg).ToString(),
                    'd' => Convert.ToInt64(arg).ToString(flags.Contains(',') ? "N0" : "D", culture),
                    'x' => Convert.ToInt64(arg).ToString("x"),
                    'f' => Convert.ToDouble(arg).ToString((flags.Contains(',') ? "N" : "F") + (precision ?? 6), culture),
                    'e' => Convert.ToDouble(arg).ToString("0." + new string('0', precision ?? 6) + "e+00", culture),
                    _ => throw new Java.Lang.IllegalArgumentException("Unknown format conversion '" + m.Value + "'"),
                };
                // %B and %C stay lower case here, unlike Java, which upper-cases them too.
                if (conversion == 'S' || conversion == 'X' || conversion == 'E') text = text.ToUpperInvariant();
                if (precision.HasValue && char.ToLowerInvariant(conversion) == 's' && text.Length > precision) text = text.Substring(0, precision.Value);
                if (flags.Contains('+') && "df".Contains(conversion) && !text.StartsWith("-")) text = "+" + text;
                int width = m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : 0;
                if (text.Length < width)
                {
                    if (flags.Contains('-')) text = text.PadRight(width);
                    else if (flags.Contains('0')) text = text.StartsWith("-") ? "-" + text.Substring(1).PadLeft(width - 1, '0') : text.PadLeft(width, '0');
                    else text = text.PadLeft(width);
                }
                return text;
            });
        }

        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException(string message) : base(message) { }
        }
    }
}

namespace AndroidX.AppCompat.Content.Res
{
    public static class AppCompatResources
    {
        public static Drawable GetDrawable(global::Android.Content.Context context, int resId) => context.Resources.GetDrawable(resId);
    }
}
