// Stand-in for Android's view system (Android.Views: View, ViewGroup, LayoutInflater, menus, input
// methods), on the stand-in Android host: views keep their state, raise their events, and are
// inflated from the app's layout and menu XML.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Host;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags] public enum GravityFlags { NoGravity = 0, Left = 3, Right = 5, Top = 48, Bottom = 80, CenterVertical = 16, CenterHorizontal = 1, Center = 17, Start = 8388611, End = 8388613 }

    public interface IViewParent { }

    public class View : Java.Lang.Object
    {
        public const int NoId = -1;
        public View(Context context) { Context = context; }

        public Context Context { get; }
        public int Id { get; set; } = NoId;
        public virtual ViewStates Visibility { get; set; }
        public virtual bool Enabled { get; set; } = true;
        public bool Clickable { get; set; }
        public IViewParent Parent { get; internal set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        /// <summary>
        /// Every view has its own Binder from the start, where Android returns null until the view
        /// is attached to a window.
        /// </summary>
        public Android.OS.IBinder WindowToken { get; } = new Android.OS.Binder();
        internal int PaddingLeft, PaddingTop, PaddingRight, PaddingBottom;

        public event EventHandler Click;

        // Runs on the UI thread, as a tap does.
        public virtual bool PerformClick() => UiThread.Run(() =>
        {
            var click = Click;
            if (click == null) return false;
            click(this, EventArgs.Empty);
            return true;
        });

        public void SetPadding(int left, int top, int right, int bottom) { PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom; }

        public View FindViewById(int id) => Find(id);
        public T FindViewById<T>(int id) where T : View => (T)Find(id);
        internal virtual View Find(int id) => id != NoId && Id == id ? this : null;

        // Attributes of the layout element (android: and app: namespaces, by local name), once inflated.
        internal virtual void Inflated(Func<string, string> attribute) { }
    }

    public class ViewGroup : View, IViewParent
    {
        readonly List<View> children = new();
        public ViewGroup(Context context) : base(context) { }

        public int ChildCount { get { lock (children) return children.Count; } }
        public View GetChildAt(int index) { lock (children) return index >= 0 && index < children.Count ? children[index] : null; }
        internal List<View> ChildViews { get { lock (children) return children.ToList(); } }

        public virtual void AddView(View child) => AddView(child, -1);
        public virtual void AddView(View child, int index)
        {
            if (child.Parent != null) throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            child.LayoutParameters ??= GenerateLayoutParams();
            // An index past the end appends here, where Android's ViewGroup throws
            // IndexOutOfBoundsException.
            lock (children) { if (index < 0 || index > children.Count) children.Add(child); else children.Insert(index, child); }
            child.Parent = this;
        }

        public virtual void RemoveView(View view)
        {
            bool removed;
            lock (children) removed = children.Remove(view);
            if (removed) view.Parent = null;
        }

        public virtual void RemoveAllViews()
        {
            foreach (var c in ChildViews) RemoveView(c);
        }

        internal virtual LayoutParams GenerateLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        internal override View Find(int id) => base.Find(id) ?? ChildViews.Select(c => c.Find(id)).FirstOrDefault(v => v != null);

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1, WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }
    }

    public sealed class Window : Java.Lang.Object
    {
        internal Window(View decorView) { DecorView = decorView; }
        public View DecorView { get; }
    }

    public class WindowManagerBadTokenException : Android.Util.AndroidRuntimeException
    {
        public WindowManagerBadTokenException(string message) : base(message) { }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        static readonly Dictionary<string, Type> types = new();
        public LayoutInflater(Context context) { Context = context; }
        public Context Context { get; }

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            View view;
            if (resource == Android.Resource.Layout.SimpleSpinnerItem || resource == Android.Resource.Layout.SimpleSpinnerDropDownItem)
                view = new Android.Widget.TextView(Context) { Id = Resources.Text1 };
            else
            {
                var element = XDocument.Load(Resources.FileOf(resource)).Root;
                if (element.Name.LocalName == "merge")
                {
                    // Android raises this as an InflateException; here it is an
                    // InvalidOperationException, so code catching one kind will not see the other.
                    if (root == null || !attachToRoot) throw new InvalidOperationException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                    foreach (var child in element.Elements()) root.AddView(Create(child, root));
                    return root;
                }
                view = Create(element, root);
            }
            if (root == null) return view;
            // The root's default params replace the layout's own sizes, since layout_width and
            // layout_height are never read. Android builds the params from those attributes.
            view.LayoutParameters = root.GenerateLayoutParams();
            if (!attachToRoot) return view;
            root.AddView(view);
            return root;
        }

        View Create(XElement element, ViewGroup parent)
        {
            string Attribute(string name) =>
                (string)(element.Attribute(Resources.AndroidNs + name) ?? element.Attribute(Resources.AppNs + name) ?? element.Attribute(name));

            if (element.Name.LocalName == "include")
            {
                // Only the id on the include tag is applied. Android also lets the tag override
                // the included root's layout and visibility attributes.
                var layout = Resources.IdOf("Layout", Attribute("layout").Split('/').Last());
                var included = Inflate(layout, null, false);
                var id = Attribute("id");
                if (id != null) included.Id = Resources.IdOf("Id", id.Split('/').Last());
                return included;
            }

            var name = element.Name.LocalName == "view" ? Attribute("class") : element.Name.LocalName;
            var view = (View)Activator.CreateInstance(TypeOf(name, element.HasElements), Context);
            var idText = Attribute("id");
            if (idText != null) view.Id = Resources.IdOf("Id", idText.Split('/').Last());
            switch (Attribute("visibility")) { case "gone": view.Visibility = ViewStates.Gone; break; case "invisible": view.Visibility = ViewStates.Invisible; break; }
            if (Attribute("enabled") == "false") view.Enabled = false;
            if (Attribute("clickable") == "true") view.Clickable = true;
            if (view is ViewGroup group)
                foreach (var child in element.Elements().Where(e => e.Name.LocalName != "requestFocus"))
                {
                    var childView = Create(child, group);
                    childView.LayoutParameters = group.GenerateLayoutParams();
                    group.AddView(childView);
                }
            view.Inflated(Attribute);
            return view;
        }

        // The view class of a layout element: by its last dotted segment, among the host's and the app's views.
        static Type TypeOf(string name, bool hasChildren)
        {
            lock (types)
            {
                if (types.TryGetValue(name, out var known)) return known;
                var simple = name.Split('.').Last();
                var candidates = new[] { typeof(View).Assembly, Host.Host.App }.Where(a => a != null).Distinct()
                    .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                    .Where(t => t.Name == simple && typeof(View).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(new[] { typeof(Context) }) != null)
                    .OrderByDescending(t => t.FullName.Equals(name, StringComparison.OrdinalIgnoreCase))
                    .ThenByDescending(t => !name.Contains('.') && (t.Namespace == "Android.Widget" || t.Namespace == "Android.Views"))
                    .ToList();
                // An unknown class is guessed from the end of its name instead of failing. For
                // example, MyFancyButton becomes a Button, and an unmatched element with children
                // becomes a ViewGroup. Android's inflater throws an InflateException for a class
                // it cannot find.
                var type = candidates.FirstOrDefault()
                    ?? (simple.EndsWith("EditText") ? typeof(Android.Widget.EditText)
                    : simple.EndsWith("Button") ? typeof(Android.Widget.Button)
                    : simple.EndsWith("TextView") ? typeof(Android.Widget.TextView)
                    : hasChildren || simple.EndsWith("Layout") || simple.EndsWith("ScrollView") ? typeof(ViewGroup) : typeof(View));
                return types[name] = type;
            }
        }

        // Menus: <menu> with <item>s, <group>s (their items join the menu) and sub-<menu>s.
        internal static void InflateMenu(int menuRes, Menu menu)
        {
            void Fill(XElement element, Menu target, int groupId, bool single)
            {
                foreach (var e in element.Elements())
                {
                    string A(string n) => (string)e.Attribute(Resources.AndroidNs + n);
                    if (e.Name.LocalName == "group")
                        Fill(e, target, A("id") is string g ? Resources.IdOf("Id", g.Split('/').Last()) : 0, A("checkableBehavior") == "single");
                    else if (e.Name.LocalName == "item")
                    {
                        var item = new MenuItem(target, A("id") is string i ? Resources.IdOf("Id", i.Split('/').Last()) : 0, groupId, Resources.ResolveText(A("title")))
                        { Checkable = single || A("checkable") == "true", Exclusive = single, IsVisible = A("visible") != "false", IsEnabled = A("enabled") != "false" };
                        if (A("checked") == "true") item.Checked = true;
                        target.Items.Add(item);
                        var sub = e.Element("menu");
                        if (sub != null) { item.SubMenu = new Menu(target.Callback); Fill(sub, item.SubMenu, 0, false); }
                    }
                }
            }
            Fill(XDocument.Load(Resources.FileOf(menuRes)).Root, menu, 0, false);
        }
    }

    public interface IMenu
    {
        int Size();
        IMenuItem GetItem(int index);
        IMenuItem FindItem(int id);
        bool PerformIdentifierAction(int id, int flags);
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        int GroupId { get; }
        string Title { get; }
        Java.Lang.ICharSequence TitleFormatted { get; }
        bool IsChecked { get; }
        bool IsCheckable { get; }
        bool IsVisible { get; }
        bool IsEnabled { get; }
        bool HasSubMenu { get; }
        IMenu SubMenu { get; }
        IMenuItem SetChecked(bool check);
        IMenuItem SetTitle(string title);
    }

    internal sealed class Menu : Java.Lang.Object, IMenu
    {
        internal readonly List<MenuItem> Items = new();
        internal readonly Func<IMenuItem, bool> Callback;
        public Menu(Func<IMenuItem, bool> callback) { Callback = callback; }
        public int Size() => Items.Count;
        public IMenuItem GetItem(int index) => Items[index];
        public IMenuItem FindItem(int id) => Items.Select(i => i.ItemId == id ? i : (MenuItem)i.SubMenu?.FindItem(id)).FirstOrDefault(i => i != null);
        internal IEnumerable<MenuItem> All => Items.SelectMany(i => new[] { i }.Concat(i.SubMenu?.All ?? Enumerable.Empty<MenuItem>()));

        // As a tap on the item: the menu's listener, then the item becomes the checked one.
        public bool PerformIdentifierAction(int id, int flags) => UiThread.Run(() =>
        {
            var item = (MenuItem)FindItem(id);
            if (item == null || !item.IsEnabled) return false;
            bool handled = Callback?.Invoke(item) ?? false;
            if (handled && item.IsCheckable) item.SetChecked(true);
            return handled;
        });
    }

    internal sealed class MenuItem : Java.Lang.Object, IMenuItem
    {
        readonly Menu menu;
        bool isChecked;
        public MenuItem(Menu menu, int id, int groupId, string title) { this.menu = menu; ItemId = id; GroupId = groupId; Title = title; }
        public int ItemId { get; }
        public int GroupId { get; }
        public string Title { get; private set; }
        public Java.Lang.ICharSequence TitleFormatted => new Java.Lang.String(Title ?? "");
        public bool Checkable, Exclusive;
        public bool IsCheckable => Checkable;
        public bool IsChecked => isChecked;
        public bool IsVisible { get; set; }
        public bool IsEnabled { get; set; }
        public Menu SubMenu { get; set; }
        IMenu IMenuItem.SubMenu => SubMenu;
        public bool HasSubMenu => SubMenu != null;
        internal bool Checked { set => isChecked = value; }

        // Checking an item of a single-choice group unchecks the others of its group.
        public IMenuItem SetChecked(bool check)
        {
            if (check && Exclusive)
                foreach (var other in menu.All.Where(i => i != this && i.Exclusive && i.GroupId == GroupId)) other.isChecked = false;
            isChecked = check;
            return this;
        }

        public IMenuItem SetTitle(string title) { Title = title; return this; }
        public override string ToString() => Title;
    }
}

namespace Android.Views.InputMethods
{
    [Flags] public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }

    public sealed class InputMethodManager : Java.Lang.Object
    {
        /// <summary>
        /// Both arguments are ignored and true is always returned, with no keyboard state kept.
        /// Android asks the input method to hide the keyboard of that window.
        /// </summary>
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) => true;
    }
}
