// Stand-in for Android.Content, Android.OS, Android.Net and Android.Media: contexts, intents,
// broadcasts, services, system managers and sounds, as the app uses them.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views.InputMethods;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";
        public const string PowerService = "power";
        public const string InputMethodService = "input_method";
        public const string NotificationService = "notification";

        public Application Application => Device.Application;
        public string PackageName => Device.Package;
        public Res.Resources Resources { get; } = new Res.Resources();

        public Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case ConnectivityService: return new Net.ConnectivityManager();
                case PowerService: return new PowerManager();
                case InputMethodService: return new InputMethodManager();
                case NotificationService: return new NotificationManager();
                default: return null;
            }
        }

        public ComponentName StartService(Intent service)
        {
            // Runs OnStartCommand at once on the caller's thread. Android delivers it later on the
            // main thread.
            Device.Service(service.Component).OnStartCommand(service, 0, 1);
            return new ComponentName();
        }

        public bool StopService(Intent service)
        {
            if (!Device.Services.TryGetValue(service.Component, out Service running))
                return false;
            Device.Services.Remove(service.Component);
            running.OnDestroy();
            return true;
        }

        public bool BindService(Intent service, IServiceConnection conn, Bind flags)
        {
            // Connects synchronously and ignores the flags. Android calls OnServiceConnected later
            // on the main thread.
            conn.OnServiceConnected(new ComponentName(), Device.Service(service.Component).OnBind(service));
            return true;
        }

        /// <summary>
        /// Does nothing in this stub. Android unbinds the connection.
        /// </summary>
        public void UnbindService(IServiceConnection conn)
        {
        }

        public void StartActivity(Intent intent) => Device.Launch(intent.Component);

        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            Device.Receivers.Add((receiver, filter));
            // Always null here. Android returns a matching sticky broadcast when one exists.
            return null;
        }

        public void UnregisterReceiver(BroadcastReceiver receiver) => Device.Receivers.RemoveAll(r => r.receiver == receiver);

        // As on Android, the receivers run later on the main thread, not on the sender's thread.
        public void SendBroadcast(Intent intent)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                lock (Device.MainThread)
                    Device.Broadcast(this, intent);
            });
        }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionReboot = "android.intent.action.REBOOT";
        internal Type Component;

        public Intent(string action) => Action = action;
        public Intent(Context packageContext, Type type) => Component = type;
        public string Action { get; set; }
        public ActivityFlags Flags { get; private set; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x4000000,
        NewTask = 0x10000000,
        SingleTop = 0x20000000,
    }

    public enum Bind
    {
        AutoCreate = 1,
    }

    public class IntentFilter : Java.Lang.Object
    {
        internal List<string> Actions = new List<string>();
        public void AddAction(string action) => Actions.Add(action);
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
    }

    public interface IServiceConnection
    {
        void OnServiceConnected(ComponentName name, IBinder service);
        void OnServiceDisconnected(ComponentName name);
    }

    public class ComponentName : Java.Lang.Object
    {
    }

    public class DialogClickEventArgs : EventArgs
    {
    }

    public enum DialogButtonType
    {
        Negative = -2,
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public Util.DisplayMetrics DisplayMetrics { get; } = new Util.DisplayMetrics();
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// Fixed at 720 here. Android reports the real display width.
        /// </summary>
        public int WidthPixels => 720;
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    public interface IBinder
    {
    }

    public class Binder : Java.Lang.Object, IBinder
    {
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Always P in this stub, unlike Android, which reports the device's own level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        P = 28,
    }

    public class PowerManager : Java.Lang.Object
    {
        public bool IsPowerSaveMode => false;

        public void UserActivity(long when, bool noChangeLights)
        {
        }

        /// <summary>
        /// The returned lock's Acquire and Release do nothing, so no wake lock is held as on
        /// Android.
        /// </summary>
        public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag) => new WakeLock();

        public class WakeLock : Java.Lang.Object
        {
            public void Acquire()
            {
            }

            public void Release()
            {
            }
        }
    }

    public enum WakeLockFlags
    {
        Partial = 1,
    }
}

namespace Android.Net
{
    public class ConnectivityManager : Java.Lang.Object
    {
        public NetworkInfo ActiveNetworkInfo => Device.Network ? new NetworkInfo() : null;
    }

    public class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnected => Device.Network;
    }

    public class Uri : Java.Lang.Object
    {
        readonly string uri;
        Uri(string uri) => this.uri = uri;
        public static Uri Parse(string uriString) => new Uri(uriString);
        public override string ToString() => uri;
    }
}

namespace Android.Media
{
    public class Ringtone : Java.Lang.Object
    {
        internal Net.Uri Uri;
        /// <summary>
        /// Prints a line instead of playing the sound as Android does.
        /// </summary>
        public void Play() => Console.WriteLine("[sound] " + Device.Sound(Uri));
    }

    public static class RingtoneManager
    {
        public static Ringtone GetRingtone(Content.Context context, Net.Uri uri) => new Ringtone { Uri = uri };
    }
}

namespace Android.Views.InputMethods
{
    public class InputMethodManager : Java.Lang.Object
    {
        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags)
        {
        }
    }

    public enum ShowFlags
    {
        Implicit = 1,
    }

    public enum HideSoftInputFlags
    {
        ImplicitOnly = 1,
    }
}
