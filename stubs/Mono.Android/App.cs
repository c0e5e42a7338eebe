// Stand-in for Android.App: activities, services, dialogs and notifications, as the app uses them.
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) => Actions = actions;
        public string[] Actions { get; }
    }

    public class Application : Context
    {
        /// <summary>
        /// A path string here, and only on Application, whereas Android's FilesDir is a
        /// Java.IO.File available on every Context.
        /// </summary>
        public string FilesDir => Device.DataDir;
    }

    public class Activity : Context
    {
        internal View Content;
        internal IMenu Menu;
        internal bool Finished, Stopped;

        public MenuInflater MenuInflater => new MenuInflater();
        public Window Window { get; } = new Window();

        internal void Create()
        {
            // Android also calls onStart between onCreate and onResume, and this stub has no
            // method for it.
            OnCreate(null);
            OnResume();
        }

        internal void Stop() => OnStop();
        internal void Resume() => OnResume();

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume() => Stopped = false;
        protected virtual void OnStop() => Stopped = true;

        protected virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        protected virtual void OnRestoreInstanceState(Bundle savedInstanceState)
        {
        }

        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        /// <summary>
        /// Finish only sets a flag, so no OnStop runs when back is pressed, unlike Android, which
        /// pauses, stops and destroys a finished activity.
        /// </summary>
        public virtual void OnBackPressed() => Finish();

        public void SetContentView(int layoutResID) => Content = LayoutInflater.Inflate(this, Device.Resource("Layout", layoutResID, ".axml"));
        public T FindViewById<T>(int id) where T : View => Content?.FindViewById(id) as T;
        public void Finish() => Finished = true;

        public bool MoveTaskToBack(bool nonRoot)
        {
            OnStop();
            return true;
        }

        public void RegisterForContextMenu(View view)
        {
        }
    }

    public abstract class Service : Context
    {
        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;

        public virtual void OnDestroy()
        {
        }

        public abstract IBinder OnBind(Intent intent);
    }

    public enum StartCommandResult
    {
        Sticky = 1,
        RedeliverIntent = 3,
    }

    [Flags]
    public enum StartCommandFlags
    {
        Redelivery = 1,
    }

    public class AlertDialog : Java.Lang.Object
    {
        internal string Title, Message;
        internal readonly Button Button = new Button(null);

        public void Show() => Device.Dialog = this;
        public Button GetButton(int whichButton) => Button;

        public void Dismiss()
        {
            if (Device.Dialog == this)
                Device.Dialog = null;
        }

        public class Builder
        {
            readonly AlertDialog dialog = new AlertDialog();

            public Builder(Context context)
            {
            }

            public Builder SetTitle(string title) { dialog.Title = title; return this; }
            public Builder SetMessage(string message) { dialog.Message = message; return this; }
            public Builder SetCancelable(bool cancelable) => this;

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.Button.Text = text;
                if (handler != null)
                    dialog.Button.Click += (sender, e) => handler(dialog, new DialogClickEventArgs());
                return this;
            }

            public AlertDialog Create() => dialog;
        }
    }

    public class Notification : Java.Lang.Object
    {
        internal string Title, Text;
        public Net.Uri Sound { get; set; }
        public NotificationFlags Flags { get; set; }

        public class Builder
        {
            public Builder(Context context)
            {
            }

            public Notification Notification { get; } = new Notification();
            public Builder SetContentTitle(string title) { Notification.Title = title; return this; }
            public Builder SetContentText(string text) { Notification.Text = text; return this; }
            public Builder SetContentIntent(PendingIntent intent) => this;
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetWhen(long when) => this;
            public Builder SetDefaults(NotificationDefaults defaults) => this;
            public Builder SetAutoCancel(bool autoCancel) => this;
        }
    }

    [Flags]
    public enum NotificationDefaults
    {
        Sound = 1,
        Vibrate = 2,
        Lights = 4,
    }

    [Flags]
    public enum NotificationFlags
    {
        Insistent = 4,
    }

    public class NotificationManager : Java.Lang.Object
    {
        public void Notify(int id, Notification notification)
        {
            Console.WriteLine($"[notification {id}] {notification.Title}: {notification.Text} (sound {Device.Sound(notification.Sound)}"
                + (notification.Flags.HasFlag(NotificationFlags.Insistent) ? ", insistent)" : ")"));
        }

        public void CancelAll()
        {
        }
    }

    public class PendingIntent : Java.Lang.Object
    {
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent();
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000,
    }
}
