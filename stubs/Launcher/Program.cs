// Stand-in for the Android launcher and touch screen: starts the app's MainLauncher activity on a device
// with a data folder (or only delivers BOOT_COMPLETED), then reads one command a line and prints the screen.
// Usage: Launcher.exe DATA_FOLDER [--no-network] [--boot]
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;

static class Program
{
    static Type mainActivity;

    static void Main(string[] args)
    {
        Console.InputEncoding = Console.OutputEncoding = new UTF8Encoding(false);
        Assembly app = typeof(SysaTro.Resource).Assembly;
        Device.Start(app, args[0], !args.Contains("--no-network"));
        mainActivity = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
        lock (Device.MainThread)
        {
            if (args.Contains("--boot"))
                Device.Application.SendBroadcast(new Intent(Intent.ActionBootCompleted));
            else
                Device.Launch(mainActivity);
            PrintScreen();
        }
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 3);
            if (words[0] == "wait")
                Thread.Sleep((int)(double.Parse(words[1]) * 1000));
            lock (Device.MainThread)
            {
                try
                {
                    Run(Device.Current, words);
                }
                catch (Exception e)
                {
                    Console.WriteLine("[error] " + e.Message);
                }
                PrintScreen();
            }
        }
        Environment.Exit(0);
    }

    static void Run(Activity activity, string[] words)
    {
        View view() => activity.Content.FindViewById(Device.Id("Id", words[1]));
        switch (words[0])
        {
            case "type": ((TextView)view()).Text = words.Length > 2 ? words[2] : ""; break;
            case "click": view().PerformClick(); break;
            case "pick": ((ListView)view()).PerformItemClick(int.Parse(words[2])); break;
            case "ok": Device.Dialog.Button.PerformClick(); break;
            case "menu":
                activity.Menu = activity.Menu ?? new Menu();
                activity.OnPrepareOptionsMenu(activity.Menu);
                activity.OnOptionsItemSelected(((Menu)activity.Menu).Items.First(i => i.ItemId == Device.Id("Id", words[1])));
                break;
            case "back": activity.OnBackPressed(); break;
            // Only OnStop runs here, while Android's home button also calls onPause and
            // onSaveInstanceState. Device.Current stays the stopped activity, so open can resume
            // it.
            case "home": activity.Stop(); break;
            case "open":
                if (activity == null)
                    Device.Launch(mainActivity);
                else
                    activity.Resume();
                break;
            case "wait": break;
            default: Console.WriteLine("[error] commands: type ID TEXT, click ID, pick ID N, ok, menu ID, back, home, open, wait SECONDS, quit"); break;
        }
    }

    static void PrintScreen()
    {
        Activity activity = Device.Current;
        if (activity == null || activity.Finished || activity.Stopped)
            Console.WriteLine(activity?.Finished == true ? "(app closed)" : "(home screen)");
        else
        {
            if (activity.Content != null)
                Print(activity.Content, "");
            foreach (MenuItem item in ((Menu)activity.Menu)?.Items ?? Enumerable.Empty<MenuItem>())
                Console.WriteLine($"menu #{Device.Name("Id", item.ItemId)} \"{item.Title}\"" + (item.IsChecked ? " checked" : ""));
            if (Device.Dialog != null)
                Console.WriteLine($"dialog \"{Device.Dialog.Title}\": {Device.Dialog.Message} [{Device.Dialog.Button.Text}]");
        }
        Console.WriteLine("--");
        if (activity?.Finished == true)
            Environment.Exit(0);
    }

    static void Print(View view, string indent)
    {
        string id = Device.Name("Id", view.Id);
        string text = (view as TextView)?.Text.Trim();
        if (id != null || view.Background != null || text != "")
        {
            string side = (view.LayoutParameters as LinearLayout.LayoutParams)?.Gravity.ToString().ToLower();
            Console.WriteLine(indent + view.GetType().Name + (id != null ? " #" + id : "") + (view.Background != null ? $" {side} {view.Background}" : "")
                + (text != null ? $" \"{text}\"" : "") + (view.Enabled ? "" : " disabled"));
        }
        if (view is ListView list && list.Adapter != null)
            for (int i = 0; i < list.Adapter.Count; i++)
                Console.WriteLine($"{indent}  [{i}] {list.Adapter.GetItem(i)}");
        if (view is ViewGroup group)
            foreach (View child in group.Children)
                Print(child, indent + "  ");
    }
}
