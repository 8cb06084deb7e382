// Stand-in for AndroidX (Fragment, DialogFragment, FragmentManager, FragmentActivity, AppCompatActivity,
// ActionBar, ActionBarDrawerToggle, ViewPager and its fragment pager adapters, DrawerLayout,
// GravityCompat), on the stand-in Android host: fragments follow their activity's lifecycle, the
// ViewPager shows the adapter's current page.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Host;
using Android.OS;
using Android.Views;

namespace AndroidX.Fragment.App
{
    public class Fragment : Java.Lang.Object
    {
        internal const int Initializing = 0, Created = 1, Started = 2, Resumed = 3;
        internal int State, Target = Resumed;
        internal FragmentManager Manager;
        internal ViewGroup Container;

        public FragmentActivity Activity => Manager?.Activity;
        public Context Context => Manager?.Activity;
        public bool IsAdded => Manager != null;
        public string Tag { get; internal set; }
        public View View { get; private set; }
        public FragmentManager FragmentManager => Manager;
        /// <summary>
        /// Always the system resources in this stub, even before the fragment is attached, unlike
        /// AndroidX, which uses the host context's resources and throws IllegalStateException when
        /// the fragment is not attached.
        /// </summary>
        public global::Android.Content.Res.Resources Resources => global::Android.Content.Res.Resources.System;
        public LayoutInflater LayoutInflater => new LayoutInflater(Activity);

        public string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);
        public void StartActivity(Intent intent) => Activity.StartActivity(intent);

        public virtual void OnAttach(Context context) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, global::Android.Content.PM.Permission[] grantResults) { }

        internal virtual void CreateView()
        {
            View = OnCreateView(new LayoutInflater(Activity), Container, null);
            if (View != null) OnViewCreated(View, null);
        }
        internal virtual void Start() => OnStart();
        internal virtual void Stop() => OnStop();
        internal virtual void Destroy() { OnDestroyView(); View = null; OnDestroy(); OnDetach(); }

        internal void MoveTo(int target)
        {
            while (State < target)
            {
                // Every callback gets a null saved-state bundle in this stub, unlike AndroidX,
                // which passes the saved state back when a fragment is recreated.
                if (State == Initializing) { OnAttach(Activity); OnCreate(null); CreateView(); OnActivityCreated(null); }
                else if (State == Created) Start();
                else OnResume();
                State++;
            }
            while (State > target)
            {
                if (State == Resumed) OnPause();
                else if (State == Started) Stop();
                else Destroy();
                State--;
            }
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal readonly FragmentActivity Activity;
        internal int State;
        readonly List<Fragment> fragments = new();
        internal FragmentManager(FragmentActivity activity) { Activity = activity; }

        internal void Add(Fragment f)
        {
            // Adding a fragment again to the same manager is allowed here and only moves its
            // state, unlike AndroidX, where adding a fragment that is already added throws
            // IllegalStateException.
            if (f.Manager != null && f.Manager != this) throw new Java.Lang.IllegalStateException("Fragment already added");
            f.Manager = this;
            if (!fragments.Contains(f)) fragments.Add(f);
            f.MoveTo(Math.Min(f.Target, State));
        }

        internal void Remove(Fragment f)
        {
            if (!fragments.Remove(f)) return;
            f.MoveTo(Fragment.Initializing);
            f.Manager = null;
        }

        internal void Dispatch(int state)
        {
            State = state;
            foreach (var f in fragments.ToList()) f.MoveTo(Math.Min(f.Target, State));
        }
    }

    public class FragmentActivity : global::Android.App.Activity
    {
        FragmentManager manager;
        public FragmentManager SupportFragmentManager => manager ??= new FragmentManager(this);

        internal override void PerformCreate() { base.PerformCreate(); SupportFragmentManager.Dispatch(Fragment.Created); }
        internal override void PerformStart() { base.PerformStart(); SupportFragmentManager.Dispatch(Fragment.Started); }
        internal override void PerformResume() { base.PerformResume(); SupportFragmentManager.Dispatch(Fragment.Resumed); }
        internal override void PerformPause() { SupportFragmentManager.Dispatch(Fragment.Started); base.PerformPause(); }
        internal override void PerformStop() { SupportFragmentManager.Dispatch(Fragment.Created); base.PerformStop(); }
        internal override void PerformDestroy() { SupportFragmentManager.Dispatch(Fragment.Initializing); base.PerformDestroy(); }
    }

    // Shows its dialog while started; dismissing the dialog removes the fragment.
    public class DialogFragment : Fragment
    {
        public global::Android.App.Dialog Dialog { get; private set; }
        public bool Cancelable { get; set; } = true;

        public virtual global::Android.App.Dialog OnCreateDialog(Bundle savedInstanceState) => new global::Android.App.Dialog(Activity);

        /// <summary>
        /// Adds the fragment and runs its lifecycle at once, unlike AndroidX, where Show commits a
        /// transaction that runs later on the main thread.
        /// </summary>
        public void Show(FragmentManager manager, string tag) { Tag = tag; manager.Add(this); }
        public void Dismiss() { if (Dialog != null) Dialog.Dismiss(); else Manager?.Remove(this); }

        internal override void CreateView()
        {
            base.CreateView();
            var d = Dialog = OnCreateDialog(null);
            d.SetCancelable(Cancelable);
            if (View != null) d.SetContentView(View);
            d.Dismissed += () => { if (Dialog == d) Manager?.Remove(this); };
        }
        internal override void Start() { base.Start(); Dialog.Show(); }
        internal override void Stop() { Dialog.Hide(); base.Stop(); }
        internal override void Destroy() { var d = Dialog; Dialog = null; d?.Dismiss(); base.Destroy(); }
    }
}

namespace AndroidX.ViewPager.Widget
{
    using AndroidX.Fragment.App;

    public abstract class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }
        internal virtual Fragment Page(int position) => null;
        internal virtual IEnumerable<Fragment> Pages => Enumerable.Empty<Fragment>();
        internal virtual FragmentManager Manager => null;
    }

    public class ViewPager : ViewGroup
    {
        PagerAdapter adapter;
        int current;
        bool laidOut, pending;
        readonly List<IOnPageChangeListener> listeners = new();
        public ViewPager(Context context) : base(context) { }

        public PagerAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter != null) foreach (var f in adapter.Pages.ToList()) adapter.Manager.Remove(f);
                RemoveAllViews();
                adapter = value;
                current = 0;
                RequestPopulate();
            }
        }

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (adapter == null || adapter.Count <= 0) return;
            item = Math.Clamp(item, 0, adapter.Count - 1);
            if (item == current && laidOut && !pending) return;
            bool changed = item != current;
            current = item;
            // Only OnPageSelected is raised here; ViewPager also reports scrolling through
            // OnPageScrolled and OnPageScrollStateChanged.
            if (changed) foreach (var l in listeners.ToList()) l.OnPageSelected(item);
            RequestPopulate();
        }

        public void AddOnPageChangeListener(IOnPageChangeListener listener) { if (listener != null) listeners.Add(listener); }

        // The first layout pass comes after the activity is on screen; later changes show at once.
        void RequestPopulate()
        {
            if (laidOut && UiThread.IsCurrent) { Populate(); return; }
            if (pending) return;
            pending = true;
            UiThread.Post(Populate);
        }

        void Populate()
        {
            pending = false;
            laidOut = true;
            var a = adapter;
            if (a == null || a.Count == 0) { RemoveAllViews(); return; }
            var page = a.Page(current);
            // Only the shown page is created and resumed, unlike ViewPager, which also creates the
            // neighbouring pages ahead of time.
            foreach (var other in a.Pages.Where(f => f != page && f.IsAdded)) { other.Target = Fragment.Created; a.Manager.Add(other); }
            if (page == null) { RemoveAllViews(); return; }
            page.Target = Fragment.Resumed;
            page.Container = this;
            a.Manager.Add(page);
            RemoveAllViews();
            if (page.View != null)
            {
                (page.View.Parent as ViewGroup)?.RemoveView(page.View);
                AddView(page.View);
            }
        }

        public interface IOnPageChangeListener
        {
            void OnPageScrollStateChanged(int state);
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
            void OnPageSelected(int position);
        }
    }
}

namespace AndroidX.Fragment.App
{
    // The pages are created by the app's GetItem once per position and kept by the adapter.
    public abstract class FragmentPagerAdapter : AndroidX.ViewPager.Widget.PagerAdapter
    {
        readonly FragmentManager manager;
        readonly Dictionary<int, Fragment> pages = new();
        protected FragmentPagerAdapter(FragmentManager fm) { manager = fm; }
        public abstract Fragment GetItem(int position);

        internal override FragmentManager Manager => manager;
        internal override IEnumerable<Fragment> Pages => pages.Values;
        internal override Fragment Page(int position)
        {
            if (!pages.TryGetValue(position, out var f)) pages[position] = f = GetItem(position);
            return f;
        }
    }
}

namespace AndroidX.AppCompat.App
{
    using AndroidX.AppCompat.Widget;

    public class ActionBar : Java.Lang.Object
    {
        internal Toolbar Toolbar;
        /// <summary>
        /// Empty here, so no up arrow appears, unlike AppCompat, which shows the home button as an
        /// up arrow.
        /// </summary>
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
        public string Title { get => Toolbar?.Title; set { if (Toolbar != null) Toolbar.Title = value; } }
    }

    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
        public ActionBar SupportActionBar { get; private set; }

        public void SetSupportActionBar(Toolbar toolbar)
        {
            SupportActionBar = toolbar == null ? null : new ActionBar { Toolbar = toolbar };
            if (toolbar != null) toolbar.Title = Title;
        }

        internal override void OnTitleChanged(string value) { if (SupportActionBar != null) SupportActionBar.Title = value; }
    }

    public class ActionBarDrawerToggle : Java.Lang.Object, AndroidX.DrawerLayout.Widget.DrawerLayout.IDrawerListener
    {
        readonly AndroidX.DrawerLayout.Widget.DrawerLayout drawer;
        /// <summary>
        /// The toolbar is ignored and the toggle never draws or updates a drawer icon, unlike
        /// AppCompat's toggle.
        /// </summary>
        public ActionBarDrawerToggle(global::Android.App.Activity activity, AndroidX.DrawerLayout.Widget.DrawerLayout drawerLayout, Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes) { drawer = drawerLayout; }
        public void SyncState() { }
        public void OnDrawerOpened(View drawerView) { }
        public void OnDrawerClosed(View drawerView) { }
    }
}

namespace AndroidX.DrawerLayout.Widget
{
    public class DrawerLayout : ViewGroup
    {
        readonly HashSet<int> open = new();
        readonly List<IDrawerListener> listeners = new();
        public DrawerLayout(Context context) : base(context) { }

        public interface IDrawerListener
        {
            void OnDrawerOpened(View drawerView);
            void OnDrawerClosed(View drawerView);
        }

        public void AddDrawerListener(IDrawerListener listener) => listeners.Add(listener);
        public bool IsDrawerOpen(int gravity) { lock (open) return open.Contains(Side(gravity)); }
        /// <summary>
        /// Opens at once and accepts a gravity with no drawer child, unlike DrawerLayout, which
        /// animates and throws IllegalArgumentException when no drawer has that gravity.
        /// </summary>
        public void OpenDrawer(int gravity) { bool added; lock (open) added = open.Add(Side(gravity)); if (added) foreach (var l in listeners.ToList()) l.OnDrawerOpened(Drawer); }
        public void CloseDrawer(int gravity) { bool removed; lock (open) removed = open.Remove(Side(gravity)); if (removed) foreach (var l in listeners.ToList()) l.OnDrawerClosed(Drawer); }

        // The drawer's content: the last child (the navigation view), as in the usual layout.
        View Drawer => ChildCount > 1 ? GetChildAt(ChildCount - 1) : null;
        static int Side(int gravity) => (gravity & 0x800007) == (int)GravityFlags.End || (gravity & 7) == 5 ? 5 : 3;
    }
}

namespace AndroidX.Core.View
{
    public static class GravityCompat
    {
        public const int Start = 8388611, End = 8388613;
    }
}
