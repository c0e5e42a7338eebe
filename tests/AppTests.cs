/*
 * Each test drives the app through a Phone built on a data folder. NewFolder gives an empty
 * folder, and SignedIn gives a copy of a registered user's folder. Do sends one user command and
 * returns the screen as text, which the asserts search. Saved and Save read and rewrite the stored
 * Settings between launches, so a test can plant history or break a password before starting.
 * Messaging.Send and Server.Code supply the other side of a conversation and the confirmation
 * codes.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using SysaTro;
using SysaTro.WellaVex;
using Xunit;

// The app as a user runs it from the launcher, against the server stand-in on 44380. The duty operator
// (IDUser 1) and Ivanov (IDUser 2) register once a run; each test starts on a copy of their data folder.
public class AppTests
{
    const string Operator = "79990000001", Ivanov = "79990000002";

    /// <summary>
    /// The pattern is a regex. A space after the bubble name keeps "chat512 " from also matching
    /// the _blue and _red variants.
    /// </summary>
    static int Count(string screen, string pattern) => Regex.Matches(screen, pattern).Count;

    [Fact]
    public void StartWithoutNetworkShowsDialogAndOkClosesApp()
    {
        // The network dialog must already be on screen at start, before any command is sent.
        using (var phone = new Phone(Phone.NewFolder(), "--no-network"))
        {
            Assert.Contains("dialog \"RALVONO: Ошибка доступа к сети\"", phone.Screen);
            Assert.Equal("(app closed)", phone.Do("ok"));
        }
    }

    [Fact]
    public void RegisterByPhoneSendsCodeOrGivesDialog()
    {
        // Called only for its effect, so the operator exists before the "already registered" check
        // below.
        Phone.SignedIn(Operator);
        using (var phone = new Phone(Phone.NewFolder()))
        {
            // Three numbers give the three outcomes. An unknown number gives "not found", the
            // operator's number gives "already registered", and a new number gives a code prompt
            // plus a four-digit code held by the server.
            phone.Do("type edtHint +79990000009");
            Assert.Contains("Пользователь с таким номером телефона не найден", phone.Do("click btnSend"));
            phone.Do("ok");
            phone.Do("type edtHint +" + Operator);
            Assert.Contains("Пользователь с таким номером телефона уже зарегистрирован", phone.Do("click btnSend"));
            phone.Do("ok");
            phone.Do("type edtHint +79990000003");
            Assert.Contains("Укажите код подтверждения", phone.Do("click btnSend"));
            Assert.Matches("^[0-9]{4}$", Server.Code(44380, "79990000003"));
        }
    }

    [Fact]
    public void ConfirmCodeSignsInWithWaitingMessagesAndShowsContacts()
    {
        // Ivanov sends before 79990000004 has signed in, so the message waits on the server and
        // must show in Ivanov's chat right after sign-in.
        Messaging.Send(Ivanov, 2, "Ждём на объекте");
        using (var phone = new Phone(Phone.NewFolder()))
        {
            phone.Do("type edtHint 79990000004");
            phone.Do("click btnSend");
            phone.Do("type edtHint 0000");
            // A wrong code gives a dialog, which must be dismissed with ok before the correct code
            // can be typed.
            Assert.Contains("Введен неверный код подтверждения", phone.Do("click btnSend"));
            phone.Do("ok");
            phone.Do("type edtHint " + Server.Code(44380, "79990000004"));
            string screen = phone.Do("click btnSend");
            Assert.DoesNotContain("dialog", screen);
            Assert.Contains("[0] Дежурный оператор\n    [1] Иванов Иван\n    [2] Петров Пётр", screen);
            Assert.Contains("left sharp_important_chat512_blue \"Ждём на объекте\"", phone.Do("pick listView 1"));
        }
    }

    [Fact]
    public void LaterStartComesBackSignedInOrGivesSignInDialog()
    {
        using (var phone = new Phone(Phone.SignedIn(Operator)))
        {
            Assert.Contains("ListView #listView", phone.Screen);
            // Position 1 on the operator's list is Петров Пётр. Going home and reopening must
            // return to his open chat, not to the list.
            phone.Do("pick listView 1");
            phone.Do("home");
            Assert.Contains("TextView #tvName \"Петров Пётр\"", phone.Do("open"));
        }

        // An empty saved server list falls back to the default server.
        string folder = Phone.SignedIn(Operator);
        Settings settings = Phone.Saved(folder);
        // With a wrong password the sign-in on the fallback server is refused, so the dialog shows
        // that server was reached.
        settings.currentView = 0;
        settings.Password = "0";
        settings.Servers = new Collection<string>();
        Phone.Save(folder, settings);
        using (var phone = new Phone(folder))
        {
            Assert.Contains("Неверный логин или пароль.", phone.Screen);
            Assert.Equal("(app closed)", phone.Do("ok"));
        }
    }

    [Fact]
    public void ContactsComeFromServerAndAreSaved()
    {
        string folder = Phone.SignedIn(Ivanov);
        // The saved contacts keep the server's order, and the list shows that same order.
        Assert.Equal(new long[] { 1, 3, 4 }, Phone.Saved(folder).Contacts.Select(c => c.IDUser));
        using (var phone = new Phone(folder))
            Assert.Contains("[0] Дежурный оператор\n    [1] Петров Пётр\n    [2] Сидорова Анна", phone.Screen);
    }

    [Fact]
    public void ChatShowsLast100MessagesSentRightReceivedLeftAlarmsRed()
    {
        string folder = Phone.SignedIn(Operator);
        Settings settings = Phone.Saved(folder);
        // This builds 120 messages. Even i runs from 1 to 2 and is drawn right, and odd i from 2
        // to 1 is drawn left. The last 100 are i = 21..120, so i = 20 is absent. That leaves 50
        // even on the right and 50 odd on the left, and because i = 119 is the red alarm, 49 plain
        // messages remain on the left.
        settings.History[2] = Enumerable.Range(1, 120).Select(i => new MessengerMessage
        {
            IDMessage = 1000 + i,
            From = i % 2 == 0 ? 1 : 2,
            To = i % 2 == 0 ? 2 : 1,
            TextMessage = (i == 119 ? "Тревога " : "Сообщение ") + i,
            DateTimeMessage = DateTime.UtcNow,
        }).ToList();
        Phone.Save(folder, settings);
        using (var phone = new Phone(folder))
        {
            string screen = phone.Do("pick listView 0");
            Assert.Contains("TextView #tvName \"Иванов Иван\"", screen);
            Assert.DoesNotContain("\"Сообщение 20\"", screen);
            Assert.Equal(50, Count(screen, "right sharp_important_chat512 \"Сообщение"));
            Assert.Equal(49, Count(screen, "left sharp_important_chat512_blue \"Сообщение"));
            Assert.Contains("left sharp_important_chat512_red \"Тревога 119\"", screen);
        }
    }

    [Fact]
    public void LongAlarmMenuOptionTogglesAndIsSaved()
    {
        string folder = Phone.SignedIn(Ivanov);
        using (var phone = new Phone(folder))
        {
            // The first toggle checks the option and going home saves it. The second toggle
            // unchecks it, and the assert after the using shows the final home saved false.
            Assert.Contains("\"Длительный сигнал тревоги\" checked", phone.Do("menu menuLongVibration"));
            phone.Do("home");
            Assert.True(Phone.Saved(folder).longPlayAlarm);
            phone.Do("open");
            Assert.DoesNotContain("checked", phone.Do("menu menuLongVibration"));
            phone.Do("home");
        }
        Assert.False(Phone.Saved(folder).longPlayAlarm);
    }

    [Fact]
    public void BackLeavesScreenAndServiceGoesOn()
    {
        using (var phone = new Phone(Phone.SignedIn(Operator)))
        {
            // Coming back to the app restarts the service, which then polls once every 15 s.
            for (int i = 0; i < 3; i++)
            {
                // These are three restarts a second apart. The "wait 2" lets the last restart
                // settle before counting.
                phone.Do("wait 1");
                phone.Do("home");
                phone.Do("open");
            }
            phone.Do("wait 2");
            int polls = Count(phone.Printed, "UnsendedMessages.Count=");
            phone.Do("wait 16");
            // Exactly one more poll in 16 s shows that only one polling loop survives the three
            // restarts.
            Assert.Equal(polls + 1, Count(phone.Printed, "UnsendedMessages.Count="));
            // Back leaves the app, yet a new message still raises a notification, so the service
            // keeps running without the screen.
            Assert.Equal("(home screen)", phone.Do("back"));
            Messaging.Send(Ivanov, 0, "Объект 12 под охраной");
            phone.Expect("Новое сообщение: Объект 12 под охраной (sound normal)");
        }
    }
}
