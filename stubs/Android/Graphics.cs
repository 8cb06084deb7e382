// Stand-in for Android's graphics and styled text (Android.Graphics, Android.Graphics.Drawables,
// Android.Text, Android.Text.Style, AndroidX.Core.Text.HtmlCompat, AndroidX DrawableCompat), on the
// stand-in Android host: plain holders; styled text keeps its characters, HTML becomes its text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Java.Lang;

namespace Android.Graphics
{
    public readonly struct Color
    {
        readonly uint argb;
        public Color(int argb) { this.argb = unchecked((uint)argb); }
        public int ToArgb() => unchecked((int)argb);
        public static implicit operator int(Color c) => c.ToArgb();
        public static Color White => new(unchecked((int)0xFFFFFFFF));
        public static Color Red => new(unchecked((int)0xFFFF0000));
        public static Color LightBlue => new(unchecked((int)0xFFADD8E6));
        public override string ToString() => "#" + argb.ToString("X8");
    }

    public class Bitmap : Java.Lang.Object
    {
        /// <summary>
        /// A bitmap here holds only its size and no pixels, unlike Android's, which stores pixel
        /// data.
        /// </summary>
        Bitmap(int width, int height) { Width = width; Height = height; }
        public int Width { get; }
        public int Height { get; }
        public enum Config { Argb8888 }

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            if (width <= 0 || height <= 0) throw new Java.Lang.IllegalArgumentException("width and height must be > 0");
            return new Bitmap(width, height);
        }

        internal static Bitmap Of(Drawables.Drawable d) => new Bitmap(Math.Max(d.IntrinsicWidth, 1), Math.Max(d.IntrinsicHeight, 1));
    }

    public static class BitmapFactory
    {
        /// <summary>
        /// The size comes from the drawable's intrinsic size, at least 1 each way, and nothing is
        /// decoded, while Android decodes the image and scales it for the screen density.
        /// </summary>
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id) => Bitmap.Of(res.GetDrawable(id));
    }

    public class Canvas : Java.Lang.Object
    {
        public Canvas(Bitmap bitmap) { Width = bitmap.Width; Height = bitmap.Height; }
        public int Width { get; }
        public int Height { get; }
    }
}

namespace Android.Graphics.Drawables
{
    // A drawable resource: its name, and its size when the file tells it (a vector's width and height, a PNG's header).
    public class Drawable : Java.Lang.Object
    {
        internal Drawable(string name, string file)
        {
            Name = name;
            IntrinsicWidth = IntrinsicHeight = -1;
            // A vector's dp width and height are taken as pixels with no density scaling, unlike
            // Android's VectorDrawable, whose intrinsic size is scaled to pixels.
            if (file.EndsWith(".xml"))
            {
                var root = System.Xml.Linq.XDocument.Load(file).Root;
                int Dp(string a) { var v = (string)root.Attribute(Android.Content.Res.Resources.AndroidNs + a); var m = v == null ? null : Regex.Match(v, @"^[\d.]+"); return m != null && m.Success ? (int)double.Parse(m.Value, System.Globalization.CultureInfo.InvariantCulture) : -1; }
                IntrinsicWidth = Dp("width"); IntrinsicHeight = Dp("height");
            }
            else if (file.EndsWith(".png"))
            {
                var b = File.ReadAllBytes(file);
                if (b.Length >= 24) { IntrinsicWidth = b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19]; IntrinsicHeight = b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]; }
            }
        }

        public string Name { get; }
        public int IntrinsicWidth { get; }
        public int IntrinsicHeight { get; }
        public Rect Bounds { get; private set; } = new Rect();
        public int Tint { get; internal set; }
        public void SetBounds(int left, int top, int right, int bottom) => Bounds = new Rect { Left = left, Top = top, Right = right, Bottom = bottom };
        /// <summary>
        /// This draws nothing, while Android's Drawable paints onto the canvas.
        /// </summary>
        public void Draw(Canvas canvas) { }
        public override string ToString() => Name;
    }

    public class Rect { public int Left, Top, Right, Bottom; }
}

namespace AndroidX.Core.Graphics.Drawable
{
    public static class DrawableCompat
    {
        public static void SetTint(global::Android.Graphics.Drawables.Drawable drawable, int tint) => drawable.Tint = tint;
    }
}

namespace Android.Text
{
    public interface ISpanned : ICharSequence { }
    public interface ISpannable : ISpanned { }

    [Flags] public enum SpanTypes { InclusiveExclusive = 17, InclusiveInclusive = 18, ExclusiveExclusive = 33, ExclusiveInclusive = 34 }

    public class SpannableString : Java.Lang.Object, ISpannable
    {
        readonly string text;
        public readonly List<(Java.Lang.Object What, int Start, int End)> Spans = new();
        public SpannableString(string text) { this.text = text ?? ""; }
        /// <summary>
        /// Only the characters are kept, so the spans of a spanned source are dropped, unlike
        /// Android, which copies them.
        /// </summary>
        public SpannableString(ICharSequence text) : this(text?.ToString()) { }
        public int Length() => text.Length;

        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            // Android throws IndexOutOfBoundsException here, not ArgumentOutOfRangeException.
            if (start < 0 || end > text.Length || start > end) throw new ArgumentOutOfRangeException(nameof(start), $"setSpan ({start} ... {end}) ends beyond length {text.Length}");
            Spans.Add((what, start, end));
        }

        public override string ToString() => text;
    }
}

namespace Android.Text.Style
{
    public enum SpanAlign { Bottom = 0, Baseline = 1 }

    public class ImageSpan : Java.Lang.Object
    {
        public ImageSpan(Android.Graphics.Drawables.Drawable drawable, SpanAlign verticalAlignment) { Drawable = drawable; }
        public Android.Graphics.Drawables.Drawable Drawable { get; }
    }
}

namespace AndroidX.Core.Text
{
    public static class HtmlCompat
    {
        public const int FromHtmlModeLegacy = 0;

        // The text of the HTML, as Html.fromHtml gives it: whitespace collapsed, tags gone,
        // <br> a new line, paragraphs and headings set apart by a blank line, entities decoded.
        public static Android.Text.ISpanned FromHtml(string source, int flags)
        {
            var sb = new StringBuilder();
            void Break(int lines) { int have = 0; for (int i = sb.Length - 1; i >= 0 && sb[i] == '\n' && have < lines; i--) have++; if (sb.Length > 0) sb.Append('\n', lines - have); }
            foreach (Match m in Regex.Matches(source ?? "", @"<!--.*?-->|<[^>]*>|[^<]+", RegexOptions.Singleline))
            {
                var token = m.Value;
                if (token.StartsWith("<!--")) continue;
                if (!token.StartsWith("<"))
                {
                    var text = WebUtility.HtmlDecode(Regex.Replace(token, @"[ \t\r\n\f]+", " "));
                    if (text.StartsWith(" ") && (sb.Length == 0 || sb[^1] == ' ' || sb[^1] == '\n')) text = text.Substring(1);
                    sb.Append(text);
                    continue;
                }
                var tag = Regex.Match(token, @"^</?\s*([a-zA-Z0-9]+)").Groups[1].Value.ToLowerInvariant();
                if (tag == "br") sb.Append('\n');
                else if (tag == "p" || tag == "div" || tag == "ul" || tag == "blockquote" || Regex.IsMatch(tag, "^h[1-6]$")) Break(2);
                else if (tag == "li" && !token.StartsWith("</")) Break(1);
            }
            return new Android.Text.SpannableString(sb.ToString());
        }
    }
}
