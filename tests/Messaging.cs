static class Messaging
{
    // A user sends a message to the contact at this position of the list, from the launcher.
    public static void Send(string from, int contact, string text)
    {
        using (var phone = new Phone(Phone.SignedIn(from)))
        {
            phone.Do("pick listView " + contact);
            phone.Do("type edtText " + text);
            phone.Do("click btnSend");
            phone.Expect("UnsendedMessages.Count=0");
        }
    }
}
