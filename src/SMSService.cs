/*
 * A SOAP client for the service smsservice.asmx. Each method packs its arguments into an object
 * array, in parameter order, and hands it with the operation name to
 * SoapHttpClientProtocol.Invoke, which posts the request to Url and reads the reply. It then casts
 * the first element of the result to that operation's answer type. Every call except RegisterUser
 * and ValidateUser takes a Token string, such as the one an AuthUserAnswer carries.
 */
using System;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace SysaTro.WellaVex
{
    /// <summary>
    /// Client of the web service smsservice.asmx, as its web reference generates it. The default Url
    /// is the server on this machine; ProxyService points it at the servers that GetServers lists.
    /// </summary>
    [WebServiceBinding(Name = "SMSServiceSoap", Namespace = "http://tempuri.org/")]
    public partial class SMSService : SoapHttpClientProtocol
    {
        public SMSService()
        {
            // Invoke posts to whatever Url holds at the time of each call, so a caller may change
            // it after construction and between calls.
            Url = "https://localhost:44380/smsservice.asmx";
        }

        /// <summary>
        /// The attribute sets the SOAPAction header of a document-style operation. Invoke looks the
        /// method up by the name string it is given, so that string must stay equal to the C#
        /// method name.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/AuthUser")]
        public AuthUserAnswer AuthUser(string Login, string Password)
        {
            // Element 0 of Invoke's result is the return value. A SOAP fault from the server comes
            // back as a SoapException instead.
            return (AuthUserAnswer)Invoke("AuthUser", new object[] { Login, Password })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/GetServers")]
        public GetServersAnswer GetServers(string Token)
        {
            return (GetServersAnswer)Invoke("GetServers", new object[] { Token })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/GetContacts")]
        public GetContactsAnswer GetContacts(string Token)
        {
            return (GetContactsAnswer)Invoke("GetContacts", new object[] { Token })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/RegisterUser")]
        public RegisterUserAnswer RegisterUser(string Phone)
        {
            return (RegisterUserAnswer)Invoke("RegisterUser", new object[] { Phone })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/ValidateUser")]
        public ValidateUserAnswer ValidateUser(string Phone, string ValidateCode)
        {
            return (ValidateUserAnswer)Invoke("ValidateUser", new object[] { Phone, ValidateCode })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/SendMessageByMessenger")]
        public SendMessageByMessengerAnswer SendMessageByMessenger(string Token, long To, string Text)
        {
            return (SendMessageByMessengerAnswer)Invoke("SendMessageByMessenger", new object[] { Token, To, Text })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/SetMessageStatus")]
        public SetMessageStatusAnswer SetMessageStatus(string Token, long IDMessage, StatusSMS Status)
        {
            return (SetMessageStatusAnswer)Invoke("SetMessageStatus", new object[] { Token, IDMessage, Status })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/SetMessagesStatus")]
        public SetMessageStatusAnswer SetMessagesStatus(string Token, long[] IDMessages, StatusSMS Status)
        {
            return (SetMessageStatusAnswer)Invoke("SetMessagesStatus", new object[] { Token, IDMessages, Status })[0];
        }
    }
}
