// Stand-in for Android's notifications and sounds (Android.App NotificationManager, NotificationChannel,
// Notification; AndroidX.Core.App.NotificationCompat; Android.Media ringtones and audio attributes),
// on the stand-in Android host: posted notifications are kept in Screen.Notifications, a played
// ringtone is recorded on the screen.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Host;

namespace Android.App
{
    public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4, Max = 5 }
    public enum NotificationVisibility { Secret = -1, Private = 0, Public = 1 }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; Importance = importance; }
        public string Id { get; }
        public string Name { get; set; }
        public string Description { get; set; }
        public NotificationImportance Importance { get; }
        public int LightColor { get; set; }
        public NotificationVisibility LockscreenVisibility { get; set; }
        public Android.Net.Uri Sound { get; private set; } = Android.Media.RingtoneManager.GetDefaultUri(Android.Media.RingtoneType.Notification);
        public bool ShouldVibrate { get; private set; }
        /// <summary>
        /// Lights are not recorded and play no part in posting, unlike Android, which stores the
        /// setting on the channel.
        /// </summary>
        public void EnableLights(bool lights) { }
        public void EnableVibration(bool vibration) => ShouldVibrate = vibration;
        public void SetVibrationPattern(long[] pattern) => ShouldVibrate = pattern != null && pattern.Length > 0;
        public void SetSound(Android.Net.Uri sound, Android.Media.AudioAttributes audioAttributes) => Sound = sound;
        /// <summary>
        /// Ignored here; Android stores whether the channel may override Do Not Disturb.
        /// </summary>
        public void SetBypassDnd(bool bypassDnd) { }
    }

    public class Notification : Java.Lang.Object
    {
        internal string ChannelId, Title, Text, SubText;
        internal bool Ongoing;
        public long[] Vibrate { get; set; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        internal static NotificationManager Instance { get; private set; } = new();
        readonly Dictionary<string, NotificationChannel> channels = new();
        internal static void Reset() => Instance = new NotificationManager();

        // Once made, a channel's sound, vibration and importance belong to the user: only its name and description change.
        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (channels)
            {
                if (channels.TryGetValue(channel.Id, out var old)) { old.Name = channel.Name; old.Description = channel.Description; }
                else channels[channel.Id] = channel;
            }
        }

        internal NotificationChannel GetNotificationChannel(string channelId) { lock (channels) return channels.GetValueOrDefault(channelId); }

        // On Android 8+ a notification without an existing channel is not posted.
        public void Notify(int id, Notification notification)
        {
            var channel = GetNotificationChannel(notification.ChannelId);
            if (channel == null) { Console.Error.WriteLine($"E/NotificationService: No Channel found for id={id} channel={notification.ChannelId}"); return; }
            bool alerted = channel.Importance >= NotificationImportance.Default && (channel.Sound != null || channel.ShouldVibrate);
            lock (Screen.Notifications)
                Screen.Notifications[id] = new PostedNotification(id, notification.Title, notification.Text, notification.SubText, notification.Ongoing, alerted, channel.Id);
        }

        public void Cancel(int id) { lock (Screen.Notifications) Screen.Notifications.Remove(id); }
    }
}

namespace AndroidX.Core.App
{
    using Android.App;

    public static class NotificationCompat
    {
        public class Builder : Java.Lang.Object
        {
            readonly Notification n = new();
            public Builder(Context context, string channelId) { n.ChannelId = channelId; }
            public Builder SetContentTitle(string title) { n.Title = title; return this; }
            public Builder SetContentText(string text) { n.Text = text; return this; }
            public Builder SetSubText(string text) { n.SubText = text; return this; }
            public Builder SetOngoing(bool ongoing) { n.Ongoing = ongoing; return this; }
            /// <summary>
            /// This setter and the ones down to SetVisibility discard their argument. So the posted
            /// notification keeps no intent, icon, ticker, time, auto-cancel, chronometer or
            /// visibility, where NotificationCompat sets each of these on the notification.
            /// </summary>
            public Builder SetContentIntent(PendingIntent intent) => this;
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetLargeIcon(Android.Graphics.Bitmap icon) => this;
            public Builder SetTicker(string tickerText) => this;
            public Builder SetWhen(long when) => this;
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Builder SetUsesChronometer(bool b) => this;
            public Builder SetShowWhen(bool show) => this;
            public Builder SetVisibility(int visibility) => this;
            public Notification Build() => new Notification { ChannelId = n.ChannelId, Title = n.Title, Text = n.Text, SubText = n.SubText, Ongoing = n.Ongoing };
        }
    }
}

namespace Android.Media
{
    public enum RingtoneType { Ringtone = 1, Notification = 2, Alarm = 4 }
    public enum AudioContentType { Unknown = 0, Speech = 1, Music = 2, Movie = 3, Sonification = 4 }
    public enum AudioUsageKind { Unknown = 0, Media = 1, Alarm = 4, Notification = 5 }

    public static class RingtoneManager
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) =>
            Android.Net.Uri.Parse("content://settings/system/" + (type == RingtoneType.Notification ? "notification_sound" : type == RingtoneType.Alarm ? "alarm_alert" : "ringtone"));
        /// <summary>
        /// Always returns a Ringtone, even for a URI that names no sound, where Android's
        /// RingtoneManager can return null.
        /// </summary>
        public static Ringtone GetRingtone(Context context, Android.Net.Uri ringtoneUri) => new Ringtone(ringtoneUri);
    }

    public class Ringtone : Java.Lang.Object
    {
        readonly Android.Net.Uri uri;
        internal Ringtone(Android.Net.Uri uri) { this.uri = uri; }
        /// <summary>
        /// Nothing is heard: the call is only recorded on the screen with the URI's text, where
        /// Android plays the sound.
        /// </summary>
        public void Play() => Screen.Record("ringtone", uri?.ToString());
    }

    public class AudioAttributes : Java.Lang.Object
    {
        public AudioContentType ContentType { get; private set; }
        public AudioUsageKind Usage { get; private set; }

        public class Builder : Java.Lang.Object
        {
            readonly AudioAttributes a = new();
            public Builder SetContentType(AudioContentType contentType) { a.ContentType = contentType; return this; }
            public Builder SetUsage(AudioUsageKind usage) { a.Usage = usage; return this; }
            public AudioAttributes Build() => a;
        }
    }
}
