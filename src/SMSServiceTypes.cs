/*
 * Data that the SOAP calls carry: each answer class derives from Answer, so every reply has a
 * Status to check before its own fields, and messages and contacts travel as arrays inside the
 * answers.
 */
using System;

namespace SysaTro.WellaVex
{
    // The types of smsservice.asmx, as its web reference generates them.

    public enum HttpStatusCode
    {
        OK = 200,
        Unauthorized = 401,
        Forbidden = 403,
        NotFound = 404,
        InternalServerError = 500,
    }

    public enum StatusSMS
    {
        Delivered,
    }

    [Serializable]
    public class MessengerMessage
    {
        public long IDMessage;
        public long From;
        public long To;
        public string TextMessage;
        public DateTime DateTimeMessage;
    }

    [Serializable]
    public class Contact
    {
        public long IDUser;
        public string Name;
    }

    public class Answer
    {
        public HttpStatusCode Status;
    }

    public class AuthUserAnswer : Answer
    {
        public string Token;
        public long TokenLifeTime;
        public long IDUser;
        public MessengerMessage[] ListMessages;
    }

    public class GetServersAnswer : Answer
    {
        public string[] Servers;
    }

    public class GetContactsAnswer : Answer
    {
        public Contact[] Contacts;
    }

    public class RegisterUserAnswer : Answer
    {
    }

    public class ValidateUserAnswer : Answer
    {
    }

    public class SendMessageByMessengerAnswer : Answer
    {
        public MessengerMessage[] ListMessages;
    }

    public class SetMessageStatusAnswer : Answer
    {
    }
}
