/*
 * The test saves settings with null collections and one queued poll entry (To 0), then launches
 * and stops MainActivity. It checks that memory and the re-saved file both hold empty collections
 * and only the real queued message.
 */
using System.Collections.Generic;
using Android.Runtime;
using SysaTro;
using SysaTro.WellaVex;
using Xunit;

public class SettingsTests
{
    // A save without collections loads with empty ones and without queued polls (To 0);
    // OnStop saves what was loaded.
    [Fact]
    public void SavedSettingsLoadOnStartAndSaveOnStop()
    {
        string folder = Phone.NewFolder();
        Device.Start(typeof(MainActivity).Assembly, folder, false);
        var saved = new Settings { History = null, Contacts = null, UnsendedStatus = null, LastCount = null, Phone = "79990000001" };
        saved.UnsendedMessages = new List<MessengerMessage> { new MessengerMessage { To = 0 }, new MessengerMessage { To = 2, TextMessage = "Принято" } };
        Phone.Save(folder, saved);

        Device.Launch(typeof(MainActivity)).Stop();

        foreach (Settings settings in new[] { MainActivity.appset, Phone.Saved(folder) })
        {
            Assert.Equal("79990000001", settings.Phone);
            Assert.Empty(settings.History);
            Assert.Empty(settings.Contacts);
            Assert.Empty(settings.UnsendedStatus);
            Assert.Equal("Принято", Assert.Single(settings.UnsendedMessages).TextMessage);
        }
        // LastCount is checked in memory only.
        Assert.Empty(MainActivity.appset.LastCount);
    }
}
