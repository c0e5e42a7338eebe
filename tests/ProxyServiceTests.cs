/*
 * The constructor resets the shared settings for each test, since xUnit builds a new instance per
 * test. SignUp chains register, validate with the server's code, and auth with a hash of phone and
 * code. Each step must answer OK, leaving a token and server list in MainActivity.appset. The
 * tests then exercise server switching, token renewal, the registration status codes and message
 * delivery.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SysaTro;
using SysaTro.WellaVex;
using Xunit;

// ProxyService against the server stand-in on 44390, whose GetServers lists itself and then
// localhost:44399, where nothing listens, and whose tokens live 2 s.
public class ProxyServiceTests
{
    public ProxyServiceTests()
    {
        MainActivity.appset = new Settings { Servers = new Collection<string> { "localhost:44390" } };
    }

    static void SignUp(string phone)
    {
        Assert.Equal(HttpStatusCode.OK, ProxyService.RegisterUser(phone).Status);
        string code = Server.Code(44390, phone);
        Assert.Equal(HttpStatusCode.OK, ProxyService.ValidateUser(phone, code).Status);
        Assert.Equal(HttpStatusCode.OK, ProxyService.AuthUser(phone, Server.PasswordHash(phone, code)).Status);
    }

    // A call that fails on a server moves on to the next; an expired token is renewed and the call repeated.
    [Fact]
    public async Task FailingServerIsLeftAndExpiredTokenRenewed()
    {
        SignUp("79990000003");
        // Sign-in replaces the list with GetServers' answer and leaves CurrentServer on 1, the
        // dead 44399. GetContacts fails there and moves back to 0.
        Assert.Equal(new[] { "localhost:44390", "localhost:44399" }, MainActivity.appset.Servers);
        Assert.Equal(1, MainActivity.appset.CurrentServer);

        Assert.Equal(HttpStatusCode.OK, ProxyService.GetContacts().Status);
        Assert.Equal(0, MainActivity.appset.CurrentServer);

        string token = MainActivity.appset.Token;
        // A 2.5 s wait exceeds the 2 s token life, so the call is refused once, a new token is
        // fetched and the call is repeated.
        Thread.Sleep(2500);
        GetContactsAnswer contacts = ProxyService.GetContacts();
        Assert.Equal(HttpStatusCode.OK, contacts.Status);
        Assert.NotEqual(token, MainActivity.appset.Token);
        Assert.Equal(3, contacts.Contacts.Length);

        // Renewal refused: the Unauthorized answer comes back.
        MainActivity.appset.Password = "0";
        Thread.Sleep(2500);
        // The 20 s race checks that a refused renewal ends the call instead of retrying without
        // end.
        Task<GetContactsAnswer> call = Task.Run(() => ProxyService.GetContacts());
        Assert.Same(call, await Task.WhenAny(call, Task.Delay(20000)));
        Assert.Equal(HttpStatusCode.Unauthorized, (await call).Status);
    }

    [Fact]
    public void RegistrationAndSignInRules()
    {
        Assert.Equal(HttpStatusCode.NotFound, ProxyService.RegisterUser("79990000009").Status);
        Assert.Equal(HttpStatusCode.NotFound, ProxyService.AuthUser("79990000009", "").Status);
        Assert.Equal(HttpStatusCode.OK, ProxyService.RegisterUser("79990000004").Status);
        // Here a wrong code gives NotFound. After sign-up, registering again or signing in with a
        // wrong hash gives Forbidden.
        Assert.Equal(HttpStatusCode.NotFound, ProxyService.ValidateUser("79990000004", "0").Status);
        SignUp("79990000004");
        Assert.Equal(HttpStatusCode.Forbidden, ProxyService.RegisterUser("79990000004").Status);
        Assert.Equal(HttpStatusCode.Forbidden, ProxyService.AuthUser("79990000004", "0").Status);
    }

    // A message is brought by every send or poll until it is reported delivered.
    [Fact]
    public void MessagesComeUntilDelivered()
    {
        SignUp("79990000002");
        SendMessageByMessengerAnswer sent = ProxyService.SendMessageByMessenger(2, "Проверка связи");
        MessengerMessage message = sent.ListMessages.Single(m => m.TextMessage == "Проверка связи");
        Assert.Equal(2, message.From);
        // An empty send to 0 acts as a poll and brings the same undelivered message back.
        Assert.Contains(ProxyService.SendMessageByMessenger(0, "").ListMessages, m => m.IDMessage == message.IDMessage);
        Assert.Equal(HttpStatusCode.OK, ProxyService.SetMessagesStatus(new[] { message.IDMessage }, StatusSMS.Delivered).Status);
        Assert.Empty(ProxyService.SendMessageByMessenger(0, "").ListMessages);
    }
}
