// Stand-in for Android's dialogs (Android.App Dialog, AlertDialog, ProgressDialog, DatePickerDialog,
// TimePickerDialog; AndroidX.AppCompat.App.AlertDialog; their builders and click events), on the
// stand-in Android host: a showing dialog is in Host.Dialogs with its title, message, views and buttons.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Host;
using Android.Views;
using Android.Widget;

namespace Android.Content
{
    public interface IDialogInterface
    {
        void Dismiss();
        void Cancel();
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }
}

namespace Android.App
{
    public enum DialogButtonType { Positive = -1, Negative = -2, Neutral = -3 }

    // A button of a showing dialog: a click runs its handler, then the dialog goes away.
    public sealed class DialogButton
    {
        readonly Dialog dialog;
        readonly EventHandler<DialogClickEventArgs> handler;
        internal DialogButton(Dialog dialog, int which, string text, EventHandler<DialogClickEventArgs> handler) { this.dialog = dialog; Which = which; Text = text; this.handler = handler; }
        // DialogButtonType: Positive -1, Negative -2, Neutral -3.
        public int Which { get; }
        public string Text { get; }
        public void Click() => UiThread.Run(() =>
        {
            dialog.Clicked(Which);
            handler?.Invoke(dialog, new DialogClickEventArgs(Which));
            dialog.Dismiss();
        });
        public override string ToString() => Text;
    }

    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        readonly List<DialogButton> buttons = new();
        bool showing;

        public Dialog(Context context) : this(context, 0) { }
        /// <summary>
        /// The theme id is ignored here, unlike Android, where the dialog is styled with that
        /// theme.
        /// </summary>
        public Dialog(Context context, int themeResId) { Context = context; }

        public Context Context { get; }
        internal Activity Owner => Context as Activity;
        public string TitleText { get; private set; }
        public string MessageText { get; private set; }
        public View ContentView { get; private set; }
        public View CustomTitleView { get; private set; }
        public string Icon { get; private set; }
        public IReadOnlyList<DialogButton> Buttons => buttons.OrderBy(b => b.Which == (int)DialogButtonType.Neutral ? 0 : b.Which == (int)DialogButtonType.Negative ? 1 : 2).ToList();
        public bool Cancelable { get; private set; } = true;
        public bool IsShowing => showing;

        internal event Action Dismissed;

        public virtual void SetTitle(string title) => TitleText = title;
        public void SetTitle(int titleId) => SetTitle(Context.GetString(titleId));
        public virtual void SetMessage(string message) => MessageText = message;
        public void SetCancelable(bool flag) => Cancelable = flag;
        public void SetContentView(View view) => ContentView = view;
        internal void SetView(View view) => ContentView = view;
        internal void SetCustomTitle(View view) => CustomTitleView = view;
        internal void SetIcon(string icon) => Icon = icon;

        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler)
        {
            buttons.RemoveAll(b => b.Which == whichButton);
            buttons.Add(new DialogButton(this, whichButton, text, handler));
        }

        internal virtual void Clicked(int which) { }

        public void Show()
        {
            if (showing) return;
            if (Owner != null && (Owner.IsDestroyed || Owner.IsFinishing))
                throw new WindowManagerBadTokenException("Unable to add window -- token android.os.BinderProxy is not valid; is your activity running?");
            showing = true;
            Host.Host.Dialogs.Add(this);
        }

        public void Hide()
        {
            showing = false;
            Host.Host.Dialogs.Remove(this);
        }

        public void Dismiss()
        {
            bool was = Host.Host.Dialogs.Remove(this) | showing;
            showing = false;
            if (was) Dismissed?.Invoke();
        }

        /// <summary>
        /// Cancel here only dismisses, while Android's Dialog.cancel also notifies a cancel
        /// listener before dismissing, and this stub has no such listener.
        /// </summary>
        public void Cancel() => Dismiss();

        public override string ToString() => GetType().Name + (TitleText != null ? ": " + TitleText : "");
    }

    public class AlertDialog : Dialog
    {
        public AlertDialog(Context context) : base(context) { }
        public AlertDialog(Context context, int themeResId) : base(context, themeResId) { }

        public class Builder : Java.Lang.Object
        {
            readonly List<Action<Dialog>> steps = new();
            readonly Context context;
            public Builder(Context context) { this.context = context; }
            /// <summary>
            /// The theme id is dropped, unlike Android, where the built dialog uses that theme.
            /// </summary>
            public Builder(Context context, int themeResId) { this.context = context; }

            Builder Step(Action<Dialog> step) { steps.Add(step); return this; }
            public Builder SetTitle(string title) => Step(d => d.SetTitle(title));
            public Builder SetTitle(int titleId) => SetTitle(context.GetString(titleId));
            public Builder SetMessage(string message) => Step(d => d.SetMessage(message));
            public Builder SetMessage(int messageId) => SetMessage(context.GetString(messageId));
            public Builder SetIcon(int iconId) => Step(d => d.SetIcon(Android.Content.Res.Resources.NameOf(iconId)));
            public Builder SetIcon(Drawable icon) => Step(d => d.SetIcon(icon?.Name));
            public Builder SetView(View view) => Step(d => d.SetView(view));
            public Builder SetCustomTitle(View view) => Step(d => d.SetCustomTitle(view));
            public Builder SetCancelable(bool cancelable) => Step(d => d.SetCancelable(cancelable));
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Step(d => d.SetButton((int)DialogButtonType.Positive, text, handler));
            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton(context.GetString(textId), handler);
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Step(d => d.SetButton((int)DialogButtonType.Negative, text, handler));
            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNegativeButton(context.GetString(textId), handler);
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Step(d => d.SetButton((int)DialogButtonType.Neutral, text, handler));
            public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNeutralButton(context.GetString(textId), handler);

            internal void Apply(Dialog d) { foreach (var s in steps) s(d); }
            public AlertDialog Create() { var d = new AlertDialog(context); Apply(d); return d; }
            public AlertDialog Show() { var d = Create(); d.Show(); return d; }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }
        public ProgressDialog(Context context, int theme) : base(context, theme) { }
    }

    // The picker is the dialog's view; OK hands its date (month 0-based) to the listener.
    public class DatePickerDialog : AlertDialog
    {
        readonly IOnDateSetListener listener;

        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int month, int dayOfMonth) : base(context)
        {
            this.listener = listener;
            DatePicker = new DatePicker(context);
            DatePicker.UpdateDate(year, month, dayOfMonth);
            SetView(DatePicker);
            SetButton((int)DialogButtonType.Positive, context.GetString(Android.Resource.String.Ok), null);
            // The Negative button gets fixed text here, while Android's DatePickerDialog takes its
            // cancel label from the system's localized string resources.
            SetButton((int)DialogButtonType.Negative, "Ακύρωση", null);
        }

        public DatePicker DatePicker { get; }
        public void UpdateDate(int year, int month, int dayOfMonth) => DatePicker.UpdateDate(year, month, dayOfMonth);

        internal override void Clicked(int which)
        {
            if (which != (int)DialogButtonType.Positive) return;
            var p = DatePicker;
            listener?.OnDateSet(p, p.Year, p.Month, p.DayOfMonth);
        }

        public interface IOnDateSetListener { void OnDateSet(DatePicker view, int year, int month, int dayOfMonth); }
    }

    public class TimePickerDialog : AlertDialog
    {
        /// <summary>
        /// This stub has only a private constructor, so it cannot be built, unlike Android's
        /// TimePickerDialog, which has public constructors taking a listener, hour, minute and
        /// 24-hour flag.
        /// </summary>
        TimePickerDialog(Context context) : base(context) { }

        public class TimeSetEventArgs : EventArgs
        {
            public TimeSetEventArgs(int hourOfDay, int minute) { HourOfDay = hourOfDay; Minute = minute; }
            public int HourOfDay { get; }
            public int Minute { get; }
        }
    }
}

namespace AndroidX.AppCompat.App
{
    public class AlertDialog : global::Android.App.Dialog
    {
        public AlertDialog(Context context) : base(context) { }

        public class Builder : Java.Lang.Object
        {
            readonly global::Android.App.AlertDialog.Builder inner;
            readonly Context context;
            public Builder(Context context) : this(context, 0) { }
            /// <summary>
            /// As in the platform builder, the theme id is not passed on and has no effect here.
            /// </summary>
            public Builder(Context context, int themeResId) { this.context = context; inner = new global::Android.App.AlertDialog.Builder(context); }

            public Builder SetTitle(string title) { inner.SetTitle(title); return this; }
            public Builder SetTitle(int titleId) { inner.SetTitle(titleId); return this; }
            public Builder SetMessage(string message) { inner.SetMessage(message); return this; }
            public Builder SetMessage(int messageId) { inner.SetMessage(messageId); return this; }
            public Builder SetIcon(int iconId) { inner.SetIcon(iconId); return this; }
            public Builder SetIcon(Drawable icon) { inner.SetIcon(icon); return this; }
            public Builder SetView(View view) { inner.SetView(view); return this; }
            public Builder SetCustomTitle(View view) { inner.SetCustomTitle(view); return this; }
            public Builder SetCancelable(bool cancelable) { inner.SetCancelable(cancelable); return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { inner.SetPositiveButton(text, handler); return this; }
            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) { inner.SetPositiveButton(textId, handler); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { inner.SetNegativeButton(text, handler); return this; }
            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) { inner.SetNegativeButton(textId, handler); return this; }
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { inner.SetNeutralButton(text, handler); return this; }
            public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) { inner.SetNeutralButton(textId, handler); return this; }

            public AlertDialog Create()
            {
                var d = new AlertDialog(context);
                inner.Apply(d);
                return d;
            }

            public AlertDialog Show() { var d = Create(); d.Show(); return d; }
        }
    }
}
