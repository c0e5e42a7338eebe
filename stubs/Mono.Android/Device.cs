// Stand-in for Android itself: the device that the app's process runs on. The launcher sets it up
// (data folder, network, the app's assembly) and starts the app's components through it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Views;

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }

    internal static class Device
    {
        internal static readonly XNamespace Xmlns = "http://schemas.android.com/apk/res/android";
        // Activity callbacks, receivers and service connections run one at a time, as on the main thread.
        internal static readonly object MainThread = new object();
        internal static Assembly App;
        internal static string DataDir, Package;
        internal static bool Network = true;
        internal static Activity Current;
        internal static AlertDialog Dialog;
        internal static readonly Dictionary<Type, Service> Services = new Dictionary<Type, Service>();
        internal static readonly List<(BroadcastReceiver receiver, IntentFilter filter)> Receivers = new List<(BroadcastReceiver, IntentFilter)>();
        internal static readonly Application Application = new Application();

        internal static void Start(Assembly app, string dataDir, bool network)
        {
            App = app;
            DataDir = Path.GetFullPath(dataDir);
            Directory.CreateDirectory(DataDir);
            Network = network;
            Package = (string)XDocument.Load(File("Properties/AndroidManifest.xml")).Root.Attribute("package");
        }

        internal static string File(string name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);

        // A resource's id by its kind (Layout, Id, Drawable…) and name, through the app's Resource class, and back.
        static FieldInfo[] Fields(string kind) => App.GetTypes().First(t => t.Name == kind && t.DeclaringType?.Name == "Resource").GetFields();
        internal static int Id(string kind, string name) => (int)Fields(kind).First(f => f.Name == name).GetRawConstantValue();
        internal static string Name(string kind, int id) => Fields(kind).FirstOrDefault(f => (int)f.GetRawConstantValue() == id)?.Name;
        // The Resource.Id value of an element's android:id="@+id/X", if it has one.
        internal static int? IdOf(XElement element)
        {
            string id = (string)element.Attribute(Xmlns + "id");
            return id == null ? (int?)null : Id("Id", id.Substring(id.IndexOf('/') + 1));
        }

        internal static string Sound(Net.Uri uri) => Name("Raw", int.Parse(uri.ToString().Split('/').Last()));

        internal static XElement Resource(string kind, int id, string extension)
        {
            return XDocument.Load(File("Resources/" + kind.ToLower() + "/" + Name(kind, id) + extension)).Root;
        }

        internal static Activity Launch(Type type)
        {
            Current = (Activity)Activator.CreateInstance(type);
            Current.Create();
            return Current;
        }

        internal static Service Service(Type type)
        {
            if (!Services.TryGetValue(type, out Service service))
                Services[type] = service = (Service)Activator.CreateInstance(type);
            return service;
        }

        // An explicit intent goes to a new instance of its receiver; an action to the receivers
        // registered for it and to the app's [BroadcastReceiver] classes whose [IntentFilter] names it.
        internal static void Broadcast(Context context, Intent intent)
        {
            if (intent.Component != null)
            {
                ((BroadcastReceiver)Activator.CreateInstance(intent.Component)).OnReceive(context, intent);
                return;
            }
            foreach (var (receiver, filter) in Receivers.Where(r => r.filter.Actions.Contains(intent.Action)).ToList())
                receiver.OnReceive(context, intent);
            foreach (Type type in App.GetTypes().Where(t => t.GetCustomAttribute<BroadcastReceiverAttribute>() != null
                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action))))
                ((BroadcastReceiver)Activator.CreateInstance(type)).OnReceive(context, intent);
        }
    }
}
