// Stand-in for the ads consent library (ConsentLibrary), on the stand-in Android host: the consent
// status update and a consent form that the device sees on screen and closes with a choice.
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Host;

namespace ConsentLibrary
{
    public enum ConsentStatus { Unknown, NonPersonalized, Personalized }

    public interface ConsentFormListener
    {
        void OnConsentFormLoaded();
        void OnConsentFormError(string reason);
        void OnConsentFormOpened();
        void OnConsentFormClosed(ConsentStatus consentStatus, bool userPrefersAdFree);
    }

    public class ConsentInformation
    {
        static readonly ConsentInformation instance = new ConsentInformation();
        // Kept on the phone (in its data folder), as the library keeps it in the app's preferences.
        static string StatusFile => System.IO.Path.Combine(DeviceSettings.DataFolder, "consent_status");
        public ConsentStatus ConsentStatus
        {
            get => System.IO.File.Exists(StatusFile) && Enum.TryParse(System.IO.File.ReadAllText(StatusFile), out ConsentStatus s) ? s : ConsentStatus.Unknown;
            internal set => System.IO.File.WriteAllText(StatusFile, value.ToString());
        }

        public static ConsentInformation GetInstance(Context context) => instance;

        // Asks the consent server for the status: needs the network. The callback runs on the UI thread.
        public Task RequestConsentInfoUpdate(string[] publisherIds, Action<ConsentStatus> onUpdated, Action<string> onFailed)
        {
            var done = new TaskCompletionSource();
            UiThread.Post(() =>
            {
                try
                {
                    if (DeviceSettings.Offline) onFailed("Could not update consent status: no network");
                    else onUpdated(ConsentStatus);
                }
                finally { done.SetResult(); }
            });
            return done.Task;
        }
    }

    public class ConsentForm
    {
        static ConsentForm showing;
        readonly Context context;
        ConsentFormListener listener;
        bool loaded;

        ConsentForm(Context context) => this.context = context;

        // The form on screen: it lives in its activity's window, so it is gone with that activity.
        public static ConsentForm Showing => showing != null && showing.context == Host.CurrentActivity ? showing : null;

        public void Load() => UiThread.Post(() => { loaded = true; listener?.OnConsentFormLoaded(); });

        public void Show()
        {
            if (!loaded) { listener?.OnConsentFormError("Consent form is not ready to be displayed."); return; }
            showing = this;
            Screen.Record("consent", "consent form shown");
            listener?.OnConsentFormOpened();
        }

        // The user's choice on the form.
        public void Close(bool personalized) => UiThread.Run(() =>
        {
            if (showing != this) return;
            showing = null;
            var status = personalized ? ConsentStatus.Personalized : ConsentStatus.NonPersonalized;
            ConsentInformation.GetInstance(context).ConsentStatus = status;
            Screen.Record("consent", "consent form closed: " + (personalized ? "personalized ads" : "non-personalized ads"));
            listener?.OnConsentFormClosed(status, false);
        });

        public class Builder
        {
            readonly ConsentForm form;
            public Builder(Context context, string privacyUrl) => form = new ConsentForm(context);
            public Builder WithListener(ConsentFormListener listener) { form.listener = listener; return this; }
            public Builder WithPersonalizedAdsOption() => this;
            public Builder WithNonPersonalizedAdsOption() => this;
            public ConsentForm Build() => form;
        }
    }
}
