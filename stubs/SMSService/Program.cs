// Stand-in for the server smsservice.asmx (class SMSService): SOAP 1.1 over HTTPS on localhost, state in memory.
// Settings: --port, --servers (the names GetServers returns, host:port, comma-separated), --token-lifetime
// (seconds), --users (one line a user: phone and name; IDUser is the line's number), --outbox (where the
// SMS gateway's stand-in writes the codes), --cert and --cert-password (the HTTPS certificate).
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using SoapCore;
using SysaTro.WellaVex;

// Hosts one SMSService instance as a singleton behind a SoapCore endpoint, so every call shares
// its dictionaries, and each operation locks that instance so calls run one at a time. Sign-up
// runs in order: RegisterUser stores a four-digit code for a listed phone, ValidateUser swaps a
// matching code for the stored password hash, and AuthUser checks that hash and issues a token.
// The other operations answer Unauthorized unless the token is known and not yet expired.
var builder = WebApplication.CreateBuilder(args);
var config = builder.Configuration;
int port = config.GetValue("port", 44380);
builder.WebHost.ConfigureKestrel(kestrel => kestrel.ListenLocalhost(port, listen => listen.UseHttps(config["cert"], config["cert-password"])));
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.Services.AddSoapCore();
builder.Services.AddSingleton(new SMSService((config["servers"] ?? $"localhost:{port}").Split(','),
    TimeSpan.FromSeconds(config.GetValue("token-lifetime", 3600.0)), File.ReadAllLines(config["users"]), config["outbox"]));
var app = builder.Build();
((IApplicationBuilder)app).UseSoapEndpoint<SMSService>("/smsservice.asmx", new SoapEncoderOptions(), SoapSerializer.XmlSerializer);
app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine($"smsservice.asmx on https://localhost:{port}/smsservice.asmx"));
app.Run();

[ServiceContract(Namespace = "http://tempuri.org/")]
public class SMSService(string[] servers, TimeSpan tokenLifeTime, string[] users, string outbox)
{
    readonly Dictionary<string, string> codes = new(), passwords = new();
    readonly Dictionary<string, (long user, DateTime expiry)> tokens = new();
    readonly List<MessengerMessage> messages = new();
    readonly HashSet<long> delivered = new();

    static T Answer<T>(HttpStatusCode status) where T : Answer, new() => new T { Status = status };

    // IDUser is the number of the user's line in the users file; 0 when the phone is not there.
    long IDUser(string phone) => Array.FindIndex(users, line => line.Split(' ')[0] == phone) + 1;

    bool SignedIn(string token, out long user)
    {
        user = token != null && tokens.TryGetValue(token, out var signedIn) && signedIn.expiry > DateTime.Now ? signedIn.user : 0;
        return user != 0;
    }

    MessengerMessage[] Undelivered(long user) => messages.Where(m => m.To == user && !delivered.Contains(m.IDMessage)).ToArray();

    [OperationContract]
    public RegisterUserAnswer RegisterUser(string Phone)
    {
        lock (this)
        {
            if (IDUser(Phone) == 0)
                return Answer<RegisterUserAnswer>(HttpStatusCode.NotFound);
            if (passwords.ContainsKey(Phone))
                return Answer<RegisterUserAnswer>(HttpStatusCode.Forbidden);
            codes[Phone] = Random.Shared.Next(1000, 10000).ToString();
            File.AppendAllText(outbox, $"{Phone} {codes[Phone]}\n");
            Console.WriteLine($"SMS to {Phone}: {codes[Phone]}");
            return Answer<RegisterUserAnswer>(HttpStatusCode.OK);
        }
    }

    [OperationContract]
    public ValidateUserAnswer ValidateUser(string Phone, string ValidateCode)
    {
        lock (this)
        {
            if (passwords.ContainsKey(Phone))
                return Answer<ValidateUserAnswer>(HttpStatusCode.Forbidden);
            if (!codes.TryGetValue(Phone, out string code) || code != ValidateCode)
                return Answer<ValidateUserAnswer>(HttpStatusCode.NotFound);
            codes.Remove(Phone);
            // The password hash is the lower-case hex MD5 of phone and code, as the app computes it.
            passwords[Phone] = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(Phone + ValidateCode)));
            return Answer<ValidateUserAnswer>(HttpStatusCode.OK);
        }
    }

    [OperationContract]
    public AuthUserAnswer AuthUser(string Login, string Password)
    {
        lock (this)
        {
            long user = IDUser(Login);
            if (user == 0)
                return Answer<AuthUserAnswer>(HttpStatusCode.NotFound);
            if (!passwords.TryGetValue(Login, out string hash) || hash != Password)
                return Answer<AuthUserAnswer>(HttpStatusCode.Forbidden);
            string token = Guid.NewGuid().ToString("N");
            tokens[token] = (user, DateTime.Now + tokenLifeTime);
            return new AuthUserAnswer { Status = HttpStatusCode.OK, Token = token, TokenLifeTime = tokens[token].expiry.ToBinary(), IDUser = user, ListMessages = Undelivered(user) };
        }
    }

    [OperationContract]
    public GetServersAnswer GetServers(string Token)
    {
        lock (this)
            return SignedIn(Token, out _) ? new GetServersAnswer { Status = HttpStatusCode.OK, Servers = servers } : Answer<GetServersAnswer>(HttpStatusCode.Unauthorized);
    }

    [OperationContract]
    public GetContactsAnswer GetContacts(string Token)
    {
        lock (this)
        {
            if (!SignedIn(Token, out long user))
                return Answer<GetContactsAnswer>(HttpStatusCode.Unauthorized);
            var contacts = users.Select((line, index) => new Contact { IDUser = index + 1, Name = line.Substring(line.IndexOf(' ') + 1) });
            return new GetContactsAnswer { Status = HttpStatusCode.OK, Contacts = contacts.Where(c => c.IDUser != user).ToArray() };
        }
    }

    // To 0 is only a poll; any other To stores a message. Both answer with the user's undelivered messages.
    [OperationContract]
    public SendMessageByMessengerAnswer SendMessageByMessenger(string Token, long To, string Text)
    {
        lock (this)
        {
            if (!SignedIn(Token, out long user))
                return Answer<SendMessageByMessengerAnswer>(HttpStatusCode.Unauthorized);
            // Message ids start at 1 and follow the list's length, so the third message stored
            // gets 3; messages are only ever added, so ids stay unique.
            if (To != 0)
                messages.Add(new MessengerMessage { IDMessage = messages.Count + 1, From = user, To = To, TextMessage = Text, DateTimeMessage = DateTime.UtcNow });
            return new SendMessageByMessengerAnswer { Status = HttpStatusCode.OK, ListMessages = Undelivered(user) };
        }
    }

    [OperationContract]
    public SetMessageStatusAnswer SetMessageStatus(string Token, long IDMessage, StatusSMS Status) => SetMessagesStatus(Token, [IDMessage], Status);

    [OperationContract]
    public SetMessageStatusAnswer SetMessagesStatus(string Token, long[] IDMessages, StatusSMS Status)
    {
        lock (this)
        {
            if (!SignedIn(Token, out long user))
                return Answer<SetMessageStatusAnswer>(HttpStatusCode.Unauthorized);
            foreach (MessengerMessage message in messages.Where(m => m.To == user && IDMessages.Contains(m.IDMessage)))
                if (Status == StatusSMS.Delivered)
                    delivered.Add(message.IDMessage);
            return Answer<SetMessageStatusAnswer>(HttpStatusCode.OK);
        }
    }
}
