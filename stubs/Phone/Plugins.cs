// Stand-ins for the phone's sound, vibration, local notifications and Firebase push
// (Xam.Plugin.SimpleAudioPlayer, Xam.Plugin.Vibrate, Xam.Plugins.Notifier,
// Plugin.FirebasePushNotification): NuGet does not serve them here and they need a device, so
// each records and prints what it is asked.
using System;
using System.Collections.Generic;
using System.IO;

namespace Plugin.SimpleAudioPlayer
{
    public interface ISimpleAudioPlayer
    {
        bool Load(Stream audioStream);
        void Play();
    }

    public static class CrossSimpleAudioPlayer
    {
        public static ISimpleAudioPlayer Current { get; } = new Player();

        /// <summary>Every sound played, as the bytes that were loaded.</summary>
        public static List<byte[]> Played { get; } = new List<byte[]>();

        class Player : ISimpleAudioPlayer
        {
            byte[] loaded;

            /// <summary>
            /// This always returns true once the whole stream is copied, whereas the plugin's Load
            /// returns false when the audio cannot be loaded.
            /// </summary>
            public bool Load(Stream audioStream)
            {
                var copy = new MemoryStream();
                audioStream.CopyTo(copy);
                loaded = copy.ToArray();
                return true;
            }

            public void Play()
            {
                lock (Played) Played.Add(loaded);
                Console.WriteLine($"[sound] playing {loaded?.Length ?? 0} bytes");
            }
        }
    }
}

namespace Plugin.Vibrate
{
    public interface IVibrate
    {
        void Vibration(TimeSpan duration);
    }

    public static class CrossVibrate
    {
        public static IVibrate Current { get; } = new Vibrator();

        public static List<TimeSpan> Vibrations { get; } = new List<TimeSpan>();

        class Vibrator : IVibrate
        {
            public void Vibration(TimeSpan duration)
            {
                lock (Vibrations) Vibrations.Add(duration);
                Console.WriteLine($"[vibrate] {duration.TotalSeconds} s");
            }
        }
    }
}

namespace Plugin.LocalNotifications.Abstractions
{
    public interface ILocalNotifications
    {
        void Show(string title, string body, int id, DateTime notifyTime);
    }
}

namespace Plugin.LocalNotifications
{
    using Plugin.LocalNotifications.Abstractions;

    public static class CrossLocalNotifications
    {
        public static ILocalNotifications Current { get; } = new Notifier();

        public static List<string> Scheduled { get; } = new List<string>();

        class Notifier : ILocalNotifications
        {
            /// <summary>
            /// Nothing is posted or scheduled and notifyTime is only printed, whereas the plugin
            /// shows the notification at that time.
            /// </summary>
            public void Show(string title, string body, int id, DateTime notifyTime)
            {
                string line = $"{id} {title}: {body} at {notifyTime:HH:mm:ss}";
                lock (Scheduled) Scheduled.Add(line);
                Console.WriteLine("[notification] " + line);
            }
        }
    }
}

namespace Plugin.FirebasePushNotification
{
    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public FirebasePushNotificationTokenEventArgs(string token) { Token = token; }
        public string Token { get; }
    }

    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
        public FirebasePushNotificationDataEventArgs(IDictionary<string, object> data) { Data = data; }
        public IDictionary<string, object> Data { get; }
    }

    public class FirebasePushNotificationResponseEventArgs : EventArgs
    {
        public FirebasePushNotificationResponseEventArgs(IDictionary<string, object> data, string identifier = "")
        {
            Data = data;
            Identifier = identifier;
        }
        public IDictionary<string, object> Data { get; }
        public string Identifier { get; }
    }

    public static class CrossFirebasePushNotification
    {
        public static Push Current { get; } = new Push();

        /// <summary>The device's side of Firebase: a token of this run, and the pushes the
        /// platform stand-in delivers.</summary>
        public class Push
        {
            public string Token { get; private set; } = "standin-" + Guid.NewGuid().ToString("N");
            public event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;
            public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;
            public event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationOpened;
            public event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationAction;

            /// <summary>
            /// RefreshToken, Receive and Open are not part of the Firebase plugin; they let a
            /// caller raise the events that Firebase raises on a device.
            /// </summary>
            public void RefreshToken(string token)
            {
                Token = token;
                OnTokenRefresh?.Invoke(this, new FirebasePushNotificationTokenEventArgs(token));
            }

            public void Receive(IDictionary<string, object> data)
            {
                Console.WriteLine("[push] received " + string.Join(", ", data));
                OnNotificationReceived?.Invoke(this, new FirebasePushNotificationDataEventArgs(data));
            }

            public void Open(IDictionary<string, object> data)
            {
                Console.WriteLine("[push] opened " + string.Join(", ", data));
                OnNotificationOpened?.Invoke(this, new FirebasePushNotificationResponseEventArgs(data));
            }
        }
    }
}
