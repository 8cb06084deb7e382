// Stand-in for Android's widgets (Android.Widget: text views, buttons, check boxes, switches, spinners,
// lists and their adapters, number and date pickers, layouts, toasts; AndroidX's SwitchCompat and
// Toolbar), on the stand-in Android host: each keeps its state and raises its events as Android does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Host;
using Android.Views;
using Java.Lang;

namespace Android.Widget
{
    public class TextView : View
    {
        ICharSequence text = new Java.Lang.String("");
        public TextView(Context context) : base(context) { }

        public enum BufferType { Normal, Spannable, Editable }

        public string Text
        {
            get => text.ToString();
            set => SetText(new Java.Lang.String(value ?? ""), BufferType.Normal);
        }

        public ICharSequence TextFormatted
        {
            get => text;
            set => SetText(value, BufferType.Normal);
        }

        public virtual void SetText(ICharSequence value, BufferType type)
        {
            text = value ?? new Java.Lang.String("");
        }

        public void SetText(string value) => Text = value;
        public void SetText(int resId) => Text = Context.GetString(resId);

        public string Hint { get; set; }
        public GravityFlags Gravity { get; set; }
        /// <summary>
        /// Max lines and text color are ignored in this stub, unlike Android's TextView, which
        /// limits the lines it shows and draws its text in the given color.
        /// </summary>
        public void SetMaxLines(int maxLines) { }
        public void SetTextColor(Color color) { }

        internal override void Inflated(Func<string, string> attribute)
        {
            if (attribute("text") is string t) Text = Resources.ResolveText(t);
            if (attribute("hint") is string h) Hint = Resources.ResolveText(h);
        }
    }

    public class Button : TextView { public Button(Context context) : base(context) { } }
    public class EditText : TextView { public EditText(Context context) : base(context) { } }
    public class ImageView : View { public ImageView(Context context) : base(context) { } }
    public class ImageButton : ImageView { public ImageButton(Context context) : base(context) { } }

    public abstract class CompoundButton : Button
    {
        bool isChecked;
        protected CompoundButton(Context context) : base(context) { }

        public virtual bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                CheckedChanged();
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        internal virtual void CheckedChanged() { }
        public virtual void Toggle() => Checked = !Checked;

        // A tap toggles first, then the click listener runs, as on Android.
        public override bool PerformClick() => UiThread.Run(() => { Toggle(); return base.PerformClick(); });

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }

        internal override void Inflated(Func<string, string> attribute)
        {
            base.Inflated(attribute);
            if (attribute("checked") == "true") Checked = true;
        }
    }

    public class CheckBox : CompoundButton { public CheckBox(Context context) : base(context) { } }
    public class Switch : CompoundButton { public Switch(Context context) : base(context) { } }

    // Shows its textOn while checked and its textOff otherwise; Android's defaults are ON and OFF.
    public class ToggleButton : CompoundButton
    {
        string textOn = "ON", textOff = "OFF";
        public ToggleButton(Context context) : base(context) { Text = textOff; }
        internal override void CheckedChanged() => Text = Checked ? textOn : textOff;

        internal override void Inflated(Func<string, string> attribute)
        {
            base.Inflated(attribute);
            if (attribute("textOn") is string on) textOn = Resources.ResolveText(on);
            if (attribute("textOff") is string off) textOff = Resources.ResolveText(off);
            CheckedChanged();
        }
    }

    public class LinearLayout : ViewGroup { public LinearLayout(Context context) : base(context) { } }
    public class FrameLayout : ViewGroup { public FrameLayout(Context context) : base(context) { } }

    public enum LayoutRules { LeftOf = 0, RightOf = 1, Above = 2, Below = 3, AlignParentTop = 10, AlignParentBottom = 12 }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        internal override ViewGroup.LayoutParams GenerateLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            internal readonly Dictionary<LayoutRules, int> Rules = new();
            public void AddRule(LayoutRules verb, int subject) => Rules[verb] = subject;
        }
    }

    public class ScrollView : FrameLayout { public ScrollView(Context context) : base(context) { } }

    // Adapters: the data behind lists and spinners; NotifyDataSetChanged redraws the views that show them.
    public abstract class BaseAdapter : Java.Lang.Object
    {
        internal event Action Changed;
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public void NotifyDataSetChanged() => Changed?.Invoke();
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    public class ArrayAdapter : BaseAdapter
    {
        readonly Context context;
        readonly int resource;
        readonly IList items;

        public ArrayAdapter(Context context, int resource, IList objects) { this.context = context; this.resource = resource; items = objects; }

        public override int Count => items.Count;
        public override Java.Lang.Object GetItem(int position) => items[position] as Java.Lang.Object ?? items[position]?.ToString();
        public override long GetItemId(int position) => position;
        /// <summary>
        /// The drop-down layout is ignored in this stub, unlike Android's ArrayAdapter, which uses
        /// it for the views of a spinner's opened list.
        /// </summary>
        public void SetDropDownViewResource(int resource) { }
        public override View GetView(int position, View convertView, ViewGroup parent) => Bind(resource, position, convertView, parent);

        View Bind(int layout, int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? new LayoutInflater(context).Inflate(layout, parent, false);
            var text = view as TextView ?? view.FindViewById<TextView>(Resources.Text1)
                ?? throw new IllegalStateException("ArrayAdapter requires the resource ID to be a TextView");
            text.Text = items[position]?.ToString();
            return view;
        }
    }

    public abstract class AdapterView : ViewGroup
    {
        BaseAdapter adapter;
        bool layoutPending;
        protected AdapterView(Context context) : base(context) { }

        public BaseAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter != null) adapter.Changed -= RequestLayout;
                adapter = value;
                if (adapter != null) adapter.Changed += RequestLayout;
                OnAdapterSet();
                RequestLayout();
            }
        }

        protected virtual void OnAdapterSet() { }

        // Items are drawn from the adapter at the next layout pass, on the UI thread.
        protected void RequestLayout()
        {
            if (layoutPending) return;
            layoutPending = true;
            UiThread.Post(() => { layoutPending = false; Layout(Adapter); });
        }

        protected abstract void Layout(BaseAdapter a);

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    public class ListView : AdapterView
    {
        public ListView(Context context) : base(context) { }

        protected override void Layout(BaseAdapter a)
        {
            var old = ChildViews;
            RemoveAllViews();
            if (a == null) return;
            for (int i = 0; i < a.Count; i++)
            {
                var row = a.GetView(i, i < old.Count ? old[i] : null, this);
                if (row != null && row.Parent == null) AddView(row);
            }
        }
    }

    public class Spinner : AdapterView
    {
        int selected = -1, notified = -1;
        public Spinner(Context context) : base(context) { }

        protected override void OnAdapterSet()
        {
            notified = -1;
            selected = Adapter != null && Adapter.Count > 0 ? 0 : -1;
        }

        public Java.Lang.Object SelectedItem => selected >= 0 && Adapter != null && selected < Adapter.Count ? Adapter.GetItem(selected) : null;
        public int Count => Adapter?.Count ?? 0;

        public void SetSelection(int position)
        {
            if (Adapter == null || position < 0 || position >= Adapter.Count) return;
            selected = position;
            RequestLayout();
        }

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        // At layout: draws the selected item and tells the listener when the selection changed since.
        protected override void Layout(BaseAdapter a)
        {
            var old = ChildCount > 0 ? GetChildAt(0) : null;
            RemoveAllViews();
            if (a == null || a.Count == 0) { selected = -1; return; }
            if (selected >= a.Count) selected = a.Count - 1;
            var view = a.GetView(selected, old, this);
            if (view != null && view.Parent == null) AddView(view);
            if (selected != notified)
            {
                notified = selected;
                ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, view, selected, a.GetItemId(selected)));
            }
        }
    }

    public class NumberPicker : LinearLayout
    {
        int min, max, value;
        public NumberPicker(Context context) : base(context) { }

        /// <summary>
        /// Negative bounds are accepted in this stub, unlike Android's NumberPicker, which throws
        /// IllegalArgumentException when MinValue or MaxValue is set below zero.
        /// </summary>
        public int MinValue { get => min; set { min = value; if (max < min) max = min; Value = this.value; } }
        public int MaxValue { get => max; set { max = value; if (min > max) min = max; Value = this.value; } }
        public int Value { get => value; set => this.value = Math.Clamp(value, min, max); }
        string[] displayed;
        public void SetDisplayedValues(string[] values) => displayed = values;
        public string[] GetDisplayedValues() => displayed;

        // The text shown for the current value.
        public string DisplayedValue => displayed != null && value - min < displayed.Length ? displayed[value - min] : value.ToString();
    }

    // Month is 0-based, as on Android.
    public class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context) { var d = DateTime.Today; UpdateDate(d.Year, d.Month - 1, d.Day); }
        public int Year { get; private set; }
        public int Month { get; private set; }
        public int DayOfMonth { get; private set; }
        public DateTime DateTime => new DateTime(Year, Month + 1, DayOfMonth);
        public void UpdateDate(int year, int month, int dayOfMonth)
        {
            var d = new DateTime(year, 1, 1).AddMonths(month).AddDays(dayOfMonth - 1);
            Year = d.Year; Month = d.Month - 1; DayOfMonth = d.Day;
        }
    }

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        readonly string text;
        Toast(string text) { this.text = text; }
        /// <summary>
        /// The duration is ignored in this stub, and Show only records the text, unlike Android,
        /// which displays the toast for a short or long time.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
        public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast(context.GetString(resId));
        public void Show() => Screen.Record("toast", text);
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class SwitchCompat : Android.Widget.CompoundButton { public SwitchCompat(Context context) : base(context) { } }

    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context) { }
        public string Title { get; set; }
    }
}
