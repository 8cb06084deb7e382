// Stand-in for Google's Material components (Google.Android.Material: TabLayout, NavigationView,
// Snackbar), on the stand-in Android host: tabs select and tell their listeners, the
// navigation view shows its menu resource, a snackbar shows in Screen.Snackbars (one at a time).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Host;
using Android.Views;
using Android.Widget;

namespace Google.Android.Material.Tabs
{
    public class TabLayout : FrameLayout
    {
        public const int GravityFill = 0, GravityCenter = 1;
        readonly List<Tab> tabs = new();
        Tab selected;
        public TabLayout(Context context) : base(context) { }

        public int TabGravity { get; set; }
        public int TabCount => tabs.Count;
        public int SelectedTabPosition => selected?.Position ?? -1;
        public Tab GetTabAt(int index) => index >= 0 && index < tabs.Count ? tabs[index] : null;
        public Tab NewTab() => new Tab(this);

        // The first tab added is selected, as on Android.
        public void AddTab(Tab tab)
        {
            tabs.Add(tab);
            if (tabs.Count == 1) SelectTab(tab);
        }

        public void RemoveAllTabs() { tabs.Clear(); selected = null; }

        public void SelectTab(Tab tab)
        {
            // Selecting the tab that is already selected does nothing here. Material's TabLayout
            // reports that to its listeners as a reselection.
            if (tab == selected) return;
            selected = tab;
            if (tab != null) TabSelected?.Invoke(this, new TabSelectedEventArgs(tab));
        }

        public event EventHandler<TabSelectedEventArgs> TabSelected;

        public class Tab : Java.Lang.Object
        {
            readonly TabLayout parent;
            internal Tab(TabLayout parent) { this.parent = parent; }
            public string Text { get; private set; }
            public int Position => parent.tabs.IndexOf(this);
            public Tab SetText(string text) { Text = text; return this; }
            public Tab SetText(int resId) => SetText(parent.Context.GetString(resId));
            public void Select() => UiThread.Run(() => parent.SelectTab(this));
            public override string ToString() => Text;
        }

        public class TabSelectedEventArgs : EventArgs { public TabSelectedEventArgs(Tab tab) { Tab = tab; } public Tab Tab { get; } }

        // Selects the tab of the page the pager moved to.
        public class TabLayoutOnPageChangeListener : Java.Lang.Object, AndroidX.ViewPager.Widget.ViewPager.IOnPageChangeListener
        {
            readonly TabLayout tabLayout;
            public TabLayoutOnPageChangeListener(TabLayout tabLayout) { this.tabLayout = tabLayout; }
            public void OnPageScrollStateChanged(int state) { }
            public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels) { }
            public void OnPageSelected(int position)
            {
                if (tabLayout.SelectedTabPosition != position && position < tabLayout.TabCount) tabLayout.SelectTab(tabLayout.GetTabAt(position));
            }
        }
    }
}

namespace Google.Android.Material.Navigation
{
    public class NavigationView : FrameLayout
    {
        IOnNavigationItemSelectedListener listener;
        public NavigationView(Context context) : base(context) { Menu = new global::Android.Views.Menu(item => listener?.OnNavigationItemSelected(item) ?? false); }

        // A tap on an item: Menu.PerformIdentifierAction(item.ItemId, 0).
        public IMenu Menu { get; }

        public void SetNavigationItemSelectedListener(IOnNavigationItemSelectedListener listener) => this.listener = listener;

        // A tap on an item of the drawer's menu.
        public bool SelectItem(IMenuItem item) => Menu.PerformIdentifierAction(item.ItemId, 0);

        public interface IOnNavigationItemSelectedListener { bool OnNavigationItemSelected(IMenuItem menuItem); }

        internal override void Inflated(Func<string, string> attribute)
        {
            var menu = attribute("menu");
            if (menu != null) LayoutInflater.InflateMenu(global::Android.Content.Res.Resources.IdOf("Menu", menu.Split('/').Last()), (global::Android.Views.Menu)Menu);
        }
    }
}

namespace Google.Android.Material.Snackbar
{
    public class Snackbar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2, LengthShort = -1, LengthLong = 0;
        static Snackbar showing;
        readonly TextView textView;
        readonly Button actionView;
        Action<View> action;

        /// <summary>
        /// The duration is ignored: the snackbar stays in Screen.Snackbars until it is dismissed or
        /// replaced. Material hides short and long snackbars once their timeout passes.
        /// </summary>
        Snackbar(View parent, string text, int duration)
        {
            var layout = new LinearLayout(parent.Context);
            textView = new TextView(parent.Context) { Id = Google.Android.Material.Resource.Id.snackbar_text, Text = text };
            actionView = new Button(parent.Context) { Id = Google.Android.Material.Resource.Id.snackbar_action, Visibility = ViewStates.Gone };
            actionView.Click += (s, e) => { action?.Invoke(actionView); Dismiss(); };
            layout.AddView(textView);
            layout.AddView(actionView);
            View = layout;
        }

        public static Snackbar Make(View view, string text, int duration) =>
            new Snackbar(view ?? throw new Java.Lang.IllegalArgumentException("No suitable parent found from the given view. Please provide a valid view."), text, duration);
        public static Snackbar Make(View view, int resId, int duration) => Make(view, view?.Context.GetString(resId), duration);

        public View View { get; }
        public string Text => textView.Text;
        public string ActionText => action == null ? null : actionView.Text;

        public Snackbar SetAction(string text, Action<View> listener)
        {
            actionView.Text = text;
            action = listener;
            actionView.Visibility = string.IsNullOrEmpty(text) || listener == null ? ViewStates.Gone : ViewStates.Visible;
            return this;
        }

        public Snackbar SetAction(int resId, Action<View> listener) => SetAction(View.Context.GetString(resId), listener);
        /// <summary>
        /// The color is ignored here; Material applies it to the text of the action button.
        /// </summary>
        public Snackbar SetActionTextColor(int color) => this;

        // A tap on the action: its listener runs and the snackbar goes away.
        public void PerformAction() => UiThread.Run(() => actionView.PerformClick());

        // One snackbar at a time: a new one replaces the one showing.
        public void Show()
        {
            lock (Screen.Snackbars)
            {
                Screen.Snackbars.Clear();
                Screen.Snackbars.Add(this);
                showing = this;
            }
        }

        public void Dismiss()
        {
            lock (Screen.Snackbars)
            {
                Screen.Snackbars.Remove(this);
                if (showing == this) showing = null;
            }
        }

        internal static void Reset() => showing = null;
    }
}
