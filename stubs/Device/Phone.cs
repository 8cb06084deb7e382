// The device: a stand-in for the phone that runs the app. It boots the app on the stand-in Android
// host, takes one user action at a time (tap, type, choose, toggle, drawer, tab, date, time, back,
// home, open, offline, online, wait, quit) and prints the screen as text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Android.App;
using Android.Host;
using Android.Views;
using Android.Widget;
using AndroidX.DrawerLayout.Widget;
using Google.Android.Material.Navigation;
using Google.Android.Material.Tabs;

namespace Device
{
    public sealed class Phone : IDisposable
    {
        static readonly TimeSpan WaitLimit = TimeSpan.FromSeconds(60);
        int eventsShown;

        public DrawsService.DrawsServer Server { get; }

        Phone(DrawsService.DrawsServer server) { Server = server; }

        /// <summary>
        /// Starts the draws service, points the app at it with a resource overlay, sets the
        /// phone's settings (time zone Europe/Athens) and boots the app.
        /// </summary>
        public static Phone Boot(string dataFolder, bool hasEmailApp = true)
        {
            Environment.SetEnvironmentVariable("TZ", "Europe/Athens");
            TimeZoneInfo.ClearCachedData();
            var server = DrawsService.DrawsServer.Start();
            Directory.CreateDirectory(dataFolder);
            string overlay = Path.Combine(dataFolder, "overlay.xml");
            server.WriteOverlay(overlay);
            DeviceSettings.DataFolder = dataFolder;
            DeviceSettings.ResourceOverlay = overlay;
            DeviceSettings.HasEmailApp = hasEmailApp;
            DeviceSettings.Offline = false;
            var phone = new Phone(server);
            Host.Boot(typeof(KinoStats.MainActivity).Assembly);
            phone.Wait();
            return phone;
        }

        public bool Wait()
        {
            bool idle = UiThread.WaitIdle(WaitLimit);
            // A running service's poll is work the app started too: done once the draws service has had nothing to answer for a moment.
            var end = DateTime.UtcNow + WaitLimit;
            while (Host.Services.Count > 0 && !Server.QuietFor(TimeSpan.FromMilliseconds(300)) && DateTime.UtcNow < end) System.Threading.Thread.Sleep(10);
            return idle;
        }

        /// <summary>Runs one action line and returns the screen after it.</summary>
        public string Do(string line)
        {
            string error = null;
            try { Act(line.Trim()); }
            catch (Exception e) when (e is DeviceException || e is FormatException || e is IndexOutOfRangeException) { error = e.Message; }
            Wait();
            return (error != null ? "! " + error + "\n" : "") + Screen();
        }

        void Act(string line)
        {
            if (line.Length == 0) return;
            string verb = line.Split(' ')[0].ToLowerInvariant();
            string rest = line.Substring(verb.Length).Trim();
            switch (verb)
            {
                case "tap": UiThread.Run(() => Tap(rest)); break;
                // The whole text is set in one step and replaces what the field held; there are no
                // separate key presses as on a real keyboard.
                case "type": { var (id, text) = Split(rest); UiThread.Run(() => Enabled(View<EditText>(id), id).Text = text); break; }
                case "choose": { var (id, item) = Split(rest); UiThread.Run(() => Choose(Enabled(View<Spinner>(id), id), item)); break; }
                case "toggle": UiThread.Run(() => Enabled(View<CompoundButton>(rest), rest).PerformClick()); break;
                case "drawer": UiThread.Run(() => Drawer(rest)); break;
                case "menu": UiThread.Run(() => Find<DrawerLayout>(Activity.Window.DecorView).First().OpenDrawer(AndroidX.Core.View.GravityCompat.Start)); break;
                case "tab": UiThread.Run(() => ChooseTab(rest)); break;
                case "date": UiThread.Run(() => SetDate(rest)); break;
                case "time": UiThread.Run(() => SetTime(rest)); break;
                case "back": Host.Back(); break;
                case "home": Host.Home(); break;
                case "open": Host.Open(); break;
                case "offline": DeviceSettings.Offline = true; break;
                case "online": DeviceSettings.Offline = false; break;
                case "consent": UiThread.Run(() => (ConsentLibrary.ConsentForm.Showing ?? throw new DeviceException("no consent form")).Close(rest == "personalized")); break;
                case "wait": case "screen": break;
                case "quit": Host.Quit(); break;
                default: throw new DeviceException("unknown action: " + verb);
            }
        }

        static (string, string) Split(string rest)
        {
            int space = rest.IndexOf(' ');
            return space < 0 ? (rest, "") : (rest.Substring(0, space), rest.Substring(space + 1));
        }

        static Activity Activity => Host.AtHome ? throw new DeviceException("the app is not in front") : Host.CurrentActivity;

        // The dialog on top, if any, takes the input; else the activity's visible views.
        static View Root => Host.Dialogs.LastOrDefault() is Dialog d ? d.ContentView : Activity.Window.DecorView;

        static T View<T>(string idName) where T : View
        {
            var view = Visible(Root).FirstOrDefault(v => v.Id != Android.Views.View.NoId && Host.IdName(v.Id) == idName);
            return view as T ?? throw new DeviceException(idName + (view == null ? " is not on the screen" : " is not a " + typeof(T).Name));
        }

        // A phone takes no input on a disabled view.
        static T Enabled<T>(T view, string idName) where T : View =>
            view.Enabled ? view : throw new DeviceException(idName + " is disabled");

        /// <summary>
        /// A tap is found by name, not by a position on the screen as with a real touch. The first
        /// match wins: a button with that text on the top dialog, then a snackbar action with that
        /// text (only when no dialog is showing), and otherwise the enabled view whose id name
        /// matches.
        /// </summary>
        static void Tap(string target)
        {
            var dialog = Host.Dialogs.LastOrDefault();
            var button = dialog?.Buttons.FirstOrDefault(b => b.Text == target);
            if (button != null) { button.Click(); return; }
            var snackbar = Android.Host.Screen.Snackbars.LastOrDefault(s => s.ActionText == target);
            if (dialog == null && snackbar != null) { snackbar.PerformAction(); return; }
            Enabled(View<View>(target), target).PerformClick();
        }

        static void Choose(Spinner spinner, string item)
        {
            var adapter = spinner.Adapter ?? throw new DeviceException("the spinner has no items");
            for (int i = 0; i < adapter.Count; i++)
                if (adapter.GetItem(i)?.ToString() == item) { spinner.SetSelection(i); return; }
            throw new DeviceException("no item " + item);
        }

        static void Drawer(string idName)
        {
            var nav = Find<NavigationView>(Activity.Window.DecorView).First();
            var menu = nav.Menu;
            for (int i = 0; i < menu.Size(); i++)
            {
                var item = menu.GetItem(i);
                if (Host.IdName(item.ItemId) == idName) { nav.SelectItem(item); return; }
            }
            throw new DeviceException("no drawer item " + idName);
        }

        static void ChooseTab(string tab)
        {
            var tabs = Find<TabLayout>(Activity.Window.DecorView).First();
            for (int i = 0; i < tabs.TabCount; i++)
                if (tabs.GetTabAt(i).Text == tab || i.ToString() == tab) { tabs.GetTabAt(i).Select(); return; }
            throw new DeviceException("no tab " + tab);
        }

        static void SetDate(string date)
        {
            var picker = Host.Dialogs.OfType<DatePickerDialog>().LastOrDefault() ?? throw new DeviceException("no date picker is showing");
            var day = DateTime.ParseExact(date, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
            // Android date pickers count months from 0, so March is passed as 2.
            picker.UpdateDate(day.Year, day.Month - 1, day.Day);
            picker.Buttons.First(b => b.Which == (int)DialogButtonType.Positive).Click();
        }

        // The app's time pickers are dialogs with an hour and a minute NumberPicker.
        static void SetTime(string time)
        {
            var dialog = Host.Dialogs.LastOrDefault() ?? throw new DeviceException("no time picker is showing");
            var pickers = Find<NumberPicker>(dialog.ContentView).ToList();
            if (pickers.Count < 2) throw new DeviceException("no time picker is showing");
            var parts = time.Split(':');
            pickers[0].Value = int.Parse(parts[0]);
            var minutes = pickers[1].GetDisplayedValues();
            // A minute picker that shows labels is set by the label's position. For example, with
            // labels 00, 15, 30, 45 and MinValue 0, "30" is at index 2 and gives Value 2. A minute
            // that is not among the labels, or a picker without labels, is used as a plain number.
            int index = minutes == null ? -1 : Array.IndexOf(minutes, parts[1]);
            pickers[1].Value = index < 0 ? int.Parse(parts[1]) : pickers[1].MinValue + index;
            dialog.Buttons.First(b => b.Which == (int)DialogButtonType.Positive).Click();
        }

        static IEnumerable<T> Find<T>(View root) where T : View =>
            All(root).OfType<T>();

        static IEnumerable<View> All(View root)
        {
            if (root == null) yield break;
            yield return root;
            if (root is ViewGroup group)
                foreach (var child in Children(group))
                    foreach (var v in All(child)) yield return v;
        }

        static IEnumerable<View> Visible(View root)
        {
            if (root == null || root.Visibility != ViewStates.Visible) yield break;
            yield return root;
            if (root is DrawerLayout drawer)
            {
                // The drawer's menu is on screen only while it is open.
                foreach (var child in Children(drawer))
                    if (!(child is NavigationView) || drawer.IsDrawerOpen(AndroidX.Core.View.GravityCompat.Start))
                        foreach (var v in Visible(child)) yield return v;
                yield break;
            }
            // A list or spinner is described with its rows.
            if (root is ViewGroup group && !(root is AdapterView))
                foreach (var child in Children(group))
                    foreach (var v in Visible(child)) yield return v;
        }

        static IEnumerable<View> Children(ViewGroup group) =>
            Enumerable.Range(0, group.ChildCount).Select(group.GetChildAt).ToList();

        /// <summary>The screen as text: title, views, dialogs, snackbars, notifications, events.</summary>
        public string Screen() => UiThread.Run(() =>
        {
            var sb = new StringBuilder();
            if (Host.AtHome || Host.CurrentActivity == null)
                sb.AppendLine("== home screen ==");
            else
            {
                sb.AppendLine("== " + Host.CurrentActivity.Title + " ==");
                foreach (var view in Visible(Host.CurrentActivity.Window.DecorView)) Describe(sb, view, "  ");
            }
            foreach (var dialog in Host.Dialogs.ToList())
            {
                sb.AppendLine("-- dialog: " + dialog.TitleText + " --");
                if (!string.IsNullOrEmpty(dialog.MessageText)) sb.AppendLine("  " + Indent(dialog.MessageText));
                if (dialog is DatePickerDialog picker) sb.AppendLine("  date: " + picker.DatePicker.DateTime.ToString("yyyy-MM-dd"));
                foreach (var view in Visible(dialog.ContentView)) Describe(sb, view, "  ");
                if (dialog.Buttons.Any()) sb.AppendLine("  [" + string.Join("] [", dialog.Buttons.Select(b => b.Text)) + "]");
                if (dialog.Icon != null) sb.AppendLine("  icon: " + dialog.Icon);
            }
            if (ConsentLibrary.ConsentForm.Showing != null) sb.AppendLine("-- consent form -- [personalized] [nonpersonalized]");
            foreach (var s in Android.Host.Screen.Snackbars.ToList())
                sb.AppendLine("snackbar: " + s.Text + (s.ActionText != null ? " [" + s.ActionText + "]" : ""));
            lock (Android.Host.Screen.Notifications)
                foreach (var n in Android.Host.Screen.Notifications.Values)
                    sb.AppendLine("notification " + n.Id + ": " + n.Title + " | " + Indent(n.Text) + (n.SubText != null ? " | " + n.SubText : "") + (n.Alerted ? " (alerted)" : ""));
            foreach (var s in Host.Services.ToList()) sb.AppendLine("service running: " + s.GetType().Name);
            // Each screen prints only the events recorded since the previous screen, so an event
            // appears once; analytics events are counted as shown but never printed.
            lock (Android.Host.Screen.Events)
            {
                foreach (var e in Android.Host.Screen.Events.Skip(eventsShown))
                    if (e.Kind != "analytics") sb.AppendLine(e.Kind + ": " + Indent(e.Text));
                eventsShown = Android.Host.Screen.Events.Count;
            }
            return sb.ToString();
        });

        static string Indent(string text) => (text ?? "").Replace("\n", "\n    ");

        static void Describe(StringBuilder sb, View view, string indent)
        {
            string id = view.Id != Android.Views.View.NoId ? Host.IdName(view.Id) : null;
            string line = view switch
            {
                Spinner s => "(Spinner) " + (s.SelectedItem?.ToString() ?? ""),
                ListView l => "(ListView) " + (l.Adapter?.Count ?? 0) + " rows" + Rows(l),
                NumberPicker p => "(NumberPicker) " + p.DisplayedValue,
                CompoundButton c => "(" + c.GetType().Name + ") " + c.Text + (c.Checked ? " [on]" : " [off]"),
                TextView t => "(" + t.GetType().Name + ") " + Indent(Shown(t)),
                TabLayout t => "(TabLayout) " + string.Join(" | ", Enumerable.Range(0, t.TabCount).Select(i => (t.SelectedTabPosition == i ? "*" : "") + t.GetTabAt(i).Text)),
                NavigationView n => "(NavigationView) " + string.Join(" | ", Enumerable.Range(0, n.Menu.Size()).Select(i => Host.IdName(n.Menu.GetItem(i).ItemId) + " " + n.Menu.GetItem(i).TitleFormatted)),
                _ => id != null && !(view is ViewGroup) ? "(" + view.GetType().Name + ")" : null,
            };
            if (line == null || (id == null && view is TextView tv && string.IsNullOrEmpty(tv.Text))) return;
            sb.AppendLine(indent + (id != null ? id + " " : "") + line + (view.Enabled ? "" : " [disabled]"));
        }

        // The text as drawn: an image span shows its drawable in place of the characters it covers.
        static string Shown(TextView t)
        {
            string text = t.Text;
            if (t.TextFormatted is Android.Text.SpannableString s)
                foreach (var span in s.Spans.Where(x => x.What is Android.Text.Style.ImageSpan).OrderByDescending(x => x.Start))
                    text = text.Substring(0, span.Start) + "[" + ((Android.Text.Style.ImageSpan)span.What).Drawable?.Name + "]" + text.Substring(span.End);
            return text;
        }

        static string Rows(ListView list)
        {
            var sb = new StringBuilder();
            var adapter = list.Adapter;
            for (int i = 0; adapter != null && i < adapter.Count; i++)
            {
                // The rows the list laid out (their text may be set by a posted callback), else one drawn now.
                var row = i < list.ChildCount ? list.GetChildAt(i) : adapter.GetView(i, null, list);
                var text = All(row).OfType<TextView>().Select(t => t.Text).FirstOrDefault(t => !string.IsNullOrEmpty(t)) ?? adapter.GetItem(i)?.ToString();
                sb.Append("\n      " + i + ". " + Indent(text).Replace("\n    ", "\n         "));
            }
            return sb.ToString();
        }

        public void Dispose()
        {
            Host.Shutdown();
            Server.Dispose();
        }
    }

    public class DeviceException : Exception { public DeviceException(string message) : base(message) { } }
}
