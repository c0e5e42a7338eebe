/*
 * Send signs a user in on its own launcher, opens a chat by list position, types and sends. It
 * then waits until the send queue is empty, so the message is on the server before that launcher
 * closes. The tests pair one receiving phone with such Send calls and check what the receiver
 * shows, plays or notifies. Receiving can happen in the open chat, on the contact list, in the
 * background or after boot without the activity.
 */
using System;
using System.Collections.Generic;
using SysaTro;
using SysaTro.WellaVex;
using Xunit;

// Messages through the service between the duty operator (IDUser 1) and Ivanov (IDUser 2), each a launcher with its
// own data folder, against the server stand-in on 44380.
public class Messaging
{
    const string Operator = "79990000001", Ivanov = "79990000002";

    // A user sends a message to the contact at this position of the list, from the launcher.
    internal static void Send(string from, int contact, string text)
    {
        using (var phone = new Phone(Phone.SignedIn(from)))
        {
            phone.Do("pick listView " + contact);
            phone.Do("type edtText " + text);
            phone.Do("click btnSend");
            phone.Expect("UnsendedMessages.Count=0");
        }
    }

    [Fact]
    public void SentMessageIsShownAndReachesContactEmptyTextIsIgnored()
    {
        using (var phone = new Phone(Phone.SignedIn(Operator)))
        {
            phone.Do("pick listView 0");
            // With no text the field is empty, and sending must add no right-hand bubble.
            phone.Do("type edtText");
            Assert.DoesNotContain("right", phone.Do("click btnSend"));
            phone.Do("type edtText Патруль 7 выехал");
            Assert.Contains("right sharp_important_chat512 \"Патруль 7 выехал\"", phone.Do("click btnSend"));
            phone.Expect("UnsendedMessages.Count=0");
        }
        using (var phone = new Phone(Phone.SignedIn(Ivanov)))
        {
            // This gives the service time to poll before the chat is opened.
            phone.Do("wait 3");
            Assert.Contains("left sharp_important_chat512_blue \"Патруль 7 выехал\"", phone.Do("pick listView 0"));
        }
    }

    // On the contact list a message opens its sender's chat; an open chat shows what arrives.
    [Fact]
    public void ArrivingMessageOpensSendersChatWhichShowsAlarmWithAlarmSound()
    {
        string folder = Phone.SignedIn(Operator);
        Settings settings = Phone.Saved(folder);
        // With the order reversed, opening Ivanov's chat cannot rest on his usual list position.
        Array.Reverse(settings.Contacts);
        settings.History[2] = new List<MessengerMessage> { new MessengerMessage { IDMessage = 1, From = 1, To = 2, TextMessage = "Вызов 8 принят" } };
        Phone.Save(folder, settings);
        using (var phone = new Phone(folder))
        {
            Send(Ivanov, 0, "Выезжаю на объект 8");
            phone.Expect("TextView #tvName \"Иванов Иван\"");
            Send(Ivanov, 0, "Пожар на объекте 8");
            // The second message arrives while the chat is already open and must appear there in
            // red with the alarm sound.
            phone.Expect("left sharp_important_chat512_red \"Пожар на объекте 8\"");
            Assert.Contains("[sound] alarm", phone.Printed);
        }
    }

    [Fact]
    public void InBackgroundAlarmNotifiesInsistentlyWithLongAlarmOn()
    {
        using (var phone = new Phone(Phone.SignedIn(Operator)))
        {
            // Long alarm is turned on, then the app goes home, so the alarm arrives in the
            // background and its notification must be insistent.
            phone.Do("menu menuLongVibration");
            phone.Do("home");
            Send(Ivanov, 0, "Тревога на объекте 9");
            phone.Expect("Новое сообщение: Тревога на объекте 9 (sound alarm, insistent)");
            Assert.Contains("ListView #listView", phone.Do("open"));
        }
    }

    [Fact]
    public void BootStartsServiceThatNotifiesWithoutActivity()
    {
        string folder = Phone.SignedIn(Operator);
        // The message is sent before the boot start, so only the service started by "--boot" can
        // deliver it.
        Send(Ivanov, 0, "Обход 11 завершён");
        using (var phone = new Phone(folder, "--boot"))
        {
            Assert.Equal("(home screen)", phone.Screen);
            phone.Expect("Новое сообщение: Обход 11 завершён (sound normal)");
        }
    }
}
